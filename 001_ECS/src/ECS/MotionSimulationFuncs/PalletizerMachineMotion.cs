using System;
using System.Collections.Generic;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// What happens when a step arrives at its target depends on _taskType and _animatorLevel
    /// together; the stage numbers only mean something in combination with the task, as traced in
    /// the step methods below.
    /// </summary>
    public class PalletizerMachineMotion : BaseMotion
    {
        //当前动作函数
        System.Action _animatorFunc;

        //载货台
        Transform _loadingDorkObj;
        //左叉臂落载后的X轴向位置
        float t_leftForkPosX;
        //货架上升后起始位移
        float t_trayToForkOffsetY;
        /// <summary>
        /// Set by DistributedTheGoods and not cleared anywhere in this class; once set, a
        /// successful downstream handover in PlayMotion_Update restarts distribution of the
        /// remaining goods instead of simply going idle.
        /// </summary>
        bool _isDistributed = false;
        /// <summary>
        /// Chosen from the arriving goods object's name in Call_IntoGoodsToTheEquipment: 1 for a
        /// single pallet, which the forks stack up, 2 for a pallet stack, which is replaced by
        /// single items, and 0 for anything else, which goes straight to the exit point.
        /// </summary>
        byte _taskType;
        //当前动画阶段
        byte _animatorLevel;

        //货物平移量
        float t_moveDelta;
        //需要上升的货物数量
        int t_liftGoodsNum;
        //移叉距离
        float t_forkMoveLength;
        /// <summary>
        /// Height of one layer: the platform is lowered or raised by this much per cycle, and in
        /// task 2 it spaces the single items created from a stack after scaling by the stack's y
        /// scale.
        /// </summary>
        float t_highOfTray;
        //收叉速度
        float t_contractionSpeed;
        //托盘升降机速度
        float t_liftSpeed;
        //载货台的Y轴坐标
        float t_loadFockPosY;
        /// <summary>
        /// Scratch vector reused by the platform, fork and goods moves; it carries nothing from one
        /// call to the next.
        /// </summary>
        Vector3 t_vec3;
        //货架动作的目标值
        float t_targetValue;

        /// <summary>
        /// After base initialization, fixes the geometry: at most 8 goods on the platform, a fork
        /// target 0.15 away from its rest x when opening, new goods placed 0.13 below the platform
        /// origin, and a layer height of 0.15. The receiving claim starts as the empty string,
        /// which Call_IsCanIntoGoods treats as unclaimed.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);

            _maxNumOfGoods = 8;
            t_forkMoveLength = 0.15f;
            t_trayToForkOffsetY = 0.13f;
            t_highOfTray = 0.15f;

            //为了空间一致性
            _receivingPathName = "";
        }

        #region 动作
        /// <summary>
        /// Both head and tail checks pass straight to BaseMotion.
        /// </summary>
        public override bool Call_CanPlayMotionAsHead(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            //这里先不做范围线判断，需要在数据生成时就完成范围线的添加，以便结束的时候判断使用
            return base.Call_CanPlayMotionAsHead(t_motionInfo);
        }

        public override bool Call_CanPlayMotionAsTail(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            return base.Call_CanPlayMotionAsTail(t_motionInfo);
        }

        /// <summary>
        /// Caches the platform child found by name under the model, the rest x of fork child 0 and
        /// the rest local y of the platform; ResetTheForkPos and every lift and fork target are
        /// measured from these two values.
        /// </summary>
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();

            _loadingDorkObj = _transformC.Owner.ModelTrans.Find("载货台");
            t_leftForkPosX = _loadingDorkObj.GetChild(0).localPosition.x;
            t_loadFockPosY = _loadingDorkObj.localPosition.y;
            _animatorFunc = UpdateTheRunning_Null;
            // Speeds are frozen here into per-frame steps using this frame's Time.deltaTime:
            // deltaTime 0.02 with Speeds[1] = 50 gives a lift step of 0.02 * 0.01 * 50 = 0.01
            // local units per frame. The fork step is taken from the base value before the
            // multiply by Speeds[1], so it scales only with Speeds[2].
            t_liftSpeed = Time.deltaTime * 0.01f;
            t_contractionSpeed = _animatorComponent.Speeds[2] * t_liftSpeed;
            t_liftSpeed *= _animatorComponent.Speeds[1];
        }

        //由于是货台模型，货物的位置基本一致，故不考虑插入货的位置问题
        public override void PlayMotion_Update()
        {
            // While an action sequence runs, the current step delegate does all the work for the
            // frame; handover of waiting goods is only tried once _isRunning is false.
            if (_isRunning)
            {
                _animatorFunc();
                return;
            }

            if (_pauseRunning)
            {
                return;
            }

            AnimatorSystem.GoodsInfo t_goodsInfo = null;
            AnimatorSystem.PathPointInfo t_pathPoint = null;
            MotionSimulationSystem.MotionPathInfo t_motionPath = null;
            // Walks waiting entries from the back; each entry is an index into _goodsInfos, and
            // the path point and motion path are looked up through that goods' _IndexOfPath.
            for (int i = _waitingIntoGoods.Count - 1; i >= 0; i--)
            {
                t_goodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                t_pathPoint = _pathInfos[t_goodsInfo._IndexOfPath];
                t_motionPath = _motionPathInfos[t_goodsInfo._IndexOfPath];
                //等待交接物品
                if (t_motionPath._PathEntityIDs.Count == t_pathPoint._IndexInThePath + 1)
                { //已到达路径终点
                    // This entity is last on the path: goods are removed only when the path hides
                    // them at its end, otherwise they stay in place.
                    if(t_motionPath._IsHideInEnd)
                    {//隐藏物品
                        Singleton<PoolsManager>.Instance.PushObj(t_goodsInfo._GoodsObj);
                        // Removing from _goodsInfos shifts every later goods index down by one, so
                        // the waiting list is rewritten: larger indices are decremented and the
                        // removed one is dropped.
                        int t_removedIndex = _waitingIntoGoods[i];
                        _goodsInfos.RemoveAt(t_removedIndex);

                        for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--)
                        {
                            if (_waitingIntoGoods[j] > t_removedIndex)
                            {
                                --_waitingIntoGoods[j];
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
                    // Otherwise the goods go to the next entity on the path, which must first
                    // accept them through its Call_IsCanIntoGoods; that check may also take its
                    // own receiving claim.
                    var t_targetMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionPath._PathEntityIDs[t_pathPoint._IndexInThePath + 1]);
                    //判断目标实体是否可以接收物品
                    if (t_targetMotion.Call_IsCanIntoGoods(
                             t_goodsInfo._GoodsObj.position,
                             t_motionPath._PathName.Value,
                             t_goodsInfo._GoodsObj.name))
                    {
                        //可接收
                        t_targetMotion.Call_IntoGoodsToTheEquipment(
                            t_motionPath._PathName.Value, t_goodsInfo);

                        // Releases this machine's claim if it was held for the path the goods just
                        // left on, so another path can be accepted.
                        if (_receivingPathName == t_motionPath._PathName.Value)
                        {
                            _receivingPathName = "";
                        }

                        int t_removedIndex = _waitingIntoGoods[i];
                        _goodsInfos.RemoveAt(t_removedIndex);

                        // After a handover during distribution, an empty platform returns to idle
                        // at stage 0, while remaining goods start a new lowering cycle; without
                        // distribution the machine simply goes idle.
                        if (_isDistributed)
                        {
                            if(_goodsInfos.Count == 0)
                            {
                                _animatorFunc = UpdateTheRunning_Null;
                                _animatorLevel = 0;
                            }
                            else
                            {
                                DistributedTheGoods();
                            }
                        }
                        else
                        {
                            _animatorFunc = UpdateTheRunning_Null;
                        }

                        // Same reindexing as above, needed because the goods list just lost one
                        // entry.
                        for (int j = _waitingIntoGoods.Count - 1;j
                            >= 0; j--)
                        {
                            if (_waitingIntoGoods[j] > t_removedIndex)
                            {
                                --_waitingIntoGoods[j];
                            }
                            else if (_waitingIntoGoods[j] == t_removedIndex)
                            {
                                _waitingIntoGoods.RemoveAt(j);
                            }
                        }
                    }
                }
            }

            if (_pauseRunning)
            {
                return;
            }

            //设备运行等待时，物品继续放置到载货台上
            if(_waitingIntoGoods.Count == 0)
            {
                // With nothing waiting, the machine resumes running and every goods entry takes
                // one step along its own _moveDelta this frame.
                _isRunning = true;
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    t_goodsInfo = _goodsInfos[i];
                    t_goodsInfo._GoodsObj.position += t_goodsInfo._moveDelta;
                }
            }
        }

        //更新轨迹信息
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Removes a path and everything this machine holds for it; nothing happens if the name
            // is not bound here.
            int IndexOfPath = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref IndexOfPath))
            {
                //等待区需要删除对应物体
                for (int k = _waitingIntoGoods.Count - 1; k >= 0; k--)
                {
                    // Only the first waiting entry found for this path is removed before the loop
                    // stops.
                    if (_goodsInfos[_waitingIntoGoods[k]]._IndexOfPath == IndexOfPath)
                    {
                        _waitingIntoGoods.RemoveAt(k);
                        break;
                    }
                }

                //所有物体都需要删除
                int i;
                // Goods on the removed path go back to the pool; goods on later paths have
                // _IndexOfPath decremented to match the RemoveAt on both path lists below.
                for (i = _goodsInfos.Count - 1; i >= 0; i--)
                {
                    AnimatorSystem.GoodsInfo t_goodsInfo = _goodsInfos[i];
                    if (t_goodsInfo._IndexOfPath == IndexOfPath)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(t_goodsInfo._GoodsObj);
                        _goodsInfos.RemoveAt(i);
                    }
                    else if (t_goodsInfo._IndexOfPath > IndexOfPath)
                    {
                        --t_goodsInfo._IndexOfPath;
                    }
                }

                // If the removed path held the receiving claim, any running action is abandoned:
                // forks and platform snap back to rest and the machine idles at stage 0.
                if (_receivingPathName == t_motionInfo._PathName.Value)
                {
                    _receivingPathName = "";
                    ResetTheForkPos();
                    _animatorFunc = UpdateTheRunning_Null;
                    _animatorLevel = 0;
                }

                // Both path lists lose the same index, which keeps them aligned with each other
                // and with the shifted goods indices.
                _motionPathInfos.RemoveAt(IndexOfPath);
                _pathInfos.RemoveAt(IndexOfPath);

                // With no paths left the motion exits, the counterpart of the PlayMotion_Enter
                // done when the first path binds.
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                }
            }
        }

        //更新轨迹信息
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The first binding starts the motion so the platform, fork rest position and speeds
            // exist before any goods arrive.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo t_pathInfo = null;
            // This entity's place on the path is found by matching its owner ID. The path point
            // keeps two targets: index 0 is this machine's interface root, and index 1 is the
            // handover point toward the next entity, or the interface root again at the path end,
            // from Call_GetTheTargetPos.
            uint t_ID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == t_ID)
                {
                    t_pathInfo = new AnimatorSystem.PathPointInfo
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[] {
                                _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position,
                                Call_GetTheTargetPos(t_motionInfo, i)
                            }
                    };
                    break;
                }
            }

            // Appended together so a path's entries in _pathInfos and _motionPathInfos share one
            // index, which goods store as _IndexOfPath.
            _pathInfos.Add(t_pathInfo);
            _motionPathInfos.Add(t_motionInfo);

            // When this machine heads the new path, goods parked at the end of another path that
            // does not hide them are moved onto the new path so they can continue instead of
            // staying at the end.
            if (t_pathInfo._IndexInThePath == 0)
            {
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    int t_pathIndex = _goodsInfos[i]._IndexOfPath;
                    t_motionInfo = _motionPathInfos[t_pathIndex];
                    if (_pathInfos[t_pathIndex]._IndexInThePath == t_motionInfo._PathEntityIDs.Count - 1 && t_motionInfo._IsHideInEnd == false)
                    {
                        // The new path is the last entry, index Count - 1.
                        _goodsInfos[i]._IndexOfPath = _pathInfos.Count - 1;
                        for (int j = 0; j < _waitingIntoGoods.Count; j++)
                        {
                            // If such goods were waiting, they leave the waiting list and the same
                            // position in _waitReceiveGoodsQueue, and the machine resumes running.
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
        /// Takes over goods handed in on the named path and starts the Wait step, which moves them
        /// across the interface.
        /// </summary>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int t_indexOfPath = 0;
            AnimatorSystem.PathPointInfo t_pathPoint = null;
            MotionSimulationSystem.MotionPathInfo t_motionPath = null;

            if (GetTheMotionPathIndex(t_pathName, ref t_indexOfPath))
            {
                t_pathPoint = _pathInfos[t_indexOfPath];
                t_motionPath = _motionPathInfos[t_indexOfPath];

                t_goods._IndexOfPath = t_indexOfPath;
                // Goods travel along the interface forward axis at _moveSpeed, with this frame's
                // deltaTime fixed into the step: speed 1 at deltaTime 0.02 gives 0.02 per frame.
                t_goods._moveDir = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.forward;
                t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);

                _goodsInfos.Add(t_goods);
                _animatorLevel = 0;
                _animatorFunc = UpdateTheRunning_Wait;

                // At the path end the goods head straight for target 1; elsewhere they stop first
                // at target 0, where the fork action starts.
                if (t_pathPoint._IndexInThePath == t_motionPath._PathEntityIDs.Count - 1)
                {
                    t_pathPoint._TargetPosIndex = 1;
                }
                else
                {
                    t_pathPoint._TargetPosIndex = 0;
                }
            }

            // The path leaves the receive queue; if other paths are still queued, the one now at
            // the front becomes the receiving claim, otherwise the claim is left as it is.
            for (int i = 0; i < _waitReceiveGoodsQueue.Count; i++)
            {
                if (_waitReceiveGoodsQueue[i] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    if (_waitReceiveGoodsQueue.Count <= 0)
                    {
                        break;
                    }

                    _receivingPathName = _waitReceiveGoodsQueue[0];
                    break;
                }
            }

            _animatorLevel = 0;
            // The task is chosen by the goods object name. Anything that is neither a single
            // pallet nor a stack goes through without fork work, because its target is forced to
            // 1, overriding the choice made above.
            switch (t_goods._GoodsObj.name)
            {
                case "木托盘":
                case "钢托盘":
                case "塑料托盘":
                    _taskType = 1;//搬运托盘
                    break;
                // The stack names are the single pallet names plus one trailing character; Wait
                // and OpenTheFork convert between the two by removing or appending that character.
                case "木托盘垛":
                case "钢托盘垛":
                case "塑料托盘垛":
                    _taskType = 2; //搬运托盘跺
                    break;
                default:
                    _taskType = 0;
                    t_pathPoint._TargetPosIndex = 1;
                    break;
            }
        }

        /// <summary>
        /// Accepts only while idle, that is while the step delegate is UpdateTheRunning_Null. The
        /// first path to ask takes _receivingPathName, and other paths are refused until the claim
        /// is released; the position and goods name are not consulted.
        /// </summary>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            if (_animatorFunc != UpdateTheRunning_Null)
            {
                return false;
            }

            if (_receivingPathName == t_pathName)
            {
                return true;
            }
            else if (_receivingPathName == "")
            {
                _receivingPathName = t_pathName;
                return true;
            }

            return false;
        }

        //获取物品的交接坐标
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int i = 0;
            // With no previous entity, as for goods born at this machine, the handover point lies
            // 0.5 units behind the interface root along its forward axis.
            if (t_lastEntity == null)
            {
                //如果出生点的方向轴，则为设备的接口点
                return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position - _adsorptionInfo._AdsorptionComponent.InterfaceRoot.forward * 0.5f;
            }
            else
            {
                Vector3 t_Vector3 = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
                UInt32 t_ID = t_lastEntity._AdsorptionComponent.Owner.ID;
                // Otherwise the interface child whose linked ID matches the previous entity is
                // used; if none matches, the interface root position is returned.
                for (i = 0; i < _adsorptionInfo._AdsorptionComponent.InterfaceNum; i++)
                {
                    if (_adsorptionInfo._InterfaceLinkedID[i] == t_ID)
                    {
                        t_Vector3 = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                        break;
                    }
                }

                return t_Vector3;
            }
        }

        //出生物品，托板会还需要设定托盘数量
        //返回物体表示载货台可以放置货物（设备为空或者设备为表面没货物的物体）
        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            // Spawns goods one unit behind the interface and feeds them in as if handed over, but
            // only if Call_IsCanIntoGoods accepts, which also claims the path; otherwise it
            // returns false. The path name is passed for both the path and goods name arguments.
            var _interface = _adsorptionInfo._AdsorptionComponent.InterfaceRoot;
            Vector3 t_pos = _interface.position - _interface.forward;
            if(Call_IsCanIntoGoods(t_pos,
             t_MotionPath._PathName.Value,
             t_MotionPath._PathName.Value))
            {
                Vector3Int t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_MotionPath._GoodsName);
                // Scale is the configured size over the asset's default size on each axis:
                // configured (100, 50, 20) against default (50, 50, 10) gives (2, 1, 2).
                Vector3 t_scale = new Vector3(t_MotionPath._GoodsSize.Value.x * 1.0f / t_size.x,
                                    t_MotionPath._GoodsSize.Value.y * 1.0f / t_size.y,
                                    t_MotionPath._GoodsSize.Value.z * 1.0f / t_size.z);

                Transform t_Transform = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_MotionPath._GoodsName);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Transform);
                t_Transform.position = t_pos;
                // Goods take the model's rotation turned 90 degrees about its up axis.
                t_Transform.rotation = _transformC.Owner.ModelTrans.rotation
                    * Quaternion.AngleAxis(90, _transformC.Owner.ModelTrans.up);
                t_Transform.localScale = t_scale;
                AnimatorSystem.GoodsInfo t_goods = new AnimatorSystem.GoodsInfo
                {
                    _GoodsObj = t_Transform,
                    _goodsDir = AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive
                };
                // _size holds configured z, x, y in that order times 0.01, so 120 becomes 1.2;
                // DistributedTheGoods reads it by _goodsDir and the platform code uses index 2 as
                // height.
                t_goods._size = new float[] { t_MotionPath._GoodsSize.Value.z * 0.01f,
                    t_MotionPath._GoodsSize.Value.x * 0.01f, t_MotionPath._GoodsSize.Value.y * 0.01f };
                Call_IntoGoodsToTheEquipment(t_MotionPath._PathName.Value, t_goods);
                return true;
            }

            return false;
        }

        //基于托盘的出生物品，托盘需要计数
        //返回false表示载货台不能放置货物（载货有货物，且上升或者下降有动作）
        bool BirthSimpleGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            // Adds one item to the platform stack, and only while running and below the 8-item
            // limit.
            if (_isRunning == false)
            {
                return false;
            }

            if (_goodsInfos.Count >= _maxNumOfGoods)
            {
                return false;
            }

            Vector3 t_pos = Vector3.zero;
            // The first item sits 0.13 below the platform origin; later items start at the last
            // item's position, except from stage 4 on, when they start at the platform base again.
            if (_goodsInfos.Count == 0)
            {
                t_pos = _loadingDorkObj.position;
                t_pos.y -= t_trayToForkOffsetY;
            }
            else
            {
                if (_animatorLevel < 4)
                {
                    t_pos = _goodsInfos[_goodsInfos.Count - 1]._GoodsObj.position;
                }
                else
                {
                    t_pos = _loadingDorkObj.position;
                    t_pos.y -= t_trayToForkOffsetY;
                }
            }

            Vector3Int t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_MotionPath._GoodsName);
            // This scale maps configured y, z and x onto the object's x, y and z axes, unlike the
            // other spawn methods.
            Vector3 t_scale = new Vector3(t_MotionPath._GoodsSize.Value.y * 1.0f / t_size.y,
                                t_MotionPath._GoodsSize.Value.z * 1.0f / t_size.z,
                                t_MotionPath._GoodsSize.Value.x * 1.0f / t_size.x);

            Transform t_Transform = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_MotionPath._GoodsName);
            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Transform);
            t_Transform.position = t_pos;
            t_Transform.rotation = _transformC.Owner.ModelTrans.rotation
                * Quaternion.AngleAxis(90, _transformC.Owner.ModelTrans.up);
            t_Transform.localScale = t_scale;
            AnimatorSystem.GoodsInfo t_goods = new AnimatorSystem.GoodsInfo
            {
                _GoodsObj = t_Transform,
                _goodsDir = AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive
            };
            t_goods._size = new float[] { t_MotionPath._GoodsSize.Value.z * 0.01f,
                    t_MotionPath._GoodsSize.Value.x * 0.01f, t_MotionPath._GoodsSize.Value.y * 0.01f };
            // Items move from the interface root toward interface child 1.
            t_goods._moveDir = (_adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(1).position - _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position).normalized;
            t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);

            //在载货台需要移动的货物数目大于已有物体数目时，则新增的物品不需要移动
            if (_animatorLevel == 4)
            {
                //按照载货台上升距离移动已有物品
                MoveTheGoods(_goodsInfos.Count - 1, t_goods._size[2]);
                // At stage 4 every item except the last is first raised by the new item's height
                // (_size[2]), and the new item goes in just before the last entry, so that entry
                // keeps its place at the end of the list.
                _goodsInfos.Insert(_goodsInfos.Count - 1, t_goods);
            }
            else
            {
                // Otherwise the new item is appended. An idle machine starts distribution; a busy
                // one raises the earlier items by the new height so the new one sits under them,
                // and counts it into a lift already in progress (t_liftGoodsNum > 0).
                _goodsInfos.Add(t_goods);
                if (_animatorFunc == UpdateTheRunning_Null)
                {
                    DistributedTheGoods();
                }
                else
                {
                    if (t_liftGoodsNum > 0)
                    {
                        ++t_liftGoodsNum;
                    }

                    MoveTheGoods(_goodsInfos.Count - 1, t_goods._size[2]);
                }
            }
            return true;
        }

        //上料机为成垛产量，无须考虑托盘
        //返回false表示载货台不能放置货物（载货有货物，且上升或者下降有动作）
        bool BirthComplexGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            // Loads a whole stack at once as _maxNumOfGoods single items; refused while not
            // running or while anything is on the platform.
            if (_isRunning == false)
            {
                return false;
            }

            if (_goodsInfos.Count > 0)
            {
                return false;
            }

            Vector3 t_pos = Vector3.zero;
            t_pos = _loadingDorkObj.position;
            t_pos.y -= t_trayToForkOffsetY;

            Vector3Int t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_MotionPath._GoodsName);
            Vector3 t_scale = new Vector3(t_MotionPath._GoodsSize.Value.x * 1.0f / t_size.x,
                                1, t_MotionPath._GoodsSize.Value.z * 1.0f / t_size.z);
            Quaternion t_quatern = _transformC.Owner.ModelTrans.rotation
                * Quaternion.AngleAxis(90, _transformC.Owner.ModelTrans.up);

            // The single-item asset name is the stack name without its last character.
            string t_goodsName = t_MotionPath._GoodsName.Remove(t_MotionPath._GoodsName.Length - 1);
            // Each item gets one eighth of the stack height: a configured z of 120 gives 1.2 *
            // 0.125 = 0.15. The start is raised by 8 such heights and each pass lowers it first,
            // so items land at 1.05, 0.90 and so on down to 0 above the base, top item first in
            // the list and bottom item last.
            float t_y_height = t_MotionPath._GoodsSize.Value.z * 0.01f * 0.125f;
            t_pos += _loadingDorkObj.up * (t_y_height * _maxNumOfGoods);

            Vector3 t_moveOffset = _loadingDorkObj.up * t_y_height;
            for (int i = _maxNumOfGoods - 1; i > -1; --i)
            {
                t_pos -= t_moveOffset;
                Transform t_Transform = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Transform);
                t_Transform.position = t_pos;
                t_Transform.rotation = t_quatern;
                t_Transform.localScale = t_scale;
                AnimatorSystem.GoodsInfo t_goods = new AnimatorSystem.GoodsInfo
                {
                    _GoodsObj = t_Transform,
                    _goodsDir = AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive
                };
                t_goods._size = new float[] { t_MotionPath._GoodsSize.Value.z * 0.01f,
                    t_MotionPath._GoodsSize.Value.x * 0.01f, t_y_height };
                t_goods._moveDir = (_adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(1).position - _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position).normalized;
                t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);

                _goodsInfos.Add(t_goods);
            }

            // Distribution starts only if the machine is idle.
            if (_animatorFunc == UpdateTheRunning_Null)
            {
                DistributedTheGoods();
            }
            return true;
        }

        /// <summary>
        /// At the path end goods stop at this interface root; otherwise the next entity picks the
        /// handover point, given this entity's adsorption info.
        /// </summary>
        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            if (t_indexInPath == t_motionInfo._PathEntityIDs.Count - 1)
            {
                return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
            }
            else
            {
                uint t_entityID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
                var t_motion = _animatorSystem.Call_GetTheTargetMotion(t_entityID);
                return t_motion.Call_GetTheHandoverPosOfGoods(_adsorptionInfo, t_motionInfo);
            }
        }

        //交付物品到相应设备上
        protected override bool DeliverGoods(int t_goodsIndex)
        {
            // Hands goods to the next entity on their path and drops them from this machine; no
            // acceptance check is made here, and the goods must not be at the path end, because
            // the next entity ID is read at _IndexInThePath + 1. Always returns true.
            AnimatorSystem.GoodsInfo t_goodsInfo = _goodsInfos[t_goodsIndex];
            AnimatorSystem.PathPointInfo t_pathPoint = null;
            MotionSimulationSystem.MotionPathInfo t_motionPath = null;

            //判断路径是否结束
            t_pathPoint = _pathInfos[t_goodsInfo._IndexOfPath];
            t_motionPath = _motionPathInfos[t_goodsInfo._IndexOfPath];

            //判断目标实体是否可以接收物品
            var t_targetMotion = _animatorSystem.Call_GetTheTargetMotion(
                t_motionPath._PathEntityIDs[t_pathPoint._IndexInThePath + 1]);
            t_targetMotion.Call_IntoGoodsToTheEquipment(
                t_motionPath._PathName.Value, t_goodsInfo);
            _goodsInfos.RemoveAt(t_goodsIndex);

            return true;
        }

        void DistributedTheGoods()
        {
            // Starts lowering the platform with all goods on it toward the rest y minus one layer
            // (0.15). The step is recomputed from the current deltaTime: Speeds[1] = 50 at 0.02
            // gives -0.01 per frame. At least one goods entry is needed, since the last one is
            // read below.
            _isDistributed = true;
            _animatorLevel = 0;
            t_moveDelta = -_animatorComponent.Speeds[1] * Time.deltaTime * 0.01f;
            t_liftGoodsNum = _goodsInfos.Count;
            t_targetValue = t_loadFockPosY - t_highOfTray;
            _animatorFunc = UpdateTheRunning_Lifting;

            var t_goods = _goodsInfos[t_liftGoodsNum - 1];
            int t_indexOfPath = t_goods._IndexOfPath;
            AnimatorSystem.PathPointInfo t_pathPoint = _pathInfos[t_indexOfPath];
            // The last item's path goes back to target 0, and that point is moved back along the
            // item's move direction by half its size on the _goodsDir axis. The change is written
            // into the stored path point itself and stays there.
            t_pathPoint._TargetPosIndex = 0;
            //交接点转换为托盘的放落点
            t_pathPoint._TargetPosInThePath[0] -= t_goods._moveDir * (t_goods._size[(int)t_goods._goodsDir] * 0.5f);

            // The path of that item takes the receiving claim.
            _receivingPathName = _motionPathInfos[t_indexOfPath]._PathName.Value;
        }

        /// <summary>
        /// Shifts the first t_MoveNum goods along the platform's up axis by t_offset, where a
        /// negative offset lowers them, with the count clamped to the list size; items past the
        /// count, such as a newly added bottom item, stay put.
        /// </summary>
        void MoveTheGoods(int t_MoveNum, float t_offset)
        {
            if (t_MoveNum > _goodsInfos.Count)
            {
                t_MoveNum = _goodsInfos.Count;
            }

            t_vec3 = _loadingDorkObj.up * t_offset;
            for (int i = 0; i < t_MoveNum; i++)
            {
                _goodsInfos[i]._GoodsObj.position += t_vec3;
            }
        }

        /// <summary>
        /// Snaps forks and platform to rest: children 0 and 1 at the recorded x, children 2 and 3
        /// at its negative. Children 0 and 2 keep child 0's y and z, children 1 and 3 take child
        /// 0's y with child 1's z, and the platform returns to local (0, rest y, 0).
        /// </summary>
        void ResetTheForkPos()
        {
            t_vec3 = _loadingDorkObj.GetChild(0).localPosition;
            t_vec3.x = t_leftForkPosX;
            _loadingDorkObj.GetChild(0).localPosition = t_vec3;
            t_vec3.x = -t_leftForkPosX;
            _loadingDorkObj.GetChild(2).localPosition = t_vec3;
            t_vec3.z = _loadingDorkObj.GetChild(1).localPosition.z;
            t_vec3.x = t_leftForkPosX;
            _loadingDorkObj.GetChild(1).localPosition = t_vec3;
            t_vec3.x = -t_leftForkPosX;
            _loadingDorkObj.GetChild(3).localPosition = t_vec3;

            t_vec3 = Vector3.zero;
            t_vec3.y = t_loadFockPosY;
            _loadingDorkObj.localPosition = t_vec3;
        }
        #endregion
        #region 动作函数

        //空，表示设备并不移动
        protected void UpdateTheRunning_Null()
        {

        }

        //等待运行
        protected void UpdateTheRunning_Wait()
        {
            AnimatorSystem.GoodsInfo t_goodsInfo = null;
            AnimatorSystem.PathPointInfo t_pathPoint = null;
            MotionSimulationSystem.MotionPathInfo t_motionPath = null;
            // Moves the last goods entry toward its current target point by one step per frame; on
            // arrival the target index and _taskType choose what happens next.
            int index = _goodsInfos.Count - 1;
            t_goodsInfo = _goodsInfos[index];
            t_pathPoint = _pathInfos[t_goodsInfo._IndexOfPath];
            t_motionPath = _motionPathInfos[t_goodsInfo._IndexOfPath];

            // Arrival uses the overshoot test on x and z only.
            if (IsCompleteTheMove(t_goodsInfo._GoodsObj.position,
                t_pathPoint._TargetPosInThePath[t_pathPoint._TargetPosIndex], t_goodsInfo._moveDelta))
            {
                // Target 1 reached: goods at the path end go back to the pool and the claim is
                // freed; otherwise they are delivered.
                if (t_pathPoint._TargetPosIndex == 1)
                {
                    //已到达终点
                    if (t_pathPoint._IndexInThePath + 1 == t_motionPath._PathEntityIDs.Count)
                    {
                        //隐藏
                        Singleton<PoolsManager>.Instance.PushObj(t_goodsInfo._GoodsObj);
                        _goodsInfos.RemoveAt(index);
                        _animatorFunc = UpdateTheRunning_Null;
                        _receivingPathName = "";
                    }
                    else
                    {
                        //运输货物
                        DeliverGoods(index);

                        // If goods remain after delivery, stage 3 lowers the platform with all of
                        // them by one layer to rest y minus 0.15, and in Lifting that stage leads
                        // to opening the forks.
                        if (_goodsInfos.Count > 0)
                        {
                            _animatorLevel = 3;
                            t_moveDelta = -t_liftSpeed;
                            t_liftGoodsNum = _goodsInfos.Count;
                            t_targetValue = t_loadFockPosY - t_highOfTray;
                            _animatorFunc = UpdateTheRunning_Lifting;
                        }
                        else
                        {
                            _animatorFunc = UpdateTheRunning_Null;
                            _receivingPathName = "";
                        }
                    }
                }
                else
                {
                    // Target 0 reached with a single pallet: the forks open toward rest x minus
                    // 0.15. With 8 items already present the stack is complete, so the path
                    // switches to target 1 and stage 5 makes OpenTheFork merge the items into one
                    // stack object; otherwise stage 1 starts another stacking cycle.
                    if (_taskType == 1)
                    {
                        //托盘运输,如果已放满，则不必换叉处理
                        if (_goodsInfos.Count == _maxNumOfGoods)
                        {
                            t_pathPoint._TargetPosIndex = 1;

                            _animatorLevel = 5;
                        }
                        else
                        {
                            //预备合叉
                            _animatorLevel = 1;
                        }

                        //载货台移动至托盘放置位置
                        t_targetValue = t_leftForkPosX - t_forkMoveLength;
                        t_moveDelta = -t_contractionSpeed;
                        _animatorFunc = UpdateTheRunning_OpenTheFork;
                    }
                    else if (_taskType == 2)
                    {
                        // Target 0 reached with a stack: nothing happens until the next entity
                        // accepts a single item, named as the stack minus its last character, at
                        // target 1; the check repeats each frame.
                        string t_goodsName = t_motionPath._GoodsName.Remove(t_motionPath._GoodsName.Length - 1);
                        if (!_animatorSystem.Call_GetTheTargetMotion(t_motionPath._PathEntityIDs[t_pathPoint._IndexInThePath + 1])
                            .Call_IsCanIntoGoods(t_pathPoint._TargetPosInThePath[1],
                            t_motionPath._PathName.Value,
                            t_goodsName))
                        {
                            //等待目标设备接收空间
                            return;
                        }

                        //预备合叉
                        _animatorLevel = 1;
                        //载货台移动至托盘放置位置
                        t_targetValue = t_leftForkPosX;
                        t_moveDelta = t_contractionSpeed;
                        // Forks close toward rest x while the stack object is swapped for
                        // _maxNumOfGoods single items.
                        _animatorFunc = UpdateTheRunning_ClosedFork;

                        //装上垛载货物
                        Vector3 t_pos = t_goodsInfo._GoodsObj.position;
                        Vector3Int t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_motionPath._GoodsName);
                        Vector3 t_scale = new Vector3(t_motionPath._GoodsSize.Value.x * 1.0f / t_size.x,
                            t_motionPath._GoodsSize.Value.y * 1.0f / t_size.y,
                            t_motionPath._GoodsSize.Value.z * 1.0f / t_size.z);
                        // Items are spaced by 0.15 times the stack's y scale along the goods' up
                        // axis. The first is placed 7 spacings above the stack position and each
                        // next one a spacing lower, so the bottom item is appended last.
                        Vector3 t_moveOffset = t_goodsInfo._GoodsObj.up * (t_highOfTray * t_scale.y);
                        t_pos += (_maxNumOfGoods - 1) * t_moveOffset;

                        // Entry 0 is removed as the stack entry; the stack object is returned to
                        // the pool once the new items have taken its position, rotation and path
                        // data.
                        _goodsInfos.RemoveAt(0);
                        t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_goodsName);
                        for (int i = 0; i < _maxNumOfGoods; i++)
                        {
                            Transform t_Transform = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName);
                            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Transform);
                            t_Transform.position = t_pos;
                            t_Transform.rotation = t_goodsInfo._GoodsObj.rotation;
                            t_Transform.localScale = t_scale;
                            t_pos -= t_moveOffset;

                            // Each item's _size is the single asset's default size times the
                            // stack's scale and 0.01, in z, x, y order.
                            AnimatorSystem.GoodsInfo t_newGoodsInfo = new AnimatorSystem.GoodsInfo
                            {
                                _GoodsObj = t_Transform,
                                _goodsDir = t_goodsInfo._goodsDir,
                                _IndexOfPath = t_goodsInfo._IndexOfPath,
                                _size = new float[] { t_size.z * 0.01f * t_scale.z,
                                                        t_size.x * 0.01f * t_scale.x, 
                                                        t_size.y * 0.01f * t_scale.y },
                                _moveDir = t_goodsInfo._moveDir,
                                _moveDelta = t_goodsInfo._moveDelta,
                            };

                            _goodsInfos.Add(t_newGoodsInfo);
                        }

                        Singleton<PoolsManager>.Instance.PushObj(t_goodsInfo._GoodsObj);
                        // All new items now share target 1, and Wait moves the last one, the
                        // bottom item, there.
                        t_pathPoint._TargetPosIndex = 1;
                    }
                }
            }
            else
            {
                // Not there yet: advance by the per-frame delta.
                t_goodsInfo._GoodsObj.position += t_goodsInfo._moveDelta;
            }
        }

        //升降机构动作
        protected void UpdateTheRunning_Lifting()
        {
            // Moves the platform's local y toward t_targetValue by t_moveDelta per frame and
            // carries the first t_liftGoodsNum goods the same distance; a count of 0 moves the
            // platform alone.
            if (IsCompleteTheMove(_loadingDorkObj.localPosition.y,
                t_targetValue, t_moveDelta))
            {
                // On arrival the platform snaps to the target and goods move by the remaining gap.
                // Example: y 0.005, target 0, step -0.01 gives (0 - 0.005) * -0.01 > 0, so it
                // steps to -0.005; the next test is negative, so y snaps to 0 and goods move
                // +0.005.
                t_vec3 = _loadingDorkObj.localPosition;
                float t_offset = t_targetValue - t_vec3.y;
                t_vec3.y = t_targetValue;
                _loadingDorkObj.localPosition = t_vec3;
                MoveTheGoods(t_liftGoodsNum, t_offset);
                // Single pallet: stage 2 closes the forks and ends at stage 4 after both
                // increments; any other stage ends the sequence and idles.
                if (_taskType == 1)
                {
                    if (_animatorLevel == 2)
                    {
                        //合叉
                        t_targetValue = t_leftForkPosX;
                        t_moveDelta = t_contractionSpeed;
                        _animatorFunc = UpdateTheRunning_ClosedFork;
                        ++_animatorLevel;
                    }
                    else
                    {
                        _animatorFunc = UpdateTheRunning_Null;
                    }
                }
                else
                {
                    // Other tasks: stage 3, reached after a delivery, opens the forks and ends at
                    // stage 5.
                    if (_animatorLevel == 3)
                    {
                        //移叉
                        t_targetValue = t_leftForkPosX - t_forkMoveLength;
                        t_moveDelta = -t_contractionSpeed;
                        _animatorFunc = UpdateTheRunning_OpenTheFork;
                        ++_animatorLevel;
                    }
                    else
                    {
                        //前提是货物数量为0或者1
                        if (_goodsInfos.Count == 1)
                        {
                            // Otherwise, at stage 0 after distribution or stage 6 after the empty
                            // forks rise, a single remaining item goes straight to target 1
                            // through Wait and ends at stage 3; with more items the forks close
                            // again and end at stage 2.
                            _animatorLevel = 2;
                            AnimatorSystem.GoodsInfo t_goodsInfo = null;
                            t_goodsInfo = _goodsInfos[0];
                            //等待货物传输
                            _pathInfos[t_goodsInfo._IndexOfPath]._TargetPosIndex = 1;
                            _animatorFunc = UpdateTheRunning_Wait;
                        }
                        else
                        {
                            _animatorLevel = 1;
                            //合叉
                            t_targetValue = t_leftForkPosX;
                            t_moveDelta = t_contractionSpeed;
                            _animatorFunc = UpdateTheRunning_ClosedFork;
                        }
                    }
                }
                ++_animatorLevel;
            }
            else
            {
                // Not there yet: the platform and the carried goods take one more step.
                t_vec3 = _loadingDorkObj.localPosition;
                t_vec3.y += t_moveDelta;
                _loadingDorkObj.localPosition = t_vec3;

                MoveTheGoods(t_liftGoodsNum, t_moveDelta);
            }
        }

        //叉臂闭合
        void UpdateTheRunning_ClosedFork()
        {
            // Steps fork child 0 along x by t_moveDelta, with child 1 copying its x and y while
            // keeping its own z, and children 2 and 3 moving the opposite way; arrival is tested
            // on child 0's x only.
            if (IsCompleteTheMove(_loadingDorkObj.GetChild(0).localPosition.x, t_targetValue, t_moveDelta))
            {
                //达到目标点
                //叉臂位置
                t_vec3 = _loadingDorkObj.GetChild(0).localPosition;
                // On arrival all four forks are set exactly to the target and its negative.
                t_vec3.x = t_targetValue;
                _loadingDorkObj.GetChild(0).localPosition = t_vec3;
                t_vec3.x = -t_targetValue;
                _loadingDorkObj.GetChild(2).localPosition = t_vec3;
                t_vec3.z = _loadingDorkObj.GetChild(1).localPosition.z;
                t_vec3.x = t_targetValue;
                _loadingDorkObj.GetChild(1).localPosition = t_vec3;
                t_vec3.x = -t_targetValue;
                _loadingDorkObj.GetChild(3).localPosition = t_vec3;


                // Single pallet: the platform then lifts all goods by one layer from its current
                // height. Other tasks: UpdateTheRunning_WaitDeliverGoods_Chaipan decides whether
                // Wait starts; if it refuses, ClosedFork stays current and, with the forks already
                // on target, this branch runs again next frame, stage increment included.
                if (_taskType == 1)
                {
                    t_targetValue = _loadingDorkObj.localPosition.y;
                    t_moveDelta = t_liftSpeed;
                    t_targetValue += t_highOfTray;
                    t_liftGoodsNum = _goodsInfos.Count;
                    _animatorFunc = UpdateTheRunning_Lifting;
                }
                else
                {
                    UpdateTheRunning_WaitDeliverGoods_Chaipan();
                }
                ++_animatorLevel;
            }
            else
            {
                t_vec3 = _loadingDorkObj.GetChild(0).localPosition;
                t_vec3.x += t_moveDelta;
                _loadingDorkObj.GetChild(0).localPosition = t_vec3;
                t_vec3.z = _loadingDorkObj.GetChild(1).localPosition.z;
                _loadingDorkObj.GetChild(1).localPosition = t_vec3;
                t_vec3 = _loadingDorkObj.GetChild(2).localPosition;
                t_vec3.x -= t_moveDelta;
                _loadingDorkObj.GetChild(2).localPosition = t_vec3;
                t_vec3.z = _loadingDorkObj.GetChild(3).localPosition.z;
                _loadingDorkObj.GetChild(3).localPosition = t_vec3;
            }
        }

        //叉臂张开,（仅用于拆盘子动作）
        void UpdateTheRunning_OpenTheFork()
        {
            // Same fork motion as ClosedFork, used with a negative step toward rest x minus 0.15.
            if (IsCompleteTheMove(_loadingDorkObj.GetChild(0).localPosition.x, t_targetValue, t_moveDelta))
            {
                //达到目标点
                //叉臂位置
                t_vec3 = _loadingDorkObj.GetChild(0).localPosition;
                t_vec3.x = t_targetValue;
                _loadingDorkObj.GetChild(0).localPosition = t_vec3;
                t_vec3.x = -t_targetValue;
                _loadingDorkObj.GetChild(2).localPosition = t_vec3;
                t_vec3.z = _loadingDorkObj.GetChild(1).localPosition.z;
                t_vec3.x = t_targetValue;
                _loadingDorkObj.GetChild(1).localPosition = t_vec3;
                t_vec3.x = -t_targetValue;
                _loadingDorkObj.GetChild(3).localPosition = t_vec3;

                if (_taskType == 1)
                {
                    // Single pallet at stage 1: the empty forks go down to one layer below rest,
                    // carrying no goods, and end at stage 2 so that Lifting closes them.
                    if (_animatorLevel == 1)
                    {
                        t_liftGoodsNum = 0;
                        t_moveDelta = -t_liftSpeed;
                        t_targetValue = t_loadFockPosY - t_highOfTray;
                        _animatorFunc = UpdateTheRunning_Lifting;
                    }
                    else
                    {
                        //将垛放下
                        AnimatorSystem.GoodsInfo t_goodsInfo = null;
                        MotionSimulationSystem.MotionPathInfo t_motionPath = null;
                        // Stage 5, stack full: every item goes back to the pool and is replaced by
                        // one stack object at the last item's position, named by appending the
                        // stack character to the path's goods name, and sent to target 1 through
                        // Wait.
                        t_goodsInfo = _goodsInfos[_goodsInfos.Count - 1];
                        //等待货物传输
                        _pathInfos[t_goodsInfo._IndexOfPath]._TargetPosIndex = 1;
                        _animatorFunc = UpdateTheRunning_Wait;
                        t_motionPath = _motionPathInfos[t_goodsInfo._IndexOfPath];


                        string t_goodsName = t_motionPath._GoodsName + "垛";
                        Vector3 t_pos = t_goodsInfo._GoodsObj.position;
                        Vector3Int t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_motionPath._GoodsName);
                        Transform t_Transform = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Transform);
                        t_Transform.position = t_pos;
                        t_Transform.rotation = t_goodsInfo._GoodsObj.rotation;
                        // The stack's scale uses the single pallet's default size, while its _size
                        // uses the stack asset's default size times that scale.
                        Vector3 t_scale = new Vector3(
                            t_motionPath._GoodsSize.Value.x * 1.0f / t_size.x,
                            t_motionPath._GoodsSize.Value.y * 1.0f / t_size.y,
                            t_motionPath._GoodsSize.Value.z * 1.0f / t_size.z);
                        t_Transform.localScale = t_scale;

                        t_size = _animatorSystem.Call_GetTheGoodsDefaultSize(t_goodsName);
                        AnimatorSystem.GoodsInfo t_newGoodsInfo = new AnimatorSystem.GoodsInfo
                        {
                            _GoodsObj = t_Transform,
                            _goodsDir = t_goodsInfo._goodsDir,
                            _IndexOfPath = t_goodsInfo._IndexOfPath,
                            _size = new float[] { t_size.z * 0.01f * t_scale.z,
                                t_size.x * 0.01f * t_scale.x, t_size.y * 0.01f * t_scale.y },
                            _moveDir = t_goodsInfo._moveDir,
                            _moveDelta = t_goodsInfo._moveDelta,
                        };

                        for (int i = 0; i < _goodsInfos.Count; i++)
                        {
                            Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[i]._GoodsObj);
                        }

                        _goodsInfos.Clear();
                        _goodsInfos.Add(t_newGoodsInfo);
                    }
                }
                else
                {
                    // Other tasks: after opening, the empty forks rise back to rest y, where
                    // Lifting either sends the last item on or closes the forks again.
                    t_moveDelta = t_liftSpeed;
                    t_liftGoodsNum = 0;
                    t_targetValue = t_loadFockPosY;
                    _animatorFunc = UpdateTheRunning_Lifting;
                }
                ++_animatorLevel;
            }
            else
            {
                t_vec3 = _loadingDorkObj.GetChild(0).localPosition;
                t_vec3.x += t_moveDelta;
                _loadingDorkObj.GetChild(0).localPosition = t_vec3;
                t_vec3.z = _loadingDorkObj.GetChild(1).localPosition.z;
                _loadingDorkObj.GetChild(1).localPosition = t_vec3;
                t_vec3 = _loadingDorkObj.GetChild(2).localPosition;
                t_vec3.x -= t_moveDelta;
                _loadingDorkObj.GetChild(2).localPosition = t_vec3;
                t_vec3.z = _loadingDorkObj.GetChild(3).localPosition.z;
                _loadingDorkObj.GetChild(3).localPosition = t_vec3;
            }
        }

        //等待交付物料(针对垛进行处理)
        void UpdateTheRunning_WaitDeliverGoods_Chaipan()
        {
            AnimatorSystem.GoodsInfo t_goodsInfo = null;
            AnimatorSystem.PathPointInfo t_pathPoint = null;
            MotionSimulationSystem.MotionPathInfo t_motionPath = null;
            // Lets Wait move the bottom (last) item only once the next entity accepts it at target
            // 1; otherwise it returns and leaves the current step delegate unchanged.
            int index = _goodsInfos.Count - 1;
            t_goodsInfo = _goodsInfos[index];
            t_pathPoint = _pathInfos[t_goodsInfo._IndexOfPath];
            t_motionPath = _motionPathInfos[t_goodsInfo._IndexOfPath];
            //拆垛动作无须处理，并且判断目标位置能否接收物料        
            if (!_animatorSystem.Call_GetTheTargetMotion(t_motionPath._PathEntityIDs[t_pathPoint._IndexInThePath + 1])
                .Call_IsCanIntoGoods(t_pathPoint._TargetPosInThePath[1],
                t_motionPath._PathName.Value,
                t_goodsInfo._GoodsObj.name))
            {
                return;
            }

            _animatorFunc = UpdateTheRunning_Wait;
        }
        #endregion
        #region 物料空间函数

        //检查匹配设备是否可以接收托盘
        //目前仅支持载货机叉臂臂长对应位置，不支持探头位置
        bool CheckTheMatchEquipmentIsCanRecGoods(string t_pathName)
        {
            // Returns false when a linked entity past the interface slots (from index InterfaceNum
            // on) holds goods but is not the entity just before this one on the named path; the
            // head of a path skips that comparison. The path index lookup gives the same result on
            // every pass.
            BaseMotion t_baseMotion = null;
            uint t_ID = 0;
            //先将接口纳入检测范围
            for (int i = _adsorptionInfo._AdsorptionComponent.InterfaceNum; i < _adsorptionInfo._InterfaceLinkedID.Count; i++)
            {
                t_ID = _adsorptionInfo._InterfaceLinkedID[i];
                if (_animatorSystem.MotionOfEntities.TryGetValue(t_ID, out t_baseMotion)
                    && t_baseMotion.Call_IsHadGoodsInTheEntity())
                {
                    //有物体
                    int indexInpath = 0;
                    GetTheMotionPathIndex(t_pathName, ref indexInpath);
                    int t_indexInPath = _pathInfos[indexInpath]._IndexInThePath;
                    if (t_indexInPath != 0)
                    {
                        --t_indexInPath;
                        if (_motionPathInfos[indexInpath]._PathEntityIDs[t_indexInPath] != t_ID)
                        {
                            //设备ID不一致，当前时托盘未与该设备连接
                            return false;
                        }
                    }
                }
            }

            //至此已判断完毕，可以允许托盘出库，并放置到指定设备上
            return true;
        }
        #endregion

        /// <summary>
        /// Arrival means having passed the target on x or z, with the remaining distance opposite
        /// in sign to the step: x 1.02, target 1.0, step +0.01 gives -0.02 * 0.01 &lt; 0. The test
        /// is strict, so landing exactly on the target counts only after one more step; y is
        /// ignored, and an axis whose step is 0.0001 or less never reports arrival.
        /// </summary>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.x -= t_pos.x;
            if (t_targetPos.x * t_moveDelta.x < 0
                && Mathf.Abs(t_moveDelta.x) > 0.0001f)
            {
                return true;
            }

            t_targetPos.z -= t_pos.z;
            if (t_targetPos.z * t_moveDelta.z < 0
                && Mathf.Abs(t_moveDelta.z) > 0.0001f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scalar version using &lt;=, so standing exactly on the target counts as arrived; this is
        /// why ClosedFork and OpenTheFork see arrival again after snapping the forks onto the
        /// target.
        /// </summary>
        private bool IsCompleteTheMove(float t_pos, float t_targetPos, float t_moveDelta)
        {
            t_targetPos -= t_pos;
            if (t_targetPos * t_moveDelta <= 0
                && Mathf.Abs(t_moveDelta) > 0.0001f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Y-only version, without the minimum-step guard.
        /// </summary>
        private bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.y -= t_pos.y;
            if (t_targetPos.y * t_moveDelta.y < 0)
            {
                return true;
            }

            return false;
        }
    }
}
