/*
 * Simulates a wrapping machine that carries goods along motion paths. Each goods moves to the
 * interface point and waits there while the top arm and wrapping parts turn 720 degrees. It then
 * moves to the exit point, where it is handed to the next entity, pooled at a hiding path end, or
 * parked. PlayMotion_Update runs the current phase delegate while _isRunning is set. When a
 * handoff is refused, running stops, the goods' index goes into _waitingIntoGoods, and each update
 * retries the waiting goods until none remain. Binding a new path that starts here can resume
 * goods parked at the end of another path.
 */
using SyvoZo;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    public class WrappingMachineMotion : BaseMotion
    {
        /// <summary>
        /// Read from the animator component in PlayMotion_Enter; UpdateTheRunning_Wait divides 720
        /// by it to get the turn time.
        /// </summary>
        private float rotateSpeed;
        private Transform _hanger;
        private Transform _wrappingParts;
        /// <summary>
        /// _rotateFrameNum is how many frames the current turn lasts; _currRotateIndex counts the
        /// frames done; _rotateDelta holds the per-frame angle.
        /// </summary>
        private int _rotateFrameNum;
        private int _currRotateIndex;
        private float _rotateDelta = 0;
        /// <summary>
        /// Current phase: idle, moving goods (UpdateTheRunning_Wait) or turning
        /// (UpdateTheRunning_WrappingRotate).
        /// </summary>
        private System.Action _animatorFunc;
        
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            Transform t_device = _transformC.Owner.ModelTrans;
            // Parts are found by child name; the arm and the wrapping parts turn together.
            _hanger = t_device.Find("顶部吊臂");
            _wrappingParts = t_device.Find("缠膜部件");
            _animatorFunc = UpdateTheRunning_Null;
            rotateSpeed = _animatorComponent.Speeds[(int)MotionTypeENum.RotateToTargetPos];
        }

        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            // Undoes the arm's accumulated local y turn and swings the wrapping parts by the same
            // angle around the arm, returning both to their rest pose.
            _rotateDelta = -_hanger.localEulerAngles.y;
            _hanger.Rotate(Vector3.up, _rotateDelta, Space.World);
            _wrappingParts.RotateAround(_hanger.position, _hanger.up, _rotateDelta);
        }

        public override void PlayMotion_Update()
        {
            if (_isRunning)
            {
                _animatorFunc.Invoke();
                return;
            }

            if (_pauseRunning)
            {
                return;
            }

            AnimatorSystem.GoodsInfo tempGoodsInfo = null;
            AnimatorSystem.PathPointInfo tempPathInfo = null;
            MotionSimulationSystem.MotionPathInfo tempMotionPath = null;

            // Retries goods that could not be handed over; _waitingIntoGoods holds indices into
            // _goodsInfos. The walk runs from the end so that removals leave earlier entries
            // valid.
            for (int i = _waitingIntoGoods.Count - 1; i >= 0; i--)
            {
                tempGoodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                tempPathInfo = _pathInfos[tempGoodsInfo._IndexOfPath];
                tempMotionPath = _motionPathInfos[tempGoodsInfo._IndexOfPath];

                // At the path's last entity, goods on a hiding path go back to the pool. Other
                // goods stay waiting, which keeps the machine stopped until a path bind releases
                // them.
                if (tempMotionPath._PathEntityIDs.Count == tempPathInfo._IndexInThePath + 1)
                {
                    if (tempMotionPath._IsHideInEnd)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(tempGoodsInfo._GoodsObj);
                        int tempRemovedIndex = _waitingIntoGoods[i];
                        _goodsInfos.RemoveAt(tempRemovedIndex);
                        // Entries above the removed goods index shift down by one so they keep
                        // pointing at the same goods. For example, waiting [3, 1] after removing
                        // goods 1 becomes [2].
                        for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--)
                        {
                            if (_waitingIntoGoods[j] > tempRemovedIndex)
                            {
                                _waitingIntoGoods[j]--;
                            }
                            else if (_waitingIntoGoods[j] == tempRemovedIndex)
                            {
                                _waitingIntoGoods.RemoveAt(j);
                            }
                        }
                    }
                    continue;
                }

                BaseMotion t_motion = _animatorSystem.Call_GetTheTargetMotion(
                    tempMotionPath._PathEntityIDs[tempPathInfo._IndexInThePath + 1]);
                if (t_motion.Call_IsCanIntoGoods(tempGoodsInfo._GoodsObj.position, tempMotionPath._PathName.Value, tempGoodsInfo._GoodsObj.name))
                {
                    t_motion.Call_IntoGoodsToTheEquipment(tempMotionPath._PathName.Value, tempGoodsInfo);
                    if (_receivingPathName == tempMotionPath._PathName.Value)
                    {
                        _receivingPathName = "";
                    }
                    int tempRemovedIndex = _waitingIntoGoods[i];
                    _goodsInfos.RemoveAt(tempRemovedIndex);
                    for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--)
                    {
                        if (_waitingIntoGoods[j] > tempRemovedIndex)
                        {
                            _waitingIntoGoods[j]--;
                        }
                        else if (_waitingIntoGoods[j] == tempRemovedIndex)
                        {
                            _waitingIntoGoods.RemoveAt(j);
                        }
                    }
                }
            }

            if (_pauseRunning)
            {
                return;
            }

            // With no goods left waiting, running resumes and every goods takes one move step.
            if (_waitingIntoGoods.Count == 0)
            {
                _isRunning = true;
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    tempGoodsInfo = _goodsInfos[i];
                    tempGoodsInfo._GoodsObj.position += tempGoodsInfo._moveDelta;
                }
            }
        }

        #region MotionPath

        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The first path bound starts the motion.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo tempPathInfo = null;
            uint myEntityID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            // This entity must appear in the path; otherwise tempPathInfo stays null and the index
            // check below throws. Its point gets two targets: the interface root position, where
            // wrapping starts, and the exit target from Call_GetTheTargetPos.
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == myEntityID)
                {
                    tempPathInfo = new AnimatorSystem.PathPointInfo
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[]
                        {
                            _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position,
                            Call_GetTheTargetPos(t_motionInfo, i)
                        }
                    };
                    break;
                }
            }
            _pathInfos.Add(tempPathInfo);
            _motionPathInfos.Add(t_motionInfo);

            // When the new path starts here, goods parked at the end of a non-hiding path move
            // onto it. Any such goods that were waiting are released and running resumes. The same
            // position in _waitReceiveGoodsQueue is removed too, so the two lists must stay
            // aligned.
            if (tempPathInfo._IndexInThePath == 0)
            {
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    int t_index = _goodsInfos[i]._IndexOfPath;
                    t_motionInfo = _motionPathInfos[t_index];
                    if (_pathInfos[t_index]._IndexInThePath ==
                        t_motionInfo._PathEntityIDs.Count - 1 &&
                        !t_motionInfo._IsHideInEnd)
                    {
                        _goodsInfos[i]._IndexOfPath = _pathInfos.Count - 1;
                        
                        for (int j = 0; j < _waitingIntoGoods.Count; j++)
                        {
                            if (_waitingIntoGoods[j] == i)
                            {
                                _isRunning = true;
                                _waitingIntoGoods.RemoveAt(j);
                                _waitReceiveGoodsQueue.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Functions

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            base.Call_IntoGoodsToTheEquipment(t_pathName, t_goods);
            // The target choice is stored on the path point and shared by every goods on that
            // path. At the path's last entity, goods head straight for the exit target with no
            // wrap; otherwise they head for the interface point first.
            MotionSimulationSystem.MotionPathInfo t_motionPath = _motionPathInfos[t_goods._IndexOfPath];
            if (_pathInfos[t_goods._IndexOfPath]._IndexInThePath == t_motionPath._PathEntityIDs.Count - 1)
            {
                _pathInfos[t_goods._IndexOfPath]._TargetPosIndex = 1;
            }
            else
            {
                _pathInfos[t_goods._IndexOfPath]._TargetPosIndex = 0;
            }
            // Starts the move phase; PlayMotion_Update runs it only while _isRunning is set.
            _animatorFunc = UpdateTheRunning_Wait;
        }

        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int i = 0;
            // Without a previous entity, goods enter at the first interface whose linked ID equals
            // GlobalData.MaxEntity. If none matches, they enter at the model position lifted to
            // the interface root's height.
            if (t_lastEntity == null)
            {
                for (; i < _adsorptionInfo._InterfaceLinkedID.Count; i++)
                {
                    if (_adsorptionInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                    {
                        return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    }
                }

                Vector3 holdTargetPos = _transformC.GetTheModelsPos();
                holdTargetPos.y = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position.y;
                return holdTargetPos;
            }
            else
            {
                // With a previous entity, the handover point is the interface linked to it, or the
                // model position if no interface matches.
                Vector3 myTargetPos = _transformC.GetTheModelsPos();
                uint lastEntityID = t_lastEntity._AdsorptionComponent.Owner.ID;
                for (; i < _adsorptionInfo._InterfaceLinkedID.Count; i++)
                {
                    if (_adsorptionInfo._InterfaceLinkedID[i] == lastEntityID)
                    {
                        myTargetPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot
                            .GetChild(i)
                            .position;
                        break;
                    }
                }

                return myTargetPos;
            }
        }

        #region Animators 动作逻辑
        protected void UpdateTheRunning_Null()
        {
        }

        protected void UpdateTheRunning_WrappingRotate()
        {
            // Turns the arm and the parts by _rotateDelta each frame until _rotateFrameNum frames
            // have run.
            if (_currRotateIndex < _rotateFrameNum)
            {
                _currRotateIndex++;
                _hanger.Rotate(Vector3.up, _rotateDelta, Space.World);
                _wrappingParts.RotateAround(_hanger.position, _hanger.up, _rotateDelta);
            }
            else
            {
                AnimatorSystem.PathPointInfo tempPathInfo = null;
                MotionSimulationSystem.MotionPathInfo tempMotionPath = null;
                // After the turn, the first goods waits in place until the next entity on its path
                // accepts it at the exit target; it then moves on toward that target.
                AnimatorSystem.GoodsInfo tempGoodsInfo = _goodsInfos[0];
                tempPathInfo = _pathInfos[tempGoodsInfo._IndexOfPath];
                tempMotionPath = _motionPathInfos[tempGoodsInfo._IndexOfPath];
                if (!_animatorSystem.Call_GetTheTargetMotion(tempMotionPath._PathEntityIDs[tempPathInfo._IndexInThePath + 1]).Call_IsCanIntoGoods(tempPathInfo._TargetPosInThePath[1],
                        tempMotionPath._PathName.Value, tempGoodsInfo._GoodsObj.name))
                {
                    return;
                }

                _animatorFunc = UpdateTheRunning_Wait;
                tempPathInfo._TargetPosIndex = 1;
            }
        }

        protected void UpdateTheRunning_Wait()
        {
            AnimatorSystem.GoodsInfo tempGoodsInfo = null;
            AnimatorSystem.PathPointInfo tempPathInfo = null;
            MotionSimulationSystem.MotionPathInfo tempMotionPath = null;

            // Walks the goods from the end so that removals keep lower indices valid.
            for (int i = _goodsInfos.Count - 1; i >= 0; i--)
            {
                tempGoodsInfo = _goodsInfos[i];
                tempPathInfo = _pathInfos[tempGoodsInfo._IndexOfPath];
                tempMotionPath = _motionPathInfos[tempGoodsInfo._IndexOfPath];

                // Overshoot test using each goods' own move step.
                if (IsCompleteTheMove(tempGoodsInfo._GoodsObj.position,
                        tempPathInfo._TargetPosInThePath[tempPathInfo._TargetPosIndex], tempGoodsInfo._moveDelta))
                {
                    if (tempPathInfo._TargetPosIndex == 1)
                    {
                        if (tempPathInfo._IndexInThePath == tempMotionPath._PathEntityIDs.Count - 1)
                        {
                            if (tempMotionPath._IsHideInEnd)
                            {
                                Singleton<PoolsManager>.Instance.PushObj(tempGoodsInfo._GoodsObj);
                                _goodsInfos.RemoveAt(i);
                            }
                            else
                            {
                                // Goods parked at a non-hiding path end stop the machine, and
                                // their index is queued for PlayMotion_Update to retry. No goods
                                // move this frame.
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                        else
                        {
                            // Before the path's end, goods go to the next entity if it accepts
                            // them. If it refuses, running stops and the index waits for a retry.
                            BaseMotion t_motion = _animatorSystem.Call_GetTheTargetMotion(
                                tempMotionPath._PathEntityIDs[tempPathInfo._IndexInThePath + 1]);
                            if (t_motion.Call_IsCanIntoGoods(tempGoodsInfo._GoodsObj.position,
                                    tempMotionPath._PathName.Value, tempGoodsInfo._GoodsObj.name))
                            {
                                t_motion.Call_IntoGoodsToTheEquipment(tempMotionPath._PathName.Value, tempGoodsInfo);
                                _goodsInfos.RemoveAt(i);
                            }
                            else
                            {
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Reaching the interface point starts a 720-degree turn lasting 720 /
                        // rotateSpeed seconds. The turn is split into whole frames at the current
                        // frame time, and the angle is spread so the frames sum to 720. For
                        // example, speed 360 and deltaTime 0.05 give 2 s, 40 frames and 18 degrees
                        // each.
                        _currRotateIndex = 0;
                        float t_f = 720;
                        _rotateDelta = t_f / rotateSpeed;
                        _rotateFrameNum = Mathf.CeilToInt(_rotateDelta / Time.deltaTime);
                        _rotateDelta = t_f / _rotateFrameNum;
                        _animatorFunc = UpdateTheRunning_WrappingRotate;
                    }
                }
            }

            // Every remaining goods advances one step, including in the frame that schedules a
            // turn.
            for (int i = 0; i < _goodsInfos.Count; i++)
            {
                tempGoodsInfo = _goodsInfos[i];
                tempGoodsInfo._GoodsObj.position += tempGoodsInfo._moveDelta;
            }
        }

        /// <summary>
        /// Works like AnimatorBase.IsCompleteTheMove but takes the goods' own step instead of a
        /// shared field. It returns true once x or z has passed the target along that step; y is
        /// ignored, and steps of 0.0001 or less are skipped.
        /// </summary>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.x -= t_pos.x;
            if (t_targetPos.x * t_moveDelta.x < 0 && Mathf.Abs(t_moveDelta.x) > 0.0001f)
            {
                return true;
            }

            t_targetPos.z -= t_pos.z;
            if (t_targetPos.z * t_moveDelta.z < 0 && Mathf.Abs(t_moveDelta.z) > 0.0001f)
            {
                return true;
            }

            return false;
        }
        #endregion
        #endregion
    }
}
