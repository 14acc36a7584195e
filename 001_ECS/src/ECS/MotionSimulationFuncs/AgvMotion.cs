/*
 * Simulates an AGV that carries goods from a source entity to a target entity along each bound
 * motion path, where `_PathEntityIDs[0]` is the source and `[2]` the target. Upstream equipment
 * asks `Call_IsCanIntoGoods`, which queues a receive request in three parallel lists and raises
 * `_theRgvIsChange`. While that flag is set, `PlayMotion_Update` lets
 * `UpdateTheWaitReceiveGoodsQueue` plan a grid path to the pickup point once the animator is idle.
 * `CallBack_FinishMoving` then marks the request ready, and the upstream call to
 * `Call_IntoGoodsToTheEquipment` plans the delivery leg. `CallBack_ReadyForelivery` hands the
 * goods on and drives back to the home position. Many loops share the `_loopIndex` field, and some
 * code reads its value after the loop ends.
 */
using System;
using System.Collections.Generic;
using Astar;
using CameraVideo;
using ECS.MotionSimulationFuncs.Animators;
using SyvoZo;
using UniRx;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// Motion behaviour for an AGV entity, built on `BaseMotion`. `IController` is implemented only
    /// to return the UI architecture from `GetArchitecture`.
    /// </summary>
    public class AgvMotion : BaseMotion, IController
    {
        /// <summary>
        /// Grid pathfinder owned by this motion. `CreateGrid` rebuilds its grid before a pickup
        /// trip and `UpdateAllGrid` refreshes it. Node `walkable` flags are changed briefly around
        /// `FindPath` calls to steer where paths may start and end.
        /// </summary>
        private Pathfinding _pathfinder;
        /// <summary>
        /// Shared loop counter used by most methods. Some callers read its final value:
        /// `Call_IsCanIntoGoods` uses it as the found index, and `UpdateTheWaitReceiveGoodsQueue`
        /// uses -1 as a signal to run its second phase. Code running inside such a loop must not
        /// call a method of this same instance that also uses it.
        /// </summary>
        private int _loopIndex;
        /// <summary>
        /// Obtained in `PlayMotion_Enter` from the animator manager. Nearly every method
        /// dereferences it, so a path must be bound before any other call.
        /// </summary>
        private BaseAGV_Animator _agvAnimator;
        private float _rotateSpeed;
        /// <summary>
        /// Parallel to the base `_waitReceiveGoodsQueue` of path names. Entry i holds the pickup
        /// position for the request at that index. Every add or remove touches all three lists at
        /// the same index.
        /// </summary>
        private List<Vector3> _waitReceiveGoodsPosQueue;
        /// <summary>
        /// Ready flag per queued request, again parallel by index. It starts false and
        /// `CallBack_FinishMoving` sets it true once the AGV has reached the pickup point.
        /// `Call_IsCanIntoGoods` returns this value.
        /// </summary>
        private List<bool> _waitReceiveGoodsStateQueue;
        /// <summary>
        /// Dirty flag. While it is true and the motion is running, every frame calls
        /// `UpdateTheWaitReceiveGoodsQueue`. It is cleared once a trip is planned or a path search
        /// fails, and set again by new requests, removed paths and finished deliveries.
        /// </summary>
        private bool _theRgvIsChange;
        /// <summary>
        /// Distance from a pickup or handover point out into the aisle, where the pathfinding goal
        /// is placed. It starts at 4 and is recomputed for each new pickup from the turning radius,
        /// model width, AGV length, a 0.2 m gap and half the goods size.
        /// </summary>
        private float _workersPosOffsetLength;
        /// <summary>
        /// Turning radius reported by the animator. Start points are pushed this far ahead of the
        /// AGV so that the first leg leaves room to turn.
        /// </summary>
        private float _roundRadius;
        private float _sizeOfAgvCar;
        /// <summary>
        /// Handover point at the next equipment. It is set when a pickup trip is planned and then
        /// used as the end of the following delivery trip. For targets that are neither ground
        /// shelves nor ground stacking, `Call_IntoGoodsToTheEquipment` moves it back by half the
        /// goods length.
        /// </summary>
        private Vector3 _deliveryPoint;
        /// <summary>
        /// Position captured in `PlayMotion_Enter`. `CallBack_ReadyForelivery` drives back to it
        /// after each delivery.
        /// </summary>
        private Vector3 _deliveryDefaultPos;
        /// <summary>
        /// Goods footprint in metres: at least 1.2, raised to a shelf's `gridSize` (centimetres ×
        /// 0.01) when the source or target is a ground shelf.
        /// </summary>
        private float _sizeOfGoods;
        /// <summary>
        /// Edge length of one pathfinding cell, in world units.
        /// </summary>
        private float _gridSize;


        /// <summary>
        /// Resets the receive queues, the flag and the pathfinder, and sets offset defaults. The
        /// rotation speed is read from the animator component's speed table indexed by the
        /// `RotateToTargetPos` enum value, and is read again in `PlayMotion_Enter`.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
            _theRgvIsChange = false;
            _pathfinder = new Pathfinding();
            _workersPosOffsetLength = 4f;
            _gridSize = 1f;
            _rotateSpeed = _animatorComponent.Speeds[(int)MotionTypeENum.RotateToTargetPos];
        }

        /// <summary>
        /// Runs each frame. The animator advances first, and the queue update that may follow reads
        /// its idle state.
        /// </summary>
        public override void PlayMotion_Update()
        {
            if (_isRunning)
            {
                _agvAnimator.UpdateAnimator();
                if (_theRgvIsChange)
                {
                    UpdateTheWaitReceiveGoodsQueue();
                }
            }
        }

        /// <summary>
        /// Called by `Call_BindTheMotionPath` when the first path is bound. It tags the model as
        /// Movable and fetches an animator for the `AGV_Type` parsed from `AnimtorFunc`. If that
        /// string does not parse, `_agvAnimator` keeps its previous value.
        /// </summary>
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            SetTheTagOfEntity("Movable", _transformC.Owner.ModelTrans);
            if (Enum.TryParse(_animatorComponent.AnimtorFunc, out AGV_Type funcType))
            {
                _agvAnimator = AGVAnimatorsMgr.Instance.GetOneRgvAnimator(funcType);
                _agvAnimator.OnResetTheDeviceObj(_transformC, _animatorComponent);
                _agvAnimator.SetThePathName($" ` ");
            }

            // Home is wherever the AGV model stands when its first path is bound.
            _deliveryDefaultPos = _transformC.GetTheModelsPos();
            _rotateSpeed = _animatorComponent.Speeds[(int)MotionTypeENum.RotateToTargetPos];
        }

        /// <summary>
        /// Runs when the last path is removed. It untags the model and cancels the animator's
        /// current task.
        /// </summary>
        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            SetTheTagOfEntity("Untagged", _transformC.Owner.ModelTrans);
            _agvAnimator.RemoveTheAnimatorTask();
        }

        /// <summary>
        /// Registers a motion path and precomputes two direction vectors for it. `[0]` is the
        /// approach direction at the source entity and `[1]` the direction at the target.
        /// Preconditions: `_PathEntityIDs` has at least three entries, it contains this AGV's
        /// entity ID (`pathInfo` is written to later without a null check), and both end entities
        /// exist in `_interactionsSystem.Entities`.
        /// </summary>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // An empty `_pathInfos` means this is the first binding, so `PlayMotion_Enter` runs
            // and the animator exists before anything uses it.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo pathInfo = null;
            TransformComponent targetTrans = null;
            uint targetID;
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == _EntityID)
                {
                    pathInfo = new AnimatorSystem.PathPointInfo()
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[2] { Vector3.zero, Vector3.zero }
                    };
                    break;
                }
            }

            // `_pathInfos` and `_motionPathInfos` stay index-aligned. `Call_RemoveTheMotionPath`
            // removes from both at the same index, and `_IndexOfPath` on goods refers to this
            // index.
            _pathInfos.Add(pathInfo);
            _motionPathInfos.Add(t_motionInfo);

            targetTrans = null;
            targetID = t_motionInfo._PathEntityIDs[0];
            _interactionsSystem.Entities.TryGetValue(targetID, out targetTrans);
            // Ground shelves use their model's right axis as the direction. Ground stacking picks
            // forward or right from `goodsDir`. Any other entity falls through to the adsorption
            // search below.
            if (IsTheGroundShelves(targetTrans.Owner))
            {
                pathInfo._TargetPosInThePath[0] = targetTrans.Owner.ModelTrans.right;
            }
            else if (IsTheGroundStacking(targetTrans.Owner))
            {
                var stackingDefCom =
                    Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(targetTrans.Owner);
                pathInfo._TargetPosInThePath[0] = (stackingDefCom.goodsDir.Value == 0)
                    ? targetTrans.Owner.ModelTrans.forward
                    : targetTrans.Owner.ModelTrans.right;
            }
            else
            {
                // For adsorption equipment, the direction is the forward of the first free
                // interface, meaning its linked ID equals `GlobalData.MaxEntity`. Type 1 searches
                // only the upper half. For example, with `InterfaceNum` 5 the search starts at
                // (5+1)/2 = 3 and checks 3 and 4. Other types search from 0. If no interface is
                // free, `[0]` stays `Vector3.zero`.
                AdsorptionSystem.AdsorptionInfo target = null;
                _adsorptionSystem.entitys.TryGetValue(targetID, out target);
                _loopIndex = 0;
                switch (target._AdsorptionComponent.InterfaceType)
                {
                    case 0:
                        break;
                    case 1:
                        _loopIndex = (target._AdsorptionComponent.InterfaceNum + 1) / 2;
                        break;
                }

                for (; _loopIndex < target._AdsorptionComponent.InterfaceNum; _loopIndex++)
                {
                    if (target._InterfaceLinkedID[_loopIndex] == GlobalData.MaxEntity)
                    {
                        var root = target._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                        pathInfo._TargetPosInThePath[0] = root.forward;
                        break;
                    }
                }
            }

            targetID = t_motionInfo._PathEntityIDs[2];
            targetTrans = null;
            _interactionsSystem.Entities.TryGetValue(targetID, out targetTrans);
            if (IsTheGroundShelves(targetTrans.Owner))
            {
                pathInfo._TargetPosInThePath[1] = targetTrans.Owner.ModelTrans.right;
            }
            else if (IsTheGroundStacking(targetTrans.Owner))
            {
                var stackingDefCom =
                    Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(targetTrans.Owner);
                pathInfo._TargetPosInThePath[1] = (stackingDefCom.goodsDir.Value == 0)
                    ? targetTrans.Owner.ModelTrans.forward
                    : targetTrans.Owner.ModelTrans.right;
            }
            else
            {
                // The target side searches downward. Type 1 is limited to the lower half: with
                // `InterfaceNum` 5 the search starts at (5+1)/2-1 = 2 and checks 2, 1, 0. Other
                // types start at `InterfaceNum`-1. If nothing is free, `[1]` stays zero.
                AdsorptionSystem.AdsorptionInfo target = null;
                _adsorptionSystem.entitys.TryGetValue(targetID, out target);
                _loopIndex = target._AdsorptionComponent.InterfaceNum - 1;
                switch (target._AdsorptionComponent.InterfaceType)
                {
                    case 0:
                        break;
                    case 1:
                        _loopIndex = (target._AdsorptionComponent.InterfaceNum + 1) / 2 - 1;
                        break;
                }

                for (; _loopIndex > -1; _loopIndex--)
                {
                    if (target._InterfaceLinkedID[_loopIndex] == GlobalData.MaxEntity)
                    {
                        var root = target._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                        pathInfo._TargetPosInThePath[1] = root.forward;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unbinds a path. With several paths bound, only this path's entries are removed. If the
        /// animator is currently running this path, its task is cancelled and re-planning is
        /// requested. Removing the last path clears everything and calls `PlayMotion_Exit`. Only
        /// `_goodsInfos[0]` is checked for goods belonging to the removed path.
        /// </summary>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            if (_motionPathInfos.Count > 1)
            {
                int elementIndex = 0;
                GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref elementIndex);
                if (_agvAnimator.IsThePathName(t_motionInfo._PathName.Value))
                {
                    _agvAnimator.RemoveTheAnimatorTask();
                    _theRgvIsChange = true;
                    if (_goodsInfos.Count > 0 && _goodsInfos[0]._IndexOfPath == elementIndex)
                    {
                        PoolsManager.Instance.PushObj(_goodsInfos[0]._GoodsObj);
                        SetTheTagOfEntity("Untagged", _goodsInfos[0]._GoodsObj);
                        _goodsInfos.RemoveAt(0);
                    }
                }
                else if (_goodsInfos.Count > 0 && _goodsInfos[0]._IndexOfPath == elementIndex)
                {
                    PoolsManager.Instance.PushObj(_goodsInfos[0]._GoodsObj);
                    SetTheTagOfEntity("Untagged", _goodsInfos[0]._GoodsObj);
                    _goodsInfos.RemoveAt(0);
                }

                // After removal, each later goods entry's `_IndexOfPath` is decremented so it
                // still names the same path. For example, with paths [A,B,C] and B removed at
                // index 1, goods on C change from index 2 to 1.
                _motionPathInfos.RemoveAt(elementIndex);
                _pathInfos.RemoveAt(elementIndex);
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    if (_goodsInfos[i]._IndexOfPath > elementIndex)
                    {
                        var goods = _goodsInfos[i];
                        goods._IndexOfPath--;
                        _goodsInfos[i] = goods;
                    }
                }
            }
            else
            {
                if (_goodsInfos.Count > 0)
                {
                    PoolsManager.Instance.PushObj(_goodsInfos[0]._GoodsObj);
                    SetTheTagOfEntity("Untagged", _goodsInfos[0]._GoodsObj);
                    _goodsInfos.RemoveAt(0);
                }

                _motionPathInfos.Clear();
                _pathInfos.Clear();
                PlayMotion_Exit();
            }

            // Drops the pending receive request for this path from all three parallel lists.
            // `Call_IsCanIntoGoods` adds at most one entry per path name, so the loop stops at the
            // first match.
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
        /// Called when goods are handed to this AGV on `t_pathName`, including from another AGV's
        /// `DeliverGoods`. It plans the delivery trip from the AGV to `_deliveryPoint`, stores the
        /// goods with their path index and starts the animator. If the search fails, it reports tip
        /// 20024 and stops the path. `_deliveryPoint` must already have been set by a pickup plan.
        /// </summary>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int elementIndex = 0;
            GetTheMotionPathIndex(t_pathName, ref elementIndex);
            uint targetEntityid = _motionPathInfos[elementIndex]._PathEntityIDs[2];
            TransformComponent targetEntity = null;
            Node node;
            bool walkable = false;
            // The source approach direction decides where the start point lies beside the AGV. The
            // target direction becomes the goods' travel direction for the final approach.
            Vector3 delivreyDir = _pathInfos[elementIndex]._TargetPosInThePath[0];
            Vector3 nextPoint;
            // Half the goods size along the axis selected by `_goodsDir`.
            float goodsSizeLength = t_goods._size[(int)t_goods._goodsDir] * 0.5f;
            _interactionsSystem.Entities.TryGetValue(targetEntityid, out targetEntity);
            t_goods._moveDir = _pathInfos[elementIndex]._TargetPosInThePath[1];
            if (IsTheGroundShelves(targetEntity.Owner))
            {
                // For a ground-shelf target, the cell half a goods-plus-cell length ahead is
                // probed. With `_sizeOfGoods` 1.2 and grid 1, that is 1.1 m along `_moveDir`. If
                // that cell is blocked, the approach comes from the opposite side.
                nextPoint = _deliveryPoint +
                            t_goods._moveDir * ((_sizeOfGoods + _gridSize) * 0.5f);
                node = _pathfinder.GetNodeFromWorldPoint(nextPoint);
                if (!node.walkable)
                {
                    t_goods._moveDir = -t_goods._moveDir;
                }
            }
            else if (!IsTheGroundStacking(targetEntity.Owner))
            {
                // For other targets except ground stacking, the stop point moves back by half the
                // goods length against `_moveDir`.
                _deliveryPoint = _deliveryPoint - t_goods._moveDir * goodsSizeLength;
            }

            Transform modelTrans = _transformC.Owner.ModelTrans;
            // Example: goods 1.2, clearance 0.15 and turning radius 1.0 give 2.35 m. The start
            // point sits that far from the AGV along the source approach direction.
            float width = _sizeOfGoods + 0.15f +
                          _roundRadius; // 加0.15米是为了此Agv出库放货物到另一台小AGV后不会立马产生碰撞
            Vector3 startPoint = delivreyDir * width + modelTrans.position;
            // The search goal lies out in the aisle, `_workersPosOffsetLength` beyond the delivery
            // point. The last legs added later run from there to `_deliveryPoint`.
            nextPoint = _deliveryPoint + t_goods._moveDir * _workersPosOffsetLength;
            // The cell one step back toward the AGV and the cell one step from the goal toward the
            // delivery point are made unwalkable for this search. This keeps the path from cutting
            // through either side. `startPoint` must map to a node, since `orgNode` is used
            // without a null check.
            Node orgNode = _pathfinder.GetNodeFromWorldPoint(startPoint - delivreyDir * _gridSize);
            orgNode.walkable = false;
            node = _pathfinder.GetNodeFromWorldPoint(nextPoint - t_goods._moveDir * _gridSize);
            if (node != null)
            {
                walkable = node.walkable;
                node.walkable = false;
            }

            // This AGV and every busy AGV are deactivated during the search and re-enabled right
            // after.
            SetStateOfAllMoveingAGV(false);
            List<Node> path = _pathfinder.FindPath(startPoint, nextPoint, delivreyDir);
            if (node != null)
            {
                node.walkable = walkable;
            }

            orgNode.walkable = true;
            SetStateOfAllMoveingAGV(true);
            // The goods are recorded against this path before the search result is checked.
            t_goods._IndexOfPath = elementIndex;
            _goodsInfos.Add(t_goods);
            if (path == null)
            {
                MsgTipExtends.SendMsgTipCom(this, () => { }, 20024, new[] { t_pathName }, null);
                _animatorSystem.Call_StopPlayingTargetMotion(_motionPathInfos[elementIndex]);
                _theRgvIsChange = false;
            }
            else
            {
                // The node path is turned into world waypoints, with capacity for one appended end
                // point. The branches below then snap its first and last legs to the real start
                // and delivery positions.
                List<Vector3> allpos = new List<Vector3>(path.Count + 1);
                for (_loopIndex = 0; _loopIndex < path.Count; _loopIndex++)
                {
                    allpos.Add(path[_loopIndex].worldPosition);
                }

                // With more than two nodes: if the AGV's own cell lies on the first segment's
                // line, the first two points are slid along the second segment's direction until
                // they line up with the AGV. Otherwise the first point is aligned to the AGV along
                // the first segment, then both first points are shifted along the approach
                // direction to `startPoint`'s level. Here `vec.x` is reused as a scalar.
                if (allpos.Count > 2)
                {
                    Vector3 vec = Vector3.zero;
                    Vector3 sideNormal;
                    node = _pathfinder.GetNodeFromWorldPoint(modelTrans.position);
                    if (_pathfinder.CheckTheNodeIsOnLine(node, path[0], path[1])) // 目前是以另一个agv为准则
                    {
                        sideNormal = (allpos[2] - allpos[1]).normalized;
                        vec = Vector3.Dot(sideNormal, modelTrans.position - allpos[0]) * sideNormal;
                        allpos[1] += vec;
                        allpos[0] += vec;
                    }
                    else
                    {
                        sideNormal = (allpos[1] - allpos[0]);
                        sideNormal.y = 0;
                        sideNormal = sideNormal.normalized;
                        vec = Vector3.Dot(sideNormal, modelTrans.position - allpos[0]) * sideNormal;
                        allpos[0] += vec;
                        vec.x = Vector3.Dot(delivreyDir, startPoint - allpos[0]);
                        allpos[0] += vec.x * delivreyDir;
                        allpos[1] += vec.x * delivreyDir;
                    }

                    // If the delivery cell lies on the last segment's line, the second-to-last
                    // point is slid into line with it and the last point becomes `_deliveryPoint`.
                    // Otherwise the last point is aligned with the delivery point, both final
                    // points are shifted along `_moveDir` to `nextPoint`'s level, and
                    // `_deliveryPoint` is appended as a separate final leg.
                    node = _pathfinder.GetNodeFromWorldPoint(_deliveryPoint);
                    if (_pathfinder.CheckTheNodeIsOnLine(node, path[path.Count - 1], path[path.Count - 2]))
                    {
                        sideNormal = allpos[allpos.Count - 3] - allpos[allpos.Count - 2];
                        sideNormal.y = 0;
                        sideNormal = sideNormal.normalized;
                        vec = Vector3.Dot(sideNormal, _deliveryPoint - allpos[allpos.Count - 1]) * sideNormal;
                        allpos[allpos.Count - 2] += vec;
                        allpos[allpos.Count - 1] = _deliveryPoint;
                    }
                    else
                    {
                        sideNormal = allpos[allpos.Count - 2] - allpos[allpos.Count - 1];
                        sideNormal.y = 0;
                        sideNormal = sideNormal.normalized;
                        vec = Vector3.Dot(sideNormal, _deliveryPoint - allpos[allpos.Count - 1]) * sideNormal;
                        allpos[allpos.Count - 1] += vec;
                        vec = Vector3.Dot(t_goods._moveDir, nextPoint - allpos[allpos.Count - 1]) * t_goods._moveDir;
                        allpos[allpos.Count - 2] += vec;
                        allpos[allpos.Count - 1] += vec;
                        allpos.Add(_deliveryPoint);
                    }
                }
                else if (allpos.Count == 1)
                {
                    allpos[0] = startPoint;
                    allpos.Add(_deliveryPoint);
                }
                else
                {
                    node = _pathfinder.GetNodeFromWorldPoint(modelTrans.position);
                    if (_pathfinder.CheckTheNodeIsOnLine(node, path[0], path[1])) // 目前是以另一个agv为准则
                    {
                        // On-line case for two nodes: the first point becomes `startPoint`, and
                        // the second is shifted along the AGV's right axis by the first node's
                        // lateral offset from the goods object.
                        float vecDot = Vector3.Dot(modelTrans.right, allpos[0] - t_goods._GoodsObj.position);
                        allpos[0] = startPoint;
                        allpos[1] -= vecDot * modelTrans.right;
                    }
                    else
                    {
                        Vector3 sideNormal = (allpos[1] - allpos[0]);
                        sideNormal.y = 0;
                        sideNormal = sideNormal.normalized;
                        Vector3 vec = Vector3.Dot(sideNormal, modelTrans.position - allpos[0]) * sideNormal;
                        allpos[0] += vec;
                        vec.x = Vector3.Dot(delivreyDir, startPoint - allpos[0]);
                        allpos[0] += vec.x * delivreyDir;
                        allpos[1] += vec.x * delivreyDir;
                    }

                    node = _pathfinder.GetNodeFromWorldPoint(_deliveryPoint);
                    if (_pathfinder.CheckTheNodeIsOnLine(node, path[path.Count - 1], path[path.Count - 2]))
                    {
                        allpos[allpos.Count - 1] = _deliveryPoint;
                    }
                    else
                    {
                        Vector3 sideNormal = (allpos[allpos.Count - 2] - allpos[allpos.Count - 1]);
                        sideNormal.y = 0;
                        sideNormal = sideNormal.normalized;
                        Vector3 vec = Vector3.Dot(sideNormal, _deliveryPoint - allpos[allpos.Count - 1]) * sideNormal;
                        allpos[allpos.Count - 1] += vec;
                        // Worked example: points P0=(0,0,0) and P1=(4,0,0) with
                        // `nextPoint`=(4,0,3). Then vec=(0,0,3), P1 becomes the midpoint (2,0,0),
                        // and (2,0,3), (4,0,3) and the delivery point are appended. The result is
                        // a dog-leg with its turn at the midpoint.
                        if (allpos.Count == 2) // agv拖货物目前只能调到两组路点，所以如果以另两台agv调度，那么只有两组路点
                        {
                            vec = nextPoint - allpos[1];
                            allpos[1] = (allpos[1] - allpos[0]) * 0.5f + allpos[0];
                            allpos.Add(allpos[1] + vec);
                            allpos.Add(nextPoint);
                        }

                        allpos.Add(_deliveryPoint);
                    }
                }


                // `CallBack_ReadyForelivery` is given to the animator as its callback. It hands
                // the goods on and sends the AGV home.
                _agvAnimator.SetTheWorkPath(allpos);
                _agvAnimator.SetTheAnimatorTask(_deliveryPoint, t_pathName, modelTrans, elementIndex, _moveSpeed,
                    _rotateSpeed, t_goods, CallBack_ReadyForelivery);
                // The goods are now aboard, so this path's receive request leaves all three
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

                // The goods stay tagged Movable while carried. `DeliverGoods` or path removal
                // resets the tag to Untagged.
                SetTheTagOfEntity("Movable", t_goods._GoodsObj);
            }
        }

        /// <summary>
        /// Handshake with upstream equipment. The first call for a path while running queues a
        /// request (not yet ready), raises the re-plan flag and returns false. Later calls return
        /// that request's ready flag, which becomes true once the AGV reaches the pickup point.
        /// When not running, it returns false and queues nothing.
        /// </summary>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            if (_isRunning)
            {
                for (_loopIndex = 0; _loopIndex < _waitReceiveGoodsQueue.Count; _loopIndex++)
                {
                    if (t_pathName == _waitReceiveGoodsQueue[_loopIndex])
                    {
                        break;
                    }
                }

                // After the search, `_loopIndex` equals `Count` only when no entry for this path
                // exists yet. This keeps at most one request per path name.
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
        /// Returns where goods should be handed over at `t_lastEntity`. A null entity gives
        /// `Vector3.zero`. Otherwise it takes the first free interface (types other than 2 search
        /// only the upper half) and returns a point 0.8 m behind it. For example, an interface at
        /// (10,0,5) facing +z gives (10,0,4.2). With no free interface, it returns the equipment's
        /// position.
        /// </summary>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity,
            MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            if (t_lastEntity == null)
            {
                return Vector3.zero;
            }

            _loopIndex = 0;
            if (t_lastEntity._AdsorptionComponent.InterfaceType != 2)
            {
                _loopIndex = (t_lastEntity._AdsorptionComponent.InterfaceNum + 1) / 2;
            }

            for (; _loopIndex < t_lastEntity._AdsorptionComponent.InterfaceNum; _loopIndex++)
            {
                if (t_lastEntity._InterfaceLinkedID[_loopIndex] == GlobalData.MaxEntity)
                {
                    Transform interfaceRoot = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                    return interfaceRoot.position - interfaceRoot.forward * 0.8f;
                }
            }

            return t_lastEntity._AdsorptionComponent.Owner.ModelTrans.position;
        }

        /// <summary>
        /// Passes the goods to the motion the animator reports as next, then untags and forgets
        /// them. It always returns true, and `CallBack_ReadyForelivery` stores that into
        /// `_theRgvIsChange` so the queue is checked again.
        /// </summary>
        protected override bool DeliverGoods(int t_goodsIndex)
        {
            var goodsInfo = _goodsInfos[t_goodsIndex];
            _agvAnimator.GetTheAgvNextMotion()
                .Call_IntoGoodsToTheEquipment(
                    _motionPathInfos[goodsInfo._IndexOfPath]._PathName.Value,
                    goodsInfo);
            SetTheTagOfEntity("Untagged", goodsInfo._GoodsObj);
            _goodsInfos.RemoveAt(t_goodsIndex);
            return true;
        }

        private bool IsTheAgv(TransformComponent t_targetObj)
        {
            return t_targetObj.Owner.ModelTableID == "2" ||
                   t_targetObj.Owner.ModelTableID == "15" || t_targetObj.Owner.ModelTableID == "64";
        }

        /// <summary>
        /// Runs only when the animator is idle, and plans at most one trip per call. Phase one
        /// scans requests backward for one on the animator's current path, and plans a pickup once
        /// the next motion can take goods. If that check refuses, or no request matches,
        /// `_loopIndex` ends at -1 and phase two runs. Phase two looks for a request on another
        /// path whose target is ready, reconfigures the animator and a fresh grid, and plans that
        /// pickup.
        /// </summary>
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            if (_agvAnimator.IsIdleTheDevice())
            {
                BaseMotion nextMotion;
                for (_loopIndex = _waitReceiveGoodsQueue.Count - 1; _loopIndex >= 0; _loopIndex--)
                {
                    string pathName = _waitReceiveGoodsQueue[_loopIndex];
                    if (_agvAnimator.IsThePathName(pathName))
                    {
                        int elementIndex = 0;
                        GetTheMotionPathIndex(pathName, ref elementIndex);
                        nextMotion = _agvAnimator.GetTheAgvNextMotion();
                        // The stored handover point and the animator's own path name are offered
                        // to the next motion. A refusal forces `_loopIndex` to -1, which sends
                        // control to phase two.
                        if (!nextMotion.Call_IsCanIntoGoods(_deliveryPoint, _agvAnimator.GetThePathName(),
                                _motionPathInfos[elementIndex]._GoodsName))
                        {
                            _loopIndex = -1;
                            break;
                        }

                        // The grid is rescanned against the Model and Outline layers. Moving AGVs
                        // and the camera video data are inactive during the scan and shown again
                        // right after.
                        int layerMask = 1 << LayerMask.NameToLayer("Model") | 1 << LayerMask.NameToLayer("Outline");
                        SetStateOfAllMoveingAGV(false);
                        CameraVideoSystem.ShowOrHideCameraVideoData(false);
                        _pathfinder.UpdateAllGrid(layerMask);
                        SetStateOfAllMoveingAGV(true);
                        CameraVideoSystem.ShowOrHideCameraVideoData(true);
                        Transform modelTrans = _transformC.Owner.ModelTrans;
                        List<Node> path = null;
                        Vector3 delivreyDir;
                        var nextDir = _pathInfos[elementIndex]._TargetPosInThePath[0];
                        Vector3 startPoint;
                        Vector3 endPoint;
                        Vector3 nextPoint;
                        Node node = null;
                        List<Vector3> allpos = null;
                        bool walkable = false;
                        // Half the model width is passed to the animator's avoid-state check. In
                        // avoid state, the start backs off one cell if the AGV's own cell is
                        // blocked. Otherwise the start is pushed ahead by the turning radius.
                        var agvSizeMagnitude = _transformC.GetTheModelsSize().x * 0.5f;
                        startPoint = modelTrans.position;
                        if (_agvAnimator.CheckTheAvoidStateOfAGV(agvSizeMagnitude))
                        {
                            node = _pathfinder.GetNodeFromWorldPoint(startPoint);
                            if (!node.walkable)
                            {
                                startPoint -= modelTrans.forward * _gridSize;
                            }
                        }
                        else
                        {
                            startPoint += modelTrans.forward * _roundRadius;
                        }

                        endPoint = _waitReceiveGoodsPosQueue[_loopIndex];
                        // The goal lies in the aisle in front of the pickup point. The cell
                        // between that goal and the pickup point is blocked during the search, so
                        // the path cannot reach the goal from the equipment side.
                        nextPoint = endPoint + nextDir * _workersPosOffsetLength;
                        node = _pathfinder.GetNodeFromWorldPoint(nextPoint - nextDir * _gridSize);
                        if (node != null)
                        {
                            walkable = node.walkable;
                            node.walkable = false;
                        }

                        path = _pathfinder.FindPath(startPoint, nextPoint, modelTrans.forward);
                        if (node != null)
                        {
                            node.walkable = walkable;
                        }

                        if (path == null)
                        {
                            MsgTipExtends.SendMsgTipCom(this, () => { }, 20027, new[] { pathName }, null);
                            _animatorSystem.Call_StopPlayingTargetMotion(_motionPathInfos[elementIndex]);
                            _theRgvIsChange = false;
                        }
                        else
                        {
                            allpos = new List<Vector3>(path.Count + 1);
                            for (int i = 0; i < path.Count; i++)
                            {
                                allpos.Add(path[i].worldPosition);
                            }

                            if (allpos.Count > 2)
                            {
                                Vector3 vec = Vector3.zero;
                                // `vec` cancels the first waypoint's sideways offset from
                                // `startPoint` along the AGV's right axis. When the first segment
                                // runs along the AGV's forward axis, both first points move by it.
                                // Otherwise the first point moves sideways, then both move along
                                // forward by the remaining gap.
                                vec = Vector3.Dot(modelTrans.right, allpos[0] - startPoint) * -modelTrans.right;
                                if (ThePathPosIsParallel(modelTrans.forward, allpos[1] - allpos[0])) // 平行就往反方向移动
                                {
                                    allpos[1] += vec;
                                    allpos[0] += vec;
                                }
                                else
                                {
                                    allpos[0] += vec;
                                    vec.x = Vector3.Dot(modelTrans.forward, startPoint - allpos[0]);
                                    allpos[0] += vec.x * modelTrans.forward;
                                    allpos[1] += vec.x * modelTrans.forward;
                                }

                                // Same end-of-path snapping as the delivery leg, using the pickup
                                // point `endPoint` and the approach direction `nextDir`.
                                node = _pathfinder.GetNodeFromWorldPoint(endPoint);
                                if (_pathfinder.CheckTheNodeIsOnLine(node, path[path.Count - 1],
                                        path[path.Count - 2]))
                                {
                                    delivreyDir = allpos[allpos.Count - 3] - allpos[allpos.Count - 2];
                                    delivreyDir.y = 0;
                                    delivreyDir = delivreyDir.normalized;
                                    vec = Vector3.Dot(delivreyDir, endPoint - allpos[allpos.Count - 2]) * delivreyDir;
                                    allpos[allpos.Count - 2] += vec;
                                    allpos[allpos.Count - 1] = endPoint;
                                }
                                else
                                {
                                    delivreyDir = allpos[allpos.Count - 2] - allpos[allpos.Count - 1];
                                    delivreyDir.y = 0;
                                    delivreyDir = delivreyDir.normalized;
                                    vec = Vector3.Dot(delivreyDir, endPoint - allpos[allpos.Count - 1]) * delivreyDir;
                                    allpos[allpos.Count - 1] += vec;
                                    vec = Vector3.Dot(nextDir, nextPoint - allpos[allpos.Count - 1]) *
                                          nextDir;
                                    allpos[allpos.Count - 2] += vec;
                                    allpos[allpos.Count - 1] += vec;
                                    allpos.Add(endPoint);
                                }
                            }
                            else if (allpos.Count == 1)
                            {
                                allpos[0] = startPoint;
                                allpos.Add(endPoint);
                            }
                            else
                            {
                                Vector3 vec = Vector3.zero;
                                if (ThePathPosIsParallel(modelTrans.forward, allpos[1] - allpos[0])) // 平行就往反方向移动
                                {
                                    vec = Vector3.Dot(modelTrans.right, allpos[0] - modelTrans.position) *
                                          -modelTrans.right;
                                    allpos[1] += vec;
                                    allpos[0] = startPoint;
                                }
                                else
                                {
                                    vec = Vector3.Dot(modelTrans.right, allpos[0] - modelTrans.position) *
                                          -modelTrans.right;
                                    allpos[0] += vec;
                                    vec.x = Vector3.Dot(modelTrans.forward, startPoint - allpos[0]);
                                    allpos[0] += vec.x * modelTrans.forward;
                                    allpos[1] += vec.x * modelTrans.forward;
                                }

                                node = _pathfinder.GetNodeFromWorldPoint(endPoint);
                                if (_pathfinder.CheckTheNodeIsOnLine(node, path[path.Count - 1],
                                        path[path.Count - 2])
                                   ) // 目前是以另一个agv为准则
                                {
                                    allpos[allpos.Count - 1] = endPoint;
                                }
                                else
                                {
                                    delivreyDir = allpos[allpos.Count - 2] - allpos[allpos.Count - 1];
                                    delivreyDir.y = 0;
                                    delivreyDir = delivreyDir.normalized;
                                    vec = Vector3.Dot(delivreyDir, endPoint - allpos[allpos.Count - 1]) * delivreyDir;
                                    allpos[allpos.Count - 1] += vec;
                                    if (allpos.Count == 2) // agv拖货物目前只能调到两组路点，所以如果以另两台agv调度，那么只有两组路点
                                    {
                                        vec = nextPoint - allpos[1];
                                        allpos[1] = (allpos[1] - allpos[0]) * 0.5f + allpos[0];
                                        allpos.Add(allpos[1] + vec);
                                        allpos.Add(nextPoint);
                                    }

                                    allpos.Add(endPoint);
                                }
                            }

                            // `CallBack_FinishMoving` marks this request ready on arrival. The
                            // handover point comes from the next motion with a null entity
                            // argument, and the following delivery trip ends there.
                            _agvAnimator.SetTheWorkPath(allpos);
                            _agvAnimator.SetTheAnimatorTask(endPoint, _waitReceiveGoodsQueue[_loopIndex], modelTrans,
                                elementIndex,
                                _moveSpeed, _rotateSpeed, CallBack_FinishMoving);
                            _theRgvIsChange = false;
                            _deliveryPoint = nextMotion.Call_GetTheHandoverPosOfGoods(null,
                                _motionPathInfos[elementIndex]);
                            break;
                        }
                    }
                }

                // Phase two. Each queued request on a path other than the animator's current one
                // is tried in order. The first whose target can take goods gets a fresh grid and a
                // planned trip, and the loop then breaks.
                if (_loopIndex < 0)
                {
                    for (_loopIndex = 0; _loopIndex < _waitReceiveGoodsQueue.Count; _loopIndex++)
                    {
                        BaseMotion orgMotion;
                        string pathName = _waitReceiveGoodsQueue[_loopIndex];
                        if (!_agvAnimator.IsThePathName(pathName))
                        {
                            int elementIndex = 0;
                            GetTheMotionPathIndex(pathName, ref elementIndex);
                            var motionPathInfo = _motionPathInfos[elementIndex];
                            uint targetID = motionPathInfo._PathEntityIDs[2];
                            nextMotion = _animatorSystem.Call_GetTheTargetMotion(targetID);
                            Vector3 deliveryPoint =
                                nextMotion.Call_GetTheHandoverPosOfGoods(null, motionPathInfo);
                            if (nextMotion.Call_IsCanIntoGoods(deliveryPoint, pathName, motionPathInfo._GoodsName))
                            {
                                TransformComponent nextEntity = null;
                                TransformComponent orgEntity = null;
                                _interactionsSystem.Entities.TryGetValue(targetID, out nextEntity);
                                targetID = motionPathInfo._PathEntityIDs[0];
                                orgMotion = _animatorSystem.Call_GetTheTargetMotion(targetID);
                                _interactionsSystem.Entities.TryGetValue(targetID, out orgEntity);
                                // The animator's previous and next motions are switched to this
                                // path's source and target before sizes and the grid are computed.
                                _agvAnimator.OnResetTheLastAndNextMotion(orgMotion, nextMotion, pathName);
                                Vector3 boundCenter;
                                Vector2 boundSize;
                                int layerMask;
                                Transform modelTrans;
                                List<Node> path = null;
                                Vector3 delivreyDir;
                                Vector3 nextDir;
                                Vector3 startPoint;
                                Node node;
                                List<Vector3> allpos = null;
                                Vector3 endPoint;
                                Vector3 nextPoint;
                                bool walkable = false;
                                (_sizeOfAgvCar, _roundRadius) = _agvAnimator.GetLengthAndTurningRadOfTheAGV();
                                _workersPosOffsetLength = _roundRadius;
                                _workersPosOffsetLength += _transformC.GetTheModelsSize().x;
                                _workersPosOffsetLength += _sizeOfAgvCar * 0.5f;
                                _workersPosOffsetLength += 0.2f; // AGV配置货架间距0.2米
                                _sizeOfGoods = 1.2f;
                                if (IsTheGroundShelves(orgEntity.Owner))
                                {
                                    var commonShelfDef =
                                        Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(orgEntity.Owner);
                                    // Shelf `gridSize` is in centimetres. A value of 140 gives 1.4
                                    // m, which replaces the 1.2 default.
                                    _sizeOfGoods = Mathf.Max(_sizeOfGoods, commonShelfDef.gridSize.Value.x * 0.01f);
                                    // Needed aisle width is offset plus one cell, e.g. 3.7+1 = 4.7
                                    // m. A shelf `aisleWidth` of 450 cm (4.5 m) is too narrow, so
                                    // the request is reported with tip 20025, its path is stopped
                                    // and the loop moves to the next request.
                                    float aisleWidth = _workersPosOffsetLength + _gridSize;
                                    if (commonShelfDef.aisleWidth.Value * 0.01f < aisleWidth)
                                    {
                                        MsgTipExtends.SendMsgTipCom(this, () => { }, 20025,
                                            new[] { pathName, aisleWidth.ToString() }, null);
                                        _animatorSystem.Call_StopPlayingTargetMotion(motionPathInfo);
                                        _theRgvIsChange = false;
                                        continue;
                                    }
                                }

                                if (IsTheGroundShelves(nextEntity.Owner))
                                {
                                    var commonShelfDef =
                                        Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(nextEntity.Owner);
                                    _sizeOfGoods = Mathf.Max(_sizeOfGoods, commonShelfDef.gridSize.Value.x * 0.01f);
                                    float aisleWidth = _workersPosOffsetLength + _gridSize;
                                    if (commonShelfDef.aisleWidth.Value * 0.01f < aisleWidth)
                                    {
                                        MsgTipExtends.SendMsgTipCom(this, () => { }, 20025,
                                            new[] { pathName, aisleWidth.ToString() }, null);
                                        _animatorSystem.Call_StopPlayingTargetMotion(motionPathInfo);
                                        _theRgvIsChange = false;
                                        continue;
                                    }
                                }

                                (boundCenter, boundSize) = GetTheMaxBound(orgEntity, nextEntity);
                                layerMask = 1 << LayerMask.NameToLayer("Model") |
                                            1 << LayerMask.NameToLayer("Outline");
                                boundSize.x += _workersPosOffsetLength * 2; // 增加货物取放的偏移值
                                boundSize.y += _workersPosOffsetLength * 2; // 增加货物取放的偏移值
                                // Half the goods size is added only after the bounds are sized.
                                // The goal distance therefore grows, but the grid does not.
                                _workersPosOffsetLength += _sizeOfGoods * 0.5f; // 防止AGV与货架撞墙
                                SetStateOfAllMoveingAGV(false);
                                CameraVideoSystem.ShowOrHideCameraVideoData(false);
                                // A full grid rebuild for this trip. Phase one only rescans the
                                // grid already built here.
                                _pathfinder.CreateGrid(_gridSize, boundSize, boundCenter, layerMask);
                                SetStateOfAllMoveingAGV(true);
                                CameraVideoSystem.ShowOrHideCameraVideoData(true);
                                modelTrans = _transformC.Owner.ModelTrans;
                                path = null;
                                node = null;
                                allpos = null;
                                walkable = false;
                                // Here the full model width is used, where phase one uses half. In
                                // avoid state, the start backs off by that width if its cell is
                                // walkable, or by one cell if it is not.
                                var agvSizeMagnitude = _transformC.GetTheModelsSize().x;
                                if (_agvAnimator.CheckTheAvoidStateOfAGV(agvSizeMagnitude))
                                {
                                    startPoint = modelTrans.position;
                                    node = _pathfinder.GetNodeFromWorldPoint(startPoint);
                                    if (node.walkable)
                                    {
                                        startPoint -= modelTrans.forward * agvSizeMagnitude;
                                    }
                                    else
                                    {
                                        startPoint -= modelTrans.forward * _gridSize;
                                    }
                                }
                                else
                                {
                                    startPoint = modelTrans.position + modelTrans.forward * _roundRadius;
                                }

                                nextDir = _pathInfos[elementIndex]._TargetPosInThePath[0];
                                endPoint = _waitReceiveGoodsPosQueue[_loopIndex];
                                // For a ground-shelf source, the cell just beyond the pickup point
                                // is probed. If it is blocked, the approach flips to the other
                                // side. The flip applies only to this trip and is not stored in
                                // `_pathInfos`.
                                if (IsTheGroundShelves(orgEntity.Owner))
                                {
                                    var tempVec = endPoint + nextDir * ((_sizeOfGoods + _gridSize) * 0.5f);
                                    node = _pathfinder.GetNodeFromWorldPoint(tempVec);
                                    if (!node.walkable)
                                    {
                                        nextDir = -nextDir;
                                    }
                                }

                                nextPoint = endPoint + nextDir * _workersPosOffsetLength;
                                node = _pathfinder.GetNodeFromWorldPoint(nextPoint - nextDir * _gridSize);
                                if (node != null)
                                {
                                    walkable = node.walkable;
                                    node.walkable = false;
                                }

                                path = _pathfinder.FindPath(startPoint, nextPoint, modelTrans.forward);
                                if (node != null)
                                {
                                    node.walkable = walkable;
                                }

                                if (path == null)
                                {
                                    MsgTipExtends.SendMsgTipCom(this, () => { }, 200024, new[] { pathName }, null);
                                    _animatorSystem.Call_StopPlayingTargetMotion(motionPathInfo);
                                    _theRgvIsChange = false;
                                }
                                else
                                {
                                    allpos = new List<Vector3>(path.Count + 1);
                                    for (int i = 0; i < path.Count; i++)
                                    {
                                        allpos.Add(path[i].worldPosition);
                                    }

                                    if (allpos.Count > 2)
                                    {
                                        Vector3 vec = Vector3.zero;
                                        vec = Vector3.Dot(modelTrans.right, allpos[0] - startPoint) * -modelTrans.right;
                                        if (ThePathPosIsParallel(
                                                modelTrans.forward,
                                                path[1].worldPosition - path[0].worldPosition)) // 平行就往反方向移动
                                        {
                                            allpos[1] += vec;
                                            allpos[0] += vec;
                                        }
                                        else
                                        {
                                            allpos[0] += vec;
                                            vec.x = Vector3.Dot(modelTrans.forward, startPoint - allpos[0]);
                                            allpos[0] += vec.x * modelTrans.forward;
                                            allpos[1] += vec.x * modelTrans.forward;
                                        }

                                        node = _pathfinder.GetNodeFromWorldPoint(endPoint);
                                        if (_pathfinder.CheckTheNodeIsOnLine(node,
                                                path[path.Count - 1],
                                                path[path.Count - 2]))
                                        {
                                            delivreyDir = allpos[allpos.Count - 3] - allpos[allpos.Count - 2];
                                            delivreyDir.y = 0;
                                            delivreyDir = delivreyDir.normalized;
                                            vec = Vector3.Dot(delivreyDir,
                                                endPoint - allpos[allpos.Count - 2]) * delivreyDir;
                                            allpos[allpos.Count - 2] += vec;
                                            allpos[allpos.Count - 1] = endPoint;
                                        }
                                        else
                                        {
                                            delivreyDir = allpos[allpos.Count - 2] - allpos[allpos.Count - 1];
                                            delivreyDir.y = 0;
                                            delivreyDir = delivreyDir.normalized;
                                            vec = Vector3.Dot(delivreyDir, endPoint - allpos[allpos.Count - 1]) *
                                                  delivreyDir;
                                            allpos[allpos.Count - 1] += vec;
                                            vec = Vector3.Dot(nextDir, nextPoint - allpos[allpos.Count - 1]) *
                                                  nextDir;
                                            allpos[allpos.Count - 2] += vec;
                                            allpos[allpos.Count - 1] += vec;
                                            allpos.Add(endPoint);
                                        }
                                    }
                                    else if (allpos.Count == 1)
                                    {
                                        allpos[0] = startPoint;
                                        allpos.Add(endPoint);
                                    }
                                    else
                                    {
                                        Vector3 vec = Vector3.zero;
                                        if (ThePathPosIsParallel(
                                                modelTrans.forward,
                                                allpos[1] - allpos[0])) // 平行就往反方向移动
                                        {
                                            vec = Vector3.Dot(
                                                modelTrans.right,
                                                allpos[0] - modelTrans.position) * -modelTrans.right;
                                            allpos[1] += vec;
                                            allpos[0] = startPoint;
                                        }
                                        else
                                        {
                                            vec = Vector3.Dot(
                                                modelTrans.right,
                                                allpos[0] - modelTrans.position) * -modelTrans.right;
                                            allpos[0] += vec;
                                            vec.x = Vector3.Dot(modelTrans.forward, startPoint - allpos[0]);
                                            allpos[0] += vec.x * modelTrans.forward;
                                            allpos[1] += vec.x * modelTrans.forward;
                                        }

                                        node = _pathfinder.GetNodeFromWorldPoint(endPoint);
                                        if (_pathfinder.CheckTheNodeIsOnLine(node, path[path.Count - 1],
                                                path[path.Count - 2])
                                           ) // 目前是以另一个agv为准则
                                        {
                                            allpos[allpos.Count - 1] = endPoint;
                                        }
                                        else
                                        {
                                            delivreyDir = allpos[allpos.Count - 2] - allpos[allpos.Count - 1];
                                            delivreyDir.y = 0;
                                            delivreyDir = delivreyDir.normalized;
                                            vec = Vector3.Dot(delivreyDir,
                                                endPoint - allpos[allpos.Count - 1]) * delivreyDir;
                                            allpos[allpos.Count - 1] += vec;
                                            if (allpos.Count == 2)
                                                // agv拖货物目前只能调到两组路点，所以如果以另两台agv调度，那么只有两组路点
                                            {
                                                vec = nextPoint - allpos[1];
                                                allpos[1] = (allpos[1] - allpos[0]) * 0.5f + allpos[0];
                                                allpos.Add(allpos[1] + vec);
                                                allpos.Add(nextPoint);
                                            }

                                            allpos.Add(endPoint);
                                        }
                                    }

                                    // Starts the pickup trip, clears the re-plan flag and stores
                                    // the handover point fetched earlier for the later delivery
                                    // leg.
                                    _agvAnimator.SetTheWorkPath(allpos);
                                    _agvAnimator.SetTheAnimatorTask(
                                        endPoint,
                                        _waitReceiveGoodsQueue[_loopIndex],
                                        modelTrans,
                                        elementIndex,
                                        _moveSpeed, _rotateSpeed, CallBack_FinishMoving);
                                    _theRgvIsChange = false;
                                    _deliveryPoint = deliveryPoint;
                                    break;
                                }
                            }
                            else
                            {
                                _theRgvIsChange = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests parallelism by the squared length of the cross product. The threshold is absolute,
        /// so longer vectors need smaller angles to pass. Opposite directions also count as
        /// parallel.
        /// </summary>
        private bool TheVectorIsParallel(Vector3 t_vec1, Vector3 t_vec2, float threshold = 0.000001f)
        {
            return Vector3.Cross(t_vec1, t_vec2).sqrMagnitude < threshold * threshold;
        }

        /// <summary>
        /// After normalizing, both products x1·z2 and x2·z1 must stay under the threshold. This
        /// holds only when both vectors lie along the same world axis, such as (1,0,0) with
        /// (-1,0,0). Two equal 45° vectors give 0.5 and fail. Zero vectors normalize to zero and
        /// pass.
        /// </summary>
        private bool ThePathPosIsParallel(Vector3 t_vec1, Vector3 t_vec2, float threshold = 0.001f)
        {
            t_vec1 = t_vec1.normalized;
            t_vec2 = t_vec2.normalized;
            return Mathf.Abs(t_vec1.x * t_vec2.z) < threshold && Mathf.Abs(t_vec2.x * t_vec1.z) < threshold;
        }

        /// <summary>
        /// Builds an axis-aligned x/z box around both entities' rotated footprints using half their
        /// size along forward and right, then grows it to include the AGV. In the `Vector2` values,
        /// y stores world z. Example: min (0,0) and max (10,6) give size (10,6) and centre x 5, z
        /// 3. The centre keeps the AGV's height.
        /// </summary>
        protected (Vector3, Vector2) GetTheMaxBound(TransformComponent t_transC1, TransformComponent t_transC2)
        {
            Transform modelTrans = t_transC1.Owner.ModelTrans;
            Vector2 maxBound = Vector2.zero;
            Vector2 minBound = Vector2.zero;
            maxBound.x = minBound.x = modelTrans.position.x;
            maxBound.y = minBound.y = modelTrans.position.z;
            GlobalMath.GetTheBoundRect(modelTrans.position, modelTrans.forward * t_transC1.GetTheModelsSize().z * 0.5f,
                modelTrans.right * t_transC1.GetTheModelsSize().x * 0.5f, ref maxBound, ref minBound);
            modelTrans = t_transC2.Owner.ModelTrans;
            GlobalMath.GetTheBoundRect(modelTrans.position, modelTrans.forward * t_transC2.GetTheModelsSize().z * 0.5f,
                modelTrans.right * t_transC2.GetTheModelsSize().x * 0.5f, ref maxBound, ref minBound);
            Vector3 boundCenter = _transformC.GetTheModelsPos();
            if (boundCenter.x > maxBound.x)
            {
                maxBound.x = boundCenter.x;
            }
            else if (boundCenter.x < minBound.x)
            {
                minBound.x = boundCenter.x;
            }

            if (boundCenter.z > maxBound.y)
            {
                maxBound.y = boundCenter.z;
            }
            else if (boundCenter.z < minBound.y)
            {
                minBound.y = boundCenter.z;
            }

            Vector2 boundSize = maxBound - minBound;
            boundCenter.x = (maxBound.x + minBound.x) * 0.5f;
            boundCenter.z = (maxBound.y + minBound.y) * 0.5f;
            return (boundCenter, boundSize);
        }

        /// <summary>
        /// Arrival callback for a delivery trip. It delivers the newest goods entry on
        /// `t_pathName`, then plans a return to the home position. If no path home is found, the
        /// AGV simply stays put. The return task carries an empty path name, index 0 and no
        /// callback.
        /// </summary>
        protected void CallBack_ReadyForelivery(string t_pathName)
        {
            for (_loopIndex = _goodsInfos.Count - 1; _loopIndex >= 0; _loopIndex--)
            {
                if (_motionPathInfos[_goodsInfos[_loopIndex]._IndexOfPath]._PathName.Value == t_pathName)
                {
                    _theRgvIsChange = DeliverGoods(_loopIndex);
                    break;
                }
            }

            var modelTrans = _transformC.Owner.ModelTrans;
            List<Node> path = null;
            Vector3 startPoint;
            List<Vector3> allpos = null;
            startPoint = modelTrans.position;
            startPoint += modelTrans.forward * _roundRadius;
            path = _pathfinder.FindPath(startPoint, _deliveryDefaultPos, modelTrans.forward);
            if (path == null)
            {
                return;
            }

            allpos = new List<Vector3>(path.Count + 1);
            for (int i = 0; i < path.Count; i++)
            {
                allpos.Add(path[i].worldPosition);
            }

            if (allpos.Count == 1)
            {
                allpos[0] = startPoint;
                allpos.Add(_deliveryDefaultPos);
            }
            else
            {
                Vector3 sideNormal = (allpos[1] - allpos[0]);
                Vector3 orgPosInAGV = startPoint - allpos[0];
                // The first segment is compared to forward by a raw dot product against 0.98. When
                // they are aligned, the second point is shifted sideways by the start's lateral
                // offset. Otherwise it is shifted along forward, so the first leg begins exactly
                // at `startPoint`.
                if (Mathf.Abs(Vector3.Dot(sideNormal, modelTrans.forward)) > 0.98f)
                {
                    allpos[0] = startPoint;
                    sideNormal = Vector3.Dot(orgPosInAGV, modelTrans.right) * modelTrans.right;
                    allpos[1] += sideNormal;
                }
                else
                {
                    allpos[0] = startPoint;
                    sideNormal = Vector3.Dot(orgPosInAGV, modelTrans.forward) * modelTrans.forward;
                    allpos[1] += sideNormal;
                }
            }

            _agvAnimator.SetTheWorkPath(allpos);
            _agvAnimator.SetTheAnimatorTask(_deliveryDefaultPos, "", modelTrans, 0, _moveSpeed, _rotateSpeed, null);
        }

        /// <summary>
        /// An empty path name only re-arms the queue check. Otherwise it marks the matching request
        /// ready, so the upstream equipment's next `Call_IsCanIntoGoods` returns true and it hands
        /// over goods.
        /// </summary>
        protected void CallBack_FinishMoving(string t_pathName)
        {
            if (t_pathName == "")
            {
                _theRgvIsChange = true;
                return;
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
        /// Point-in-rectangle test against the AGV's own footprint, using half its z size along
        /// forward and half its x size along right.
        /// </summary>
        private bool CheckThePointIsInTheArea(Vector3 t_point)
        {
            return GlobalMath.IsPointInTheRectangle(t_point, _transformC.GetTheModelsPos(),
                _transformC.GetTheModelsSize().z * 0.5f, _transformC.Owner.ModelTrans.forward,
                _transformC.GetTheModelsSize().x * 0.5f, _transformC.Owner.ModelTrans.right);
        }

        private bool IsTheGroundStackingOrGroundShelves(Entity t_entity)
        {
            return IsTheGroundStacking(t_entity) || IsTheGroundShelves(t_entity);
        }

        private bool IsTheGroundShelves(Entity t_entity)
        {
            return t_entity.ModelTableID == "63";
        }

        private bool IsTheGroundStacking(Entity t_entity)
        {
            return t_entity.ModelTableID == "60";
        }

        /// <summary>
        /// Tags the object if it has a Collider itself. Otherwise it tags only direct children that
        /// have a Collider and leaves deeper descendants unchanged.
        /// </summary>
        private void SetTheTagOfEntity(string t_tag, Transform t_obj)
        {
            if (t_obj.GetComponent<Collider>() != null)
            {
                t_obj.tag = t_tag;
            }
            else
            {
                for (int i = 0; i < t_obj.transform.childCount; i++)
                {
                    var child = t_obj.transform.GetChild(i).gameObject;
                    if (child.GetComponent<Collider>() != null)
                    {
                        child.tag = t_tag;
                    }
                }
            }
        }

        /// <summary>
        /// This AGV is always toggled, matched by instance ID. Other AGVs are toggled only while
        /// not idle. Callers pair a false call with a true call around grid scans and path
        /// searches.
        /// </summary>
        private void SetStateOfAllMoveingAGV(bool t_state)
        {
            var agvAnimators = AGVAnimatorsMgr.Instance.GetAgvAnimators();
            for (int i = 0; i < agvAnimators.Count; i++)
            {
                Transform agv = agvAnimators[i].GetDeviceObj();
                if (agv.GetInstanceID() == _agvAnimator.GetDeviceObj().GetInstanceID())
                {
                    agv.gameObject.SetActive(t_state);
                }
                else if (!agvAnimators[i].IsIdleTheDevice())
                {
                    agv.gameObject.SetActive(t_state);
                }
            }
        }

        /// <summary>
        /// Returns the `UIArch` architecture as required by `IController`.
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            return Architecture<UIArch>.Interface;
        }
    }
}
