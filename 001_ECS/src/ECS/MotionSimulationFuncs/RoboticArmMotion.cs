/*
 * Runs a robot-arm device that moves goods between the devices before and after it on each bound
 * motion path, through a RoboticArm component. Upstream devices poll Call_IsCanIntoGoods. A new
 * request is queued in three parallel lists (path name, ready flag, goods name) and answered
 * false, and later polls return the stored flag. While isNeedUpdate is set, PlayMotion_Update
 * scans the queue, starts at most one arm task for the first request that can run, and records its
 * path in _receivingPathName. The arm's callbacks then mark the request ready or drop it, pass
 * goods to the neighbouring devices, and set isNeedUpdate again so the next request is tried.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;

namespace ECS.MotionSimulationFuncs
{
    using static AnimatorSystem;
    using static MotionSimulationSystem;

    public class RoboticArmMotion : BaseMotion
    {
        /// <summary>
        /// 索引
        /// </summary>
        private int _loopIndex;

        /// <summary>
        /// 等待接货队列状态列表
        /// </summary>
        private List<bool> _waitReceiveGoodsStateQueue;

        /// <summary>
        /// 等待接货队列名称列表
        /// </summary>
        private List<string> _waitReceiveGoodsNameQueue;

        /// <summary>
        /// 机械臂
        /// </summary>
        private RoboticArm _roboticArm;

        /// <summary>
        /// 是否需要更新等待队列
        /// </summary>
        private bool isNeedUpdate;

        #region Base 方法

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="t_entityID"></param>
        public override void OnInitializedMotion(uint t_entityID)
        {
            _maxNumOfGoods = 1;
            _EntityID = t_entityID;

            // _motionPathInfos and _pathInfos are parallel: entry i of each describes the same
            // bound path, so this class always adds and removes them together.
            _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>(4);
            _pathInfos = new List<PathPointInfo>(4);
            _goodsInfos = new List<GoodsInfo>(1);

            //获取需要的System
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _animatorSystem = Singleton<Coordinator>.Instance.GetSystem<AnimatorSystem>();

            // The three wait lists are parallel: index i in each is the same request, so every add
            // and every removal in this class touches the same index of all three.
            _waitReceiveGoodsQueue = new List<string>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
            _waitReceiveGoodsNameQueue = new List<string>(2);

            //获取自身交互信息
            _interactionsSystem.Entities.TryGetValue(_EntityID, out _transformC);

        }

        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            //获取机械臂模型
            _roboticArm = _transformC.Owner.ModelTrans.GetComponent<RoboticArm>();
            // The queue scan stays off until a new request arrives while the arm is free, the
            // active path is removed, or an arm callback asks for it.
            isNeedUpdate = false;

        }

        public override void PlayMotion_Update()
        {
            // A scan that starts no task leaves isNeedUpdate set, so the whole queue is tried
            // again every frame until something starts.
            if (isNeedUpdate)
            {
                UpdateTheWaitReceiveGoodsQueue();
            }
        }
        #endregion

        #region 方法

        /// <summary>
        /// 移除动作路径
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The arm drops its work for the path before the local bookkeeping is cleared.
            _roboticArm.RemoveTask(t_motionInfo._PathName.Value);

            //移除等待队列中该路径的任务
            for (int i = _waitReceiveGoodsQueue.Count - 1; i >= 0; i--)
            {
                // Only the first queued request for the path is removed, because the loop breaks
                // after one match.
                if (_waitReceiveGoodsQueue[i] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    _waitReceiveGoodsStateQueue.RemoveAt(i);
                    _waitReceiveGoodsNameQueue.RemoveAt(i);
                    break;
                }
            }

            //如果要移除的是当前任务需要清空当前路径
            if (t_motionInfo._PathName.Value == _receivingPathName)
            {
                _receivingPathName = "";
                // The count still includes the path being removed, so more than one means another
                // path remains and its requests get a fresh scan.
                if (_motionPathInfos.Count > 1)
                {
                    isNeedUpdate = true;
                }
            }

            int tempIndex = 0;
            // If the name is not bound, nothing more is removed. Dropping the last path runs
            // PlayMotion_Exit, and the next bind runs PlayMotion_Enter again because _pathInfos is
            // then empty.
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref tempIndex))
            {
                _motionPathInfos.RemoveAt(tempIndex);
                _pathInfos.RemoveAt(tempIndex);
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                }
            }
        }

        /// <summary>
        /// 物料投入装备，托盘直接回收
        /// </summary>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, GoodsInfo t_goods)
        {
            int tempIndex = 0;
            // 如果是托盘直接回收
            if (GetTheMotionPathIndex(t_pathName, ref tempIndex))
            {
                var strGoodName = _motionPathInfos[tempIndex]._GoodsName;
                // Only the path's _GoodsName is compared against the three pallet names, not the
                // delivered object's name. A match sends the object back to the pool and returns
                // before the queue is touched.
                if (strGoodName == "钢托盘" || strGoodName == "木托盘" || strGoodName == "塑料托盘")
                {
                    Singleton<PoolsManager>.Instance.PushObj(t_goods._GoodsObj);
                    return;
                }
            }

            // For other goods the delivery closes the request: its first queue entry is removed,
            // so a later poll for the same path is queued again as new.
            for (int i =0; i< _waitReceiveGoodsQueue.Count;i++)
            {
                if(_waitReceiveGoodsQueue[i]==t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    _waitReceiveGoodsStateQueue.RemoveAt(i);
                    _waitReceiveGoodsNameQueue.RemoveAt(i);
                    break;
                }
            }

        }

        /// <summary>
        /// 物料是否可进入装备
        /// </summary>
        /// <param name="t_targetPos"></param>
        /// <param name="t_pathName"></param>
        /// <param name="t_goodsName"></param>
        /// <returns></returns>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            //查找逻辑，如果已经将该命令添加到等待任务则直接返回是否可以获取物料的结果
            int i;
            // A queued path is answered from its ready flag. Only
            // CallBack_MaDuo_AnimCompletToPickGoods sets that flag to true.
            for (i=0;i< _waitReceiveGoodsQueue.Count; i++)
            {
                if(t_pathName== _waitReceiveGoodsQueue[i])
                {
                    return _waitReceiveGoodsStateQueue[i];
                }
            }

            // 如果传过来的是托盘 直接可投入
            int tempIndex = 0;
            if (GetTheMotionPathIndex(t_pathName, ref tempIndex))
            {
                // On a bound path, the three pallet names and their stack forms are accepted at
                // once and never queued.
                if (t_goodsName == "钢托盘" || t_goodsName == "木托盘" || t_goodsName == "塑料托盘"
                    || t_goodsName == "钢托盘垛" || t_goodsName == "木托盘垛" || t_goodsName == "塑料托盘垛")
                {
                    return true;
                }
            }

            // A new request is queued as not ready and refused; its answer changes only after the
            // arm marks it ready.
            _waitReceiveGoodsStateQueue.Add(false);
            _waitReceiveGoodsQueue.Add(t_pathName);
            _waitReceiveGoodsNameQueue.Add(t_goodsName);

            //机械臂可以开始任务时，触发更新等待队列
            if (_roboticArm.CanStartTask())
            {
                // If the arm cannot start a task now, the request waits until a later callback
                // sets isNeedUpdate.
                isNeedUpdate = true;
            }
            return false;

        }

        //设置对象交接位置
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The handover point is the last child of the previous device's InterfaceRoot, moved
            // 0.5 back along that child's forward axis. A child at (3,0,0) facing +x gives
            // (2.5,0,0).
            var cotainer = t_lastEntity._AdsorptionComponent.InterfaceRoot;
            var t_handoverPos = cotainer.GetChild(cotainer.childCount-1);
            return t_handoverPos.position - t_handoverPos.forward*0.5f;
        }

        /// <summary>
        /// 绑定一条动作路径
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Binding the first path enters the motion, which also fetches the RoboticArm
            // component that the rest of the class uses.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            PathPointInfo tempPathInfo = null;
            var entityID = _transformC.Owner.ID;
            // Only the arm's first position in the path is used. Both target entries hold the
            // handover point from Call_GetTheTargetPos, so the arm has no separate start point.
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == entityID)
                {
                    tempPathInfo = new PathPointInfo
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[] { Vector3.zero, Call_GetTheTargetPos(t_motionInfo,i)},
                    };
                    // 起始坐标与目标坐标保持一致
                    tempPathInfo._TargetPosInThePath[0] = tempPathInfo._TargetPosInThePath[1];
                    break;
                }
            }

            // The point info and the path share one index, so a lookup through
            // GetTheMotionPathIndex reads matching entries from both lists.
            _pathInfos.Add(tempPathInfo);
            _motionPathInfos.Add(t_motionInfo);
        }

        /// <summary>
        /// 获取路径中下一台装备在机械臂范围内的交接位置
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <param name="t_indexInPath"></param>
        /// <returns></returns>
        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            Vector3 targetPos = Vector3.zero;
            // The last device in a path has no next device, so Vector3.zero is returned.
            if (t_indexInPath == t_motionInfo._PathEntityIDs.Count - 1)
            {
                return targetPos;
            }

            uint nextEntityID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
            AdsorptionSystem.AdsorptionInfo nextEntity = null;
            _adsorptionSystem.entitys.TryGetValue(nextEntityID, out nextEntity);
            Vector3 armPos = _transformC.GetTheModelsPos();
            // A candidate is in reach when its XZ offset from the arm lies inside a circle of
            // radius 2.5; the per-axis test only filters before the squared check. Offset (1.5,
            // 2.0) gives 2.25 + 4 = 6.25, which is not below 6.25, so it is rejected. Offset (1.5,
            // 1.9) gives 5.86 and is accepted.
            float reach = 2.5f;
            float reachSqr = reach * reach;

            //双排接口只检查一半
            int interfaceCount = nextEntity._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line ? nextEntity._AdsorptionComponent.InterfaceNum / 2 : nextEntity._AdsorptionComponent.InterfaceNum;
            for (int i = 0; i < interfaceCount; i++)
            {
                Transform child = nextEntity._AdsorptionComponent.InterfaceRoot.GetChild(i);
                targetPos = child.position - child.forward * 0.5f;
                Vector3 offset = armPos - targetPos;
                if (Mathf.Abs(offset.x) < reach && Mathf.Abs(offset.z) < reach && offset.x * offset.x + offset.z * offset.z < reachSqr)
                {
                    return targetPos;
                }
            }
            // With no child in reach, the last candidate tried is returned, or zero when there was
            // no candidate.
            return targetPos;
        }

        #region 流程回调

        /// <summary>
        /// 更新任务队列
        /// </summary>
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            // Requests are tried in queue order and the first one that can start wins. _receivingPathName is set
            // before the tests and cleared again when a task cannot run.
            _loopIndex = 0;
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                int waitIndex = 0;
                _receivingPathName = _waitReceiveGoodsQueue[_loopIndex];

                // A queued path that is no longer bound is skipped.
                if (GetTheMotionPathIndex(_receivingPathName, ref waitIndex))
                {
                    Vector3 taskTargetPos;
                    MotionPathInfo t_motionInfo = _motionPathInfos[waitIndex];
                    PathPointInfo t_pointInfo = _pathInfos[waitIndex];

                    taskTargetPos = t_pointInfo._TargetPosInThePath[1];
                    // The neighbours are the devices one step before and one step after the arm in
                    // the path. The newest goods on the previous device are passed to whichever
                    // arm task starts.
                    BaseMotion nextMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pointInfo._IndexInThePath + 1]);
                    BaseMotion lastMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pointInfo._IndexInThePath - 1]);
                    List<GoodsInfo> tempGoodsInfos = lastMotion.Call_GetGoodsInfos();
                    GoodsInfo lastGoodsInfo = tempGoodsInfos[tempGoodsInfos.Count - 1];

                    // The queued goods name chooses the task. The six stack names start
                    // StartChaiDuoTask, the two single-item names start StartMaDuoTask, and any
                    // other name leaves the request queued but not started.
                    switch (_waitReceiveGoodsNameQueue[_loopIndex])
                    {
                        case "木托盘-纸箱垛":
                        case "木托盘-料箱垛":
                        case "塑料托盘-纸箱垛":
                        case "塑料托盘-料箱垛":
                        case "钢托盘-纸箱垛":
                        case "钢托盘-料箱垛":
                            {
                                // The next device must accept the goods at the arm's handover
                                // point before the arm starts.
                                if (nextMotion.Call_IsCanIntoGoods(taskTargetPos, _receivingPathName, _waitReceiveGoodsNameQueue[_loopIndex]))
                                {
                                    // 启动任务后停止更新等待队列
                                    isNeedUpdate = false;
                                    Singleton<PoolsManager>.Instance.SetModelObjLayerMask(lastGoodsInfo._GoodsObj.gameObject, 0);
                                    _roboticArm.StartChaiDuoTask(t_motionInfo._GoodsName, _receivingPathName, lastGoodsInfo, taskTargetPos, 
                                        (t_pathName, t_goodsObj)=> CallBack_ChaiDuo_AnimCompletToDeliverGoods(t_pathName,t_goodsObj),
                                        (t_pathName) => CallBack_ChaiDuo_AnimCompletToPickGoods(t_pathName),
                                        nextMotion);
                                }
                                else
                                {
                                    // 此任务暂不可执行
                                    _receivingPathName = "";
                                }
                            }
                            break;
                        case "纸箱":
                        case "料箱":
                            {
                                // For these names the arm works against goods already on the next
                                // device. That device must be paused and hold goods, and the
                                // target becomes the position of its newest item.
                                if (nextMotion.Call_IsPauseOfTheMotion())
                                {
                                    var tempInfos = nextMotion.Call_GetGoodsInfos();
                                    if (tempInfos.Count > 0)
                                    {
                                        // 启动任务后停止更新等待队列
                                        isNeedUpdate = false;

                                        // 构建参数
                                        GoodsInfo tempInfo = tempInfos[tempInfos.Count - 1];
                                        var strGoodName = tempInfo._GoodsObj.name;
                                        taskTargetPos = tempInfo._GoodsObj.position;
                                        _roboticArm.StartMaDuoTask(strGoodName, t_motionInfo._GoodsName, _receivingPathName, taskTargetPos, lastGoodsInfo,
                                            (t_pathName) => CallBack_MaDuo_AnimCompletToDeliverGoods(t_pathName), 
                                            (t_pathName) => CallBack_MaDuo_AnimCompletToPickGoods(t_pathName),
                                            CallBack_MaDuo_Complet);
                                    }
                                    else
                                    {
                                        // 目标装备上没有托盘，此任务暂不可执行
                                        _receivingPathName = "";
                                    }
                                }
                                else
                                {
                                    // 目标装备未暂停，此任务暂不可执行
                                    _receivingPathName = "";
                                }
                            }
                            break;
                        default:
                            {
                                // 没有对应的物料名称，清空当前路径
                                _receivingPathName = "";
                                break;
                            }

                    }

                    // A task was started, so the scan stops and keeps _receivingPathName on that path.
                    if(!isNeedUpdate)
                    {
                        break;
                    }
                }
                // With no task started, the scan moves on to the next queued request.
                _loopIndex++;
            }
        }

        /// <summary>
        /// Setting isNeedUpdate makes the next frame's PlayMotion_Update scan the queue for the
        /// following request.
        /// </summary>
        protected void CallBack_MaDuo_AnimCompletToDeliverGoods(string t_pathName)
        {
            //移动完成向目标完成投递

            //投递成功后，改变任务状态
            isNeedUpdate = true;

        }

        /// <summary>
        /// Marks the first queue entry for the path as ready, so the previous device's next
        /// Call_IsCanIntoGoods poll gets true. The entry itself is removed later, in
        /// Call_IntoGoodsToTheEquipment.
        /// </summary>
        protected void CallBack_MaDuo_AnimCompletToPickGoods(string t_pathName)
        {
            //移动到指定交接位置，标记该任务可接收物料
            for (int i = 0; i < _waitReceiveGoodsQueue.Count; i++)
            {
                if (t_pathName == _waitReceiveGoodsQueue[i])
                {
                    _waitReceiveGoodsStateQueue[i] = true;
                    return;
                }
            }
        }

        protected void CallBack_MaDuo_Complet(string t_pathName, GameObject t_goodsObj)
        {
            //获取任务完成
            int tempIndex = 0;
            // The path is looked up by name to find the next device, which is set running. Its
            // newest goods entry is reused for the arm's object, with _size index 2 set to 1.35,
            // before the entry is handed back to that device.
            GetTheMotionPathIndex(t_pathName, ref tempIndex);
            MotionPathInfo t_motionInfo = _motionPathInfos[tempIndex];
            PathPointInfo t_pointInfo = _pathInfos[tempIndex];
            BaseMotion t_nextMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pointInfo._IndexInThePath + 1]);
            t_nextMotion.Call_SetThisEquipmentToRunning(t_pathName);
   
            // The arm's new object replaces the newest goods on the next device in place, keeping
            // its rotation, and the old object is pooled.
            var nextGoodsInfos = t_nextMotion.Call_GetGoodsInfos();
            var goods = nextGoodsInfos[nextGoodsInfos.Count - 1];
            // 更新信息
 
            t_goodsObj.transform.rotation = goods._GoodsObj.rotation;

            //删除旧货物
            Singleton<PoolsManager>.Instance.PushObj(goods._GoodsObj);
            // 改为新对象
            goods._GoodsObj = t_goodsObj.transform;
            goods._size[2] = 1.35f;
            t_nextMotion.Call_IntoGoodsToTheEquipment(t_pathName, goods);
        }

        protected void CallBack_ChaiDuo_AnimCompletToPickGoods(string t_pathName)
        {
            // 获取任务的索引
            for (int i = 0; i < _waitReceiveGoodsQueue.Count; i++)
            {
                // For this task type the request is finished here, when the arm has picked the
                // goods, not in Call_IntoGoodsToTheEquipment.
                if (_waitReceiveGoodsQueue[i] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    _waitReceiveGoodsStateQueue.RemoveAt(i);
                    _waitReceiveGoodsNameQueue.RemoveAt(i);
                    break;
                }
            }

            // 根据索引获取路径信息
            int tempIndex = 0;
            GetTheMotionPathIndex(t_pathName, ref tempIndex);
            MotionPathInfo t_motionInfo = _motionPathInfos[tempIndex];
            PathPointInfo t_pointInfo = _pathInfos[tempIndex];
            //获取取出物料的上一台设备
            BaseMotion t_lastMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pointInfo._IndexInThePath - 1]);
            // The previous device is set running again for the path once the arm has taken its
            // goods.
            t_lastMotion.Call_SetThisEquipmentToRunning(t_pathName);

        }

        protected void CallBack_ChaiDuo_AnimCompletToDeliverGoods(string t_pathName, GoodsInfo t_goodsObj)
        {
            //投放物料的执行回调
            Vector3Int defaultSize = _animatorSystem.Call_GetTheGoodsDefaultSize(t_goodsObj._GoodsObj.name);
            // _size is built in (z, x, y) order from the default size times 0.01 times the
            // object's local scale. A default size of (120, 100, 150) at scale 1 gives {1.5, 1.2,
            // 1.0}.
            t_goodsObj._size = new float[]{defaultSize.z * 0.01f * t_goodsObj._GoodsObj.localScale.z, defaultSize.x * 0.01f * t_goodsObj._GoodsObj.localScale.x, defaultSize.y * 0.01f * t_goodsObj._GoodsObj.localScale.y};

            int tempIndex = 0;
            // Uses _receivingPathName, the current task, instead of t_pathName to find the route.
            if(GetTheMotionPathIndex(_receivingPathName, ref tempIndex))
            {
                MotionPathInfo t_motionInfo = _motionPathInfos[tempIndex];
                PathPointInfo t_pointInfo = _pathInfos[tempIndex];
                // The goods go to the device after the arm and are passed in with t_pathName as
                // their path.
                _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pointInfo._IndexInThePath + 1]).Call_IntoGoodsToTheEquipment(t_pathName, t_goodsObj);//取完之后放置交货物件
                // The next scan is armed only if the arm can take another task right away;
                // otherwise a later callback sets the flag.
                if (_roboticArm.CanStartTask())
                {
                    isNeedUpdate = true;
                }
            }
        }

        protected void CallBack_ChaiDuo_Complet(string t_pathName, GameObject t_goodsObj)
        {
            int tempIndex = 0;
            GetTheMotionPathIndex(t_pathName, ref tempIndex);
            GoodsInfo tempGoodsInfo = new GoodsInfo();
            tempGoodsInfo._GoodsObj = t_goodsObj.transform;
            tempGoodsInfo._goodsDir = _goodsInfos[0]._goodsDir;
            MotionPathInfo t_motionInfo = _motionPathInfos[tempIndex];

            Vector3Int defaultSize = _animatorSystem.Call_GetTheGoodsDefaultSize(t_goodsObj.name);
            tempGoodsInfo._size = new float[] { defaultSize.z * 0.01f * t_goodsObj.transform.localScale.z, defaultSize.x * 0.01f * t_goodsObj.transform.localScale.x, defaultSize.y * 0.01f * t_goodsObj.transform.localScale.y };

            _goodsInfos.RemoveAt(0);
        }
        #endregion
        #endregion
    }
}
