/*
 * Turns a loading platform on a conveyor path: goods are received, carried to the platform's
 * InterfaceRoot point, turned with the platform and moved on toward the next device. The per-frame
 * work is chosen by swapping _animatorFunc between an idle step, a fixed-frame rotation step and a
 * move step, and PlayMotion_Update runs it only while _isRunning is set. Call_IsCanIntoGoods turns
 * the platform toward an incoming item and reserves it for one path through _receivingPathName and
 * _isReceiving; Call_IntoGoodsToTheEquipment then starts the move. Goods that cannot be handed on
 * stop the device and are listed in _waitingIntoGoods, which PlayMotion_Update polls until all are
 * accepted.
 */
using DG.Tweening.Core.Easing;
using ECS;
using Newtonsoft.Json;
using System;
using System.CodeDom;
using UnityEngine;
using UniRx;

namespace ECS.MotionSimulationFuncs
{
    using static AnimatorSystem;
    using static MotionSimulationSystem;

    /// <summary>
    /// _waitingIntoGoods holds indices into _goodsInfos, so any removal from _goodsInfos must shift
    /// or drop the matching indices, as the hide-at-end branch of PlayMotion_Update does.
    /// </summary>
    public class RotateConveyorsMotion : BaseMotion
    {
        /// <summary>
        /// 生产线平台
        /// </summary>
        private Transform  t_loadingDockObj;

        /// <summary>
        /// 平台旋转帧数
        /// </summary>
        private int _rotateFrameNum;

        /// <summary>
        /// 当前平台旋转索引
        /// </summary>
        private int _currRotateIndex;

        /// <summary>
        /// 平台旋转持续时间
        /// </summary>
        private float   _rotateDelta;

        /// <summary>
        /// 运行平台旋转速度
        /// </summary>
        private float rotateSpeed;

        /// <summary>
        /// 平台旋转角度类型（正负90）
        /// </summary>
        private float rotateAngleType;

        /// <summary>
        /// 产品移动目标位置
        /// </summary>
        private Vector3 targetPosOfLineMove;


        /// <summary>
        /// 回收/装货装置指定方法
        /// </summary>
        private Action _animatorFunc;


        /// <summary>
        /// 正在接收物料
        /// </summary>
        private bool _isReceiving;

        #region base 方法
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Entering resets the device to idle and unreserved. It also reads rotateSpeed in
            // degrees per second from Speeds at the RotateToTargetPos index, and finds the
            // platform transform by name under the model.
            _isReceiving = false;
            _animatorFunc = UpdateTheRunning_Null;

            //可投递路径
            _receivingPathName = "";

            //获取旋转速度
            rotateSpeed = _animatorComponent.Speeds[(int)MotionTypeENum.RotateToTargetPos];

            //获取旋转角度类型
            rotateAngleType = _animatorComponent.Speeds[2];

            //获取装载台模型
            t_loadingDockObj = _transformC.Owner.ModelTrans.Find("载货台");

        }

        public override void PlayMotion_Update()
        {
            //发货装置工作流程为：收物料――》装物料――》发物料（旋转――》移动）
            if (_isRunning)
            {
                // While running, only the current step delegate runs; the waiting list is not
                // polled until the device stops.
                _animatorFunc();
            }
            else
            {
                // A stopped device that is also paused does nothing, so its waiting goods are
                // neither polled nor released.
                if (_pauseRunning)
                {
                    return;
                }
                GoodsInfo tempGoodsInfo = null;
                PathPointInfo pathInfo = null;
                MotionPathInfo motionInfo = null;

                //循环检测是否有等待投放的物件


                for (int i = _waitingIntoGoods.Count - 1; i >= 0; i--)
                {
                    // The waiting list is walked backward so that RemoveAt(i) does not shift
                    // entries still to be visited.
                    tempGoodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                    pathInfo = _pathInfos[tempGoodsInfo._IndexOfPath];
                    motionInfo = _motionPathInfos[tempGoodsInfo._IndexOfPath];
                    //判断此物料是否已到达最后节点
                    if (motionInfo._PathEntityIDs.Count == (pathInfo._IndexInThePath + 1))
                    {
                        //是否隐藏
                        if (motionInfo._IsHideInEnd)
                        {
                            Singleton<PoolsManager>.Instance.PushObj(tempGoodsInfo._GoodsObj);
                            int tempRemovedIndex = _waitingIntoGoods[i];
                            _goodsInfos.RemoveAt(tempRemovedIndex);
                            // After goods index k is removed, waiting indices above k drop by one
                            // and entries equal to k are removed. Waiting [3, 1] with k = 1
                            // becomes [2].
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

                    //判断路径需要交接的装备是否可以交接
                    //获取下一个动效装备的模型
                    BaseMotion t_nextMotion = _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1]);
                    //如果可以接收物料更新
                    if (t_nextMotion.Call_IsCanIntoGoods(tempGoodsInfo._GoodsObj.position, motionInfo._PathName.Value, tempGoodsInfo._GoodsObj.name))
                    {
                        // Acceptance only drops the item from the waiting list; the handover
                        // itself happens in UpdateTheRunning_Wait once the device runs again.
                        _waitingIntoGoods.RemoveAt(i);
                        continue;
                    }
                }

                if (_pauseRunning)
                {
                    return;
                }

                //如果存在就等待物料投递接收，不存在的情况下判断运行状态，如果暂停运行就跳过继续等待
                if (_waitingIntoGoods.Count == 0)
                {
                    // Running resumes only when no goods remain waiting.
                    _isRunning = true;
                }
            }
        }

        
        /// <summary>
        /// 绑定一条动作路径
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {

            if (_pathInfos.Count == 0)
            {
                // Binding the first path enters the motion, which resets it to idle and loads its
                // settings.
                PlayMotion_Enter();
            }

            //添加动作路径
            PathPointInfo tempPathInfo = null;
            // Only the device's first position in the path is used. The segment starts at its
            // InterfaceRoot position and ends at the point from Call_GetTheTargetPos.
            var entityID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == entityID)
                {
                    tempPathInfo = new PathPointInfo
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[] { _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position, Call_GetTheTargetPos(t_motionInfo,i)},
                    };
                    break;
                }
            }

            _pathInfos.Add(tempPathInfo);
            _motionPathInfos.Add(t_motionInfo);
            // When this device starts the new path, goods parked at the end of an earlier path
            // (last node, not hidden) are moved to the new path by pointing _IndexOfPath at it. If
            // they were waiting, the device is set running so it carries them on.
            if (tempPathInfo._IndexInThePath == 0)
            {
                int tempIndex;
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    tempIndex = _goodsInfos[i]._IndexOfPath;
                    t_motionInfo = _motionPathInfos[tempIndex];
                    if (_pathInfos[tempIndex]._IndexInThePath == (t_motionInfo._PathEntityIDs.Count - 1) && t_motionInfo._IsHideInEnd==false)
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


        /// <summary>
        /// 移除动作路径
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Base removal runs first. If _receivingPathName is empty afterwards, the receiving
            // state is dropped and the step goes idle, which stops any rotation or move in
            // progress.
            base.Call_RemoveTheMotionPath(t_motionInfo);

            if ("" == _receivingPathName)
            {
                _isReceiving = false;
                _animatorFunc = UpdateTheRunning_Null;
            }
        }

        /// <summary>
        /// 开始此动作类型
        /// </summary>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            base.Call_IntoGoodsToTheEquipment(t_pathName, t_goods);

            //判断物料是本路径最后节点
            var t_motionInfo = _motionPathInfos[t_goods._IndexOfPath];
            // An item on the last device of its path heads straight for the end point (index 1).
            // Otherwise it heads for the InterfaceRoot point first (index 0), where
            // UpdateTheRunning_Wait turns the platform before the final leg.
            if (_pathInfos[t_goods._IndexOfPath]._IndexInThePath == t_motionInfo._PathEntityIDs.Count - 1)
            {
                var pathInfo = _pathInfos[t_goods._IndexOfPath];
                pathInfo._TargetPosIndex = 1;
                targetPosOfLineMove = pathInfo._TargetPosInThePath[1];
            }
            else
            {
                var pathInfo = _pathInfos[t_goods._IndexOfPath];
                pathInfo._TargetPosIndex = 0;
                targetPosOfLineMove = pathInfo._TargetPosInThePath[0];
                t_goods._moveDir = (targetPosOfLineMove - t_goods._GoodsObj.position).normalized;
                // _moveDelta is a fixed per-frame step computed from this frame's Time.deltaTime
                // and reused by the move step on every later frame.
                t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);
            }

            _animatorFunc = UpdateTheRunning_Wait;
        }
        
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Goods are accepted only while the platform is empty and idle; any call made during a
            // rotation or move returns false.
            if (_goodsInfos.Count == 0)
            {
                if (_isReceiving)
                {
                    if (_animatorFunc == UpdateTheRunning_Null)
                    {
                        // While receiving, only the path already chosen (_receivingPathName) is accepted.
                        return _receivingPathName == t_pathName ? true : false;
                    }
                }else if (_animatorFunc == UpdateTheRunning_Null)
                {
                    //获取这个路径
                    int tempIndex = 0;
                    if(!GetTheMotionPathIndex(t_pathName, ref tempIndex))
                    {
                        SepLog.Log(LogCategory.Error, "未找到要交货的指定路径");
                        return false;
                    }

                    PathPointInfo pathPoint = null;
                    MotionPathInfo t_motionInfo = null;
                    pathPoint = _pathInfos[tempIndex];
                    t_motionInfo = _motionPathInfos[tempIndex];

                    // Unless this is the last device, the next device is asked first with this
                    // device's end point, so the request is refused while the rest of the path
                    // cannot take it.
                    if (pathPoint._IndexInThePath != t_motionInfo._PathEntityIDs.Count - 1)
                    {
                        //下一个装备模型，是否允许投放物料进入
                        var motion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[pathPoint._IndexInThePath + 1]);
                        if (!motion.Call_IsCanIntoGoods(pathPoint._TargetPosInThePath[1],t_motionInfo._PathName.Value, t_goodsName))
                        {
                            return false;
                        }
                    } 
                    // The path is reserved before the rotation check, so a turn started here
                    // belongs to this path, and other requests are refused while it runs.
                    _receivingPathName = t_pathName;

                    //隔离y值
                    Vector3 tempPos = _transformC.GetTheModelsPos() - t_targetPos;
                    // The offset runs from the incoming item's position to the model position,
                    // with height ignored.
                    tempPos.y = 0;
                    if (Mathf.Abs(tempPos.x) + Mathf.Abs(tempPos.z) > 0.01f)   //未完成旋转（容许误差0.01）
                    {

                        Vector3 dir = t_loadingDockObj.forward;

                        //计算平台朝向与来料方向的夹角
                        float angle = Vector3.SignedAngle(tempPos, dir, _transformC.Owner.ModelTrans.up);
                        if (Mathf.Abs(angle) > 90)     //大于90°会加速，需要修正为小于90°旋转，保证都是相向旋转
                        {
                            if (angle > 0)
                            {
                                angle -= 180;
                            }
                            else
                            {
                                angle += 180;
                            }
                        }
                        // Example: an angle of 120 folds to -60. With rotateSpeed 90 the turn
                        // lasts 0.667 s; at a deltaTime of 0.02 that is ceil(33.3) = 34 frames,
                        // each turning +60/34 ≈ 1.76°. The frame count is fixed from the deltaTime
                        // of this call.
                        _rotateDelta = Mathf.Abs(angle) / rotateSpeed;  ///计算旋转持续时间
                        _rotateFrameNum = Mathf.CeilToInt(_rotateDelta / Time.deltaTime);  //计算旋转持续时间所需帧数
                        _rotateDelta = -angle / _rotateFrameNum;                      //计算每帧角度，角度应为计算出的角度相反数
                        _animatorFunc = UpdateTheRunning_Rotate;
                        _currRotateIndex = 0;
                        // Refused for now. UpdateTheRunning_Rotate sets _isReceiving when the turn
                        // ends, so a later poll for the same path gets true.
                        return false;
                    }
                    else
                    {
                        // The platform already faces the item, so it is reserved at once and the
                        // goods are accepted.
                        _rotateFrameNum = 0;
                        _rotateDelta = 1f;
                        _isReceiving = true;
                        _animatorFunc = UpdateTheRunning_Null;
                        _currRotateIndex = 0;
                        return true;
                    }
                    
                }
                return false;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 设置对象交易位置 默认返回本体位置
        /// </summary>
        /// <returns></returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // With no previous device, the first interface whose linked ID equals
            // GlobalData.MaxEntity is used, falling back to the InterfaceRoot position.
            if(t_lastEntity == null)
            {
                for(int i =0;i < _adsorptionInfo._InterfaceLinkedID.Count;i++)
                {
                    if(_adsorptionInfo._InterfaceLinkedID[i]== GlobalData.MaxEntity)
                        return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                }
                return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
            }

            Vector3 t_handoverPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
            // Otherwise the handover point is the previous device's interface that links to this
            // entity, or this device's InterfaceRoot when none does.
            for (int i = 0; i < t_lastEntity._InterfaceLinkedID.Count; i++)
            {
                if (t_lastEntity._InterfaceLinkedID[i] == _EntityID)
                {
                    t_handoverPos = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    break;
                }
            }
            return t_handoverPos;
        }
        #endregion

        #region 自定义方法
        /// <summary>
        /// 更新运行模块Null执行
        /// </summary>
        protected void UpdateTheRunning_Null()
        {

        }

        /// <summary>
        /// 更新运行模块
        /// </summary>
        protected void UpdateTheRunning_Rotate()
        {
            // Each frame turns every held item around the platform's position and up axis, then
            // the platform itself, by the same per-frame angle, for exactly _rotateFrameNum
            // frames.
            if (_currRotateIndex < _rotateFrameNum)
            {
                foreach (var item in _goodsInfos)
                {
                    item._GoodsObj.RotateAround(t_loadingDockObj.position, t_loadingDockObj.up, _rotateDelta);
                }
                t_loadingDockObj.Rotate(Vector3.up, _rotateDelta, Space.World);
                _currRotateIndex++;
            }
            else
            {
                // A turn that ends while receiving is the turn made at the InterfaceRoot point, so
                // the first item is sent toward the end point. Otherwise it was the turn started
                // in Call_IsCanIntoGoods, and the platform is now marked as receiving.
                if (_isReceiving)
                {
                    //获取第一个物料，设置可运动方向，更新回调
                    GoodsInfo tempGoods = null;
                    PathPointInfo pathInfo = null;
                    tempGoods = _goodsInfos[0];
                    pathInfo = _pathInfos[tempGoods._IndexOfPath];

                    pathInfo._TargetPosIndex = 1;
                    targetPosOfLineMove = pathInfo._TargetPosInThePath[1];
                    //  增加产品尺寸后运动目标会判定错误直接到达尽头关闭产品， 最大值的一半
                    Vector3 dir = pathInfo._TargetPosInThePath[1] - tempGoods._GoodsObj.position;
                    tempGoods._moveDir = Vector3.Normalize(dir);
                    tempGoods._moveDelta = tempGoods._moveDir * _moveSpeed * Time.deltaTime;
                    // The end target is pushed past the end point by dir scaled by half the item's
                    // size along _goodsDir. With dir (2,0,0) and a size of 1.2, the target moves
                    // 1.2 further along x.
                    targetPosOfLineMove = targetPosOfLineMove + dir * (tempGoods._size[(int)tempGoods._goodsDir] * 0.5f);
                    _animatorFunc = UpdateTheRunning_Wait;
                }
                else
                {
                    _isReceiving = true;
                    _animatorFunc = UpdateTheRunning_Null;
                }
            }
        }
        protected void UpdateTheRunning_Wait()
        {
            GoodsInfo tempGoodsInfo = null;
            PathPointInfo pathInfo = null;
            MotionPathInfo motionInfo = null;
            // Items are checked from the end of the list so that RemoveAt(i) keeps lower indices
            // valid. Every item is tested against the same targetPosOfLineMove.
            for (int i = _goodsInfos.Count - 1; i >= 0; i--)
            {
                tempGoodsInfo = _goodsInfos[i];
                pathInfo = _pathInfos[tempGoodsInfo._IndexOfPath];
                motionInfo = _motionPathInfos[tempGoodsInfo._IndexOfPath];
                if (IsCompleteTheMove(tempGoodsInfo._GoodsObj.position, targetPosOfLineMove, tempGoodsInfo._moveDelta))
                {
                    //判断当前路径点是否为物料起始点，如果是就计算移动终点移动下一点
                    if (pathInfo._TargetPosIndex == 1)
                    {
                        //判断是否是最后节点
                        if (pathInfo._IndexInThePath == motionInfo._PathEntityIDs.Count - 1)
                        {
                            // At the last device the item is pooled if the path hides goods at its
                            // end; otherwise the device stops and the item waits in
                            // _waitingIntoGoods.
                            if(motionInfo._IsHideInEnd)
                            {
                                Singleton<PoolsManager>.Instance.PushObj(tempGoodsInfo._GoodsObj);
                                _goodsInfos.RemoveAt(i);
                            }else
                            {
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                        else
                        {
                            //交接完毕切换到当前指定路径任务
                            BaseMotion t_nextMotion = _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1]);
                            // On acceptance the item moves to the next device, the reservation is
                            // released and the step goes idle, while the remaining items are still
                            // moved below this frame.
                            if (t_nextMotion.Call_IsCanIntoGoods(tempGoodsInfo._GoodsObj.position, motionInfo._PathName.Value, tempGoodsInfo._GoodsObj.name))
                            {
                                //清空当前动作队列中的所有移动动作
                                t_nextMotion.Call_IntoGoodsToTheEquipment(motionInfo._PathName.Value, tempGoodsInfo);
                                _isReceiving = false;
                                _goodsInfos.RemoveAt(i);
                                _animatorFunc = UpdateTheRunning_Null;

                            }
                            else
                            {
                                // When refused, the device stops with the item waiting, and
                                // PlayMotion_Update keeps polling the next device.
                                _isRunning = false;
                                _waitingIntoGoods.Add(i);
                                return;
                            }
                        }
                    }
                    else  //当前为物料起始点，目的为旋转到最后位置
                    {
                        // Reaching the InterfaceRoot point starts a second turn by the configured
                        // angle Speeds[2], split into frames the same way as in
                        // Call_IsCanIntoGoods.
                        _currRotateIndex = 0;
                        //切换旋转时，旋转角度取配置的旋转角度
                        float angle = _animatorComponent.Speeds[2];
                        _rotateDelta = Mathf.Abs(angle) / rotateSpeed;  ///计算旋转持续时间
                        _rotateFrameNum = Mathf.CeilToInt(_rotateDelta / Time.deltaTime);  //计算旋转持续时间所需帧数
                        _rotateDelta = -angle / _rotateFrameNum;                      //计算每帧角度，角度应为计算出的角度相反数

                        _animatorFunc = UpdateTheRunning_Rotate;
                    }
                }
                else
                {
                    continue;
                }
            }

            //移动所有物料
            for (int i = 0; i < _goodsInfos.Count; i++)
            {
                tempGoodsInfo = _goodsInfos[i];
                
                
                // Every remaining item moves by its stored _moveDelta, also on the frame a turn
                // was just started above.
                tempGoodsInfo._GoodsObj.position += tempGoodsInfo._moveDelta;
            }
        }

        /// <summary>
        /// 是否完成运动位置
        /// </summary>
        /// <returns></returns>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            // Arrival is tested per axis, x then z. An axis counts as reached when the remaining
            // distance and the step have opposite signs or the distance is zero, and the step on
            // that axis is larger than 0.001. For target x 5 and step 0.2, at x 4.9 the product
            // 0.1 × 0.2 is positive; at 5.1 it is −0.02, so the move completes. Height is ignored,
            // and an item whose step is tiny on both axes never completes.
            t_targetPos.x -= t_pos.x;
            if ((t_targetPos.x * t_moveDelta.x <= 0) && (Mathf.Abs(t_moveDelta.x)>0.001f))
            {
                return true;
            }

            t_targetPos.z -= t_pos.z;
            if ((t_targetPos.z * t_moveDelta.z) <= 0 && (Mathf.Abs(t_moveDelta.z) > 0.001f))
            {
                return true;
            }
            return false;
        }
        #endregion



    }
}
