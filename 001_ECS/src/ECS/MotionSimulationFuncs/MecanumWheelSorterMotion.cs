/*
 * Simulates a Mecanum-wheel sorter that accepts goods only while empty and moves them in two
 * straight legs: first to this device's interface root, then to the path's handover point. A
 * delegate swapped between an idle method and UpdateTheRunning_Wait decides what each running
 * frame does. The running method steps goods by a fixed per-frame delta and uses IsCompleteTheMove
 * to detect arrival. When the next device refuses or a path ends unhidden, running stops and the
 * goods index is queued in _waitingIntoGoods. PlayMotion_Update then polls these entries while
 * stopped, and Call_BindTheMotionPath can reroute goods stuck at a path end.
 */
using ECS.MotionSimulationFuncs.Animators;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// 全向轮分拣机运动
    /// </summary>
    public class MecanumWheelSorterMotion : BaseMotion
    {
        // 沿传送履带移动到直线距离货物转弯的位置
        private Vector3 targetPosOfLineMove;
        // 方法委托
        private System.Action _animatorFunc;

        // 运动初始化
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Idle until goods enter. An empty _receivingPathName lets a later path removal reset the
            // driver back to idle.
            _animatorFunc = UpdateTheRunning_Null;
            _receivingPathName = "";
        }
        public override void PlayMotion_Update()
        {
            // 运行
            if (_isRunning)
            {
                // While running, all work goes through the delegate: idle, or moving goods in
                // UpdateTheRunning_Wait.
                _animatorFunc();
                return;
            }
            // 暂停
            if (_pauseRunning) return;

            AnimatorSystem.GoodsInfo goodsInfo = null;
            AnimatorSystem.PathPointInfo pathInfo = null;
            MotionSimulationSystem.MotionPathInfo motionInfo = null;
            // Releases waiting goods whose next device now accepts them; the handover itself
            // happens once the goods reach the second leg's target. Goods waiting at the end of a
            // path are never released here.
            for (int i = _waitingIntoGoods.Count - 1; i >= 0; --i)
            {
                goodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                pathInfo = _pathInfos[goodsInfo._IndexOfPath];
                motionInfo = _motionPathInfos[goodsInfo._IndexOfPath];
                if (
                    motionInfo._PathEntityIDs.Count != pathInfo._IndexInThePath + 1
                    && _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1])
                                      .Call_IsCanIntoGoods(goodsInfo._GoodsObj.position, motionInfo._PathName.Value, goodsInfo._GoodsObj.name)
                  )
                {
                    _waitingIntoGoods.RemoveAt(i);
                }
            }

            // 运动完毕了才执行设备静止的方法
            if (_pauseRunning)
                return;
            // Running resumes only once no goods are left waiting.
            if (_waitingIntoGoods.Count == 0)
                _isRunning = true;
        }
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Binding the first path also enters the motion and resets the delegate to idle.
            if (_pathInfos.Count == 0) PlayMotion_Enter();

            AnimatorSystem.PathPointInfo pathPoint = null;
            uint adsorptionEntityID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            // Finds this device's position on the path and records two targets: the interface root
            // (leg 1) and the handover point from Call_GetTheTargetPos (leg 2). The path is
            // expected to contain this device, since pathPoint is dereferenced below.
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; ++i)
            {
                if (t_motionInfo._PathEntityIDs[i] == adsorptionEntityID)
                {
                    AnimatorSystem.PathPointInfo temp = new AnimatorSystem.PathPointInfo();
                    temp._IndexInThePath = i;
                    temp._TargetPosInThePath = new Vector3[]
                    {
                    _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position,
                    Call_GetTheTargetPos(t_motionInfo, i)
                    };
                    pathPoint = temp;
                    break;
                }
            }
            _pathInfos.Add(pathPoint);
            _motionPathInfos.Add(t_motionInfo);
            // A path starting at this device can take goods stuck at the end of another, unhidden
            // path. Such goods are moved onto the new path, and if they were waiting, their entry
            // is removed and running restarts.
            if (pathPoint._IndexInThePath == 0)
            {
                for (int i = 0; i < _goodsInfos.Count; ++i)
                {
                    int indexOfPath = _goodsInfos[i]._IndexOfPath;
                    t_motionInfo = _motionPathInfos[indexOfPath];
                    if (_pathInfos[indexOfPath]._IndexInThePath == t_motionInfo._PathEntityIDs.Count - 1 && t_motionInfo._IsHideInEnd == false)
                    {
                        _goodsInfos[i]._IndexOfPath = _pathInfos.Count - 1;
                        for (int j = 0; j < _waitingIntoGoods.Count; ++j)
                        {
                            if (_waitingIntoGoods[j] == i)
                            {
                                _isRunning = true;
                                _waitingIntoGoods.RemoveAt(j);
                                // The same index j is removed from _waitReceiveGoodsQueue, which
                                // assumes it runs parallel to _waitingIntoGoods.
                                _waitReceiveGoodsQueue.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }
        }
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_RemoveTheMotionPath(t_motionInfo);
            // An empty _receivingPathName, as set in PlayMotion_Enter, puts the driver back to
            // idle after a removal.
            if ("" == _receivingPathName)
                _animatorFunc = UpdateTheRunning_Null;
        }
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            base.Call_IntoGoodsToTheEquipment(t_pathName, t_goods);
            AnimatorSystem.PathPointInfo pathInfo = _pathInfos[t_goods._IndexOfPath];
            // tempInfo refers to the same path info object, so resetting _TargetPosIndex to 0
            // restarts leg 1 for that path.
            AnimatorSystem.PathPointInfo tempInfo = pathInfo;
            tempInfo._TargetPosIndex = 0;
            targetPosOfLineMove = pathInfo._TargetPosInThePath[0];
            t_goods._moveDir = (targetPosOfLineMove - t_goods._GoodsObj.position).normalized;
            // The step is fixed from the frame time at entry. For example, speed 2 and deltaTime
            // 0.02 give 0.04 per frame for the rest of the leg.
            t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);
            _animatorFunc = UpdateTheRunning_Wait;
        }
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Accepts only when no goods are on the device; the position and names are ignored.
            return _goodsInfos.Count == 0;
        }
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            Vector3 targetPos;
            int i = 0;

            // 第一次添加
            if (t_lastEntity == null)
            {
                i = 0;
                for (; i < _adsorptionInfo._InterfaceLinkedID.Count; ++i)
                {
                    if (_adsorptionInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                    {
                        return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    }
                }
                targetPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
                return targetPos;
            }

            targetPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
            i = 0;
            // Otherwise the handover is at the upstream interface that links to this device,
            // falling back to this device's interface root.
            for (; i < t_lastEntity._InterfaceLinkedID.Count; ++i)
            {
                if (t_lastEntity._InterfaceLinkedID[i] == _EntityID)
                {
                    targetPos = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    break;
                }
            }

            return targetPos;
        }
        /// <summary>
        /// 运动空方法
        /// </summary>
        protected void UpdateTheRunning_Null() { }
        /// <summary>
        /// 更新运行中
        /// </summary>
        protected void UpdateTheRunning_Wait()
        {
            AnimatorSystem.GoodsInfo goodsInfo = null;
            AnimatorSystem.PathPointInfo pathInfo = null;
            MotionSimulationSystem.MotionPathInfo motionInfo = null;
            // Checks arrivals from the last goods item to the first, so RemoveAt(i) does not
            // disturb items still to be checked.
            for (int i = _goodsInfos.Count - 1; i >= 0; --i)
            {
                goodsInfo = _goodsInfos[i];
                pathInfo = _pathInfos[goodsInfo._IndexOfPath];
                motionInfo = _motionPathInfos[goodsInfo._IndexOfPath];
                if (IsCompleteTheMove(goodsInfo._GoodsObj.position, targetPosOfLineMove, goodsInfo._moveDelta))
                {
                    // 货物已经移动到目标点
                    if (pathInfo._TargetPosIndex == 1)
                    {
                        // At the end of leg 2 the goods go to the next device, whose acceptance
                        // was already confirmed, and the sorter becomes idle.
                        _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1])
                                       .Call_IntoGoodsToTheEquipment(motionInfo._PathName.Value, goodsInfo);
                        _goodsInfos.RemoveAt(i);

                        _animatorFunc = UpdateTheRunning_Null;
                    }
                    // 不移动到目标点
                    else
                    {
                        // 运动到路径的最后了，永久销毁货物或者暂作隐藏
                        if (pathInfo._IndexInThePath == motionInfo._PathEntityIDs.Count - 1)
                        {
                            if (motionInfo._IsHideInEnd)
                            {
                                PoolsManager.Instance.PushObj(goodsInfo._GoodsObj);
                                _goodsInfos.RemoveAt(i);
                            }
                            else
                            {
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                        else
                        {
                            // 取得下一个设备
                            BaseMotion import = _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1]);
                            // Switches to leg 2 toward the handover point and recomputes the
                            // direction and per-frame step.
                            targetPosOfLineMove = pathInfo._TargetPosInThePath[1];
                            Vector3 moveDir = (targetPosOfLineMove - goodsInfo._GoodsObj.position).normalized;
                            // A turn within 10 degrees of a right angle flips _goodsDir between 0
                            // and 1, so the size axis used along the motion follows the rotation.
                            // For example, 88 degrees flips it and 45 does not.
                            if (Mathf.Abs(Vector3.Angle(moveDir, goodsInfo._moveDir) - 90) < 10)
                            {
                                goodsInfo._goodsDir = (byte)(goodsInfo._goodsDir > 0 ? 0 : 1);
                            }
                            goodsInfo._moveDir = moveDir;
                            goodsInfo._moveDelta = goodsInfo._moveDir * (_moveSpeed * Time.deltaTime);
                            pathInfo._TargetPosIndex = 1;
                            // If the next device refuses, the goods wait at the leg 1 point and
                            // PlayMotion_Update polls again.
                            if (!import.Call_IsCanIntoGoods(targetPosOfLineMove, motionInfo._PathName.Value, motionInfo._GoodsName))
                            {
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                    }
                }
            }

            // 对于每个存在的货物，只要设备还在运行，货物持续沿着配置的方向进行运动即可
            for (int i = 0; i < _goodsInfos.Count; ++i)
            {
                goodsInfo = _goodsInfos[i];
                goodsInfo._GoodsObj.position += goodsInfo._moveDelta;
            }
        }
        /// <summary>
        /// 判断货物是否已经移动到指定点
        /// </summary>
        /// <param name="t_pos">货物当前坐标</param>
        /// <param name="t_targetPos">目标地点</param>
        /// <param name="t_moveDelta">每帧移动量</param>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            // Checks X then Z; Y is ignored. An axis counts as arrived when the remaining distance
            // has the opposite sign to the step, or is zero, and that axis's step exceeds 0.001.
            // For example, target x 5, position 5.02 and step 0.05 give true.
            t_targetPos.x -= t_pos.x;
            if (t_targetPos.x * t_moveDelta.x <= 0 && Mathf.Abs(t_moveDelta.x) > 0.001f)
                return true;
            t_targetPos.z -= t_pos.z;
            if (t_targetPos.z * t_moveDelta.z <= 0 && Mathf.Abs(t_moveDelta.z) > 0.001f)
                return true;

            return false;
        }
    }
}
