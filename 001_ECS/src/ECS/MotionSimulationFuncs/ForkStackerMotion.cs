/*
 * Simulates a stacker crane that moves goods between its linked shelf and the other equipment on
 * its paths, driving the dock, three telescoping forks and the carried goods each frame.
 * PlayMotion_Update runs whatever _animatorFunc holds, and each Animator_ step swaps in the next
 * when its move ends: travel, fork extension, dock lift or drop, fork retraction, then idle
 * polling. Neighbours register a path through Call_IsCanIntoGoods and hand goods over with
 * Call_IntoGoodsToTheEquipment once it returns true. _pathInfos and _motionPathInfos are parallel
 * lists indexed by each goods item's _IndexOfPath, and every step shares the target, step and
 * loop-index fields.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// Positions are world-space except in PlayMotion_Exit and the fork reset on path removal. Each
    /// step's per-frame distance is computed from Time.deltaTime once, when the phase starts, so a
    /// phase moves a fixed amount every frame.
    /// </summary>
    public class ForkStackerMotion : BaseMotion
    {
        #region 相关变量
        /// <summary>
        /// World-space point the active step moves toward; each phase rewrites or offsets it, so it
        /// means the dock target, the fork-tip target or the dock home depending on the step.
        /// </summary>
        protected Vector3 _targetPos;
        /// <summary>
        /// 堆垛机移动速度
        /// </summary>
        protected float _stackerMoveSpeed;
        /// <summary>
        /// 载货台移动速度
        /// </summary>
        protected float _goodsDockSpeed;
        /// <summary>
        /// 叉子移动速度
        /// </summary>
        protected float _forkSpeed;
        /// <summary>
        /// 叉子抬升 / 下降速度
        /// </summary>
        protected float _pickSpeed;
        // ---------------------------------
        /// <summary>
        /// 载货台的下标
        /// </summary>
        private int _goodsDockIndex;
        /// <summary>
        /// 堆垛机对象
        /// </summary>
        private Transform[] _stackerObj;
        /// <summary>
        /// 叉子对象
        /// </summary>
        private Transform[] _forkObjs;
        /// <summary>
        /// 堆垛机坐标改变值
        /// </summary>
        private Vector3 _moveDelta;
        /// <summary>
        /// 叉子抬升 / 载货台高低改变值
        /// </summary>
        private Vector3 _moveDelta2;
        /// <summary>
        /// 动画执行过程
        /// </summary>
        private Action _animatorFunc;
        /// <summary>
        /// 是否执行接货任务
        /// </summary>
        private bool _isReceiving;
        /// <summary>
        /// 说明目前正在执行哪条路径的接货任务
        /// </summary>
        protected string _pathNameToRecGoods;
        /// <summary>
        /// 说明目前动画是哪种等级的动画：
        /// 第一级别：正常移动
        /// 第二级别：叉子抬起
        /// 第三级别：抽出叉子进行拿 / 放工作
        /// </summary>
        protected Enum_AnimatorLevel _currAnimatorLevel = Enum_AnimatorLevel.Standby;
        /// <summary>
        /// 货架的行为基类
        /// </summary>
        private BaseMotion _shelvesMotion;
        /// <summary>
        /// 上一个执行的运载机构
        /// （要接收起点的货物时，执行的行为是ForkStackerMotion的Call_IntoGoodsToTheEquipment；而输送线和货架不会调用该方法）
        /// </summary>
        private BaseMotion _lastMotion;
        /// <summary>
        /// 下一个执行的运载机构
        /// （要送货物到下一个终点时，执行的行为是ForkStackerMotion的DeliverGoods方法；而输送线和货架不会调用该方法）
        /// </summary>
        private BaseMotion _nextMotion;
        /// <summary>
        /// 货架的适配器组件
        /// </summary>
        private AdsorptionSystem.AdsorptionInfo _shelvesAdsInfo;
        /// <summary>
        /// 循环下标
        /// </summary>
        private int _loopIndex;
        /// <summary>
        /// 堆垛机目标坐标
        /// </summary>
        private Vector3 _target2Vec;
        /// <summary>
        /// 货物偏移Y轴的距离
        /// </summary>
        private float _goodsOffsetY;
        /// <summary>
        /// 叉子相对目标点偏移Y轴的距离
        /// </summary>
        private float _forkOffsetYToTarget;
        /// <summary>
        /// 等待接收的货物路径信息堆栈
        /// </summary>
        private List<Vector3> _waitReceiveGoodsPosQueue;
        /// <summary>
        /// 等待接收的货物的状态堆栈
        /// </summary>
        private List<bool> _waitReceiveGoodsStateQueue;
        #endregion

        #region 继承方法
        /// <summary>
        /// Splits the model into the moving parts, picks out the forks and looks up the shelf; it
        /// must run before PlayMotion_Enter, which relies on _stackerObj and the linked IDs.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            // Capacity 2 is only a starting size; the lists grow as more paths register.
            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
            _animatorFunc = Animator_Null;
            // Goods rest 0.11 above a handover point and the forks work 0.08 below it;
            // UpdateTheWaitReceiveGoodsQueue combines them as -0.08 + 0.11 = +0.03 along the
            // model's up axis.
            _goodsOffsetY = 0.11f;
            _forkOffsetYToTarget = 0.08f;
            Transform t_trans = _transformC.Owner.ModelTrans;
            _loopIndex = 0;
            // Finds the first direct child named 载货台. Without one, _goodsDockIndex ends equal to
            // childCount, the array below is empty and _stackerObj[0] cannot be read, so the model
            // needs that child.
            while (_loopIndex < t_trans.childCount)
            {
                if (t_trans.GetChild(_loopIndex).name == "载货台")
                    break;
                _loopIndex++;
            }
            _goodsDockIndex = _loopIndex;
            // Every child from the dock to the last one moves together horizontally, so the dock
            // must come first in sibling order. Example: 7 children with the dock at index 4 give
            // 3 entries, children 4, 5 and 6.
            _stackerObj = new Transform[t_trans.childCount - _goodsDockIndex];
            _loopIndex = 0;
            while (_loopIndex < _stackerObj.Length)
            {
                _stackerObj[_loopIndex] = t_trans.GetChild(_goodsDockIndex + _loopIndex);
                _loopIndex++;
            }
            // The dock is _stackerObj[0]; only it moves vertically, and its own children, the
            // forks, follow it.
            t_trans = _stackerObj[0];
            // The forks are the dock's last three children, listed from the last child backward.
            // Extension moves entry i by (i + 1) steps, so entry 2, the third-to-last child,
            // travels farthest and is the one tested against the fork target.
            _forkObjs = new Transform[]
            {
                t_trans.GetChild(t_trans.childCount - 1),
                t_trans.GetChild(t_trans.childCount - 2),
                t_trans.GetChild(t_trans.childCount - 3),
            };
            _shelvesAdsInfo = null;
            // The first linked interface is taken to be the shelf; if no entity matches that ID,
            // _shelvesAdsInfo stays null.
            _adsorptionSystem.entitys.TryGetValue(_adsorptionInfo._InterfaceLinkedID[0], out _shelvesAdsInfo);
            _currAnimatorLevel = Enum_AnimatorLevel.Standby;
            _animatorFunc = Animator_Null;
        }
        #region Motion_Enter()
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Animator speeds are scaled by 0.01 and then by Time.deltaTime per phase. Example:
            // Speeds[1] = 50 gives 0.5 units per second of crane travel.
            _stackerMoveSpeed = _animatorComponent.Speeds[1] * 0.01f;
            _goodsDockSpeed = _animatorComponent.Speeds[2] * 0.01f;
            // The fork speed reuses the base motion speed without the 0.01 scaling.
            _forkSpeed = _moveSpeed;
            _pickSpeed = 0.1f;
            _isReceiving = false;
            // Looked up lazily here and in Call_GetTheHandoverPosOfGoods, because a neighbour can
            // ask for a handover point before any path is bound.
            if (_shelvesMotion == null)
                _shelvesMotion = _animatorSystem.Call_GetTheTargetMotion(
                    _adsorptionInfo._InterfaceLinkedID[0]
                );
        }
        #endregion
        #region Motion_Exit()
        /// <summary>
        /// Runs when the last path is unbound or the forks finish retracting with no path left; it
        /// puts the crane back to idle.
        /// </summary>
        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            // Every part shifts by minus the dock's local z, so the dock returns to local z zero
            // while the parts keep their spacing; height and fork reach are left as they are.
            _moveDelta.z = -_stackerObj[0].localPosition.z;
            _moveDelta.x = _moveDelta.y = 0;
            _loopIndex = 0;
            while (_loopIndex < _stackerObj.Length)
            {
                _stackerObj[_loopIndex].localPosition += _moveDelta;
                _loopIndex++;
            }
            _animatorFunc = Animator_Null;
            _isReceiving = false;
            _currAnimatorLevel = Enum_AnimatorLevel.Standby;
        }
        #endregion
        #region 绑定路径
        /// <summary>
        /// Called once for each path that runs through this crane; binding the first one starts the
        /// motion.
        /// </summary>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            if (_pathInfos.Count == 0)
                PlayMotion_Enter();
            // If this entity's ID is not found on the path, a null entry is still added, so
            // _pathInfos and _motionPathInfos stay index-aligned.
            AnimatorSystem.PathPointInfo t_pathInfo = null;
            uint t_noteID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == t_noteID)
                {
                    // Only slot 1 of _TargetPosInThePath is written later, as the drop-off point;
                    // slot 0 stays zero.
                    t_pathInfo = new AnimatorSystem.PathPointInfo()
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new Vector3[]
                        {
                            Vector3.zero,
                            Vector3.zero
                        }
                    };
                    break;
                }
            }
            _pathInfos.Add(t_pathInfo);
            _motionPathInfos.Add(t_motionInfo);
        }
        #endregion
        #region Motion_Update()
        /// <summary>
        /// One frame of the active step; during travel the delegate holds both the horizontal and
        /// the vertical step.
        /// </summary>
        public override void PlayMotion_Update()
        {
            _animatorFunc();
        }
        #endregion
        #region 解除路径绑定
        /// <summary>
        /// Unbinds a path: drops its wait entry, aborts any job in progress for it, returns its
        /// goods to the pool and re-indexes the goods of later paths.
        /// </summary>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // 移除等待队列
            _loopIndex = _waitReceiveGoodsQueue.Count - 1;
            while (_loopIndex >= 0)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    break;
                }
                _loopIndex--;
            }

            int t_pathIndex = 0;
            // 该条路径的索引
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref t_pathIndex))
            {
                // The crane aborts its current work only if it is serving this path.
                if (_pathNameToRecGoods == t_motionInfo._PathName.Value)
                {
                    switch (_currAnimatorLevel)
                    {
                        // Mid-pickup the upstream equipment is paused, so it is resumed and the
                        // forks are sent home empty.
                        case Enum_AnimatorLevel.PickUpGoods:
                            InformRetractTheForks();
                            _lastMotion?.Call_SetThisEquipmentToRunning();
                            _lastMotion = null;
                            break;
                        // Mid-delivery the downstream equipment is released the same way.
                        case Enum_AnimatorLevel.PutOfGoods:
                            InformRetractTheForks();
                            _nextMotion?.Call_SetThisEquipmentToRunning();
                            _nextMotion = null;
                            break;
                        // In Standby or Move no neighbour is held, so the crane just returns to
                        // idle.
                        default:
                            _animatorFunc = Animator_Null;
                            _isReceiving = false;
                            _currAnimatorLevel = Enum_AnimatorLevel.Standby;
                            break;
                    }
                    // All forks snap back to local x zero at once instead of animating.
                    _loopIndex = 0;
                    while (_loopIndex < _forkObjs.Length)
                    {
                        Vector3 t_pos = _forkObjs[_loopIndex].localPosition;
                        t_pos.x = 0;
                        _forkObjs[_loopIndex].localPosition = t_pos;
                        _loopIndex++;
                    }
                }
                // 移除货物
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    // 索引相同的货物都将被移除
                    if (_goodsInfos[_loopIndex]._IndexOfPath == t_pathIndex)
                    {
                        PoolsManager.Instance.PushObj(_goodsInfos[_loopIndex]._GoodsObj);
                        _goodsInfos.RemoveAt(_loopIndex);
                    }
                    // 所有索引大于路径索引的货物的索引全部都会减一
                    else if (_goodsInfos[_loopIndex]._IndexOfPath > t_pathIndex)
                    {
                        _goodsInfos[_loopIndex]._IndexOfPath--;
                    }
                    _loopIndex--;
                }
                _motionPathInfos.RemoveAt(t_pathIndex);
                _pathInfos.RemoveAt(t_pathIndex);

                // Once no path remains, the crane is reset.
                if (_motionPathInfos.Count == 0)
                    PlayMotion_Exit();
            }
        }
        #endregion
        // ================================
        #region 进出货
        #region 我需要接货物时
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // Called by the upstream equipment after Call_IsCanIntoGoods has returned true for
            // this path; it records the goods, picks source and destination, computes the drop-off
            // point and starts the lift.
            int t_pathInfoIndex = 0;
            // 该条路径的索引
            if (GetTheMotionPathIndex(t_pathName, ref t_pathInfoIndex))
            {
                // Tags the goods with the path slot so later steps can find its path data.
                t_goods._IndexOfPath = t_pathInfoIndex;
                var t_motionData = _motionPathInfos[t_pathInfoIndex];
                var t_pathData = _pathInfos[t_pathInfoIndex];
                // This crane must not be the last entity on the path, and in the shelf branch not
                // the first, because the neighbours at index + 1 and index - 1 are read.
                uint t_nextEntityID = t_motionData._PathEntityIDs[t_pathData._IndexInThePath + 1];
                // If the next stop is the shelf, the goods came from other equipment; that
                // equipment becomes _lastMotion and the drop-off is the shelf's handover point
                // relative to this crane.
                if (t_nextEntityID == _shelvesMotion._EntityID)
                {
                    _nextMotion = _shelvesMotion;
                    _lastMotion = _animatorSystem.Call_GetTheTargetMotion(
                        t_motionData._PathEntityIDs[t_pathData._IndexInThePath - 1]
                    );
                    // 将货物的适配器与目标的最近位置赋值给目标点（最近！）
                    t_pathData._TargetPosInThePath[1] = _shelvesMotion.Call_GetTheHandoverPosOfGoods(
                        _adsorptionInfo, t_motionData
                    );
                }
                else
                {
                    // 取得行为组件
                    _nextMotion = _animatorSystem.Call_GetTheTargetMotion(t_nextEntityID);
                    // In this branch the goods come from the shelf and go to the next equipment.
                    _lastMotion = _shelvesMotion;
                    // The handover point is asked relative to the shelf's adsorption info, then
                    // moved half the goods length along the goods' move direction.
                    t_pathData._TargetPosInThePath[1] = _nextMotion.Call_GetTheHandoverPosOfGoods(
                        _shelvesAdsInfo, t_motionData
                    );
                    // Example: _moveDir along +x and a size of 1.2 on the _goodsDir axis move the
                    // point 0.6 along +x.
                    t_pathData._TargetPosInThePath[1] +=
                        t_goods._moveDir * t_goods._size[(int) t_goods._goodsDir] * 0.5f;
                }
                // Raises the drop-off point by 0.11 so the goods rest on the receiver rather than
                // at the handover height.
                t_pathData._TargetPosInThePath[1] += _goodsOffsetY * _transformC.Owner.ModelTrans.up;
                // 记录货物信息
                _goodsInfos.Add(t_goods);
                // The source stays paused until Animator_RetractTheForks resumes it with the goods
                // on board.
                _lastMotion.Call_SetThisEquipmentToPause();
            }
            // 移除等待队列
            _loopIndex = 0;
            // Runs even if the path is unknown; the request has been served, so its waiting entry
            // is cleared from all three lists.
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    break;
                }
                _loopIndex++;
            }
            // Starts the final lift: the dock rises another 0.08 from where the empty forks
            // stopped, lifting the goods off the source.
            _targetPos += _forkOffsetYToTarget * _transformC.Owner.ModelTrans.up;
            _moveDelta2 = _transformC.Owner.ModelTrans.up * (_pickSpeed * Time.deltaTime);
            _animatorFunc = Animator_LiftGoodsDock;
        }
        #endregion
        #region 询问我是否能接到货物
        /// <summary>
        /// Two-stage handshake. The first call for a path registers it and returns false; later
        /// calls update its pickup point and return the stored flag, which
        /// Animator_LiftGoodsDock_NoGoods sets once the forks are under the goods.
        /// </summary>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // 对需要接货的对象显性化
            _loopIndex = 0;
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                if (t_pathName == _waitReceiveGoodsQueue[_loopIndex])
                {
                    // 如果说有，就按最新的更改它的目标
                    _waitReceiveGoodsPosQueue[_loopIndex] = t_targetPos;
                    break;
                }
                _loopIndex++;
            }
            // 如果说没有目标想要送货过来
            if (_loopIndex == _waitReceiveGoodsQueue.Count)
            {
                // The three wait lists stay parallel: each add or remove touches all of them at
                // the same index.
                _waitReceiveGoodsPosQueue.Add(t_targetPos);
                _waitReceiveGoodsStateQueue.Add(false);
                _waitReceiveGoodsQueue.Add(t_pathName);
                return false;
            }
            return _waitReceiveGoodsStateQueue[_loopIndex];
        }
        #endregion
        #region 货物将要送去的位置
        /// <summary>
        /// Returns where goods should be handed to this crane: its model position by default or,
        /// when the previous entity is not the shelf, a point set back from that entity's interface
        /// linked to the shelf.
        /// </summary>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            Vector3 t_return = _transformC.GetTheModelsPos();
            uint t_lastEntityID = t_lastEntity._AdsorptionComponent.Owner.ID;
            if (_shelvesMotion == null)
                _shelvesMotion = _animatorSystem.Call_GetTheTargetMotion(
                    _adsorptionInfo._InterfaceLinkedID[0]
                );
            // 防止上一个链接端为货架，而下一个链接端也是货架的这种情况
            if (t_lastEntityID != _shelvesMotion._EntityID)
            {
                // Scans the previous entity's linked IDs from the end; the interface child at the
                // same index as the matching ID is used.
                _loopIndex = t_lastEntity._InterfaceLinkedID.Count - 1;
                while (_loopIndex > -1)
                {
                    if (t_lastEntity._InterfaceLinkedID[_loopIndex] == _shelvesMotion._EntityID)
                    {
                        // The point lies behind the interface along its forward axis by the larger
                        // horizontal goods size times 0.005. Example: sizes z = 100 and x = 60
                        // give 100 * 0.005 = 0.5.
                        Transform t_interface = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                        // 负X方向
                        t_return = t_interface.position -
                            t_interface.forward *
                            Mathf.Max(t_motionInfo._GoodsSize.Value.z, t_motionInfo._GoodsSize.Value.x) * 0.005f;
                        break;
                    }
                    _loopIndex--;
                }
            }
            return t_return;
        }
        #endregion
        #region 货物送达目的地
        /// <summary>
        /// Hands the same GoodsInfo object to the next entity on its path, then drops it from this
        /// crane's list; the result is always true.
        /// </summary>
        protected override bool DeliverGoods(int t_goodsIndex)
        {
            AnimatorSystem.PathPointInfo t_pathData = null;
            MotionSimulationSystem.MotionPathInfo t_motionData = null;
            t_pathData = _pathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            t_motionData = _motionPathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            uint t_nextEntityID = t_motionData._PathEntityIDs[t_pathData._IndexInThePath + 1];
            _animatorSystem.Call_GetTheTargetMotion(t_nextEntityID).Call_IntoGoodsToTheEquipment(
                t_motionData._PathName.Value, _goodsInfos[t_goodsIndex]
            );
            _goodsInfos.RemoveAt(t_goodsIndex);
            return true;
        }
        #endregion
        #endregion
        #endregion
        // ================================
        #region 私有方法
        #region 更新等待接收的队列
        /// <summary>
        /// 更新等待接收的队列
        /// </summary>
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            // Only an idle crane takes new work, so the poll from Animator_Null does nothing at
            // any other level.
            if (_currAnimatorLevel != Enum_AnimatorLevel.Standby)
                return;
            // 等待接收的队列有信息时
            _loopIndex = 0;
            // Entries are tried in registration order and the first path whose downstream accepts
            // wins. _pathNameToRecGoods is overwritten for each entry tried, so after a scan with
            // no acceptance it holds the last entry's name.
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                Vector3 t_targetPos;
                int t_MotionPathIndex = 0;
                t_targetPos = _waitReceiveGoodsPosQueue[_loopIndex];
                _pathNameToRecGoods = _waitReceiveGoodsQueue[_loopIndex];
                if (GetTheMotionPathIndex(_pathNameToRecGoods, ref t_MotionPathIndex))
                {
                    MotionSimulationSystem.MotionPathInfo t_motionInfo = null;
                    t_motionInfo = _motionPathInfos[t_MotionPathIndex];
                    AnimatorSystem.PathPointInfo t_pathInfo = _pathInfos[t_MotionPathIndex];
                    // 寻找自己等待接收的路径
                    if (
                        _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath + 1]).
                            Call_IsCanIntoGoods(
                                t_targetPos, _pathNameToRecGoods, t_motionInfo._PathName.Value
                            )
                        )
                    {
                        // _isReceiving marks this trip as a pickup, not a delivery; each step that
                        // ends a phase branches on it.
                        _isReceiving = true;
                        Transform t_modelTrans = _transformC.Owner.ModelTrans;
                        // 原坐标位置
                        _targetPos = _stackerObj[0].position;
                        // 移动的差值距离
                        _moveDelta = t_targetPos - _targetPos;
                        // 自身方向上的位移
                        _target2Vec.z = Vector3.Dot(_moveDelta, t_modelTrans.forward);
                        // The offset is split along the model's axes: forward is crane travel, up
                        // is dock height, and right is the fork reach used later.
                        _target2Vec.x = Vector3.Dot(_moveDelta, t_modelTrans.right);
                        _target2Vec.y = Vector3.Dot(_moveDelta, t_modelTrans.up);
                        // The target keeps only forward and up, with the height shifted by -0.08 +
                        // 0.11 = +0.03. Example: offsets of forward 2, right 1.5 and up 0.5 give a
                        // target 2 forward and 0.53 up from the dock, and the forks later reach
                        // 1.5 right.
                        _targetPos += _target2Vec.z * t_modelTrans.forward +
                            (_target2Vec.y - _forkOffsetYToTarget + _goodsOffsetY) * t_modelTrans.up;
                        // Unity的计算时间增量的方式（是一小帧所需要的时间）
                        _moveDelta = t_modelTrans.forward * (_stackerMoveSpeed * Time.deltaTime);
                        // Each step's sign follows its offset component. An offset of exactly zero
                        // gives a negative step, which passes the target on the first frame and is
                        // then snapped back.
                        _moveDelta *= _target2Vec.z > 0 ? 1 : -1;
                        _moveDelta2 = t_modelTrans.up * (_goodsDockSpeed * Time.deltaTime);
                        _moveDelta2 *= _target2Vec.y > 0 ? 1 : -1;
                        // Both travel steps run every frame; each removes itself when done, and
                        // whichever finishes last chooses the next phase.
                        _animatorFunc = Animator_StackerMove;
                        _animatorFunc += Animator_GoodsDockMove;
                        _currAnimatorLevel = Enum_AnimatorLevel.Move;
                        break;
                    }
                }
                _loopIndex++;
            }
        }
        #endregion
        #region 指示叉子进行回收
        /// <summary>
        /// 指示叉子进行回收
        /// </summary>
        private void InformRetractTheForks()
        {
            // Sends the empty forks home: the target becomes the dock position, and the step
            // points opposite to the last fork reach stored in _target2Vec.x.
            _isReceiving = false;
            _targetPos = _stackerObj[0].position;
            _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
            _moveDelta *= _target2Vec.x > 0 ? -1 : 1;
            _animatorFunc = Animator_RetractTheForks_NoGoods;
        }
        #endregion
        #endregion
        #region 移动架构
        #region 什么都不做
        /// <summary>
        /// Idle step; it only polls the wait queue.
        /// </summary>
        protected void Animator_Null()
        {
            UpdateTheWaitReceiveGoodsQueue();
        }
        #endregion
        #region 堆跺机移动
        /// <summary>
        /// Horizontal travel moves the dock, every part after it and each carried goods object by
        /// the same step each frame.
        /// </summary>
        protected void Animator_StackerMove()
        {
            // Reports arrival only once the dock has passed the target on x or z.
            if (IsMoveToTargetPos_XZ(_stackerObj[0]))
            {
                // Snaps back to the exact target; y is zeroed so the vertical step running at the
                // same time keeps its progress.
                _moveDelta = _targetPos - _stackerObj[0].position;
                _moveDelta.y = 0;
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta;
                    _loopIndex--;
                }
                _loopIndex = 0;
                while (_loopIndex < _stackerObj.Length)
                {
                    _stackerObj[_loopIndex].position += _moveDelta;
                    _loopIndex++;
                }
                // Removing a handler creates a new delegate, so the dock step already queued for
                // this frame still runs; null here means the vertical step had already finished.
                _animatorFunc -= Animator_StackerMove;
                if (_animatorFunc == null)
                {
                    // 是否为执行接收货物任务
                    if (_isReceiving)
                    {
                        // Pickup: the fork target is the dock target plus the stored right offset,
                        // and the level becomes PickUpGoods.
                        _targetPos += _target2Vec.x * _transformC.Owner.ModelTrans.right;
                        _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
                        _moveDelta *= _target2Vec.x > 0 ? 1 : -1;
                        _animatorFunc = Animator_ExtendTheForks;
                        _currAnimatorLevel = Enum_AnimatorLevel.PickUpGoods;
                    }
                    else
                    {
                        // Delivery: the first goods item is the one carried, and its next entity
                        // is asked whether it can take it at the stored drop-off point.
                        int t_goodsInfoIndex = 0;
                        // 货物名对不对
                        AnimatorSystem.PathPointInfo t_pathData = null;
                        MotionSimulationSystem.MotionPathInfo t_motionData = null;
                        AnimatorSystem.GoodsInfo t_goodsData = _goodsInfos[t_goodsInfoIndex];
                        t_pathData = _pathInfos[t_goodsData._IndexOfPath];
                        t_motionData = _motionPathInfos[t_goodsData._IndexOfPath];
                        if (
                            _animatorSystem.Call_GetTheTargetMotion(t_motionData._PathEntityIDs[t_pathData._IndexInThePath + 1]).
                                Call_IsCanIntoGoods(
                                    t_pathData._TargetPosInThePath[1],
                                    t_motionData._PathName.Value, t_goodsData._GoodsObj.name
                                )
                            )
                        {
                            _targetPos += _target2Vec.x * _transformC.Owner.ModelTrans.right;
                            _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
                            _moveDelta *= _target2Vec.x > 0 ? 1 : -1;
                            _animatorFunc = Animator_ExtendTheForks;
                            _currAnimatorLevel = Enum_AnimatorLevel.PutOfGoods;
                        }
                        else
                        {
                            // If the receiver refuses, control returns to Animator_Null while the
                            // level stays Move.
                            _animatorFunc = Animator_Null;
                        }
                    }
                    return;
                }
            }
            else
            {
                // Not there yet: one fixed step for the goods and all parts.
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta;
                    _loopIndex--;
                }
                _loopIndex = 0;
                while (_loopIndex < _stackerObj.Length)
                {
                    _stackerObj[_loopIndex].position += _moveDelta;
                    _loopIndex++;
                }
            }
        }
        #endregion
        #region 载货台移动
        /// <summary>
        /// Vertical travel moves only the dock and the goods; the other parts keep their height.
        /// </summary>
        protected void Animator_GoodsDockMove()
        {
            if (IsMoveToTargetPos_Y(_stackerObj[0], _moveDelta2))
            {
                // Snaps to the target height; x and z are zeroed so the horizontal step is
                // untouched.
                _moveDelta2 = _targetPos - _stackerObj[0].position;
                _moveDelta2.x = 0;
                _moveDelta2.z = 0;
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta2;
                    _loopIndex--;
                }
                _stackerObj[0].position += _moveDelta2;
                // Same hand-off as in Animator_StackerMove; the branches are identical, so either
                // step may finish last.
                _animatorFunc -= Animator_GoodsDockMove;
                if (_animatorFunc == null)
                {
                    // 是执行接收货物任务 / 送货物去目的地
                    if (_isReceiving)
                    {
                        _targetPos += _target2Vec.x * _transformC.Owner.ModelTrans.right;
                        _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
                        _moveDelta *= _target2Vec.x > 0 ? 1 : -1;
                        _animatorFunc = Animator_ExtendTheForks;
                        _currAnimatorLevel = Enum_AnimatorLevel.PickUpGoods;
                    }
                    else
                    {
                        int t_goodsInfoIndex = 0;
                        // 货物名对不对
                        AnimatorSystem.PathPointInfo t_pathData = null;
                        MotionSimulationSystem.MotionPathInfo t_motionData = null;
                        AnimatorSystem.GoodsInfo t_goodsData = _goodsInfos[t_goodsInfoIndex];
                        t_pathData = _pathInfos[t_goodsData._IndexOfPath];
                        t_motionData = _motionPathInfos[t_goodsData._IndexOfPath];
                        if (
                            _animatorSystem.Call_GetTheTargetMotion(t_motionData._PathEntityIDs[t_pathData._IndexInThePath + 1]).
                                Call_IsCanIntoGoods(
                                    t_pathData._TargetPosInThePath[1],
                                    t_motionData._PathName.Value, t_goodsData._GoodsObj.name
                                )
                            )
                        {
                            _targetPos += _target2Vec.x * _transformC.Owner.ModelTrans.right;
                            _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
                            _moveDelta *= _target2Vec.x > 0 ? 1 : -1;
                            _animatorFunc = Animator_ExtendTheForks;
                            _currAnimatorLevel = Enum_AnimatorLevel.PutOfGoods;
                        }
                        else
                        {
                            _animatorFunc = Animator_Null;
                        }
                    }
                    return;
                }
            }
            else
            {
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta2;
                    _loopIndex--;
                }
                _stackerObj[0].position += _moveDelta2;
            }
        }
        #endregion
        #region 叉子伸展
        /// <summary>
        /// Extends the forks sideways: entry i moves (i + 1) steps per frame, so the outermost of
        /// three moves three steps and carried goods move with it.
        /// </summary>
        protected void Animator_ExtendTheForks()
        {
            // Arrival is tested on the outermost fork against the fork target.
            if (IsMoveToTargetPos_XZ(_forkObjs[_forkObjs.Length - 1]))
            {
                // The outermost fork's remaining distance: goods get all of it and entry i gets (i
                // + 1)/3 of it. Example: 0.06 left gives 0.02, 0.04 and 0.06.
                _moveDelta = _targetPos - _forkObjs[_forkObjs.Length - 1].position;
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta;
                    _loopIndex--;
                }
                _moveDelta /= _forkObjs.Length;
                // 伸长叉子
                _loopIndex = 0;
                while (_loopIndex < _forkObjs.Length)
                {
                    _forkObjs[_loopIndex].position += _moveDelta * (_loopIndex + 1);
                    _loopIndex++;
                }
                // Empty forks mean a pickup, so the dock rises 0.08 to get under the goods;
                // carried goods mean a delivery, so the dock drops 0.08 to set them down.
                if (_goodsInfos.Count == 0)
                {
                    _targetPos += _forkOffsetYToTarget * _transformC.Owner.ModelTrans.up;
                    _moveDelta2 = _transformC.Owner.ModelTrans.up * (_pickSpeed * Time.deltaTime);
                    _animatorFunc = Animator_LiftGoodsDock_NoGoods;
                }
                else
                {
                    _targetPos -= _forkOffsetYToTarget * _transformC.Owner.ModelTrans.up;
                    _moveDelta2 = -_transformC.Owner.ModelTrans.up * (_pickSpeed * Time.deltaTime);
                    _animatorFunc = Animator_LiftGoodsDock;
                }
            }
            else
            {
                // 伸长叉子
                _loopIndex = 0;
                while (_loopIndex < _forkObjs.Length)
                {
                    _forkObjs[_loopIndex].position += _moveDelta * (_loopIndex + 1);
                    _loopIndex++;
                }
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta * _forkObjs.Length;
                    _loopIndex--;
                }
            }
        }
        #endregion
        #region 叉子回收
        /// <summary>
        /// Retracts the forks with the goods on board after a pickup, mirroring the extension step.
        /// </summary>
        protected void Animator_RetractTheForks()
        {
            if (IsMoveToTargetPos_XZ(_forkObjs[0]))
            {
                _moveDelta = _targetPos - _forkObjs[_forkObjs.Length - 1].position;
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta;
                    _loopIndex--;
                }
                _moveDelta /= _forkObjs.Length;
                // 缩短叉子
                _loopIndex = 0;
                while (_loopIndex < _forkObjs.Length)
                {
                    _forkObjs[_loopIndex].position += _moveDelta * (_loopIndex + 1);
                    _loopIndex++;
                }
                // After a pickup: resume the source and plan travel to the drop-off point of the
                // goods' path.
                if (_isReceiving)
                {
                    _lastMotion?.Call_SetThisEquipmentToRunning();
                    _lastMotion = null;
                    Transform t_modelTrans = _transformC.Owner.ModelTrans;
                    // The height target is the drop-off point plus 0.08, which the 0.08 drop in
                    // Animator_ExtendTheForks cancels when the goods are set down.
                    _targetPos = _pathInfos[_goodsInfos[0]._IndexOfPath]._TargetPosInThePath[1];
                    _targetPos += t_modelTrans.up * _forkOffsetYToTarget;
                    // 移动的差值距离
                    _moveDelta = _targetPos - _stackerObj[0].position;
                    // 自身方向上的位移
                    _target2Vec.z = Vector3.Dot(_moveDelta, t_modelTrans.forward);
                    _target2Vec.x = Vector3.Dot(_moveDelta, t_modelTrans.right);
                    _target2Vec.y = Vector3.Dot(_moveDelta, t_modelTrans.up);
                    // Removes the sideways component from the target and keeps it in _target2Vec.x
                    // as the delivery reach.
                    _targetPos -= _target2Vec.x * t_modelTrans.right;
                    // Unity的计算时间增量的方式（是一小帧所需要的时间）
                    _moveDelta = t_modelTrans.forward * (_stackerMoveSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.z > 0 ? 1 : -1;
                    _moveDelta2 = t_modelTrans.up * (_goodsDockSpeed * Time.deltaTime);
                    _moveDelta2 *= _target2Vec.y > 0 ? 1 : -1;
                    _animatorFunc = Animator_StackerMove;
                    _animatorFunc += Animator_GoodsDockMove;
                    _currAnimatorLevel = Enum_AnimatorLevel.Move;
                    // Cleared so that the phase-ending steps take the delivery branch.
                    _isReceiving = false;
                }
                else
                {
                    // After a delivery the receiver is released and the crane returns to idle.
                    _nextMotion?.Call_SetThisEquipmentToRunning();
                    _nextMotion = null;
                    _currAnimatorLevel = Enum_AnimatorLevel.Standby;
                    _isRunning = false;
                    _animatorFunc = Animator_Null;
                }
            }
            else
            {
                // 收缩叉子
                _loopIndex = 0;
                while (_loopIndex < _forkObjs.Length)
                {
                    _forkObjs[_loopIndex].position += _moveDelta * (_loopIndex + 1);
                    _loopIndex++;
                }
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta * _forkObjs.Length;
                    _loopIndex--;
                }
            }
        }
        #endregion
        #region 叉子回收_没有物品
        /// <summary>
        /// Retracts the empty forks after a delivery or an aborted job, releases the downstream
        /// equipment, returns to Standby and resets the crane if no path remains.
        /// </summary>
        protected void Animator_RetractTheForks_NoGoods()
        {
            if (IsMoveToTargetPos_XZ(_forkObjs[0]))
            {
                _moveDelta = _targetPos - _forkObjs[_forkObjs.Length - 1].position;
                _moveDelta /= _forkObjs.Length;
                // 缩短叉子
                _loopIndex = 0;
                while (_loopIndex < _forkObjs.Length)
                {
                    _forkObjs[_loopIndex].position += _moveDelta * (_loopIndex + 1);
                    _loopIndex++;
                }
                _nextMotion?.Call_SetThisEquipmentToRunning();
                _nextMotion = null;
                _currAnimatorLevel = Enum_AnimatorLevel.Standby;
                _isRunning = false;
                _isReceiving = false;
                _animatorFunc = Animator_Null;
                if (_motionPathInfos.Count == 0)
                    PlayMotion_Exit();
            }
            else
            {
                // 收缩叉子
                _loopIndex = 0;
                while (_loopIndex < _forkObjs.Length)
                {
                    _forkObjs[_loopIndex].position += _moveDelta * (_loopIndex + 1);
                    _loopIndex++;
                }
            }
        }
        #endregion
        #region 载货台上升，然后回收叉子
        /// <summary>
        /// Moves the dock and its goods vertically toward _targetPos: the lift off the source after
        /// a pickup, or the drop onto the receiver during a delivery.
        /// </summary>
        private void Animator_LiftGoodsDock()
        {
            if (IsMoveToTargetPos_Y(_stackerObj[0], _moveDelta2))
            {
                _moveDelta = _targetPos - _stackerObj[0].position;
                _moveDelta.x = 0;
                _moveDelta.z = 0;
                _stackerObj[0].position += _moveDelta;
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta2;
                    _loopIndex--;
                }
                // 说明接货完成
                if (_isReceiving)
                {
                    // Pickup lifted: retract the forks toward the dock, opposite to the reach
                    // direction.
                    _targetPos = _stackerObj[0].position;
                    _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.x > 0 ? -1 : 1;
                    _animatorFunc = Animator_RetractTheForks;
                }
                else
                {
                    // Delivery: hand the first goods item over, hold the receiver, and lower the
                    // empty dock by half of 0.08 more so it clears the goods.
                    DeliverGoods(0);
                    _nextMotion.Call_SetThisEquipmentToPause();
                    _targetPos -= _transformC.Owner.ModelTrans.up * (_forkOffsetYToTarget * 0.5f);
                    _moveDelta2 = -_transformC.Owner.ModelTrans.up * (_pickSpeed * Time.deltaTime);
                    _animatorFunc = Animator_LiftGoodsDock_NoGoods;
                }
            }
            else
            {
                _loopIndex = _goodsInfos.Count - 1;
                while (_loopIndex >= 0)
                {
                    _goodsInfos[_loopIndex]._GoodsObj.position += _moveDelta2;
                    _loopIndex--;
                }
                _stackerObj[0].position += _moveDelta2;
            }
        }
        #endregion
        #region 载货台上升_没有物品
        /// <summary>
        /// Vertical move of the empty dock, ending either the approach under goods to be picked up
        /// or the clearance drop after a delivery.
        /// </summary>
        private void Animator_LiftGoodsDock_NoGoods()
        {
            if (IsMoveToTargetPos_Y(_stackerObj[0], _moveDelta2))
            {
                _moveDelta = _targetPos - _stackerObj[0].position;
                _moveDelta.x = 0;
                _moveDelta.z = 0;
                _stackerObj[0].position += _moveDelta;
                // 说明接货完成
                if (_isReceiving)
                {
                    // Approach done: the path's waiting entry is marked ready so upstream's next
                    // Call_IsCanIntoGoods returns true, and the crane idles at PickUpGoods until
                    // Call_IntoGoodsToTheEquipment arrives.
                    _animatorFunc = Animator_Null;
                    GetTheMotionPathIndex(_pathNameToRecGoods, ref _loopIndex);
                    _loopIndex = 0;
                    while (_loopIndex < _waitReceiveGoodsStateQueue.Count)
                    {
                        if (_waitReceiveGoodsQueue[_loopIndex] == _pathNameToRecGoods)
                        {
                            _waitReceiveGoodsStateQueue[_loopIndex] = true;
                            break;
                        }
                        _loopIndex++;
                    }
                }
                else
                {
                    // After a delivery the empty forks retract toward the dock.
                    _targetPos = _stackerObj[0].position;
                    _moveDelta = _transformC.Owner.ModelTrans.right * (_forkSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.x > 0 ? -1 : 1;
                    _animatorFunc = Animator_RetractTheForks_NoGoods;
                }
            }
            else
            {
                _stackerObj[0].position += _moveDelta2;
            }
        }
        #endregion
        #endregion
        #region 判断运动是否完毕
        /// <summary>
        /// 是运动完毕的判定（XZ轴的判断）
        /// </summary>
        /// <param name="t_targetObj">运动对象</param>
        /// <returns></returns>
        private bool IsMoveToTargetPos_XZ(Transform t_targetObj)
        {
            // The XZ check takes the step direction from _moveDelta, so it must run while
            // _moveDelta holds the step of the object being tested.
            return IsCompleteTheMove(t_targetObj.position, _targetPos);
        }
        /// <summary>
        /// 是运动完毕的判定（Y轴的判断）
        /// </summary>
        /// <param name="t_targetObj">运动对象</param>
        /// <returns></returns>
        private bool IsMoveToTargetPos_Y(Transform t_targetObj, Vector3 t_moveDelta)
        {
            return IsCompleteTheMove_Y(t_targetObj.position, _targetPos, t_moveDelta);
        }
        #endregion
        #region 是否已经移动到目标（XZ上）
        /// <summary>
        /// Reports arrival when the remaining offset on x or z points against the step, that is
        /// after passing the target; axes whose step is at most 0.0001 are ignored. Example: target
        /// x 5, position 5.02, step +0.03 gives -0.02 * 0.03 &lt; 0, so true.
        /// </summary>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos)
        {
            t_targetPos.x -= t_pos.x;
            if (t_targetPos.x * _moveDelta.x < 0 && Mathf.Abs(_moveDelta.x) > 0.0001f)
                return true;
            t_targetPos.z -= t_pos.z;
            if (t_targetPos.z * _moveDelta.z < 0 && Mathf.Abs(_moveDelta.z) > 0.0001f)
                return true;

            return false;
        }
        #endregion
        #region 是否已经移动到目标（Y上）
        /// <summary>
        /// The same pass-the-target test on y only, without a threshold; a zero y step never
        /// reports arrival.
        /// </summary>
        private bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.y -= t_pos.y;
            if (t_targetPos.y * t_moveDelta.y < 0)
                return true;
            return false;
        }
        #endregion
        #region 动画级别的枚举
        /// <summary>
        /// 动画级别的枚举
        /// </summary>
        protected enum Enum_AnimatorLevel
        {
            /// <summary>
            /// 待机
            /// </summary>
            Standby = 0,
            /// <summary>
            /// 移动
            /// </summary>
            Move = 1,
            /// <summary>
            /// 叉子抬起
            /// </summary>
            PickUpGoods = 2,
            /// <summary>
            /// 抽出叉子进行拿/放工作
            /// </summary>
            PutOfGoods = 3,
        }
        #endregion
    }
}
