/*
 * Simulates a linear RGV whose deck children carry goods between paths along the deck object's
 * forward axis. Each bound path gets an integer range along that axis and a deck index. An
 * upstream device asks Call_IsCanIntoGoods, which queues the request with its handover position,
 * and UpdateTheWaitReceiveGoodsQueue sends a free deck there. CallBack_FinishMoving marks the
 * request ready, so the next poll returns true and the upstream device calls
 * Call_IntoGoodsToTheEquipment, which drives the deck with the goods to the path's target.
 * CallBack_ReadyForelivery then hands the goods on through DeliverGoods and frees the deck, while
 * parallel per-path and per-request lists must stay aligned by index.
 */
using System;
using System.Collections.Generic;
using ECS.MotionSimulationFuncs.Animators;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// 直线型RGV运动
    /// </summary>
    public class LinearRgvMotion : BaseMotion
    {
        // 行驶到的目标点
        protected Vector3 _targetPos;
        // 行驶速度
        protected float _rgvSpeed;
        // RGV靠近物流设备的一端延伸出的货物对接的结构
        private Transform _dockObj;
        // 移动起始点
        private Vector3 _rgvStartPos;
        // 移动的最大距离
        private float _activeAreaLength;
        // rgv那边为避免相撞预留的长度
        private float _dodgeLength;
        // 货物对接结构的数量
        private int _rgvNum;
        // 循环遍历用的索引
        private int _loopIndex;
        // 控制载货台移动的动画器
        private List<RGV_Animator> _rgvAnimators;
        // 每个移动路径上的起点和终点
        private List<Vector3Int> _pathPosRange;
        // rgv等待移动到路径上的请求队列
        private List<Vector3> _waitReceiveGoodsPosQueue;
        /// <summary>
        /// Parallel to _waitReceiveGoodsQueue (path names) and _waitReceiveGoodsPosQueue: an entry
        /// is true once a deck has reached that request's position. All three lists are appended
        /// and removed together at the same index.
        /// </summary>
        private List<bool> _waitReceiveGoodsStateQueue;
        // rgv数量是否达到了需求
        private bool _theRgvIsChange;

        /// <summary>
        /// 初始化此运动
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            // Only allocates the lists; the deck transform, speed, travel length and start point
            // are read later in PlayMotion_Enter.
            base.OnInitializedMotion(t_entityID);

            // Half a unit is reserved at each end, so the travel length is the model's Z size
            // minus 1 (a model 6 long gives 5).
            _dodgeLength = 0.5f;
            _rgvAnimators = new List<RGV_Animator>(2);
            _pathPosRange = new List<Vector3Int>(2);
            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
        }
        protected override void PlayMotion_Enter()
        {
            _theRgvIsChange = false;

            // Every later deck access goes through _dockObj.GetChild(n), so the decks are expected
            // to be children of this object, with child n matching deck index n.
            _dockObj = _transformC.Owner.ModelTrans.Find("载货台");
            base.PlayMotion_Enter();
            _rgvSpeed = _animatorComponent.Speeds[1] * 0.01f;
            // 因为只需要一个举升方向上的长度，故直接相加模型的Z长度小一点
            _activeAreaLength = _transformC.GetTheModelsSize().z - _dodgeLength * 2;
            _rgvStartPos.x = _rgvStartPos.z = 0;
            _rgvStartPos.y = _dockObj.GetChild(0).localPosition.y;
            // One deck per child; with a single child the range and deck-index logic is skipped
            // and deck 0 serves every path.
            _rgvNum = _dockObj.childCount;
            // 将rgv设置到移动起点以获取其世界坐标
            _dockObj.GetChild(0).localPosition = _rgvStartPos;
            _rgvStartPos = _dockObj.GetChild(0).position;
        }
        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            // 将rgv归位
            _rgvStartPos.x = _rgvStartPos.z = 0;
            _rgvStartPos.y = _dockObj.GetChild(0).localPosition.y;
            _dockObj.GetChild(0).localPosition = _rgvStartPos;
        }
        public override void PlayMotion_Update()
        {
            if (_isRunning)
            {
                // Animators are ticked from last to first, which keeps the walk valid if a
                // completion callback removes the entry at or after the current index.
                int rgvIndex = _rgvAnimators.Count - 1;
                while (rgvIndex >= 0)
                {
                    _rgvAnimators[rgvIndex].UpdateAnimator();
                    --rgvIndex;
                }

                // The request queue is re-evaluated only after something set the flag: a new
                // request, a freed or added deck, or a path change.
                if (_theRgvIsChange) this.UpdateTheWaitReceiveGoodsQueue();
            }
            else
            {
                if (_pauseRunning) return;

                // While stopped and not paused, every waiting goods item is retried from last to
                // first. _waitingIntoGoods holds indices into _goodsInfos.
                _loopIndex = _waitingIntoGoods.Count - 1;
                while (_loopIndex >= 0)
                {
                    AnimatorSystem.GoodsInfo goodsInfo = _goodsInfos[_waitingIntoGoods[_loopIndex]];
                    MotionSimulationSystem.MotionPathInfo motionInfo = null;
                    AnimatorSystem.PathPointInfo pathInfo = _pathInfos[goodsInfo._IndexOfPath];

                    motionInfo = _motionPathInfos[goodsInfo._IndexOfPath];
                    // True when this device is the last entity on the path (for example 3 entities
                    // and this one at index 2). Goods at the end of a path that is not hidden stay
                    // waiting.
                    if (motionInfo._PathEntityIDs.Count == pathInfo._IndexInThePath + 1)
                    {
                        if (motionInfo._IsHideInEnd)
                        {
                            PoolsManager.Instance.PushObj(goodsInfo._GoodsObj);
                            // After RemoveAt, every waiting index above the removed one is shifted
                            // down by one and the removed entry is dropped. For example, waiting
                            // [0, 2] with goods 0 removed becomes [1].
                            int removedGoods = _waitingIntoGoods[_loopIndex];
                            _goodsInfos.RemoveAt(removedGoods);
                            for (int k = _waitingIntoGoods.Count - 1; k >= 0; --k)
                            {
                                if (_waitingIntoGoods[k] > removedGoods)
                                    _waitingIntoGoods[k]--;
                                else if (_waitingIntoGoods[k] == removedGoods)
                                    _waitingIntoGoods.RemoveAt(k);
                            }
                        }
                    }
                    else
                    {
                        // Asks the next device on the path whether it can take the goods at this
                        // path's handover position.
                        BaseMotion baseMotion = _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1]);
                        if (baseMotion.Call_IsCanIntoGoods(pathInfo._TargetPosInThePath[1], motionInfo._PathName.Value, goodsInfo._GoodsObj.name))
                        {
                            baseMotion.Call_IntoGoodsToTheEquipment(motionInfo._PathName.Value, goodsInfo);
                            int deliveredGoods = _waitingIntoGoods[_loopIndex];
                            _goodsInfos.RemoveAt(deliveredGoods);
                            for (int i = _waitingIntoGoods.Count - 1; i >= 0; --i)
                            {
                                if (_waitingIntoGoods[i] > deliveredGoods)
                                    _waitingIntoGoods[i]--;
                                else if (_waitingIntoGoods[i] == deliveredGoods)
                                    _waitingIntoGoods.RemoveAt(i);
                            }

                            // Running resumes after a successful handover unless a pause is
                            // active.
                            if (!_pauseRunning) _isRunning = true;
                        }
                    }

                    --_loopIndex;
                }
            }
        }
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_BindTheMotionPath(t_motionInfo);

            // 为新路径添加一个rgv动画器，当然，这个路径没有与设备吸附的仍然还在
            if (_rgvNum > 1)
            {
                // With two or more decks, the new path's range is appended and deck indices are
                // reassigned for all paths. If no path needs deck 1, deck 1 is sent under an empty
                // path name to the far end of travel (start point plus travel length along
                // forward). Its animator stays in _rgvAnimators until CallBack_FinishMoving
                // removes it on arrival.
                this.CalculateTheLastPathRange();
                if (!this.UpdateTheRgvIndexOfPath())
                {
                    RGV_Animator rgvAnimator = RgvAnimatorMgr.Instance.GetOneRgvAnimator(1);
                    rgvAnimator.SetTheAnimatorTask(_rgvStartPos + _activeAreaLength * _dockObj.forward,
                                                   "", _dockObj.GetChild(1),
                                                   1,
                                                   _rgvSpeed, _moveSpeed,
                                                   CallBack_FinishMoving);
                    _rgvAnimators.Add(rgvAnimator);
                }
            }
            else
            {
                // A zero range keeps _pathPosRange aligned with the path lists; its z of 0 selects
                // deck 0.
                _pathPosRange.Add(Vector3Int.zero);
            }

            // Forces UpdateTheWaitReceiveGoodsQueue to run on the next running frame.
            _theRgvIsChange = true;
        }
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int motionPathIndex = 0;

            // Nothing here runs unless the path is bound to this device, but the pending request
            // cleanup at the end runs in either case.
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref motionPathIndex))
            {
                // The deck's task is cancelled first and its animator is removed from
                // _rgvAnimators, freeing the deck for queued requests.
                _loopIndex = 0;
                while (_loopIndex < _rgvAnimators.Count)
                {
                    if (_rgvAnimators[_loopIndex].IsThePathName(t_motionInfo._PathName.Value))
                    {
                        _rgvAnimators[_loopIndex].RemoveTheAnimatorTask();
                        _rgvAnimators.RemoveAt(_loopIndex);
                        _theRgvIsChange = true;
                        break;
                    }
                    ++_loopIndex;
                }

                // 移除与当前路径相关的货物
                if (_goodsInfos.Count > 0)
                {
                    // Goods on the removed path go back to the pool. Goods on later paths have
                    // _IndexOfPath decremented to match the RemoveAt calls on the per-path lists
                    // below.
                    _loopIndex = _goodsInfos.Count - 1;
                    while (_loopIndex >= 0)
                    {
                        if (_goodsInfos[_loopIndex]._IndexOfPath == motionPathIndex)
                        {
                            PoolsManager.Instance.PushObj(_goodsInfos[_loopIndex]._GoodsObj);
                            _goodsInfos.RemoveAt(_loopIndex);
                        }
                        else if (_goodsInfos[_loopIndex]._IndexOfPath > motionPathIndex)
                        {
                            _goodsInfos[_loopIndex]._IndexOfPath--;
                        }

                        --_loopIndex;
                    }
                    _loopIndex = 0;
                    while (_loopIndex < _rgvAnimators.Count)
                    {
                        if (_rgvAnimators[_loopIndex].IsThePathName(t_motionInfo._PathName.Value))
                        {
                            _rgvAnimators.RemoveAt(_loopIndex);
                            break;
                        }
                        ++_loopIndex;
                    }
                }

                // The three per-path lists are removed at the same index, so they stay aligned
                // with each other and with _IndexOfPath.
                _motionPathInfos.RemoveAt(motionPathIndex);
                _pathInfos.RemoveAt(motionPathIndex);
                _pathPosRange.RemoveAt(motionPathIndex);
                // Once the last path is gone, all animators are dropped and PlayMotion_Exit
                // returns deck 0 to its origin.
                if (_motionPathInfos.Count == 0)
                {
                    _loopIndex = _rgvAnimators.Count - 1;
                    while (_loopIndex >= 0)
                    {
                        _rgvAnimators.RemoveAt(_loopIndex);
                        --_loopIndex;
                    }
                    this.PlayMotion_Exit();
                }
                else if (_rgvNum > 1)
                {
                    // Ranges and deck assignments are recomputed after removal. The last path's
                    // range is dropped first, since the call appends a range for it again.
                    _pathPosRange.RemoveAt(_pathPosRange.Count - 1);
                    this.CalculateTheLastPathRange();
                    if (!this.UpdateTheRgvIndexOfPath())
                    {
                        RGV_Animator rgvAnimator = RgvAnimatorMgr.Instance.GetOneRgvAnimator(1);
                        rgvAnimator.SetTheAnimatorTask(_rgvStartPos + _activeAreaLength * _dockObj.forward,
                                                    "", _dockObj.GetChild(1),
                                                    1,
                                                    _rgvSpeed, _moveSpeed,
                                                    CallBack_FinishMoving);
                        _rgvAnimators.Add(rgvAnimator);
                    }
                }
            }

            // Drops the newest pending request for the removed path from all three queue lists and
            // calls Call_SetThisEquipmentToRunning.
            _loopIndex = _waitReceiveGoodsQueue.Count - 1;
            while (_loopIndex >= 0)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    this.Call_SetThisEquipmentToRunning();
                    break;
                }

                --_loopIndex;
            }
        }
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int indexOfPath = 0;

            // 定位货物需要进入的路径
            if (GetTheMotionPathIndex(t_pathName, ref indexOfPath))
            {
                // The goods move toward the side of the deck where the path's target lies: a
                // positive dot product with _dockObj.right picks right, otherwise left. For
                // example, a target 2 units to the right gives +right.
                t_goods._IndexOfPath = indexOfPath;
                t_goods._moveDir = Vector3.Dot(_dockObj.right, _pathInfos[indexOfPath]._TargetPosInThePath[1] - _dockObj.position) > 0 ? _dockObj.right : -_dockObj.right;
                _goodsInfos.Add(t_goods);
            }
            _loopIndex = 0;
            while (_loopIndex < _rgvAnimators.Count)
            {
                if (_rgvAnimators[_loopIndex].IsThePathName(t_pathName))
                {
                    int deviceIndex = _rgvAnimators[_loopIndex].GetTheDeviceIndex();
                    // The deck already assigned to this path is retargeted to the path's target,
                    // pushed half the goods' size further along the move direction. A size of 1.2
                    // on the _goodsDir axis goes 0.6 past the target. It carries the goods and
                    // calls CallBack_ReadyForelivery on arrival.
                    _rgvAnimators[_loopIndex].SetTheAnimatorTask(_pathInfos[indexOfPath]._TargetPosInThePath[1] + t_goods._moveDir * (t_goods._size[t_goods._goodsDir] * 0.5f), t_pathName, _dockObj.GetChild(deviceIndex), deviceIndex, _rgvSpeed, _moveSpeed, t_goods, CallBack_ReadyForelivery);
                    break;
                }
                ++_loopIndex;
            }

            // The request for this path is fulfilled, so its entry is removed from all three queue
            // lists.
            _loopIndex = 0;
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_pathName)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    break;
                }

                ++_loopIndex;
            }
        }
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Polling protocol: the first ask from a path queues a request and returns false.
            // Later asks return that request's state, which turns true after its deck arrives.
            // While stopped, requests are refused without being queued.
            if (_isRunning)
            {
                _loopIndex = 0;
                while (_loopIndex < _waitReceiveGoodsQueue.Count)
                {
                    if (t_pathName == _waitReceiveGoodsQueue[_loopIndex])
                    {
                        break;
                    }
                    ++_loopIndex;
                }

                // The search ran to the end, so no request exists yet for this path.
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
            else
            {
                return false;
            }
        }
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Falls back to the model's position. If the upstream entity links to this device at
            // interface index i, that interface's world position is used when i is below
            // InterfaceNum. Otherwise only Y is replaced with the interface root's height.
            Vector3 targetPos = _transformC.GetTheModelsPos();
            _loopIndex = 0;
            while (_loopIndex < t_lastEntity._InterfaceLinkedID.Count)
            {
                if (t_lastEntity._InterfaceLinkedID[_loopIndex] == _EntityID)
                {
                    if (_loopIndex < t_lastEntity._AdsorptionComponent.InterfaceNum)
                    {
                        targetPos = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex).position;
                    }
                    else
                    {
                        targetPos.y = t_lastEntity._AdsorptionComponent.InterfaceRoot.position.y;
                    }
                    break;
                }
                ++_loopIndex;
            }

            return targetPos;
        }

        /// <summary>
        /// 将货物交给目标路径的运动
        /// </summary>
        /// <param name="t_goodsIndex">货物索引</param>
        protected override bool DeliverGoods(int t_goodsIndex)
        {
            // Returns true when the goods left this device, either pooled or handed to the next
            // device. On false the goods stay in _goodsInfos, their index is queued in
            // _waitingIntoGoods and running stops, so the stopped branch of PlayMotion_Update
            // retries them.
            AnimatorSystem.PathPointInfo pathInfo = null;
            MotionSimulationSystem.MotionPathInfo motionInfo = null;

            pathInfo = _pathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            motionInfo = _motionPathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            // 此时为路径上的最后一个运动设备，把货物销毁
            if (motionInfo._PathEntityIDs.Count == pathInfo._IndexInThePath + 1)
            {
                if (motionInfo._IsHideInEnd)
                {
                    PoolsManager.Instance.PushObj(_goodsInfos[t_goodsIndex]._GoodsObj);
                    _goodsInfos.RemoveAt(t_goodsIndex);
                    return true;
                }
                else
                {
                    _isRunning = false;
                    _waitingIntoGoods.Add(t_goodsIndex);
                    return false;
                }
            }
            else
            {
                BaseMotion baseMotion = _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1]);
                if (baseMotion.Call_IsCanIntoGoods(pathInfo._TargetPosInThePath[1], motionInfo._PathName.Value, _goodsInfos[t_goodsIndex]._GoodsObj.name))
                {
                    baseMotion.Call_IntoGoodsToTheEquipment(motionInfo._PathName.Value, _goodsInfos[t_goodsIndex]);
                    _goodsInfos.RemoveAt(t_goodsIndex);
                    return true;
                }
                else
                {
                    _waitingIntoGoods.Add(t_goodsIndex);
                    _isRunning = false;
                    return false;
                }
            }
        }
        /// <summary>
        /// 计算最后添加的路径的起点和终点在对应rgv上的位置
        /// </summary>
        protected void CalculateTheLastPathRange()
        {
            // Works on the most recently added path. The upstream entity is the one just before
            // this device on that path, so this expects _IndexInThePath of at least 1 and that
            // entity to be present in _adsorptionSystem.entitys.
            _loopIndex = _pathInfos.Count - 1;
            Vector3Int posRange = Vector3Int.zero;
            uint adsorptionEntityID = _motionPathInfos[_loopIndex]._PathEntityIDs[_pathInfos[_loopIndex]._IndexInThePath - 1];
            // x is the downstream handover point's distance along forward from the start point,
            // rounded to whole units.
            posRange.x = Mathf.RoundToInt(Vector3.Dot(_pathInfos[_loopIndex]._TargetPosInThePath[1] - _rgvStartPos, _dockObj.forward));
            AdsorptionSystem.AdsorptionInfo adsorptionInfo = null;
            _adsorptionSystem.entitys.TryGetValue(adsorptionEntityID, out adsorptionInfo);
            _loopIndex = 0;
            while (_loopIndex < adsorptionInfo._InterfaceLinkedID.Count)
            {
                if (adsorptionInfo._InterfaceLinkedID[_loopIndex] == _EntityID)
                {
                    // y is the same rounded distance for the upstream interface that links to this
                    // device.
                    posRange.y = Mathf.RoundToInt(Vector3.Dot(adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex).position - _rgvStartPos, _dockObj.forward));
                    break;
                }
                ++_loopIndex;
            }
            // The swap makes x the far end and y the near end, with _loopIndex used as the
            // temporary. For example, a target at 0.6 and an interface at 3.4 give (1, 3), which
            // is swapped to (3, 1).
            if (posRange.x < posRange.y)
            {
                _loopIndex = posRange.x;
                posRange.x = posRange.y;
                posRange.y = _loopIndex;
            }
            _pathPosRange.Add(posRange);
        }
        /// <summary>
        /// 更新每个路径点对应对应rgv的索引，返回是否存在rgv数不够的情况
        /// </summary>
        protected bool UpdateTheRgvIndexOfPath()
        {
            // posRange.y ends as the smallest near end y over all paths, because the first branch
            // lowers it whenever a smaller y appears.
            Vector3Int posRange = _pathPosRange[0];
            _loopIndex = 1;
            while (_loopIndex < _pathInfos.Count)
            {
                if (_pathPosRange[_loopIndex].y < posRange.y)
                {
                    posRange.y = _pathPosRange[_loopIndex].y;
                    if (_pathPosRange[_loopIndex].x > posRange.x)
                    {
                        posRange.x = _pathPosRange[_loopIndex].x;
                    }
                    else if (_pathPosRange[_loopIndex].x < posRange.y)
                    {
                        posRange.x = _pathPosRange[_loopIndex].x;
                    }
                }
                else if (_pathPosRange[_loopIndex].y < posRange.x)
                {
                    if (_pathPosRange[_loopIndex].x > posRange.x)
                    {
                        posRange.x = _pathPosRange[_loopIndex].x;
                    }
                }
                ++_loopIndex;
            }
            bool rgvNumChange = false;
            _loopIndex = 0;
            // z becomes the deck index: 0 when a path's y is at most that minimum (y < min + 1 for
            // integers), otherwise 1, and the method then returns true. For example, ranges (3, 1)
            // and (6, 4) give z values 0 and 1 and return true.
            while (_loopIndex < _pathInfos.Count)
            {
                Vector3Int temp = _pathPosRange[_loopIndex];
                if (temp.y < posRange.y + 1)
                {
                    temp.z = 0;
                }
                else
                {
                    temp.z = 1;
                    rgvNumChange = true;
                }
                _pathPosRange[_loopIndex] = temp;
                ++_loopIndex;
            }

            return rgvNumChange;
        }
        /// <summary>
        /// 更新rgv等待请求队列
        /// </summary>
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            // Runs only while fewer animators exist than decks, so at least one deck may be free.
            if (_rgvNum - _rgvAnimators.Count > 0)
            {
                Vector3 posTemp;
                int pathIndexTemp = 0;

                // 确保按照顺序取任务
                _loopIndex = 0;
                // Requests are walked front to back, so older requests get decks first.
                while (_loopIndex < _waitReceiveGoodsStateQueue.Count)
                {
                    _receivingPathName = _waitReceiveGoodsQueue[_loopIndex];
                    int i = 0;
                    for (; i < _rgvAnimators.Count; ++i)
                    {
                        // 这个路径已经获取到了它的rgv
                        if (_rgvAnimators[i].IsThePathName(_receivingPathName)) break;
                    }
                    // Skips paths that already have a deck and names no longer bound to this
                    // device.
                    if (i >= _rgvAnimators.Count && GetTheMotionPathIndex(_receivingPathName, ref pathIndexTemp))
                    {
                        // 检测这个路径对应的rgv是否已经被别的rgv获取
                        i = 0;
                        for (; i < _rgvAnimators.Count; ++i)
                        {
                            // A path's deck is fixed by its z. The request waits if another
                            // animator already drives that deck.
                            if (_rgvAnimators[i].GetTheDeviceIndex() == _pathPosRange[pathIndexTemp].z) break;
                        }
                        if (i >= _rgvAnimators.Count)
                        {
                            MotionSimulationSystem.MotionPathInfo motionInfo = null;
                            AnimatorSystem.PathPointInfo pathInfo = null;

                            posTemp = _waitReceiveGoodsPosQueue[_loopIndex];
                            motionInfo = _motionPathInfos[pathIndexTemp];
                            pathInfo = _pathInfos[pathIndexTemp];
                            BaseMotion baseMotion = _animatorSystem.Call_GetTheTargetMotion(motionInfo._PathEntityIDs[pathInfo._IndexInThePath + 1]);

                            i = _pathPosRange[pathIndexTemp].z;
                            // A deck is dispatched only if the next device downstream on the path
                            // can currently accept goods.
                            if (baseMotion.Call_IsCanIntoGoods(posTemp, _receivingPathName, motionInfo._GoodsName))
                            {
                                RGV_Animator rgvAnimator = RgvAnimatorMgr.Instance.GetOneRgvAnimator(1);
                                // Sends deck i to the requester's handover position under this
                                // path's name; CallBack_FinishMoving then marks the request ready.
                                rgvAnimator.SetTheAnimatorTask(posTemp,
                                                               _receivingPathName, _dockObj.GetChild(i),
                                                               i,
                                                               _rgvSpeed, _moveSpeed,
                                                               CallBack_FinishMoving);
                                _rgvAnimators.Add(rgvAnimator);
                                // The flag is cleared only when a deck is dispatched. If nothing
                                // was dispatched it stays set, and the queue is retried on the
                                // next running frame.
                                _theRgvIsChange = false;
                                if (_rgvAnimators.Count == _rgvNum)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    ++_loopIndex;
                }
            }
        }
        /// <summary>
        /// RGV到达出发点的回调
        /// </summary>
        /// <param name="t_pathName">路径名</param>
        protected void CallBack_ReadyForelivery(string t_pathName)
        {
            // Delivers only the first goods item found on this path, one per deck trip. It then
            // frees that path's deck and flags the queue so waiting requests can take it.
            _loopIndex = 0;
            while (_loopIndex < _goodsInfos.Count)
            {
                if (_motionPathInfos[_goodsInfos[_loopIndex]._IndexOfPath]._PathName.Value == t_pathName)
                {
                    // 正在交付的货物
                    this.DeliverGoods(_loopIndex);
                    break;
                }
                ++_loopIndex;
            }
            _loopIndex = 0;
            while (_loopIndex < _rgvAnimators.Count)
            {
                if (_rgvAnimators[_loopIndex].IsThePathName(t_pathName))
                {
                    _rgvAnimators.RemoveAt(_loopIndex);
                    _theRgvIsChange = true;
                    break;
                }
                ++_loopIndex;
            }
        }
        /// <summary>
        /// RGV移动到目的地的回调
        /// </summary>
        /// <param name="t_pathName">路径名</param>
        protected void CallBack_FinishMoving(string t_pathName)
        {
            // An empty name marks the parking trip started in Call_BindTheMotionPath or
            // Call_RemoveTheMotionPath, and its animator is removed on arrival. Any other name
            // marks that path's pending request as ready, so the next Call_IsCanIntoGoods for it
            // returns true.
            if (t_pathName == "")
            {
                _loopIndex = 0;
                while (_loopIndex < _rgvAnimators.Count)
                {
                    if (_rgvAnimators[_loopIndex].IsThePathName(t_pathName))
                    {
                        _rgvAnimators.RemoveAt(_loopIndex);
                        _theRgvIsChange = true;
                        return;
                    }
                    ++_loopIndex;
                }
            }

            _loopIndex = 0;
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_pathName)
                {
                    _waitReceiveGoodsStateQueue[_loopIndex] = true;
                    break;
                }

                ++_loopIndex;
            }
        }
    }
}
