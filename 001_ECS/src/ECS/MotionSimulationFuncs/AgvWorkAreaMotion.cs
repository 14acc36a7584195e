/*
 * Drives the vehicles that shuttle goods inside a rectangular work area and plans their routes
 * over a grid built from the area's footprint. The first bound motion path triggers
 * PlayMotion_Enter, which collects the vehicle entities standing inside the area and builds the
 * pathfinding grid. Each later binding assigns the next free vehicle and an animator to the path
 * and stores a pickup direction and a drop direction for it. An upstream request through
 * Call_IsCanIntoGoods queues a pickup point. PlayMotion_Update then sends an idle vehicle there,
 * and CallBack_FinishMoving marks the request ready. Goods handed over through
 * Call_IntoGoodsToTheEquipment are routed to the downstream handover point, and
 * CallBack_ReadyForelivery passes them on. _pathInfos, _motionPathInfos, _forkAGV and
 * _agvAnimators share one path index, as do the three wait queues with each other.
 */
using System.Collections.Generic;
using ECS.MotionSimulationFuncs.Animators;
using System;
using UnityEngine;
using Astar;
using SyvoZo;
using static ECS.AnimatorSystem;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// AGV/RGV穿梭作业区间的动画控制类
    /// </summary>
    public class AgvWorkAreaMotion : BaseMotion, IController
    {
        /// <summary>
        /// Grid built once in PlayMotion_Enter and shared by both route planners; single cells are
        /// made unwalkable around a FindPath call and then restored to their previous state.
        /// </summary>
        private Pathfinding _pathfinder;
        /// <summary>
        /// 用于临时存储下标
        /// </summary>
        private int _loopIndex;

        /// <summary>
        /// 动画器存储
        /// </summary>
        private List<BaseAGV_Animator> _agvAnimators;

        /// <summary>
        /// AGV转向的速度
        /// </summary>
        private float _rotateSpeed;

        /// <summary>
        /// 接收该货物的队列
        /// </summary>
        private List<Vector3> _waitReceiveGoodsPosQueue;
        /// <summary>
        /// 接收该货物的队列对应状态
        /// </summary>
        private List<bool> _waitReceiveGoodsStateQueue;
        /// <summary>
        /// AGV存储
        /// </summary>
        private List<TransformComponent> _forkAGV;
        /// <summary>
        /// 当前的RGV路线是否有变化
        /// </summary>
        private bool _theRgvIsChange;
        /// <summary>
        /// 工人站立处和货物交接点的偏移
        /// </summary>
        private float _workersPosOffsetLength;

        /// <summary>
        /// 物体的初始化方法
        /// </summary>
        /// <param name="t_entityID">实体ID</param>
        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            // Capacities are only initial sizes; every list grows as paths and vehicles are added.
            _agvAnimators = new List<BaseAGV_Animator>(1);
            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
            _forkAGV = new List<TransformComponent>(2);
            _theRgvIsChange = false;
            _pathfinder = new Pathfinding();
            _workersPosOffsetLength = 4f;
            // The rotation speed is read once here from the animator component's speed table,
            // indexed by the rotate motion type, and is later passed to every animator task.
            _rotateSpeed = _animatorComponent.Speeds[(int)MotionTypeENum.RotateToTargetPos];
        }

        /// <summary>
        /// 运动过程中的方法
        /// </summary>
        public override void PlayMotion_Update()
        {
            if (_isRunning)
            {
                // Animators advance only while the motion is running.
                for (_loopIndex = _agvAnimators.Count - 1; _loopIndex >= 0; _loopIndex--)
                {
                    _agvAnimators[_loopIndex].UpdateAnimator();
                }
                // Dispatch work runs only after something has changed, so idle frames do not
                // repeat the pathfinding.
                if (_theRgvIsChange)
                {
                    UpdateTheWaitReceiveGoodsQueue();
                }
            }
        }

        /// <summary>
        /// 绑定路径
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The first binding runs PlayMotion_Enter before any vehicle is assigned, because the
            // code below reads _forkAGV, which that call fills, and depends on the grid it builds.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            PathPointInfo pathPointInfo = null;
            // Finds this entity's position in the path. Slot 0 of the direction array will hold
            // the pickup direction and slot 1 the drop direction.
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == _EntityID)
                {
                    pathPointInfo = new PathPointInfo
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[2] { Vector3.zero, Vector3.zero },
                    };
                    break;
                }
            }

            // Both infos are appended even when no vehicle is left, so path indices stay aligned
            // with the later vehicle and animator lists.
            _pathInfos.Add(pathPointInfo);
            _motionPathInfos.Add(t_motionInfo);

            // When there are more paths than vehicles, a tip message is sent and the path stays
            // bound without an animator; the removal code can hand a freed animator to it later.
            if (_forkAGV.Count < _motionPathInfos.Count)
            {
                this.SendMsgTipCom(20028);
                _theRgvIsChange = true;
                return;
            }

            TransformComponent forkAGV_Trans = null;
            // Animators are created in vehicle order, so the animator count is the index of the
            // first vehicle that has none yet.
            forkAGV_Trans = _forkAGV[_agvAnimators.Count];

            AnimatorComponent forkAGV_Anim = Singleton<Coordinator>.Instance
                .GetComponent<AnimatorComponent>(forkAGV_Trans.Owner);

            // The vehicle's animator function string must parse as an AGV_Type; when it does not,
            // the else branch drops that vehicle.
            if (Enum.TryParse(forkAGV_Anim.AnimtorFunc, out AGV_Type t_animatorType))
            {
                BaseAGV_Animator agvAnimator = Singleton<AGVAnimatorsMgr>.Instance
                .GetOneRgvAnimator(t_animatorType);

                //准备上料的处理
                uint scrEntityID = t_motionInfo._PathEntityIDs[0];
                BaseMotion scrMotion = _animatorSystem.Call_GetTheTargetMotion(scrEntityID);
                _interactionsSystem.Entities.TryGetValue(scrEntityID, out TransformComponent scrEntityTrans);
                // For the two drawn-site models the direction comes from the model transform: for
                // "60" it is forward when goodsDir is 0 and right otherwise, and for "63" it is
                // always right.
                if (IsTheGroundStacking(scrEntityTrans.Owner))
                {
                    //站点为画图绘制的场地
                    switch (scrEntityTrans.Owner.ModelTableID)
                    {
                        case "60"://地面立体仓库
                            GroundStacking_DefComponent goodsPos = Singleton<Coordinator>.Instance
                                .GetComponent<GroundStacking_DefComponent>(scrEntityTrans.Owner);
                            pathPointInfo._TargetPosInThePath[0] = (goodsPos.goodsDir.Value == 0)
                                ? scrEntityTrans.Owner.ModelTrans.forward
                                : scrEntityTrans.Owner.ModelTrans.right;
                            break;
                        case "63"://砖道
                            pathPointInfo._TargetPosInThePath[0] = scrEntityTrans.Owner.ModelTrans.right;
                            break;
                    }
                }
                else
                {
                    //站点为常规设备
                    _adsorptionSystem.entitys.TryGetValue(scrEntityID, out AdsorptionSystem.AdsorptionInfo t_lastAdsorptionInfo);
                    // For a Single_Line interface layout the scan starts at the upper half,
                    // (InterfaceNum + 1) / 2; with 4 interfaces it checks indices 2 and 3. Other
                    // layouts start at 0. Each unlinked interface overwrites slot 0, so the
                    // highest free index scanned wins.
                    for (_loopIndex = (t_lastAdsorptionInfo._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                        ? ((t_lastAdsorptionInfo._AdsorptionComponent.InterfaceNum + 1) / 2)
                        : 0; _loopIndex < t_lastAdsorptionInfo._AdsorptionComponent.InterfaceNum; _loopIndex++)
                    {
                        if (t_lastAdsorptionInfo._InterfaceLinkedID[_loopIndex] == GlobalData.MaxEntity)
                        {
                            Transform adsorbedInterface = t_lastAdsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                            pathPointInfo._TargetPosInThePath[0] = adsorbedInterface.forward;
                        }
                    }
                }

                //准备下料的处理
                scrEntityID = t_motionInfo._PathEntityIDs[2];
                BaseMotion nextmotion = _animatorSystem.Call_GetTheTargetMotion(scrEntityID);
                scrEntityTrans = null;
                _interactionsSystem.Entities.TryGetValue(scrEntityID, out scrEntityTrans);

                //将中间出料口与设备对接
                if (IsTheGroundStacking(scrEntityTrans.Owner))
                {
                    //站点为画图绘制的场地
                    switch (scrEntityTrans.Owner.ModelTableID)
                    {
                        case "60"://地面立体仓库
                            GroundStacking_DefComponent goodsPos = Singleton<Coordinator>.Instance
                                .GetComponent<GroundStacking_DefComponent>(scrEntityTrans.Owner);
                            pathPointInfo._TargetPosInThePath[1] = (goodsPos.goodsDir.Value == 0)
                            ? scrEntityTrans.Owner.ModelTrans.forward
                            : scrEntityTrans.Owner.ModelTrans.right;
                            break;
                        case "63"://砖道
                            pathPointInfo._TargetPosInThePath[1] = scrEntityTrans.Owner.ModelTrans.right;
                            break;

                    }
                }
                else
                {
                    //站点为常规设备
                    _adsorptionSystem.entitys.TryGetValue(scrEntityID, out AdsorptionSystem.AdsorptionInfo t_lastAdsorptionInfo);
                    // For the downstream station the scan runs downward. With Single_Line it
                    // starts at (InterfaceNum + 1) / 2 - 1, which is index 1 for 4 interfaces, and
                    // the direction is negated; otherwise it starts at InterfaceNum - 1. The
                    // lowest free index is written last.
                    float tempUnityDir = 1f;
                    _loopIndex = t_lastAdsorptionInfo._AdsorptionComponent.InterfaceNum - 1;
                    if (t_lastAdsorptionInfo._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                    {
                        _loopIndex = ((t_lastAdsorptionInfo._AdsorptionComponent.InterfaceNum + 1) / 2) - 1;
                        tempUnityDir = -1f;
                    }
                    for (; _loopIndex > -1; _loopIndex--)
                    {
                        if (t_lastAdsorptionInfo._InterfaceLinkedID[_loopIndex] == GlobalData.MaxEntity)
                        {
                            Transform InterfacesTrans = t_lastAdsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                            pathPointInfo._TargetPosInThePath[1] = InterfacesTrans.forward * tempUnityDir;
                        }
                    }
                }

                // The animator receives its vehicle and both neighbouring motions, which it later
                // uses for GetTheAgvNextMotion and path-name checks.
                if (_forkAGV.Count > _agvAnimators.Count)
                {
                    agvAnimator.OnResetTheDeviceObj(_forkAGV[_agvAnimators.Count], forkAGV_Anim);
                    agvAnimator.OnResetTheLastAndNextMotion(scrMotion, nextmotion, t_motionInfo._PathName.Value);
                    _agvAnimators.Add(agvAnimator);
                }
            }
            else
            {
                // Removing the unparsable vehicle moves the next vehicle into this index, so the
                // next binding tries that one instead.
                _forkAGV.RemoveAt(_agvAnimators.Count);
            }

            // Raises the flag so the next update checks whether the new vehicle can serve queued
            // requests.
            _theRgvIsChange = true;
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            //筛选叉车
            UpdateTheForkAgv();

            //算网格矩阵
            for (_loopIndex = 0; _loopIndex < _forkAGV.Count; _loopIndex++)
            {
                // Vehicles are raised 100 units only while CreateGrid runs and lowered by the same
                // amount afterwards, so the grid is built without them at their ground positions.
                _forkAGV[_loopIndex].Owner.ModelTrans.position += Vector3.up * 100f;
            }

            var startTrans = _transformC.Owner.ModelTrans;
            Vector3 maxBound = Vector3.zero, minBound = Vector3.zero;
            // Takes the axis-aligned bounds of the area's rotated footprint, from half its depth
            // along forward and half its width along right. The grid size is the resulting X and Z
            // extents.
            GlobalMath.GetTheBoundRect(startTrans.position,
                startTrans.forward * (_transformC.GetTheModelsSize().z * 0.5f),
                startTrans.right * (_transformC.GetTheModelsSize().x * 0.5f),
                startTrans.up, ref maxBound, ref minBound);
            Vector2 startMapSize = Vector2.zero;
            startMapSize.x = maxBound.x - minBound.x;
            startMapSize.y = maxBound.z - minBound.z;

            // The grid is built against the Model and Outline layers only.
            int tempLayerNum = 1 << LayerMask.NameToLayer("Model") |
                1 << LayerMask.NameToLayer("Outline");
            _pathfinder.CreateGrid(2, startMapSize, startTrans.position, tempLayerNum);

            for (_loopIndex = 0; _loopIndex < _forkAGV.Count; _loopIndex++)
            {
                _forkAGV[_loopIndex].Owner.ModelTrans.position -= Vector3.up * 100f;
            }
        }

        /// <summary>
        /// 结束播放
        /// </summary>
        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            // Clears vehicles and animators; because removal also empties _pathInfos, the next
            // binding runs PlayMotion_Enter again and picks the vehicles up afresh.
            _forkAGV.Clear();
            _agvAnimators.Clear();
        }

        /// <summary>
        /// 将路线移除，若管理的路线归零，则隐藏起来
        /// </summary>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int loopyIndex = 0;
            // Nothing in the path lists changes when the name is not bound, but the wait-queue
            // cleanup at the end still runs.
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref loopyIndex))
            {
                // Only paths that own an animator release a vehicle; paths bound without one skip
                // straight to the goods cleanup.
                if (loopyIndex < _agvAnimators.Count)
                {
                    BaseAGV_Animator agvAnimator = _agvAnimators[loopyIndex];
                    // The animator's current task is cancelled before the animator is reused or
                    // dropped.
                    agvAnimator.RemoveTheAnimatorTask();
                    _agvAnimators.RemoveAt(loopyIndex);
                    TransformComponent agv = _forkAGV[loopyIndex];
                    _forkAGV.RemoveAt(loopyIndex);
                    // True when some path has no animator. Example: 2 animators and 3 paths,
                    // remove path 0. One animator remains, the test is 3 > 2, and the freed
                    // animator takes path 2, which becomes index 1 after the removal below. That
                    // matches the index it is appended at.
                    if (_motionPathInfos.Count > _agvAnimators.Count + 1)//移除之后有第二个动画器需要处理
                    {
                        uint scrEntityID = _motionPathInfos[_agvAnimators.Count + 1]._PathEntityIDs[0];
                        BaseMotion scrMotion = _animatorSystem.Call_GetTheTargetMotion(scrEntityID);
                        scrEntityID = _motionPathInfos[_agvAnimators.Count + 1]._PathEntityIDs[2];
                        BaseMotion nextMotion = _animatorSystem.Call_GetTheTargetMotion(scrEntityID);
                        Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(agv.Owner);
                        agvAnimator.OnResetTheLastAndNextMotion(scrMotion, nextMotion, _motionPathInfos[_agvAnimators.Count + 1]._PathName.Value);
                        _agvAnimators.Add(agvAnimator);
                        _theRgvIsChange = true;
                    }
                    // The freed vehicle goes back at the end of the list in either case, so it
                    // lines up with a re-added animator or stays free for a later binding.
                    _forkAGV.Add(agv);
                }
                // Goods on the removed path go back to the pool. Goods on later paths have their
                // index decremented to follow the shift made by the RemoveAt calls below.
                if (_goodsInfos.Count > 0)
                {
                    for (_loopIndex = _goodsInfos.Count - 1; _loopIndex >= 0; _loopIndex--)
                    {
                        if (_goodsInfos[_loopIndex]._IndexOfPath == loopyIndex)
                        {
                            Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[_loopIndex]._GoodsObj);
                            _goodsInfos.RemoveAt(_loopIndex);
                        }
                        else if (_goodsInfos[_loopIndex]._IndexOfPath > loopyIndex)
                        {
                            _goodsInfos[_loopIndex]._IndexOfPath--;
                        }
                    }
                }
                // Removing the path entries happens after the goods indices are fixed up, since
                // that fix-up compares against the old index.
                _motionPathInfos.RemoveAt(loopyIndex);
                _pathInfos.RemoveAt(loopyIndex);

                // With no paths left, any remaining animators are dropped and the motion exits.
                if (_motionPathInfos.Count == 0)
                {
                    for (_loopIndex = _agvAnimators.Count - 1; _loopIndex >= 0; _loopIndex--)
                    {
                        _agvAnimators.RemoveAt(_loopIndex);
                    }
                    //隐藏起来
                    PlayMotion_Exit();
                }
            }

            // Drops the removed path's pending request from all three parallel queues and puts the
            // equipment back into the running state.
            for (_loopIndex = _waitReceiveGoodsQueue.Count - 1; _loopIndex >= 0; _loopIndex--)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    Call_SetThisEquipmentToRunning();
                    break;
                }
            }
        }

        /// <summary>
        /// 该动作接收货物
        /// </summary>
        /// <param name="t_pathName">路线名</param>
        /// <param name="t_goods">所携带的货物信息</param>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, GoodsInfo t_goods)
        {
            int pathIndex = 0;
            // Looks up the index of the path that delivered the goods.
            GetTheMotionPathIndex(t_pathName, ref pathIndex);
            uint scrEntityID = _motionPathInfos[pathIndex]._PathEntityIDs[2];
            // The downstream motion computes the handover point; it is given no adsorption info,
            // only the path.
            var handoverPos = _animatorSystem.Call_GetTheTargetMotion(scrEntityID)
                .Call_GetTheHandoverPosOfGoods(null, _motionPathInfos[pathIndex]);

            _interactionsSystem.Entities.TryGetValue(scrEntityID, out TransformComponent targetTransform);
            // Goods travel along the path's drop direction, slot 1.
            t_goods._moveDir = _pathInfos[pathIndex]._TargetPosInThePath[1];
            if (!IsTheGroundStacking(targetTransform.Owner))
            {
                // Except at drawn sites, the handover point is pulled back by half the goods'
                // length along its travel direction.
                handoverPos -= t_goods._moveDir * (t_goods._size[(int)t_goods._goodsDir] * 0.5f);
            }
            var startTrans = _forkAGV[pathIndex].Owner.ModelTrans;

            //创建寻路路径
            List<Node> nodes = null;
            Node offsetNode = null;
            bool tempNodeIsWalk = false;
            float halfOfNowGoodsInAgvDirLength = t_goods._size[(int)t_goods._goodsDir] * 0.5f;
            var goalUintVec = _pathInfos[pathIndex]._TargetPosInThePath[0];

            // Clearance distance = turning radius + half the goods' length + half the car length +
            // 0.15. For example, radius 1, goods size 1.2 and car length 2 give 1 + 0.6 + 1 + 0.15
            // = 2.75.
            _workersPosOffsetLength = _agvAnimators[pathIndex].GetLengthAndTurningRadOfTheAGV().turningRad;
            _workersPosOffsetLength += halfOfNowGoodsInAgvDirLength;
            _workersPosOffsetLength += _agvAnimators[pathIndex].GetLengthAndTurningRadOfTheAGV().carLength * 0.5f;
            _workersPosOffsetLength += 0.15f;
            // The route runs from a point that far in front of the goods to a point that far
            // beyond the handover along the drop direction.
            var startPos = t_goods._GoodsObj.forward * _workersPosOffsetLength + t_goods._GoodsObj.position;
            var endPos = handoverPos + t_goods._moveDir * _workersPosOffsetLength;
            // The cell 2 units back from the end toward the handover is blocked only for this
            // FindPath call and then restored. This keeps the route from passing through it
            // without changing the grid.
            offsetNode = _pathfinder.GetNodeFromWorldPoint(endPos - t_goods._moveDir * 2);
            if (offsetNode != null)
            {
                tempNodeIsWalk = offsetNode.walkable;
                offsetNode.walkable = false;
            }

            nodes = _pathfinder.FindPath(startPos, endPos, goalUintVec);
            if (offsetNode != null)
            {
                offsetNode.walkable = tempNodeIsWalk;
            }

            // The goods are registered on the path before the route result is known, so both
            // branches below can find them through CallBack_ReadyForelivery.
            t_goods._IndexOfPath = pathIndex;
            _goodsInfos.Add(t_goods);

            // With no route, a tip is sent, the goods are placed directly at the handover point
            // and delivered at once.
            if (nodes == null)
            {
                this.SendMsgTipCom(20029);
                t_goods._GoodsObj.position = handoverPos;
                CallBack_ReadyForelivery(t_pathName);
            }
            else
            {
                // Node positions become waypoints; the extra capacity leaves room for the handover
                // point that may be appended.
                List<Vector3> tempPosList = new List<Vector3>(nodes.Count + 1);
                for (_loopIndex = 0; _loopIndex < nodes.Count; _loopIndex++)
                {
                    tempPosList.Add(nodes[_loopIndex].worldPosition);
                }
                // With more than two waypoints, the start and end are reshaped to fit the vehicle
                // and the handover point. Shorter routes take the simpler branch further down.
                if (tempPosList.Count > 2)
                {
                    Vector3 shift = Vector3.zero;
                    offsetNode = _pathfinder.GetNodeFromWorldPoint(startTrans.position);
                    // When the vehicle's cell lies on the first segment, the first two waypoints
                    // are shifted along the second segment by the vehicle's offset projected onto
                    // it.
                    if (_pathfinder.CheckTheNodeIsOnLine(offsetNode, nodes[0], nodes[1]))
                    {
                        var tempDir = tempPosList[2] - tempPosList[1];
                        var offsetDir = tempDir.normalized;
                        shift = Vector3.Dot(offsetDir, startTrans.position - tempPosList[0]) * offsetDir;
                        tempPosList[1] += shift;
                        tempPosList[0] += shift;
                    }
                    else
                    {
                        // Otherwise the first waypoint slides along the first segment to line up
                        // with the vehicle. If it then sits less than the clearance ahead of the
                        // goods, both leading waypoints are pushed forward to that distance. For
                        // example, at 1 ahead with a clearance of 2.75 they move 1.75.
                        var tempDir = tempPosList[1] - tempPosList[0];
                        var offsetDir = tempDir.normalized;
                        shift = Vector3.Dot(offsetDir, startTrans.position - tempPosList[0]) * offsetDir;
                        tempPosList[0] += shift;
                        shift.x = Vector3.Dot(t_goods._GoodsObj.forward, tempPosList[0] - t_goods._GoodsObj.position);
                        if (shift.x > 0 && shift.x < _workersPosOffsetLength)
                        {
                            shift = (_workersPosOffsetLength - shift.x) * t_goods._GoodsObj.forward;
                            tempPosList[0] += shift;
                            tempPosList[1] += shift;
                        }
                    }

                    offsetNode = _pathfinder.GetNodeFromWorldPoint(handoverPos);
                    // When the handover cell lies on the last segment, the second-to-last waypoint
                    // is aligned along the previous segment and the last is replaced by the
                    // handover point.
                    if (_pathfinder.CheckTheNodeIsOnLine(offsetNode, nodes[nodes.Count - 1], nodes[nodes.Count - 2]))
                    {
                        var tempDir = tempPosList[tempPosList.Count - 3] - tempPosList[tempPosList.Count - 2];
                        var offsetDir = tempDir.normalized;
                        shift = Vector3.Dot(offsetDir, handoverPos - tempPosList[tempPosList.Count - 1]) * offsetDir;
                        tempPosList[tempPosList.Count - 2] += shift;
                        tempPosList[tempPosList.Count - 1] = handoverPos;
                    }
                    else
                    {
                        // Otherwise the last waypoint slides along the last segment to line up
                        // with the handover point. The last two are moved along the drop direction
                        // to the end point's distance, and the handover point is appended.
                        var tempDir = tempPosList[tempPosList.Count - 2] - tempPosList[tempPosList.Count - 1];
                        var offsetDir = tempDir.normalized;
                        shift = Vector3.Dot(offsetDir, handoverPos - tempPosList[tempPosList.Count - 1]) * offsetDir;
                        tempPosList[tempPosList.Count - 1] += shift;
                        shift = Vector3.Dot(t_goods._moveDir, endPos - tempPosList[tempPosList.Count - 1]) * t_goods._moveDir;
                        tempPosList[tempPosList.Count - 2] += shift;
                        tempPosList[tempPosList.Count - 1] += shift;
                        tempPosList.Add(handoverPos);
                    }
                }
                else
                {
                    offsetNode = _pathfinder.GetNodeFromWorldPoint(startTrans.position);
                    // For a two-point route on the vehicle's line, the first waypoint simply
                    // becomes the clearance point in front of the goods.
                    if (_pathfinder.CheckTheNodeIsOnLine(offsetNode, nodes[0], nodes[1]))
                    {
                        tempPosList[0] = startPos;
                    }
                    else
                    {
                        // The same start alignment and clearance push as in the longer case,
                        // without a middle segment to adjust.
                        Vector3 tempDir = tempPosList[1] - tempPosList[0];
                        var offsetDir = tempDir.normalized;
                        Vector3 shift = Vector3.Dot(offsetDir, startTrans.position - tempPosList[0]) * offsetDir;
                        tempPosList[0] += shift;
                        shift.x = Vector3.Dot(t_goods._GoodsObj.forward, tempPosList[0] - t_goods._GoodsObj.position);
                        if (shift.x > 0 && shift.x < _workersPosOffsetLength)
                        {
                            shift = (_workersPosOffsetLength - shift.x) * t_goods._GoodsObj.forward;
                            tempPosList[0] += shift;
                            tempPosList[1] += shift;
                        }
                    }

                    offsetNode = _pathfinder.GetNodeFromWorldPoint(handoverPos);
                    // The same end handling as in the longer case, except that the waypoints are
                    // not moved along the drop direction.
                    if (_pathfinder.CheckTheNodeIsOnLine(offsetNode, nodes[nodes.Count - 1], nodes[nodes.Count - 2]))
                    {
                        tempPosList[tempPosList.Count - 1] = handoverPos;
                    }
                    else
                    {
                        var tempDir = tempPosList[tempPosList.Count - 2] - tempPosList[tempPosList.Count - 1];
                        var offsetDir = tempDir.normalized;
                        var shift = Vector3.Dot(offsetDir, handoverPos - tempPosList[tempPosList.Count - 1]) * offsetDir;
                        tempPosList[tempPosList.Count - 1] += shift;
                        tempPosList.Add(handoverPos);
                    }
                }

                // The waypoints must be set before the task, which carries
                // CallBack_ReadyForelivery as its callback.
                _agvAnimators[pathIndex].SetTheWorkPath(tempPosList);
                _agvAnimators[pathIndex].SetTheAnimatorTask(handoverPos, t_pathName, startTrans, pathIndex,
                    _moveSpeed, _rotateSpeed, t_goods, CallBack_ReadyForelivery);
            }

            // Once goods are accepted, the path's pending request leaves all three parallel
            // queues.
            for (_loopIndex = 0; _loopIndex < _waitReceiveGoodsQueue.Count; _loopIndex++)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// 判断该动作是否能接收货物
        /// </summary>
        /// <param name="t_pathName">路线名</param>
        /// <param name="t_goodsName">携带的货物名</param>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // A stopped area never accepts goods.
            if (_isRunning)
            {
                for (_loopIndex = 0; _loopIndex < _waitReceiveGoodsQueue.Count; _loopIndex++)
                {
                    if (t_pathName == _waitReceiveGoodsQueue[_loopIndex])
                        break;
                }
                // The first call for a path queues its target point as not ready, raises the flag
                // so the next update sends a vehicle, and refuses for now. Later calls return that
                // entry's ready state; with duplicate names only the first entry is ever read.
                if (_loopIndex == _waitReceiveGoodsQueue.Count)
                {
                    _waitReceiveGoodsPosQueue.Add(t_targetPos);
                    _waitReceiveGoodsStateQueue.Add(false);
                    _waitReceiveGoodsQueue.Add(t_pathName);
                    _theRgvIsChange = true;
                    return false;
                }
                return _waitReceiveGoodsStateQueue[_loopIndex];
            }
            return false;
        }

        /// <summary>
        /// 获取从上一个对接物体携带过来的货物在此地的交接物体的交接点
        /// </summary>
        /// <param name="t_lastEntity"> 上个物体的输送口的信息类AdsorptionInfo </param>
        /// <returns>
        /// 返回当前对象的接口空缺处
        /// </returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Without upstream interface info, the zero vector is returned.
            if (t_lastEntity == null)
                return Vector3.zero;
            // The scan starts at (InterfaceNum + 1) / 2 unless InterfaceType is 2, so with 5
            // interfaces it checks indices 3 and 4. The first unlinked interface gives a point 0.8
            // behind its forward face. If none is free, the owner's model position is used.
            for (_loopIndex = (t_lastEntity._AdsorptionComponent.InterfaceType != 2)
                    ? ((t_lastEntity._AdsorptionComponent.InterfaceNum + 1) / 2)
                    : 0; _loopIndex < t_lastEntity._AdsorptionComponent.InterfaceNum; _loopIndex++)
            {
                if (t_lastEntity._InterfaceLinkedID[_loopIndex] == GlobalData.MaxEntity)
                {
                    Transform AdsorbedInterface = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                    return AdsorbedInterface.position - AdsorbedInterface.forward * 0.8f;
                }
            }
            return t_lastEntity._AdsorptionComponent.Owner.ModelTrans.position;
        }

        protected override bool DeliverGoods(int t_goodsIndex)
        {
            // The goods go to the motion after this path's animator, under the path's name, and
            // then leave this area's goods list.
            _agvAnimators[_goodsInfos[t_goodsIndex]._IndexOfPath]
                .GetTheAgvNextMotion()
                .Call_IntoGoodsToTheEquipment(
                _motionPathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath]._PathName.Value,
                _goodsInfos[t_goodsIndex]);
            _goodsInfos.RemoveAt(t_goodsIndex);
            // Always returns true; CallBack_ReadyForelivery stores the result in the dirty flag so
            // the freed vehicle is reconsidered on the next update.
            return true;
        }

        #region Data

        /// <summary>
        /// 更新叉车的下标
        /// </summary>
        private void UpdateTheForkAgv()
        {
            // The list is rebuilt from scratch. Its order follows how Entities.Values enumerates,
            // and that order decides which vehicle serves which path.
            if (_forkAGV.Count > 0)
                _forkAGV.Clear();
            foreach (var item in _interactionsSystem.Entities.Values)
            {
                if (IsTheAgv(item) && CheckThePointIsInTheArea(item.Owner.ModelTrans.position))
                {
                    _forkAGV.Add(item);
                }
            }
        }

        /// <summary>
        /// 物体是否为叉车
        /// </summary>
        private bool IsTheAgv(TransformComponent t_targetObj)
        {
            // A vehicle is any entity whose model table ID is one of these three values.
            return t_targetObj.Owner.ModelTableID == "2"
                || t_targetObj.Owner.ModelTableID == "15"
                || t_targetObj.Owner.ModelTableID == "64";
        }

        /// <summary>
        /// 更新等待接收货物的队列中某些对象的状态
        /// </summary>
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            // For each idle animator whose downstream motion would accept goods, probed with a
            // zero point and empty names, every queued request for that animator's path is planned
            // and dispatched.
            for (_loopIndex = 0; _loopIndex < _agvAnimators.Count; _loopIndex++)
            {
                BaseAGV_Animator agvAnimator = _agvAnimators[_loopIndex];
                if (agvAnimator.IsIdleTheDevice() && agvAnimator.GetTheAgvNextMotion().Call_IsCanIntoGoods(Vector3.zero, "", ""))
                {
                    for (int i = 0; i < _waitReceiveGoodsQueue.Count; i++)
                    {
                        if (agvAnimator.IsThePathName(_waitReceiveGoodsQueue[i]))
                        {
                            var startTrans = _forkAGV[_loopIndex].Owner.ModelTrans;
                            var tempGoalPos = _waitReceiveGoodsPosQueue[i];
                            //创建寻路路径
                            List<Node> nodes = null;
                            //设置偏移量
                            var turningRad = _agvAnimators[_loopIndex].GetLengthAndTurningRadOfTheAGV().turningRad;
                            // The default start is just past the turning radius in front of the
                            // vehicle.
                            var startPos = startTrans.position + startTrans.forward * (turningRad + 0.1f);
                            // The pickup direction, slot 0, is used as the approach axis at the
                            // goal.
                            var goalUintVec = _pathInfos[_loopIndex]._TargetPosInThePath[0];
                            Node node = null;
                            bool tempNodeIsWalk = false;
                            // When the animator reports an avoid state, the start moves behind the
                            // vehicle: by half its model width if its cell is walkable, otherwise
                            // by 2 units.
                            if (agvAnimator.CheckTheAvoidStateOfAGV(_forkAGV[_loopIndex].GetTheModelsSize().x * 0.5f))
                            {
                                node = _pathfinder.GetNodeFromWorldPoint(startTrans.position);
                                if (node.walkable)
                                {
                                    startPos = startTrans.position - startTrans.forward * (_forkAGV[_loopIndex].GetTheModelsSize().x * 0.5f);
                                }
                                else
                                {
                                    startPos = startTrans.position - startTrans.forward * 2f;
                                }
                            }
                            // Same clearance as the goods route, but with a fixed 0.6 in place of
                            // half the goods' length, since no goods are known yet.
                            _workersPosOffsetLength = _agvAnimators[_loopIndex].GetLengthAndTurningRadOfTheAGV().turningRad;
                            _workersPosOffsetLength += 0.6f;
                            _workersPosOffsetLength += _agvAnimators[_loopIndex].GetLengthAndTurningRadOfTheAGV().carLength * 0.5f;
                            _workersPosOffsetLength += 0.15f;
                            var tempEndPos = tempGoalPos + goalUintVec * _workersPosOffsetLength;
                            // The cell 2 units back from the end point toward the pickup point is
                            // blocked only during this search.
                            node = _pathfinder.GetNodeFromWorldPoint(tempEndPos - goalUintVec * 2);
                            if (node != null)
                            {
                                tempNodeIsWalk = node.walkable;
                                node.walkable = false;
                            }
                            // The vehicle's own forward vector is passed here, where the goods
                            // route passes the pickup direction.
                            nodes = _pathfinder.FindPath(startPos, tempEndPos, startTrans.forward);
                            if (node != null)
                            {
                                node.walkable = tempNodeIsWalk;
                            }
                            // With no route, a tip is sent and the whole scan stops. The flag
                            // stays set, so the search is retried on the next update.
                            if (nodes == null)
                            {
                                this.SendMsgTipCom(20030);
                                return;
                            }
                            List<Vector3> tempPosList = new List<Vector3>(nodes.Count + 1);
                            for (int loopIndex_ = 0; loopIndex_ < nodes.Count; loopIndex_++)
                            {
                                tempPosList.Add(nodes[loopIndex_].worldPosition);
                            }
                            if (tempPosList.Count > 2)
                            {
                                Vector3 shift = Vector3.zero;
                                // Shift that removes the first waypoint's sideways offset from the
                                // start point along the vehicle's right axis, putting it on the
                                // vehicle's centreline.
                                shift = Vector3.Dot(startTrans.right, tempPosList[0] - startPos) * (-startTrans.right);
                                //计算叉车投影点，去更新，这样讨论
                                if (ThePathPosIsParallel(startTrans.forward, nodes[1].worldPosition - nodes[0].worldPosition))
                                {
                                    tempPosList[1] += shift;
                                    tempPosList[0] += shift;
                                }
                                else
                                {
                                    tempPosList[0] += shift;
                                    //向第二个点对齐
                                    shift.x = Vector3.Dot(startTrans.forward, tempPosList[0] - startPos);
                                    if (shift.x > 0 && shift.x < turningRad)
                                    {
                                        shift = (turningRad - shift.x) * startTrans.forward;
                                        tempPosList[0] += shift;
                                        tempPosList[1] += shift;
                                    }
                                }
                                // The end is fitted to the pickup point in the same way as the
                                // handover point in the goods route, using the pickup direction
                                // and the clearance end point.
                                node = _pathfinder.GetNodeFromWorldPoint(tempGoalPos);
                                if (_pathfinder.CheckTheNodeIsOnLine(node, nodes[nodes.Count - 1], nodes[nodes.Count - 2]))
                                {
                                    Vector3 tempDir = tempPosList[tempPosList.Count - 3] - tempPosList[tempPosList.Count - 2];
                                    var offsetDir = tempDir.normalized;
                                    shift = Vector3.Dot(offsetDir, tempGoalPos - tempPosList[tempPosList.Count - 2]) * offsetDir;
                                    tempPosList[tempPosList.Count - 2] += shift;
                                    tempPosList[tempPosList.Count - 1] = tempGoalPos;
                                }
                                else
                                {
                                    Vector3 tempDir = tempPosList[tempPosList.Count - 2] - tempPosList[tempPosList.Count - 1];
                                    var offsetDir = tempDir.normalized;
                                    shift = Vector3.Dot(offsetDir, tempGoalPos - tempPosList[tempPosList.Count - 1]) * offsetDir;
                                    tempPosList[tempPosList.Count - 1] += shift;
                                    shift = Vector3.Dot(goalUintVec, tempEndPos - tempPosList[tempPosList.Count - 1]) * goalUintVec;
                                    tempPosList[tempPosList.Count - 2] += shift;
                                    tempPosList[tempPosList.Count - 1] += shift;
                                    tempPosList.Add(tempGoalPos);
                                }
                            }
                            else
                            {
                                Vector3 shift = Vector3.zero;
                                // Two-point route: nothing moves when the segment runs along the
                                // vehicle's forward axis.
                                if (ThePathPosIsParallel(startTrans.forward, nodes[1].worldPosition - nodes[0].worldPosition))
                                {
                                    tempPosList[0] += shift;
                                }
                                else
                                {
                                    // Here the sideways and forward alignment is measured from the
                                    // vehicle's position rather than from the start point.
                                    shift = Vector3.Dot(startTrans.right, tempPosList[0] - startTrans.position) * (-startTrans.right);
                                    tempPosList[0] += shift;
                                    //向第二个点对齐
                                    shift.x = Vector3.Dot(startTrans.forward, tempPosList[0] - startTrans.position);
                                    if (shift.x > 0 && shift.x < turningRad)
                                    {
                                        shift = (turningRad - shift.x) * startTrans.forward;
                                        tempPosList[0] += shift;
                                        tempPosList[1] += shift;
                                    }
                                }
                                node = _pathfinder.GetNodeFromWorldPoint(tempGoalPos);
                                if (_pathfinder.CheckTheNodeIsOnLine(node, nodes[nodes.Count - 1], nodes[nodes.Count - 2]))
                                {
                                    tempPosList[tempPosList.Count - 1] = tempGoalPos;
                                }
                                else
                                {
                                    Vector3 tempDir = tempPosList[tempPosList.Count - 2] - tempPosList[tempPosList.Count - 1];
                                    var offsetDir = tempDir.normalized;
                                    shift = Vector3.Dot(offsetDir, tempGoalPos - tempPosList[tempPosList.Count - 1]) * offsetDir;
                                    tempPosList[tempPosList.Count - 1] += shift;
                                    tempPosList.Add(tempGoalPos);
                                }
                            }
                            // The task carries CallBack_FinishMoving, which marks the request
                            // ready.
                            _agvAnimators[_loopIndex].SetTheWorkPath(tempPosList);
                            _agvAnimators[_loopIndex].SetTheAnimatorTask(tempGoalPos,
                                _waitReceiveGoodsQueue[i],
                                startTrans,
                                _loopIndex, _moveSpeed, _rotateSpeed,
                                CallBack_FinishMoving);
                            // The flag is cleared after a dispatch, but the loops continue, so
                            // other matching requests in this pass can still be dispatched.
                            _theRgvIsChange = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 两向量平行判定
        /// </summary>
        /// <param name="t_vec1">向量1</param>
        /// <param name="t_vec2">向量2</param>
        /// <param name="threshold">拒绝阈值</param>
        /// <returns>
        /// 两向量是否平行
        /// </returns>
        bool TheVectorIsParallel(Vector3 t_vec1, Vector3 t_vec2, float threshold = 0.000001f)
        {
            // Two vectors count as parallel when their cross product is shorter than the
            // threshold; comparing squared values avoids a square root.
            return Vector3.Cross(t_vec1, t_vec2).sqrMagnitude < threshold * threshold;
        }

        /// <summary>
        /// 两路径是否平等判定 
        /// </summary>
        /// <param name="t_vec1">向量1</param>
        /// <param name="t_vec2">向量2</param>
        /// <param name="threshold">拒绝阈值</param>
        /// <returns>
        /// 两路径方向是否平行
        /// </returns>
        bool ThePathPosIsParallel(Vector3 t_vec1, Vector3 t_vec2, float threshold = 0.001f)
        {
            // After normalising, this is true only when both X·Z cross terms are near zero. Two
            // vectors along the same world X or Z axis pass. (1,0,0) against (0,0,1) fails, and so
            // does (0.707,0,0.707) against itself, where each product is 0.5.
            t_vec1 = t_vec1.normalized;
            t_vec2 = t_vec2.normalized;
            return Mathf.Abs(t_vec1.x * t_vec2.z) < threshold && Mathf.Abs(t_vec2.x * t_vec1.z) < threshold;
        }

        /// <summary>
        /// 表示AGV已经接收物体，可以出发的回调
        /// </summary>
        /// <param name="t_pathName">路线的名字</param>
        protected void CallBack_ReadyForelivery(string t_pathName)
        {
            // Scans backwards and delivers only the last goods entry whose path has this name.
            for (_loopIndex = _goodsInfos.Count - 1; _loopIndex >= 0; _loopIndex--)
            {
                if (_motionPathInfos[_goodsInfos[_loopIndex]._IndexOfPath]._PathName.Value == t_pathName)
                {
                    _theRgvIsChange = DeliverGoods(_loopIndex);
                    break;
                }
            }
        }

        protected void CallBack_FinishMoving(string t_pathName)
        {
            // With an empty name, an animator matching that name only raises the flag and ends the
            // call. Otherwise the first queued request with the name is marked ready, which lets
            // Call_IsCanIntoGoods return true.
            if (t_pathName == "")
            {
                for (_loopIndex = 0; _loopIndex < _agvAnimators.Count; _loopIndex++)
                {
                    if (_agvAnimators[_loopIndex].IsThePathName(t_pathName))
                    {
                        _theRgvIsChange = true;
                        return;
                    }
                }
            }
            for (_loopIndex = 0; _loopIndex < _waitReceiveGoodsQueue.Count; _loopIndex++)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_pathName)
                {
                    _waitReceiveGoodsStateQueue[_loopIndex] = true;
                    break;
                }
            }
        }

        /// <summary>
        /// 判断点是否在矩形区域内
        /// </summary>
        /// <param name="t_point">当前测试的点坐标</param>
        /// <returns>当前点是否在矩形内</returns>
        private bool CheckThePointIsInTheArea(Vector3 t_point)
        {
            // The point is tested against the area's rectangle, centred on its model position,
            // with half its depth along forward and half its width along right.
            return GlobalMath.IsPointInTheRectangle(t_point,
                _transformC.GetTheModelsPos(),
                _transformC.GetTheModelsSize().z * 0.5f,
                _transformC.Owner.ModelTrans.forward,
                _transformC.GetTheModelsSize().x * 0.5f,
                _transformC.Owner.ModelTrans.right);
        }

        /// <summary>
        /// 判断物体是否为地面立体仓库
        /// </summary>
        /// <param name="t_entity">要判断的对象</param>
        /// <returns>true：是；false:否</returns>
        private bool IsTheGroundStacking(Entity t_entity)
        {
            // These two IDs are the same drawn-site models handled by the switch statements in
            // Call_BindTheMotionPath.
            return t_entity.ModelTableID == "60" || t_entity.ModelTableID == "63";
        }
        #endregion

        /// <summary>
        /// 获取所属架构
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            // Returns the UI architecture instance that this IController belongs to.
            return Architecture<UIArch>.Interface;
        }
    }
}
