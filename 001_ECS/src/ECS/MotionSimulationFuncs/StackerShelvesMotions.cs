/*
 * Simulates a fixed shelving rack whose per-aisle stackers carry goods between the rack slots and
 * the neighbouring equipment on bound motion paths. Binding a path records which aisle it touches,
 * found from the position of the linked interface, and creates or reuses one stacker motion per
 * aisle, keyed as entity ID times 100 plus aisle index. The first bind also runs PlayMotion_Enter,
 * which groups the stored goods under one child node per aisle. Goods requests pass through a wait
 * queue kept as three parallel lists. Call_IsCanIntoGoods enqueues and returns false, the
 * fixed-step loop turns entries into pickup tasks for idle stackers, and the pickup callback flags
 * the entry so that the next call for that path dequeues it and returns true. Whether a path
 * starts or ends here decides if a stacker takes goods out of an aisle or stores them into its
 * next empty slot.
 */
namespace ECS.MotionSimulationFuncs
{
    using ECS;
    using System.Collections.Generic;
    using PathName = System.String;
    using UnityEngine;
    using System;
    using UniRx;
    using static AnimatorSystem;

    /// <summary>
    /// 货架类型的升降机的运动函数，
    /// 该类型的升降机的特点是、本身不动、上面的叉车在不断移动和升降来搬运货物
    /// </summary>
    public class StackerShelvesMotions : BaseMotion
    {
        #region 货架的配置
        /// <summary>
        /// Rack configuration read from the owner entity: aisle count, rack type, grid and goods
        /// sizes, level counts and the goods prefab name. Most sizes are multiplied by 0.01 before
        /// use.
        /// </summary>
        private CommonShelves_DefComponent _shelvesComponent;
        /// <summary>
        /// 每条路径所属的巷道
        /// </summary>
        private List<int> _aisleIndexOfPath;
        /// <summary>
        /// 所有堆垛车的运动函数
        /// </summary>
        private List<BaseStackerMotion> _stackerMotions;
        /// <summary>
        /// 等待接收货物的队列状态
        /// </summary>
        protected List<bool> _waitReceiveGoodsStateQueue;
        /// <summary>
        /// 等待接收货物的队列的目标点位置
        /// </summary>
        protected List<Vector3> _waitReceiveGoodsPosQueue;
        /// <summary>
        /// Holds the stored goods. While playing, its first aisleNumber children are the aisle
        /// nodes, so child i holds the goods of aisle i.
        /// </summary>
        private Transform _goodsRoot;
        /// <summary>
        /// 提升机的根节点
        /// </summary>
        private Transform _stackerRoot;

        /// <summary>
        /// True for any shelvesType other than the literal compared in PlayMotion_Enter. It selects
        /// four slots per aisle cross-section instead of two.
        /// </summary>
        private bool _doubleRow;
        /// <summary>
        /// Lift and fork speeds are taken from the animator's Speeds[1] and Speeds[2] times 0.01.
        /// They keep their previous values when there is no animator component.
        /// </summary>
        protected float _liftingSpeed;
        protected float _forkMoveSpeed;
        /// <summary>
        /// 货位内部的间距
        /// </summary>
        protected float _shelvesPadding;
        /// <summary>
        /// 每个巷道存储的货物数量
        /// </summary>
        protected int _goodsNumOfPerAisle;
        /// <summary>
        /// Capacity of one aisle node: 4 slots (double row) or 2, times rows, positions per grid
        /// and levels. For example, 4 x 2 x 1 x 3 gives 24. A tail path refuses goods once its
        /// aisle reaches this count.
        /// </summary>
        protected int _maxGoodsNumOfPerAisle;
        /// <summary>
        /// 该货架的 左下角、背面的顶点
        /// </summary>
        protected Vector3 _leftBackPosOfTheShelevs;

        /// <summary>
        /// Pending-work counter. It rises when a request is queued or a placement finishes, and
        /// falls when a pickup task is issued or a queued entry is removed. FixedUpdate scans the
        /// queue only while it is above zero.
        /// </summary>
        private int _isNeedUpdateTask;

        #endregion

        /// <summary>
        /// Allocates the per-path and per-stacker lists and finds the goods and stacker root nodes
        /// by name. Geometry and speeds are set later in PlayMotion_Enter, which runs on the first
        /// bound path. The padding between slots is fixed at 0.06.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            _aisleIndexOfPath = new List<int>(4);
            _shelvesComponent = Singleton<Coordinator>.Instance.GetComponent<CommonShelves_DefComponent>(_transformC.Owner);
            _goodsRoot = _shelvesComponent.Owner.ModelTrans.Find("存货点");
            _stackerRoot = _shelvesComponent.Owner.ModelTrans.Find("提升机根节点");
            _shelvesPadding = 0.06f;
            _stackerMotions = new List<BaseStackerMotion>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
        }
        /// <summary>
        /// 判断是否能播放该路径的运动
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override bool Call_CanPlayMotionAsHead(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            AdsorptionSystem.AdsorptionInfo nextEntity = null;
            uint nExtID = t_motionInfo._PathEntityIDs[1];
            uint selfID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            _adsorptionSystem.entitys.TryGetValue(nExtID, out nextEntity);
            int aisleIndex = GetTheAisleIndexByThePos(nextEntity, selfID);
            // As head, the aisle comes from the next entity's interface linked to this rack. An
            // aisle already used by a path that ends here (its index is the last position) is
            // refused, so one aisle never serves as both source and sink.
            for (int i = 0; i < _motionPathInfos.Count; i++)
            {
                if (
                    _pathInfos[i]._IndexInThePath == _motionPathInfos[i]._PathEntityIDs.Count - 1
                    && _aisleIndexOfPath[i] == aisleIndex
                    )
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 判断是否能作为终点去播放该路径的运动
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override bool Call_CanPlayMotionAsTail(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            AdsorptionSystem.AdsorptionInfo lastEntity = null;
            var path = t_motionInfo._PathEntityIDs;
            uint lastID = path[path.Count - 2];
            uint selfID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            _adsorptionSystem.entitys.TryGetValue(lastID, out lastEntity);
            int aisleIndex = GetTheAisleIndexByThePos(lastEntity, selfID);
            // Mirror of the head check: the aisle comes from the previous entity, and it is
            // refused if a path that starts here already uses it.
            for (int i = 0; i < _motionPathInfos.Count; i++)
            {
                if (
                    _pathInfos[i]._IndexInThePath == 0
                    && _aisleIndexOfPath[i] == aisleIndex
                    )
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every stacker motion is advanced each frame, whether or not it has a task.
        /// </summary>
        public override void PlayMotion_Update()
        {
            foreach (BaseStackerMotion s in _stackerMotions) s.Call_OnUpdateFunc();
        }
        /// <summary>
        /// The queue-to-task conversion runs on the fixed step and is skipped while no work is
        /// pending.
        /// </summary>
        public override void PlayMotion_FixedUpdate()
        {
            if (_isNeedUpdateTask > 0) UpdateTheWaittingQueueToTask();
        }
        /// <summary>
        /// Recomputes the rack geometry before the goods are regrouped. Goods per aisle is the
        /// integer division of the stored goods count by aisleNumber, so 10 goods over 3 aisles
        /// gives 3 each, with 1 left under the root. The left-back corner is minus half the model
        /// size, raised by the leg height.
        /// </summary>
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            _goodsNumOfPerAisle = _goodsRoot.childCount / _shelvesComponent.aisleNumber.Value;
            _doubleRow = _shelvesComponent.shelvesType.Value != "单伸";
            _leftBackPosOfTheShelevs = -_transformC.GetTheModelsSize() * 0.5f;
            _leftBackPosOfTheShelevs.y += _shelvesComponent.shelvesLegsHeight.Value * 0.01f;
            _maxGoodsNumOfPerAisle = _doubleRow ? 4 : 2;
            _maxGoodsNumOfPerAisle *= _shelvesComponent.rowsNumber.Value * _shelvesComponent.posNumberOfGrid.Value * _shelvesComponent.levelNumber.Value;
            if (_animatorComponent != null)
            {
                _liftingSpeed = _animatorComponent.Speeds[1] * 0.01f;
                _forkMoveSpeed = _animatorComponent.Speeds[2] * 0.01f;
            }
            // Must follow the _goodsNumOfPerAisle assignment, because grouping moves exactly that
            // many goods into each aisle node.
            ResetParentsOfTheGoods(true);
            _isNeedUpdateTask = 0;
        }
        /// <summary>
        /// Registers a path in _pathInfos, _motionPathInfos and _aisleIndexOfPath, which must stay
        /// index-aligned. A head path stores index 0 and, as its second target, the handover point
        /// given by the next equipment. A tail path stores the last index and two zero targets. One
        /// stacker is kept per aisle, identified as entity ID times 100 plus aisle; for example,
        /// entity 7 and aisle 2 give 702. A new stacker comes from ForkStackingMotionMgr and starts
        /// on the matching child of the stacker root.
        /// </summary>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The first bind runs PlayMotion_Enter so that _doubleRow and the rack corner exist
            // before the aisle is computed below.
            if (_pathInfos.Count == 0) PlayMotion_Enter();
            PathPointInfo pathInfo = null;
            int index = 0;
            AdsorptionSystem.AdsorptionInfo adsInfo = null;
            if (t_motionInfo._PathEntityIDs[index] == _EntityID)
            {
                uint lastID = t_motionInfo._PathEntityIDs[++index];
                Vector3 handoverPos = _animatorSystem.Call_GetTheTargetMotion(lastID).Call_GetTheHandoverPosOfGoods(_adsorptionInfo, t_motionInfo);
                pathInfo = new PathPointInfo()
                {
                    _IndexInThePath = 0,
                    _TargetPosInThePath = new Vector3[]
                    {
                        Vector3.zero,
                        handoverPos
                    }
                };
                lastID = t_motionInfo._PathEntityIDs[1];
                _adsorptionSystem.entitys.TryGetValue(lastID, out adsInfo);
            }
            else
            {
                pathInfo = new PathPointInfo()
                {
                    _IndexInThePath = t_motionInfo._PathEntityIDs.Count - 1,
                    _TargetPosInThePath = new Vector3[2]
                };
                var path = t_motionInfo._PathEntityIDs;
                uint lastID = path[path.Count - 2];
                _adsorptionSystem.entitys.TryGetValue(lastID, out adsInfo);
            }
            int aisleIndex = GetTheAisleIndexByThePos(adsInfo, _EntityID);
            _aisleIndexOfPath.Add(aisleIndex);
            _pathInfos.Add(pathInfo);
            _motionPathInfos.Add(t_motionInfo);
            int t_stackerID = (int)_EntityID * 100 + aisleIndex;
            for (index = 0; index < _stackerMotions.Count; index++) if (_stackerMotions[index].GetTheStackerID() == t_stackerID) break;
            if (index == _stackerMotions.Count)
            {
                var motion = Singleton<ForkStackingMotionMgr>.Instance.GetStackingMotion();
                motion.Call_OnEnterFunc(
                    _stackerRoot.GetChild(aisleIndex),
                    _moveSpeed, _liftingSpeed, _forkMoveSpeed, 0.1f, 0.08f, t_stackerID);
                _stackerMotions.Add(motion);
            }
        }
        /// <summary>
        /// Returns all goods from the aisle nodes to the goods root and destroys those nodes,
        /// undoing the grouping done on enter.
        /// </summary>
        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            ResetParentsOfTheGoods(false);
            _isNeedUpdateTask = 0;
        }
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int index = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref index))
            {
                _motionPathInfos.RemoveAt(index);
                _pathInfos.RemoveAt(index);
                int i = 0;
                int t_aisleIndex = _aisleIndexOfPath[index];
                // The removed path's aisle entry is still in _aisleIndexOfPath while counting, so
                // a count of 1 means this was the aisle's only path. That entry is removed only
                // afterwards, so the lists line up again.
                int useOfTheAisle = 0;
                for (i = 0; i < _aisleIndexOfPath.Count; i++) if (t_aisleIndex == _aisleIndexOfPath[i]) useOfTheAisle++;
                // Tasks with this path name are cleared from every stacker, not only from the
                // aisle's own stacker.
                for (i = 0; i < _stackerMotions.Count; i++) _stackerMotions[i].Call_RemoveTask(t_motionInfo._PathName.Value);
                if (useOfTheAisle == 1)
                {
                    int t_stackerID = (int)_EntityID * 100 + t_aisleIndex;
                    for (i = 0; i < _stackerMotions.Count; i++)
                    {
                        if (_stackerMotions[i].GetTheStackerID() == t_stackerID)
                        {
                            // Before the stacker is released, the aisle is restocked or trimmed
                            // back to the goods count it had when playing started.
                            ResetTheGoodsNumOfAisle(t_aisleIndex);
                            _stackerMotions[i].Call_OnExitFunc();
                            _stackerMotions.RemoveAt(i);
                            break;
                        }
                    }
                }
                _aisleIndexOfPath.RemoveAt(index);
                if (_motionPathInfos.Count == 0) PlayMotion_Exit();
            }
            // Only one queued entry for the path is dropped, the last one found, and the pending
            // counter is lowered once for it.
            for (int i = _waitReceiveGoodsQueue.Count - 1; i >= 0; --i)
            {
                if (_waitReceiveGoodsQueue[i] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    _waitReceiveGoodsStateQueue.RemoveAt(i);
                    _waitReceiveGoodsPosQueue.RemoveAt(i);
                    _isNeedUpdateTask--;
                    return;
                }
            }
        }
        /// <summary>
        /// 让货物从该设备的零点处，出生，并且播放运动模型（用于激活货物和产生货物、所以不用管是否加入了等待队列）
        /// 只有当该设备为开头路径时，就不会调用这个函数
        /// </summary>
        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            // Goes through the same two-step queue handshake as other requests, with the stacker
            // root as the target. It returns false on the first call and true only after a stacker
            // has picked up for this path.
            return Call_IsCanIntoGoods
              (
              _stackerRoot.position,
              t_MotionPath._PathName.Value,
              t_MotionPath._GoodsName
              );
        }
        /// <summary>
        /// 让货物进入该设备（必须实现该函数）
        /// </summary>
        /// <param name="t_pathName">当前货物所在的路径名</param>
        /// <param name="t_goods">该货物的信息</param>
        public override void Call_IntoGoodsToTheEquipment(PathName t_pathName, GoodsInfo t_goods)
        {
            int t_tryGetIndex = 0;
            // Acts only on a bound path. The storing slot is the aisle's next empty one, computed
            // in the goods root's local space and then converted to world space.
            if (GetTheMotionPathIndex(t_pathName, ref t_tryGetIndex))
            {
                t_goods._IndexOfPath = t_tryGetIndex;
                Vector3 handoverPos = GetPosOfTheLatestNullGoods(_aisleIndexOfPath[t_tryGetIndex]);
                handoverPos = _goodsRoot.TransformPoint(handoverPos);
                for (int i = 0; i < _stackerMotions.Count; i++)
                {
                    BaseStackerMotion motion = _stackerMotions[i];
                    // Only the stacker whose current path name matches handles this delivery.
                    if (_stackerMotions[i].GetPathNameOfTheStacker() == t_pathName)
                    {
                        var pathInfo = _motionPathInfos[t_tryGetIndex];
                        PathPointInfo index = _pathInfos[t_tryGetIndex];
                        // The path entry before this rack, at _IndexInThePath minus one, is the
                        // equipment handing the goods over. It is paused and passed to the
                        // placement task.
                        var lastMotion = _animatorSystem.Call_GetTheTargetMotion(pathInfo._PathEntityIDs[index._IndexInThePath - 1]);
                        lastMotion.Call_SetThisEquipmentToPause();
                        motion.Call_Task_ToPlacementGoods(CallBack_Complete_PlacementGoods, handoverPos, t_goods, lastMotion);
                        int aisleIndex = _aisleIndexOfPath[t_tryGetIndex];
                        // The stacker is given the aisle node as the parent for the goods it
                        // places.
                        motion.SetParentsOfTheGoods(_goodsRoot.GetChild(aisleIndex));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 是否能将货物运送进来（搬运过来之后会立刻加入到等待队列）
        /// </summary>
        /// <param name="t_targetPos">目标位置</param>
        /// <param name="t_pathName">路径名</param>
        /// <param name="t_goodsName">货物名称</param>
        /// <returns></returns>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, PathName t_pathName, PathName t_goodsName)
        {
            int t_index = 0;
            // First phase: a path that is already queued returns true only once the pickup
            // callback has set its flag, and is then removed from all three lists. Otherwise it
            // keeps waiting and returns false.
            for (; t_index < _waitReceiveGoodsQueue.Count; t_index++)
            {
                if (t_pathName == _waitReceiveGoodsQueue[t_index])
                {
                    if (_waitReceiveGoodsStateQueue[t_index])
                    {
                        _waitReceiveGoodsQueue.RemoveAt(t_index);
                        _waitReceiveGoodsStateQueue.RemoveAt(t_index);
                        _waitReceiveGoodsPosQueue.RemoveAt(t_index);
                        return true;
                    }
                    else return false;
                }
            }
            if (_isRunning == false) return false;
            int index = 0;
            int t_tryGetIndex = 0;
            // Finds the bound path by name. Its index decides both the head or tail role and the
            // aisle.
            for (; index < _motionPathInfos.Count; index++)
            {
                if (t_pathName == _motionPathInfos[index]._PathName.Value) break;
            }
            bool isInHead = IsInThePlayMotionAsHead(index);
            t_tryGetIndex = _aisleIndexOfPath[index];
            // A head path needs at least one stored good in its aisle, and a tail path needs a
            // free slot below _maxGoodsNumOfPerAisle. When the check fails, nothing is queued.
            if (isInHead)
            {
                if (_goodsRoot.GetChild(t_tryGetIndex).childCount == 0) return false;
            }
            else
            {
                if (_goodsRoot.GetChild(t_tryGetIndex).childCount >= _maxGoodsNumOfPerAisle) return false;
            }
            // The request is queued with flag false and the requested position. The call still
            // returns false, so the caller has to ask again later.
            _waitReceiveGoodsQueue.Add(t_pathName);
            _waitReceiveGoodsStateQueue.Add(false);
            _waitReceiveGoodsPosQueue.Add(t_targetPos);
            _isNeedUpdateTask++;
            return false;
        }
        /// <summary>
        /// Left empty: entries reach the wait queue only through Call_IsCanIntoGoods.
        /// </summary>
        protected override void CheckAndAddTheWaittingGoodsQueue(PathName t_targetPathName) { }
        /// <summary>
        /// 获取交接的位置
        /// </summary>
        /// <returns></returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int i = 0;
            // Falls back to the model position when the previous entity has no interface linked to
            // this rack.
            Vector3 result = _transformC.GetTheModelsPos();
            for (i = 0; i < t_lastEntity._AdsorptionComponent.InterfaceNum; i++)
            {
                if (t_lastEntity._InterfaceLinkedID[i] == _EntityID)
                {
                    Transform interAnchor = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i);
                    // The point lies behind the interface anchor, along its forward axis, by half
                    // the larger horizontal goods size minus 0.05. For size z 120 and x 80, that
                    // is 0.6 - 0.05 = 0.55.
                    result = interAnchor.position - interAnchor.forward *
                    (
                    (Mathf.Max(t_motionInfo._GoodsSize.Value.z, t_motionInfo._GoodsSize.Value.x) * 0.5f * 0.01f)
                    - 0.05f
                    );
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 获取播放该路径目标点的世界坐标系坐标
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <param name="t_indexInPath"></param>
        /// <returns></returns>
        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            Vector3 t_handoverPos = Vector3.zero;
            // Only a head path gets a target, which is the handover point of the next equipment.
            // Other positions return zero, matching the zero targets of tail paths in
            // Call_BindTheMotionPath.
            if (t_indexInPath == 0)
            {
                uint lastID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
                t_handoverPos = _animatorSystem.Call_GetTheTargetMotion(lastID).Call_GetTheHandoverPosOfGoods(_adsorptionInfo, t_motionInfo);
            }
            return t_handoverPos;
        }
        /// <summary>
        /// 将等待队列的队列转为运动任务
        /// </summary>
        protected void UpdateTheWaittingQueueToTask()
        {
            int i = 0;
            PathName t_pathName = null;
            int t_aisleIndex = 0, t_tryGetIndex = 0;
            // Entries stay in the queue after a task is issued. Only Call_IsCanIntoGoods or
            // Call_RemoveTheMotionPath removes them.
            for (i = 0; i < _waitReceiveGoodsQueue.Count; i++)
            {
                t_pathName = _waitReceiveGoodsQueue[i];
                GetTheMotionPathIndex(t_pathName, ref t_tryGetIndex);
                t_aisleIndex = _aisleIndexOfPath[t_tryGetIndex];

                BaseStackerMotion motion = null;
                for (int j = 0; j < _stackerMotions.Count; j++)
                {
                    motion = _stackerMotions[j]; 
                    // The aisle's stacker is found from the aisle part of its ID, the remainder
                    // modulo 100; for example, 702 % 100 = 2.
                    if (motion.GetTheStackerID() % 100 == t_aisleIndex) break;
                }

                if (motion != null && motion.IsIdle() && t_pathName == _waitReceiveGoodsQueue[i])
                {
                    Vector3 targetPos = Vector3.zero;
                    if (IsInThePlayMotionAsHead(t_tryGetIndex))
                    {
                        // An empty aisle here, or a full aisle in the tail branch, ends the whole
                        // scan and not just this entry.
                        if (_goodsRoot.GetChild(t_aisleIndex).childCount == 0) break;
                        var motionInfo = _motionPathInfos[t_tryGetIndex];
                        uint nextID = motionInfo._PathEntityIDs[1];
                        // A head pickup starts only after the next equipment accepts goods at the
                        // handover point. If it declines, the entry is retried on a later fixed
                        // step, since the counter stays above zero.
                        if (false == _animatorSystem.Call_GetTheTargetMotion(nextID)
                            .Call_IsCanIntoGoods(_pathInfos[t_tryGetIndex]._TargetPosInThePath[1],
                            t_pathName, motionInfo._GoodsName))
                            continue;
                        // A head pickup takes the aisle's last stored good. A tail pickup goes to
                        // the position given when the request was queued.
                        targetPos = GetPosOfTheLastGoods(t_aisleIndex);
                    }
                    else
                    {
                        if (_goodsRoot.GetChild(t_aisleIndex).childCount >= _maxGoodsNumOfPerAisle) break;
                        targetPos = _waitReceiveGoodsPosQueue[i];
                    }
                    motion.Call_Task_ToPickupGoods(CallBcak_Complete_PickupGoods, targetPos, t_pathName);
                    // Each issued task uses up one unit of pending work.
                    _isNeedUpdateTask--;
                }
            }
        }
        /// <summary>
        /// 当堆垛车完成拿取货物时
        /// </summary>
        /// <param name="t_stackerMotion"></param>
        protected void CallBcak_Complete_PickupGoods(BaseStackerMotion t_stackerMotion)
        {
            PathName t_pathName = t_stackerMotion.GetPathNameOfTheStacker();
            int t_tryGetIndex = 0;
            if (GetTheMotionPathIndex(t_pathName, ref t_tryGetIndex))
            {
                Vector3 placeToTargetPos = Vector3.zero;
                bool isInHead = IsInThePlayMotionAsHead(t_tryGetIndex);
                // For a head path, the picked good is the aisle's last child. It is wrapped in a
                // new GoodsInfo, moved to the pool's model root with its world pose kept, and
                // handed straight back to the same stacker for placement.
                if (isInHead)
                {
                    placeToTargetPos = _pathInfos[t_tryGetIndex]._TargetPosInThePath[1];
                    Transform goodsParent = _goodsRoot.GetChild(_aisleIndexOfPath[t_tryGetIndex]);
                    Transform goodsTrans = goodsParent.GetChild(goodsParent.childCount - 1);
                    GoodsInfo goodsInfo = new GoodsInfo()
                    {
                        _GoodsObj = goodsTrans,
                        _goodsDir = 1,
                        _IndexOfPath = t_tryGetIndex,
                        _PathName = t_pathName
                    };
                    goodsTrans.SetParent(Singleton<PoolsManager>.Instance.modelRootObj, true);
                    // The size is stored as z, x, y of the configured goods size, times 0.01.
                    goodsInfo._size = new float[3] 
                    { 
						_shelvesComponent.goodsSize.Value.z * 0.01f,
						_shelvesComponent.goodsSize.Value.x * 0.01f,
						_shelvesComponent.goodsSize.Value.y * 0.01f
					};
                    // The move direction is the goods root's forward or its reverse, whichever
                    // side of the rack the handover point is on.
                    if (Vector3.Dot(placeToTargetPos - _transformC.GetTheModelsPos(), _goodsRoot.forward) > 0f)
                        goodsInfo._moveDir = _goodsRoot.forward;
                    else
                        goodsInfo._moveDir = -_goodsRoot.forward;
                    // Pushes the target past the handover point by half of _size[1] plus 0.1. With
                    // a goods x of 100, that is 0.5 + 0.1 = 0.6.
                    placeToTargetPos += goodsInfo._moveDir * (goodsInfo._size[1] * 0.5f + 0.1f);
                    t_stackerMotion.Call_Task_ToPlacementGoods(CallBack_Complete_PlacementGoods, placeToTargetPos, goodsInfo, null);
                }
                // For both roles, the first queued entry of this path is flagged, so the next
                // Call_IsCanIntoGoods for it returns true.
                for (int i = 0; i < _waitReceiveGoodsQueue.Count; i++)
                {
                    if (_waitReceiveGoodsQueue[i] == t_pathName)
                    {
                        _waitReceiveGoodsStateQueue[i] = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 当堆垛车完成放置货物的任务时
        /// </summary>
        /// <param name="t_stackerMotion"></param>
        protected void CallBack_Complete_PlacementGoods(BaseStackerMotion t_stackerMotion)
        {
            PathName t_pathName = t_stackerMotion.GetPathNameOfTheStacker();
            int t_tryGetIndex = 0;
            if (GetTheMotionPathIndex(t_pathName, ref t_tryGetIndex))
            {
                // After a head placement, the goods are passed into the next equipment of the
                // path.
                if (IsInThePlayMotionAsHead(t_tryGetIndex))
                {
                    var motionInfo = _motionPathInfos[t_tryGetIndex];
                    uint nextID = motionInfo._PathEntityIDs[1];
                    _animatorSystem.Call_GetTheTargetMotion(nextID)
                        .Call_IntoGoodsToTheEquipment(
                        t_pathName,
                        t_stackerMotion.GetTheGoods()
                    );
                }
            }
            // Raised for every finished placement, so the fixed-step loop runs again and can give
            // the freed stacker a new task.
            _isNeedUpdateTask++;
        }

        /// <summary>
        /// True when this rack's owner is the first entity of the path at that index, meaning the
        /// path starts here.
        /// </summary>
        private bool IsInThePlayMotionAsHead(int t_pathIndex)
        {
            return this._transformC.Owner.ID == this._motionPathInfos[t_pathIndex]._PathEntityIDs[0];
        }
        /// <summary>
        /// On enter, groups the loose goods into aisleNumber aisle nodes. On exit, moves them back
        /// to the root and removes the nodes.
        /// </summary>
        private void ResetParentsOfTheGoods(bool t_isEnter)
        {
            if (t_isEnter)
            {
                // For example, 10 goods and 3 aisles give aisle nodes of 3 goods each plus one
                // leftover, so the root ends up as aisle0, aisle1, aisle2, leftover.
                for (int i = 0; i < _shelvesComponent.aisleNumber.Value; i++) SetParentsOfTheGoods();
                // Leftover goods are moved after the aisle nodes so child i stays aisle i.
                for (int i = _goodsRoot.childCount - _shelvesComponent.aisleNumber.Value; i > 0; i--) _goodsRoot.GetChild(0).SetAsLastSibling();
            }
            else SetAllTheGoodsToRoot(_shelvesComponent.aisleNumber.Value);
        }
        /// <summary>
        /// Each new aisle node is added as the last child and takes the first _goodsNumOfPerAisle
        /// children of the goods root, keeping their world positions. This works because loose
        /// goods still come before the aisle nodes created earlier.
        /// </summary>
        private void SetParentsOfTheGoods()
        {
            GameObject parent = new GameObject("巷道");
            parent.layer = _goodsRoot.gameObject.layer;
            parent.transform.SetParent(_goodsRoot);
            parent.transform.localPosition = Vector3.zero;
            for (int i = 0; i < _goodsNumOfPerAisle; i++)
                _goodsRoot.GetChild(0).SetParent(parent.transform, true);
        }
        /// <summary>
        /// 重置该巷道存储的货物数量
        /// </summary>
        /// <param name="t_aisleIndex">巷道的序号</param>
        protected void ResetTheGoodsNumOfAisle(int t_aisleIndex)
        {
            Transform aisle = _goodsRoot.GetChild(t_aisleIndex);
            int n = aisle.childCount;
            // Missing goods are taken from the pool into the aisle, placed at the next empty slot
            // and turned 90 degrees about Y. Each spawn raises the child count, so the slot
            // advances. Goods beyond the baseline are returned to the pool from the last child
            // down; equal counts change nothing.
            if (_goodsNumOfPerAisle > n)
            {
                Quaternion d = Quaternion.Euler(0f, 90, 0f);
                for (int i = _goodsNumOfPerAisle - 1; i >= n; --i)
                {
                    Vector3 p = GetPosOfTheLatestNullGoods(t_aisleIndex);
                    Debug.Log(p);
                    Transform t = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle
                        (
                        _shelvesComponent.goodsName.Value,
                        aisle
                        );
                    t.localPosition = p;
                    t.localRotation = d;
                }
            }
            else
            {
                for (int i = n - 1; i >= _goodsNumOfPerAisle; --i)
                {
                    Transform temp = aisle.GetChild(i);
                    Singleton<PoolsManager>.Instance.PushObj(temp);
                }
            }
        }
        /// <summary>
        /// Expects the aisle nodes to be the first children of the goods root, as the enter
        /// grouping leaves them. Each node is detached before Destroy, because Unity destroys
        /// objects only at the end of the frame and GetChild(0) would otherwise return the same
        /// node again.
        /// </summary>
        private void SetAllTheGoodsToRoot(int t_aisleNum)
        {
            for (int i = 0; i < t_aisleNum; i++)
            {
                Transform aisle = _goodsRoot.GetChild(0);
                int childCount = aisle.childCount;
                for (int j = 0; j < childCount; j++) aisle.GetChild(0).SetParent(_goodsRoot, true);
                aisle.SetParent(null);
                UnityEngine.Object.Destroy(aisle.gameObject);
            }
        }
        /// <summary>
        /// 获取该巷道中最后一个货物的位置
        /// </summary>
        /// <param name="t_aisleIndex"></param>
        protected Vector3 GetPosOfTheLastGoods(int t_aisleIndex)
        {
            // World position of the aisle's last child, which is the good a head pickup removes.
            // The aisle must not be empty.
            Transform aisle = _goodsRoot.GetChild(t_aisleIndex);
            return aisle.GetChild(aisle.childCount - 1).position;
        }
        /// <summary>
        /// Local position of the slot the next good of the aisle goes into, indexed by the aisle's
        /// current child count. Slots fill the side positions of a cross-section first, then rise
        /// through levelNumber heights, then step along z by one cell. For example, in a single row
        /// with 3 levels, count 5 gives tag 1 and group 2: depth 0, height 2, on the right of the
        /// aisle.
        /// </summary>
        private Vector3 GetPosOfTheLatestNullGoods(int t_aisleIndex)
        {
            int count = _goodsRoot.GetChild(t_aisleIndex).childCount;
            int levelIndex = 0;
            int tagIndex = 0;
            Vector3 grids = _shelvesComponent.gridSize.Value;
            grids *= 0.01f;
            float aisleWidth = _shelvesComponent.aisleWidth.Value * 0.01f;
            float recordA, recordB;
            float recordLongWidth = 0f;
            float recordCellShortWidth = grids.z / _shelvesComponent.posNumberOfGrid.Value;
            Vector3 cache = _leftBackPosOfTheShelevs;
            if (_doubleRow)
            {
                tagIndex = count % 4;
                // In a double row, the aisle pitch is the aisle width plus four grid widths and
                // three paddings. recordLongWidth reaches from the aisle centre to an inner slot
                // centre, and recordB to an outer slot centre.
                recordA = aisleWidth + grids.x * 4 + _shelvesPadding * 3;
                recordLongWidth = (grids.x + aisleWidth) * 0.5f;
                recordB = recordLongWidth + grids.x + _shelvesPadding;
                // Shifts the origin from the rack's left edge to the centre of aisle 0.
                cache.x += grids.x * 2 + aisleWidth * 0.5f + _shelvesPadding;
                count -= tagIndex;
                count /= 4;
            }
            else
            {
                tagIndex = count % 2;
                // In a single row, the pitch is the aisle width plus two grid widths and one
                // padding. recordB is the distance from the aisle centre to a slot centre.
                recordA = aisleWidth + grids.x * 2 + _shelvesPadding;
                recordB = grids.x * 0.5f + aisleWidth * 0.5f;
                cache.x += grids.x + aisleWidth * 0.5f;
                count -= tagIndex;
                count /= 2;
            }
            // The group index splits into depth (levelIndex, along z) and height (count, along y).
            levelIndex = count / _shelvesComponent.levelNumber.Value;
            count %= _shelvesComponent.levelNumber.Value;
            cache.x += recordA * t_aisleIndex;

            Vector3 result = cache;
            result.z += recordCellShortWidth * 0.5f;
            result.z += levelIndex * recordCellShortWidth;
            result.y += count * grids.y;
            if (_doubleRow)
            {
                // Slot order within a group: outer left, outer right, inner left, inner right.
                switch (tagIndex)
                {
                    case 0:
                        result.x -= recordB;
                        break;
                    case 1:
                        result.x += recordB;
                        break;
                    case 2:
                        result.x -= recordLongWidth;
                        break;
                    case 3:
                        result.x += recordLongWidth;
                        break;
                }
            }
            else
            {
                switch (tagIndex)
                {
                    case 0:
                        result.x -= recordB;
                        break;
                    case 1:
                        result.x += recordB;
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Turns the linked entity's interface that connects to this rack into an aisle index. It
        /// converts that point into the rack model's local space, then divides its x offset from
        /// the left edge, widened by half a padding, by the aisle pitch. For example, left x -3.0,
        /// padding 0.06, pitch 2.06 and interface x 1.2 give 4.23 / 2.06, truncated to 2. The
        /// result is clamped to the valid aisles, and -1 is returned with an error log when data is
        /// missing.
        /// </summary>
        private int GetTheAisleIndexByThePos(AdsorptionSystem.AdsorptionInfo t_linkedEntityAds, uint t_selfID)
        {
            if (t_linkedEntityAds == null)
            {
                SepLog.Log(LogCategory.Error, "出错了！！！");
                return -1;
            }
            Transform interfaceRoot = t_linkedEntityAds._AdsorptionComponent.InterfaceRoot;
            if (interfaceRoot == null)
            {
                SepLog.Log(LogCategory.Error, "出错了！！！");
                return -1;
            }
            // Without a linked interface, the position of the interface root itself is used.
            Vector3 interfacePos = interfaceRoot.position;
            for (int i = 0; i < t_linkedEntityAds._AdsorptionComponent.InterfaceNum; i++)
            {
                if (t_linkedEntityAds._InterfaceLinkedID[i] == t_selfID)
                {
                    interfacePos = interfaceRoot.GetChild(i).position;
                    break;
                }
            }
            float recordA = _leftBackPosOfTheShelevs.x - _shelvesPadding * 0.5f;
            float recordB = 0f;
            if (_doubleRow)
            {
                recordB = (_shelvesComponent.aisleWidth.Value + _shelvesComponent.gridSize.Value.x * 4) * 0.01f
                    + _shelvesPadding * 3;
            }
            else
            {
                recordB = (_shelvesComponent.aisleWidth.Value + _shelvesComponent.gridSize.Value.x * 2) * 0.01f
                    + _shelvesPadding;
            }
            interfacePos = _transformC.Owner.ModelTrans.InverseTransformPoint(interfacePos);
            return Mathf.Clamp((int)((interfacePos.x - recordA) / recordB), 0, _shelvesComponent.aisleNumber.Value - 1);
        }
    }
}
