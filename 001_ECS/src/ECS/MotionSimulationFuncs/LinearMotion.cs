/*
 * Moves goods objects in straight-line steps across one piece of conveyor equipment and hands them
 * on to the next equipment on each goods item's motion path. Call_IntoGoodsToTheEquipment takes
 * goods in from the previous equipment. It picks the path and sets the stop point (_TargetPosIndex
 * 0 or 1 into _TargetPosInThePath), then appends the goods to _goodsInfos with a fixed per-frame
 * step. Each frame, PlayMotion_Update either advances all goods through UpdateTheRunning_Wait
 * while _isRunning is true, or retries the goods whose _goodsInfos indices are parked in
 * _waitingIntoGoods. Every handover asks the target's Call_IsCanIntoGoods first and only then
 * calls its Call_IntoGoodsToTheEquipment, so a blocked target stops every goods item on this
 * equipment.
 */
using UnityEngine;
using UnityEngine.Pool;
using static ECS.MotionSimulationSystem;

namespace ECS.MotionSimulationFuncs
{
	/// <summary>
	/// Keeps a round-robin cursor over motion paths in _lastSwitchPathIndex, where -1 means no
	/// switch yet. It also keeps t_IsPalletizing, which is reset and possibly set by every call to
	/// Call_IntoGoodsToTheEquipment and read by UpdateTheRunning_Wait and
	/// Call_SetThisEquipmentToRunning.
	/// </summary>
	public class LinearMotion : BaseMotion
	{
        //最近一次切换的路径的下标
        private int _lastSwitchPathIndex;

        //是否码垛
        private bool t_IsPalletizing = false;
        /// <summary>
        /// 逻辑- 核心逻辑（运行时）
        /// </summary>
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Resetting the cursor makes the first path switch of a new run take the lowest
            // eligible path instead of rotating on from the previous run.
            _lastSwitchPathIndex = -1;
        }
        public override void PlayMotion_Update()
        {
            if (_isRunning == true)
            {
                // While running, goods advance toward their targets; the else branch only retries
                // the parked goods and restarts movement.
                UpdateTheRunning_Wait();
            }
            else
            {
                if (_pauseRunning == true)
                {
                    return;
                }

                AnimatorSystem.GoodsInfo t_goodsInfo = null;
                AnimatorSystem.PathPointInfo t_pathPointInfo = null;
                MotionSimulationSystem.MotionPathInfo t_motionPathInfo = null;

                // Walks the parked indices from the end so that entries removed at position i do
                // not shift entries still to be visited.
                for (int i = _waitingIntoGoods.Count - 1; i >= 0; --i)
                {
                    t_goodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                    t_pathPointInfo = _pathInfos[t_goodsInfo._IndexOfPath];
                    t_motionPathInfo = _motionPathInfos[t_goodsInfo._IndexOfPath];

                    // The goods sit on the last equipment of their path; when the path does not
                    // hide goods at its end, nothing happens and the entry stays parked, which
                    // keeps _isRunning false.
                    if (t_motionPathInfo._PathEntityIDs.Count == t_pathPointInfo._IndexInThePath + 1)
                    {
                        if (t_motionPathInfo._IsHideInEnd == true)
                        {
                            PoolsManager.Instance.PushObj(t_goodsInfo._GoodsObj);
                            // RemoveAt shifts every later goods item down by one, so the parked
                            // indices are fixed up. For example, parked [4,2] while handling 2
                            // gives [3]: 4 is decremented and 2 is dropped.
                            _goodsInfos.RemoveAt(_waitingIntoGoods[i]);
                            int t_removedIndex = _waitingIntoGoods[i];
                            for (int j = _waitingIntoGoods.Count - 1; j >= 0; --j)
                            {
                                if (_waitingIntoGoods[j] > t_removedIndex)
                                {
                                    _waitingIntoGoods[j]--;
                                }
                                else if (_waitingIntoGoods[j] == t_removedIndex)
                                {
                                    _waitingIntoGoods.RemoveAt(j);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The next equipment is the path entity one position after this
                        // equipment's place in the path.
                        BaseMotion t_targetMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[t_pathPointInfo._IndexInThePath + 1]);
                        if (t_targetMotion.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value, t_goodsInfo._GoodsObj.name) == true)
                        {
                            t_targetMotion.Call_IntoGoodsToTheEquipment(t_motionPathInfo._PathName.Value, t_goodsInfo);
                            // Clears _receivingPathName once goods on the path it names have been handed on.
                            if (_receivingPathName == t_motionPathInfo._PathName.Value)
                            {
                                _receivingPathName = "";
                            }
                            // The same index fix-up as above, done after a successful handover
                            // rather than after pooling.
                            _goodsInfos.RemoveAt(_waitingIntoGoods[i]);
                            int t_removedIndex = _waitingIntoGoods[i];
                            for (int j = _waitingIntoGoods.Count - 1; j >= 0; --j)
                            {
                                if (_waitingIntoGoods[j] > t_removedIndex)
                                {
                                    _waitingIntoGoods[j]--;
                                }
                                else if (_waitingIntoGoods[j] == t_removedIndex)
                                {
                                    _waitingIntoGoods.RemoveAt(j);
                                }
                            }

                        }
                    }
                }

                // _pauseRunning is read again after the handover pass; if it is set, the goods do
                // not move this frame and _isRunning stays false.
                if (_pauseRunning == true)
                {
                    return;
                }

                // Movement resumes only once every parked goods item has been handed on or pooled,
                // and the first step is taken in this same frame.
                if (_waitingIntoGoods.Count == 0)
                {
                    _isRunning = true;
                    for (int i = 0; i < _goodsInfos.Count; ++i)
                    {
                        t_goodsInfo = _goodsInfos[i];
                        t_goodsInfo._GoodsObj.position += t_goodsInfo._moveDelta;
                    }
                }
            }
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // If the path name is unknown, the goods are not added to _goodsInfos, but the receive
            // queue below is still updated.
            int t_pathIndex = 0;
            t_IsPalletizing = false;
            if (GetTheMotionPathIndex(t_pathName, ref t_pathIndex) == true)
            {
                // The direction points from the goods' current position to the path's end point
                // (_TargetPosInThePath[1]).
                t_goods._moveDir = _pathInfos[t_pathIndex]._TargetPosInThePath[1] - t_goods._GoodsObj.position;
                // A Manhattan length under 0.001 means the goods already sit on the end point;
                // normalizing would give a zero vector, so the model's forward axis is used
                // instead.
                if (Mathf.Abs(t_goods._moveDir.x) + Mathf.Abs(t_goods._moveDir.y) + Mathf.Abs(t_goods._moveDir.z) < 0.001f)
                {
                    t_goods._moveDir = _transformC.Owner.ModelTrans.forward;
                }
                else
                {
                    t_goods._moveDir.Normalize();
                }
                // The step is fixed once on entry from this frame's deltaTime. For example, with
                // speed 2 and deltaTime 0.02 each Update moves the goods by 0.04 units.
                t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);
                MotionSimulationSystem.MotionPathInfo t_nowMotionPathInfo = _motionPathInfos[t_pathIndex];
                // This equipment is the last one on the goods' path.
                if (_pathInfos[t_pathIndex]._IndexInThePath == t_nowMotionPathInfo._PathEntityIDs.Count - 1)
                {
                    if (t_nowMotionPathInfo._IsHideInEnd == true)
                    {
                        _pathInfos[t_pathIndex]._TargetPosIndex = 1;
                    }
                    else
                    {
                        bool t_isNeedSwitchPath = true;
                        string t_goodsName = t_goods._GoodsObj.name;
                        // Goods carrying one of the three listed pallet names first look for a
                        // palletizing end point instead of switching path.
                        if (t_goodsName == "木托盘" || t_goodsName == "塑料托盘" || t_goodsName == "钢托盘")
                        {
                            AnimatorSystem.PathPointInfo t_pathPointInfo = _pathInfos[t_pathIndex];
                            t_pathPointInfo._TargetPosIndex = 1;
                            int t_otherPathIndex = 0;
                            for (; t_otherPathIndex < _motionPathInfos.Count; ++t_otherPathIndex)
                            {
                                if (t_otherPathIndex == t_pathIndex)
                                {
                                    continue;
                                }
                                MotionSimulationSystem.MotionPathInfo t_otherMotionPathInfo = _motionPathInfos[t_otherPathIndex];
                                AnimatorSystem.PathPointInfo t_otherPathPointInfo = _pathInfos[t_otherPathIndex];
                                // Only paths on which this equipment has a predecessor are
                                // checked; that predecessor is looked up by entity id.
                                if (t_otherPathPointInfo._IndexInThePath != 0)
                                {
                                    //获取路线中上一台设备
                                    uint t_lastEntityID = t_otherMotionPathInfo._PathEntityIDs[t_otherPathPointInfo._IndexInThePath - 1];
                                    TransformComponent t_lastTransform = null;
                                    _interactionsSystem.Entities.TryGetValue(t_lastEntityID, out t_lastTransform);
                                    // The first other path whose predecessor has ModelTableID "61"
                                    // moves this path's end point and marks the goods as
                                    // palletizing.
                                    if (t_lastTransform.Owner.ModelTableID == "61")
                                    {
                                        Transform t_interface = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(0);
                                        // The end point is set half a goods length, measured along
                                        // _goodsDir, back from the first interface child along its
                                        // forward axis. For example, a size of 1.2 puts it 0.6
                                        // units behind the interface.
                                        t_pathPointInfo._TargetPosInThePath[1] = t_interface.position - t_interface.forward * (t_goods._size[(int)t_goods._goodsDir] * 0.5f);
                                        t_IsPalletizing = true;
                                        break;
                                    }
                                }
                            }
                            // A switch is needed only if the loop ran out without a match. Goods
                            // not matching the pallet names always switch.
                            t_isNeedSwitchPath = t_otherPathIndex == _motionPathInfos.Count;
                        }

                        if (t_isNeedSwitchPath == true)
                        {
                            // Round-robin over the paths that do not end at this equipment. The
                            // path after _lastSwitchPathIndex is chosen, and t_pauseIndex keeps a
                            // fallback for when none follows.
                            int t_nextEquipmentIndex = 0;
                            bool t_isRightIndex = false;
                            int t_pauseIndex = -1;
                            for (; t_nextEquipmentIndex < _motionPathInfos.Count; ++t_nextEquipmentIndex)
                            {
                                t_nowMotionPathInfo = _motionPathInfos[t_nextEquipmentIndex];
                                // A path whose last entity is this equipment cannot carry the
                                // goods any further, so it is skipped.
                                if (t_nowMotionPathInfo._PathEntityIDs[t_nowMotionPathInfo._PathEntityIDs.Count - 1] != _transformC.Owner.ID)
                                {
                                    if (_lastSwitchPathIndex == -1)
                                    {
                                        t_pathIndex = t_nextEquipmentIndex;
                                        _lastSwitchPathIndex = t_nextEquipmentIndex;
                                        break;
                                    }
                                    else if (t_nextEquipmentIndex == _lastSwitchPathIndex)
                                    {
                                        t_isRightIndex = true;
                                        if (t_pauseIndex < 0)
                                        {
                                            t_pauseIndex = t_nextEquipmentIndex;
                                        }
                                    }
                                    else
                                    {
                                        if (t_isRightIndex == true)
                                        {
                                            t_pathIndex = t_nextEquipmentIndex;
                                            _lastSwitchPathIndex = t_nextEquipmentIndex;
                                            break;
                                        }
                                        else if (t_pauseIndex < 0)
                                        {
                                            // t_pauseIndex records the first eligible path. With
                                            // eligible paths 0, 2 and 3 and a cursor of 2, it
                                            // becomes 0, index 2 sets t_isRightIndex, and path 3
                                            // is chosen.
                                            t_pauseIndex = t_nextEquipmentIndex;
                                        }
                                    }
                                }
                            }

                            // No path followed the cursor, so the choice wraps to the first
                            // eligible path. With a cursor of 3 in the example above, that is path
                            // 0. If there is no eligible path at all, t_pathIndex keeps the
                            // received path.
                            if (t_nextEquipmentIndex == _motionPathInfos.Count)
                            {
                                if (t_pauseIndex >= 0)
                                {
                                    _lastSwitchPathIndex = t_pauseIndex;
                                    t_pathIndex = t_pauseIndex;
                                }
                            }

                            // A path chosen by break stops first at _TargetPosInThePath[0]; a
                            // wrapped or unchanged choice heads straight to the end point.
                            if (t_nextEquipmentIndex < _motionPathInfos.Count)
                            {
                                _pathInfos[t_pathIndex]._TargetPosIndex = 0;
                            }
                            else
                            {
                                _pathInfos[t_pathIndex]._TargetPosIndex = 1;
                            }
                        }
                    }
                }
                else
                {
                    //获取下一台设备
                    AnimatorSystem.PathPointInfo t_pathPointInfo = _pathInfos[t_pathIndex];
                    // Not the last equipment: the next entity on the path decides whether the
                    // goods stop short at point 0.
                    uint t_entity = t_nowMotionPathInfo._PathEntityIDs[t_pathPointInfo._IndexInThePath + 1];
                    int i = 0;
                    // Only the first InterfaceNum entries of _InterfaceLinkedID are this
                    // equipment's own interfaces.
                    for (; i < _adsorptionInfo._AdsorptionComponent.InterfaceNum; ++i)
                    {
                        if (_adsorptionInfo._InterfaceLinkedID[i] == t_entity)
                        {
                            t_pathPointInfo._TargetPosIndex = 0;
                            // Point 0 is set half a goods length plus 0.1 back from the end point.
                            // For example, end (10,0,0), direction (1,0,0) and size 1.2 give
                            // (9.3,0,0).
                            t_pathPointInfo._TargetPosInThePath[0] = t_pathPointInfo._TargetPosInThePath[1] - t_goods._moveDir * (t_goods._size[(int)t_goods._goodsDir] * 0.5f + 0.1f);
                            break;
                        }
                    }
                    // No own interface leads to the next entity, so the goods run straight to the
                    // end point.
                    if (i == _adsorptionInfo._AdsorptionComponent.InterfaceNum)
                    {
                        t_pathPointInfo._TargetPosIndex = 1;
                    }
                    else
                    {
                        AdsorptionSystem.AdsorptionInfo t_otherInfo = null;
                        // The link must also exist in the other direction. If the next entity's
                        // own interfaces do not link back to this equipment, the target falls back
                        // to 1, while point 0 keeps the value just written.
                        if (_adsorptionSystem.entitys.TryGetValue(t_entity, out t_otherInfo) == true)
                        {
                            for (i = 0; i < t_otherInfo._AdsorptionComponent.InterfaceNum; ++i)
                            {
                                if (t_otherInfo._InterfaceLinkedID[i] == _EntityID)
                                {
                                    break;
                                }
                            }
                            if (i == t_otherInfo._AdsorptionComponent.InterfaceNum)
                            {
                                t_pathPointInfo._TargetPosIndex = 1;
                            }
                        }
                    }
                }

                // _IndexOfPath may now name a switched path, so later lookups use that path's next
                // entity.
                t_goods._IndexOfPath = t_pathIndex;
                _goodsInfos.Add(t_goods);
            }

            // Only the first queue entry with this path name is removed. _receivingPathName then becomes the new
            // head of the queue; when the queue is empty, _receivingPathName keeps its value.
            for (int i = 0; i < _waitReceiveGoodsQueue.Count; ++i)
            {
                if (_waitReceiveGoodsQueue[i] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    if (_waitReceiveGoodsQueue.Count > 0)
                    {
                        _receivingPathName = _waitReceiveGoodsQueue[0];
                    }
                    break;
                }
            }
        }

        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Both the base check and the check of linked equipment must accept; the second runs
            // only when the first passes.
            return base.Call_IsCanIntoGoods(t_targetPos, t_pathName, t_goodsName) && CheckTheMatchEquipmentIsCanRecGoods(t_targetPos, t_pathName, t_goodsName);
        }

        public override void Call_SetThisEquipmentToRunning(string t_pathName)
        {
            int t_pathIndex = 0;
            // For palletizing goods the path comes from the given name. Otherwise it is the first
            // path whose first point id is this entity; if none matches, t_pathIndex ends equal to
            // the path count.
            if (t_IsPalletizing == true)
            {
                GetTheMotionPathIndex(t_pathName, ref t_pathIndex);
                base.Call_SetThisEquipmentToRunning(t_pathName);
            }
            else
            {
                for (t_pathIndex = 0; t_pathIndex < _motionPathInfos.Count; ++t_pathIndex)
                {
                    if (_motionPathInfos[t_pathIndex]._PathPointIDs[0] == _EntityID)
                    {
                        break;
                    }
                }
            }

            // Only the first goods item is prepared, so _goodsInfos must hold at least one entry
            // here.
            AnimatorSystem.GoodsInfo t_goodsInfo = _goodsInfos[0];
            if (t_pathIndex == _motionPathInfos.Count)
            {
                // No path starts at this equipment, so the goods are returned to the pool instead
                // of moving.
                PoolsManager.Instance.PushObj(t_goodsInfo._GoodsObj);
                _goodsInfos.RemoveAt(0);
                return;
            }

            t_goodsInfo._IndexOfPath = t_pathIndex;
            // The same direction and zero-length fallback as in Call_IntoGoodsToTheEquipment, with
            // the step again fixed from the current deltaTime.
            t_goodsInfo._moveDir = _pathInfos[t_pathIndex]._TargetPosInThePath[1] - t_goodsInfo._GoodsObj.position;
            if (Mathf.Abs(t_goodsInfo._moveDir.x) + Mathf.Abs(t_goodsInfo._moveDir.y) + Mathf.Abs(t_goodsInfo._moveDir.z) < 0.001f)
            {
                t_goodsInfo._moveDir = _transformC.Owner.ModelTrans.forward;
            }
            else
            {
                t_goodsInfo._moveDir.Normalize();
            }
            t_goodsInfo._moveDelta = t_goodsInfo._moveDir * (_moveSpeed * Time.deltaTime);
            // Target 0 makes UpdateTheRunning_Wait check the next equipment before the goods go on
            // to the end point.
            _pathInfos[t_pathIndex]._TargetPosIndex = 0;
        }


        /// <summary>
        /// 获取上交的物品的起始位置
        /// </summary>
        /// <param name="t_lastEntity"></param>
        /// <returns></returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int i = 0;
            // With no previous equipment, the first interface whose link equals
            // GlobalData.MaxEntity gives the start position. Without one, the model position is
            // used, lifted to the interface root's height.
            if (t_lastEntity == null)
            {
                for (i = 0; i < _adsorptionInfo._InterfaceLinkedID.Count; ++i)
                {
                    if (_adsorptionInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                    {
                        return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    }
                }
				Vector3 t_returnPos = _transformC.GetTheModelsPos();
				t_returnPos.y = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position.y;
                return t_returnPos;
            }
            else
            {
				Vector3 t_returnPos = _transformC.GetTheModelsPos();
				uint t_lastEntityID = t_lastEntity._AdsorptionComponent.Owner.ID;
                for (i = 0; i < _adsorptionInfo._InterfaceLinkedID.Count; ++i)
                {
                    // Entries at or beyond InterfaceNum are not own interfaces. In that case the
                    // previous equipment's own interface linked back to this one is used, or its
                    // model position at this root's height.
                    if (_adsorptionInfo._InterfaceLinkedID[i] == t_lastEntityID)
                    {
                        if (i < _adsorptionInfo._AdsorptionComponent.InterfaceNum)
                        {
                            t_returnPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                            break;
                        }
                        else
                        {
                            for (i = 0; i < t_lastEntity._InterfaceLinkedID.Count; ++i)
                            {
                                if (t_lastEntity._InterfaceLinkedID[i] == _EntityID)
                                {
                                    if (i < t_lastEntity._AdsorptionComponent.InterfaceNum)
                                    {
                                        t_returnPos = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                                        break;
                                    }
                                    else
                                    {
                                        t_returnPos = t_lastEntity._AdsorptionComponent.Owner.ModelTrans.position;
                                        t_returnPos.y = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position.y;
                                        break;
                                    }
                                }
                            }
                            // Leaves the outer loop right after the reverse lookup, whether or not
                            // that lookup found an interface.
                            break;
                        }
                    }
                }
                // If no link to the previous equipment was found, the model position is used at
                // the interface root's height.
                if (i == _adsorptionInfo._InterfaceLinkedID.Count)
                {
                    t_returnPos.y = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position.y;
                }
                return t_returnPos;
            }
        }


        /// <summary>
        /// 切换上交下一个位置的运行
        /// </summary>
        protected void UpdateTheRunning_Immediate()
        {
            AnimatorSystem.GoodsInfo t_goodsInfo = null;
            AnimatorSystem.PathPointInfo t_pathPointInfo = null;
            MotionSimulationSystem.MotionPathInfo t_motionPathInfo = null;

            // Goods are visited from the end so RemoveAt(i) leaves the unvisited lower indices
            // valid.
            for (int i = _goodsInfos.Count - 1; i >= 0; --i)
            {
                t_goodsInfo = _goodsInfos[i];
                t_pathPointInfo = _pathInfos[t_goodsInfo._IndexOfPath];
                t_motionPathInfo = _motionPathInfos[t_goodsInfo._IndexOfPath];
                // This variant always aims at point 0 and snaps the goods onto it on arrival.
                if (IsCompleteTheMove(
                    t_goodsInfo._GoodsObj.position, 
                    t_pathPointInfo._TargetPosInThePath[0], 
                    t_goodsInfo._moveDelta) == true)
                {
                    t_goodsInfo._GoodsObj.position = t_pathPointInfo._TargetPosInThePath[0];
                    //决定是否销毁资源
                    if (t_pathPointInfo._IndexInThePath == t_motionPathInfo._PathEntityIDs.Count - 1)
                    {
                        if (t_motionPathInfo._IsHideInEnd == true)
                        {
                            PoolsManager.Instance.PushObj(t_goodsInfo._GoodsObj);
                            _goodsInfos.RemoveAt(i);
                            // Keeps parked indices aligned with _goodsInfos after the removal.
                            ShiftWaitingIndicesAbove(i);
                        }
                        else
                        {
                            _isRunning = false;
                            // Unlike UpdateTheRunning_Wait, this loop keeps going after a stop, so
                            // several goods can be parked in one pass.
                            _waitingIntoGoods.Add(i);
                        }
                    }
                    else
                    {
                        BaseMotion t_targetMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[t_pathPointInfo._IndexInThePath + 1]);
                        if (t_targetMotion.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value, t_goodsInfo._GoodsObj.name) == true)
                        {
                            t_targetMotion.Call_IntoGoodsToTheEquipment(t_motionPathInfo._PathName.Value, t_goodsInfo);
                            _goodsInfos.RemoveAt(i);
                            ShiftWaitingIndicesAbove(i);
                        }
                        else
                        {
                            _isRunning = false;
                            _waitingIntoGoods.Add(i);
                        }
                    }
                }
            }

            // Goods move only if nothing stopped during this pass.
            if (_isRunning == true)
            {
                for (int i = 0; i < _goodsInfos.Count; ++i)
                {
                    t_goodsInfo = _goodsInfos[i];
                    t_goodsInfo._GoodsObj.position += t_goodsInfo._moveDelta;
                }
            }
        }

        /// <summary>
        /// RemoveAt in _goodsInfos moves later items down by one, so larger parked indices drop by
        /// one. For example, parked [3,5] after removing 4 becomes [3,4].
        /// </summary>
        private void ShiftWaitingIndicesAbove(int t_removedIndex)
        {
            for (int j = 0; j < _waitingIntoGoods.Count; ++j)
            {
                if (_waitingIntoGoods[j] > t_removedIndex)
                {
                    _waitingIntoGoods[j]--;
                }
            }
        }

        protected void UpdateTheRunning_Wait()
        {
            AnimatorSystem.GoodsInfo t_goodsInfo = null;
            AnimatorSystem.PathPointInfo t_pathPointInfo = null;
            MotionSimulationSystem.MotionPathInfo t_motionPathInfo = null;

            // Goods are visited from the end so RemoveAt(i) keeps the lower, unvisited indices
            // valid.
            for (int i = _goodsInfos.Count - 1; i >= 0; --i)
            {
                t_goodsInfo = _goodsInfos[i];
                t_pathPointInfo = _pathInfos[t_goodsInfo._IndexOfPath];
                t_motionPathInfo = _motionPathInfos[t_goodsInfo._IndexOfPath];
                // The current target depends on _TargetPosIndex, and arrival is tested on the x
                // and z axes only, with no snapping.
                if (IsCompleteTheMove(
                    t_goodsInfo._GoodsObj.position, 
                    t_pathPointInfo._TargetPosInThePath[t_pathPointInfo._TargetPosIndex], 
                    t_goodsInfo._moveDelta) == true)
                {
                    if (t_pathPointInfo._TargetPosIndex == 1)
                    {
                        //决定是否销毁资源
                        if (t_pathPointInfo._IndexInThePath == t_motionPathInfo._PathEntityIDs.Count - 1)
                        {
                            // Goods hidden at the end of their path return to the pool and leave
                            // _goodsInfos.
                            if (t_motionPathInfo._IsHideInEnd == true)
                            {
                                PoolsManager.Instance.PushObj(t_goodsInfo._GoodsObj);
                                _goodsInfos.RemoveAt(i);
                            }
                            else
                            {
                                // Palletizing goods pause the equipment instead of parking the
                                // goods.
                                if (t_IsPalletizing == true)
                                {
                                    Call_SetThisEquipmentToPause();
                                    return;
                                }
                                // Parking one goods item and returning skips the move loop, so
                                // every goods item here holds still this frame.
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                        else
                        {
                            // The next equipment on the path is asked at the goods' current
                            // position; a yes hands the goods over and removes them here.
                            BaseMotion t_targetMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[t_pathPointInfo._IndexInThePath + 1]);
                            if (t_targetMotion.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value, t_goodsInfo._GoodsObj.name) == true)
                            {
                                t_targetMotion.Call_IntoGoodsToTheEquipment(t_motionPathInfo._PathName.Value, t_goodsInfo);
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
                        // At point 0 the next equipment is asked about the end point. A yes moves
                        // the goods on to point 1; a no returns while _isRunning stays true, so
                        // the question is asked again next frame.
                        if (_animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[t_pathPointInfo._IndexInThePath + 1]).Call_IsCanIntoGoods(
                            t_pathPointInfo._TargetPosInThePath[1], t_motionPathInfo._PathName.Value, t_goodsInfo._GoodsObj.name) == true)
                        {
                            t_pathPointInfo._TargetPosIndex = 1;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
            // Reached only when no goods stopped, so every goods item advances by its own fixed
            // step.
            for (int i = 0; i < _goodsInfos.Count; ++i)
            {
                t_goodsInfo = _goodsInfos[i];
                t_goodsInfo._GoodsObj.position += t_goodsInfo._moveDelta;
            }
        }

        /// <summary>
        /// 检测配对的设备是否能接受货物
        /// </summary>
        /// <param name="t_targetPos"></param>
        /// <param name="t_pathName"></param>
        /// <param name="t_goodsName"></param>
        /// <returns></returns>
        private bool CheckTheMatchEquipmentIsCanRecGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            BaseMotion t_targetMotion = null;
            uint t_entityID = 0;
            // Only link slots from InterfaceNum onward are scanned, that is, entries beyond this
            // equipment's own interfaces, and only those whose entity has a motion.
            for (int i = _adsorptionInfo._AdsorptionComponent.InterfaceNum; i < _adsorptionInfo._InterfaceLinkedID.Count; ++i)
            {
                t_entityID = _adsorptionInfo._InterfaceLinkedID[i];
                if (_animatorSystem.MotionOfEntities.TryGetValue(t_entityID, out t_targetMotion) == true)
                {
                    int t_pathIndex = 0;
                    // The return value is ignored; if the name is unknown, t_pathIndex stays 0.
                    GetTheMotionPathIndex(t_pathName, ref t_pathIndex);
                    //但路线上有设备运行上交物体，信号返回 false
                    if (t_targetMotion.Call_IsHadGoodsInTheEntity() == true)
                    {
                        //获得运输路线中，当前设备的下标
                        int t_equipmentIndex = _pathInfos[t_pathIndex]._IndexInThePath;
                        // A linked equipment that holds goods blocks the transfer unless it is the
                        // previous equipment on the path, or unless this equipment is first on the
                        // path.
                        if (t_equipmentIndex != 0)
                        {
                            //通过下标，获得路线中上一个设备的实体id
                            --t_equipmentIndex;
                            if (_motionPathInfos[t_pathIndex]._PathEntityIDs[t_equipmentIndex] != t_entityID)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        //获取上交物体的设备
                        AnimatorSystem.PathPointInfo t_pathPointInfo = null;
                        MotionSimulationSystem.MotionPathInfo t_motionPathInfo = null;
                        t_pathPointInfo = _pathInfos[t_pathIndex];
                        t_motionPathInfo = _motionPathInfos[t_pathIndex];
                        //获得运输路线中，当前设备的下标
                        int t_equipmentIndex = t_pathPointInfo._IndexInThePath;
                        // An empty linked equipment matters only if it is the next one on the
                        // path; its own Call_IsCanIntoGoods answer is then returned directly.
                        if (t_equipmentIndex < t_motionPathInfo._PathEntityIDs.Count - 1)
                        {
                            //通过下标，获得路线中下一个设备的实体id
                            uint t_nextEntityID = t_motionPathInfo._PathEntityIDs[t_equipmentIndex + 1];
                            BaseMotion t_nextMotion = _animatorSystem.Call_GetTheTargetMotion(t_nextEntityID);
                            if (t_nextEntityID == t_entityID)
                            {
                                return t_nextMotion.Call_IsCanIntoGoods(t_targetPos, t_pathName, t_goodsName);
                            }
                        }
                    }
                }
            }
            // No linked equipment objected.
            return true;
        }


		/// <summary>
		/// Arrival means the goods have passed the target: the remaining offset on x or z has the
		/// opposite sign to the step. For example, x 9.35, target 9.3 and step 0.04 give -0.05 ×
		/// 0.04 &lt; 0. An exact hit gives 0, which is not yet arrival.
		/// </summary>
		private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
		{
			t_targetPos.x -= t_pos.x;
			// An axis whose step is 0.0001 or smaller is ignored, so a goods item moving only
			// along z is not judged on x.
			if (t_targetPos.x * t_moveDelta.x < 0f && Mathf.Abs(t_moveDelta.x) > 0.0001f)
			{
				return true;
			}
			t_targetPos.z -= t_pos.z;
			if (t_targetPos.z * t_moveDelta.z < 0f && Mathf.Abs(t_moveDelta.z) > 0.0001f)
			{
				return true;
			}
			return false;
		}

		private bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
		{
			// The same passed-the-target test on y, with no threshold; a zero y step makes the
			// product 0, so it never reports arrival.
			t_targetPos.y -= t_pos.y;
			if (t_targetPos.y * t_moveDelta.y < 0f)
			{
				return true;
			}
			return false;
		}
	}
}
