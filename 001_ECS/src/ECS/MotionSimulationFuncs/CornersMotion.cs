/*
 * Moves goods along a circular arc between interface 0 and interface 1 of a corner piece, then
 * passes each item to the next motion on its path or hides it at the path end. PlayMotion_Enter
 * works out the arc's angle, radius, pivot and angular speed from the two interface transforms.
 * Call_IntoGoodsToTheEquipment takes in an item, precomputes its final orientation and per-frame
 * step, and picks a midpoint or end target. Each frame while _isRunning, UpdateTheRunning_Wait
 * advances every item and resolves arrivals. Any item that cannot move on is recorded in
 * _waitingIntoGoods, which clears _isRunning and holds all items until PlayMotion_Update resolves
 * it.
 */
using DG.Tweening;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    public class CornersMotion : BaseMotion
    {
        /// <summary>
        /// Time in seconds to cover the whole arc at _moveSpeed, set in PlayMotion_Enter and made
        /// non-negative there.
        /// </summary>
        protected float _runningTime;
        private float _circularRadius;
        private float _circularAngle;
        /// <summary>
        /// Degrees per second about the pivot; its sign follows _circularAngle because _runningTime
        /// is made positive.
        /// </summary>
        private float _rotateSpeedAngle;
        /// <summary>
        /// World-space pivot for every RotateAround call in this class.
        /// </summary>
        private Vector3 _circularCenter;

        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            Transform interface_root_0 = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(0);
            Transform interface_root_1 = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(1);

            // Signed turn, in degrees, from the reversed facing of interface 0 to the facing of
            // interface 1.
            _circularAngle = GetTheArcAngle(interface_root_0, interface_root_1);
            // Radius is the offset from interface 0 to interface 1 along interface 0's reversed
            // forward, divided by the sine of the turn. For example, an offset of 1 with a 30°
            // turn gives 1 / 0.5 = 2.
            _circularRadius = Vector3.Dot(interface_root_1.position - interface_root_0.position, -interface_root_0.forward);
            _circularRadius /= Mathf.Sin(_circularAngle * Mathf.Deg2Rad);
            _circularRadius = Mathf.Abs(_circularRadius);

            // Normal of the plane that holds both facings; its sign depends on which way the
            // corner turns.
            Vector3 TempRight = Vector3.Cross(-interface_root_0.forward, interface_root_1.forward).normalized;
            // Crossing that normal with the entry direction gives the in-plane perpendicular.
            // Stepping one radius along it from interface 0 lands on the pivot.
            _circularCenter = Vector3.Cross(TempRight, -interface_root_0.forward) * _circularRadius + interface_root_0.position;

            // Grows with radius and angle and shrinks with speed. For example, radius 2, angle 90
            // and _moveSpeed 1 give about 3.14 s, so _rotateSpeedAngle is about 28.6°/s.
            _runningTime = Mathf.PI * 2 * _circularRadius * _circularAngle * 0.00278f / _moveSpeed;
            _runningTime = Mathf.Abs(_runningTime);
            _rotateSpeedAngle = _circularAngle / _runningTime;
        }

        public override void PlayMotion_Update()
        {
            // While running, all per-frame movement happens in UpdateTheRunning_Wait; the rest of
            // this method only retries stalled items.
            if (_isRunning) { UpdateTheRunning_Wait(); return; }
            if (_pauseRunning) { return; }

            AnimatorSystem.GoodsInfo TempGoodsInfo = null;
            AnimatorSystem.PathPointInfo TempPathPoint = null;
            MotionSimulationSystem.MotionPathInfo TempPathInfo = null;
            // Runs backwards over _waitingIntoGoods, whose entries are indices into _goodsInfos.
            for (int i = _waitingIntoGoods.Count - 1; i >= 0; i--)
            {
                TempGoodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                TempPathPoint = _pathInfos[TempGoodsInfo._IndexOfPath];
                TempPathInfo = _motionPathInfos[TempGoodsInfo._IndexOfPath];

                // The item sits on the last entity of its path; non-hidden items here stay
                // waiting.
                if (TempPathInfo._PathEntityIDs.Count == TempPathPoint._IndexInThePath + 1)
                {
                    if (TempPathInfo._IsHideInEnd)
                    {
                        PoolsManager.Instance.PushObj(TempGoodsInfo._GoodsObj);
                        int TempRemovedIndex = _waitingIntoGoods[i];
                        _goodsInfos.RemoveAt(TempRemovedIndex);
                        // After RemoveAt, stored indices above the removed one shift down by one
                        // and the removed one is dropped. For example, [1,3,4] with 3 removed
                        // becomes [1,3].
                        for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--)
                        {
                            if (_waitingIntoGoods[j] > TempRemovedIndex)
                            {
                                _waitingIntoGoods[j]--;
                            }
                            else if (_waitingIntoGoods[j] == TempRemovedIndex)
                            {
                                _waitingIntoGoods.RemoveAt(j);
                            }
                        }
                    }
                }
                else
                {
                    // Not at the path end: offer the item, at its arc-end target, to the next
                    // entity's motion.
                    BaseMotion ThisMotion = _animatorSystem.Call_GetTheTargetMotion(TempPathInfo._PathEntityIDs[TempPathPoint._IndexInThePath + 1]);
                    if (ThisMotion.Call_IsCanIntoGoods(TempPathPoint._TargetPosInThePath[1], TempPathInfo._PathName.Value, TempGoodsInfo._GoodsObj.name))
                    {
                        ThisMotion.Call_IntoGoodsToTheEquipment(TempPathInfo._PathName.Value, TempGoodsInfo);
                        int TempRemovedIndex = _waitingIntoGoods[i];
                        _goodsInfos.RemoveAt(TempRemovedIndex);
                        for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--)
                        {
                            if (_waitingIntoGoods[j] > TempRemovedIndex)
                            {
                                _waitingIntoGoods[j]--;
                            }
                            else if (_waitingIntoGoods[j] == TempRemovedIndex)
                            {
                                _waitingIntoGoods.RemoveAt(j);
                            }
                        }
                    }
                }
            }
            if (_pauseRunning) { return; }
            // The arc resumes only once no stalled item remains.
            if (_waitingIntoGoods.Count == 0)
            {
                _isRunning = true;
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    TempGoodsInfo = _goodsInfos[i];
                    // Uses this frame's deltaTime, whereas the running path uses each item's
                    // stored _moveDelta.y.
                    TempGoodsInfo._GoodsObj.RotateAround(_circularCenter, _transformC.Owner.ModelTrans.up, _rotateSpeedAngle * Time.deltaTime);
                }
            }
        }

        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Finds where goods pass between the given entity and this one. It starts from this
            // model's position.
            int i = 0;
            Vector3 ReturnV = _transformC.GetTheModelsPos();
            uint TempID = t_lastEntity._AdsorptionComponent.Owner.ID;
            for (i = 0; i < _adsorptionInfo._InterfaceLinkedID.Count; i++)
            {
                if (_adsorptionInfo._InterfaceLinkedID[i] == TempID)
                {
                    // Link slots below InterfaceNum map to InterfaceRoot children, so the matching
                    // child's position is the handover point.
                    if (i < _adsorptionInfo._AdsorptionComponent.InterfaceNum)
                    {
                        ReturnV = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    }
                    else
                    {
                        // The match is a slot beyond this entity's interfaces, so the search moves
                        // to the previous entity's links back to this one; i is reused here.
                        for (i = 0; i < t_lastEntity._InterfaceLinkedID.Count; i++)
                        {
                            if (t_lastEntity._InterfaceLinkedID[i] == _EntityID)
                            {
                                if (i < t_lastEntity._AdsorptionComponent.InterfaceNum)
                                {
                                    ReturnV = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                                }
                                else
                                {
                                    // The previous entity has no interface for the link either, so
                                    // its model position is used at this piece's interface height.
                                    ReturnV = t_lastEntity._AdsorptionComponent.Owner.ModelTrans.position;
                                    ReturnV.y = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position.y;
                                }
                                break;
                            }
                        }
                    }
                    // Stops after the first matching link, whichever branch produced the result.
                    break;
                }
            }
            // Stays the model position when no link matches the previous entity.
            return ReturnV;
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int i = 0;
            // On success, i holds the index of the named path in _motionPathInfos and _pathInfos.
            if (GetTheMotionPathIndex(t_pathName, ref i))
            {
                t_goods._IndexOfPath = i;
                // Saves the pose, rotates through the full arc to read the final orientation into
                // _moveDir, then restores it, so the item itself is not moved here.
                Quaternion TempQ = t_goods._GoodsObj.rotation;
                Vector3 TempV = t_goods._GoodsObj.position;
                t_goods._GoodsObj.RotateAround(_circularCenter, _transformC.Owner.ModelTrans.up, _circularAngle);
                t_goods._moveDir = t_goods._GoodsObj.localEulerAngles;
                // Per-frame step fixed from the current frame's deltaTime and reused every later
                // frame by the update methods.
                t_goods._moveDelta.y = _rotateSpeedAngle * Time.deltaTime;
                t_goods._GoodsObj.rotation = TempQ;
                t_goods._GoodsObj.position = TempV;
                _goodsInfos.Add(t_goods);
            }
            // Removes only the first queued request with this path name.
            for (int j = 0; j < _waitReceiveGoodsQueue.Count; j++)
            {
                if (_waitReceiveGoodsQueue[j] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(j);
                    break;
                }
            }
            MotionSimulationSystem.MotionPathInfo TempPathInfo = _motionPathInfos[i];
            AnimatorSystem.PathPointInfo TempPathPoint = _pathInfos[i];
            // Angles are kept in [0,360) so they can be compared with localEulerAngles.y.
            TempPathPoint._TargetPosInThePath[1] = t_goods._moveDir;
            if (TempPathPoint._TargetPosInThePath[1].y < 0)
                TempPathPoint._TargetPosInThePath[1].y += 360f;
            // On the path's last entity there is no midpoint stop; the item heads straight for the
            // arc end.
            if (_pathInfos[i]._IndexInThePath == TempPathInfo._PathEntityIDs.Count - 1)
            {
                TempPathPoint._TargetPosInThePath[1] = t_goods._moveDir;
                TempPathPoint._TargetPosIndex = 1;
            }
            else
            {
                TempPathPoint._TargetPosIndex = 0;
                // Midpoint target is half the arc ahead. For example, current y 350 with a 90° arc
                // gives 395, wrapped to 35.
                TempPathPoint._TargetPosInThePath[0].y = t_goods._GoodsObj.localEulerAngles.y + _circularAngle * 0.5f;
                if (TempPathPoint._TargetPosInThePath[0].y < 0)
                    TempPathPoint._TargetPosInThePath[0].y += 360f;
                else if (TempPathPoint._TargetPosInThePath[0].y >= 360f)
                    TempPathPoint._TargetPosInThePath[0].y -= 360f;
            }
        }

        /// <summary>
        /// Checks every item against target 0 only. On arrival it snaps the item's position to that
        /// vector and its rotation to _moveDir, then hides it, hands it on, or stalls it.
        /// </summary>
        protected void UpdateTheRunning_Immediate()
        {
            AnimatorSystem.GoodsInfo TempGoodsInfo = null;
            AnimatorSystem.PathPointInfo TempPathPoint = null;
            MotionSimulationSystem.MotionPathInfo TempPathInfo = null;
            for (int i = _goodsInfos.Count - 1; i >= 0; i--)
            {
                TempGoodsInfo = _goodsInfos[i];
                TempPathPoint = _pathInfos[TempGoodsInfo._IndexOfPath];
                TempPathInfo = _motionPathInfos[TempGoodsInfo._IndexOfPath];
                // IsCompleteTheRotate compares raw y values with no wrap, so 359 against 1 counts
                // as 358 apart.
                if (IsCompleteTheRotate(TempGoodsInfo._GoodsObj.localEulerAngles.y, TempPathPoint._TargetPosInThePath[0].y, TempGoodsInfo._moveDelta.y))
                {
                    TempGoodsInfo._GoodsObj.position = TempPathPoint._TargetPosInThePath[0];
                    TempGoodsInfo._GoodsObj.localEulerAngles = TempGoodsInfo._moveDir;
                    if (TempPathPoint._IndexInThePath == TempPathInfo._PathEntityIDs.Count - 1)
                    {
                        if (TempPathInfo._IsHideInEnd)
                        {
                            PoolsManager.Instance.PushObj(TempGoodsInfo._GoodsObj);
                            _goodsInfos.RemoveAt(i);
                        }
                        else
                        {
                            _isRunning = false;
                            // Stores the index so PlayMotion_Update can retry the item; clearing
                            // _isRunning stops the rotation below.
                            _waitingIntoGoods.Add(i);
                        }
                    }
                    else
                    {
                        BaseMotion ThisMotion = _animatorSystem.Call_GetTheTargetMotion(TempPathInfo._PathEntityIDs[TempPathPoint._IndexInThePath + 1]);
                        if (ThisMotion.Call_IsCanIntoGoods(TempGoodsInfo._GoodsObj.position, TempPathInfo._PathName.Value, TempGoodsInfo._GoodsObj.name))
                        {
                            ThisMotion.Call_IntoGoodsToTheEquipment(TempPathInfo._PathName.Value, TempGoodsInfo);
                            _goodsInfos.RemoveAt(i);
                        }
                        else
                        {
                            _isRunning = false;
                            _waitingIntoGoods.Add(i);
                        }
                    }
                }
            }
            if (_isRunning)
            {
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    TempGoodsInfo = _goodsInfos[i];
                    TempGoodsInfo._GoodsObj.RotateAround(_circularCenter, _transformC.Owner.ModelTrans.up, TempGoodsInfo._moveDelta.y);
                }
            }
        }

        /// <summary>
        /// Running-state step. Each item aims at its current target; the midpoint waits for the
        /// next motion, and the arc end hides, hands over or stalls the item.
        /// </summary>
        protected void UpdateTheRunning_Wait()
        {
            AnimatorSystem.GoodsInfo TempGoodsInfo = null;
            AnimatorSystem.PathPointInfo TempPathPoint = null;
            MotionSimulationSystem.MotionPathInfo TempPathInfo = null;
            for (int i = _goodsInfos.Count - 1; i >= 0; i--)
            {
                TempGoodsInfo = _goodsInfos[i];
                TempPathPoint = _pathInfos[TempGoodsInfo._IndexOfPath];
                TempPathInfo = _motionPathInfos[TempGoodsInfo._IndexOfPath];
                // Done when the item is within one stored step of the target yaw.
                if (IsCompleteTheRotate(TempGoodsInfo._GoodsObj.localEulerAngles.y, TempPathPoint._TargetPosInThePath[TempPathPoint._TargetPosIndex].y, TempGoodsInfo._moveDelta.y))
                {
                    if (TempPathPoint._TargetPosIndex == 1)
                    {
                        if (TempPathPoint._IndexInThePath == TempPathInfo._PathEntityIDs.Count - 1)
                        {
                            if (TempPathInfo._IsHideInEnd)
                            {
                                PoolsManager.Instance.PushObj(TempGoodsInfo._GoodsObj);
                                _goodsInfos.RemoveAt(i);
                            }
                            else
                            {
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                // Returns at once, so items not yet checked this frame neither
                                // resolve nor rotate.
                                return;
                            }
                        }
                        else
                        {
                            BaseMotion ThisMotion = _animatorSystem.Call_GetTheTargetMotion(TempPathInfo._PathEntityIDs[TempPathPoint._IndexInThePath + 1]);
                            // Snaps to the precomputed final orientation before offering the item
                            // onward.
                            TempGoodsInfo._GoodsObj.localEulerAngles = TempGoodsInfo._moveDir;
                            if (ThisMotion.Call_IsCanIntoGoods(TempPathPoint._TargetPosInThePath[1], TempPathInfo._PathName.Value, TempGoodsInfo._GoodsObj.name))
                            {
                                ThisMotion.Call_IntoGoodsToTheEquipment(TempPathInfo._PathName.Value, TempGoodsInfo);
                                _goodsInfos.RemoveAt(i);
                            }
                            else
                            {
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                            }
                        }
                    }
                    else
                    {
                        // At the midpoint, ask whether the next motion could take the item at the
                        // arc end; if it can, the item continues toward target 1.
                        BaseMotion ThisMotion = _animatorSystem.Call_GetTheTargetMotion(TempPathInfo._PathEntityIDs[TempPathPoint._IndexInThePath + 1]);
                        if (ThisMotion.Call_IsCanIntoGoods(TempPathPoint._TargetPosInThePath[1], TempPathInfo._PathName.Value, TempGoodsInfo._GoodsObj.name))
                        {
                            TempPathPoint._TargetPosIndex = 1;
                        }
                        else
                        {
                            // Returns before the rotation loop, so every item holds this frame.
                            // _isRunning stays true, so the same check repeats next frame.
                            return;
                        }
                    }
                }
            }
            if (_isRunning)
            {
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    TempGoodsInfo = _goodsInfos[i];
                    // Rotates by each item's own stored step, not by this frame's deltaTime.
                    TempGoodsInfo._GoodsObj.RotateAround(_circularCenter, _transformC.Owner.ModelTrans.up, TempGoodsInfo._moveDelta.y);
                }
            }
        }

        private float GetTheArcAngle(Transform t_obj1, Transform t_obj2)
        {
            // SignedAngle about world up returns degrees in [-180,180]; the sign gives the turn
            // direction.
            Vector3 v1 = -t_obj1.forward, v2 = t_obj2.forward;
            return Vector3.SignedAngle(v1, v2, Vector3.up);
        }

        /// <summary>
        /// True once the remaining offset has the opposite sign to the step on x or z, meaning the
        /// target was passed; a zero product counts as not done.
        /// </summary>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos = t_targetPos - t_pos;
            if (t_targetPos.x * t_moveDelta.x < 0)
            {
                return true;
            }
            if (t_targetPos.z * t_moveDelta.z < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the yaw gap is smaller than one step. For example, current 88, target 90, step
        /// 3 gives 2 &lt; 3, so true.
        /// </summary>
        private bool IsCompleteTheRotate(float t_currAngleY, float t_targetAngelY, float t_rotateDeltaY)
        {
            t_targetAngelY = t_targetAngelY - t_currAngleY;
            t_targetAngelY = Mathf.Abs(t_targetAngelY);
            t_rotateDeltaY = Mathf.Abs(t_rotateDeltaY);
            if (t_targetAngelY < t_rotateDeltaY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like IsCompleteTheMove, but on y only.
        /// </summary>
        private bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.y = t_targetPos.y - t_pos.y;
            if (t_targetPos.y * t_moveDelta.y < 0)
            {
                return true;
            }
            return false;
        }
    }
}
