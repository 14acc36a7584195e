/*
 * Simulates a group of rail-guided cars running around a closed track made of two straights joined
 * by two semicircles. Each car is a child of the model's 载货台 node and is driven by a pooled
 * CircularRGV_Animator. Every point on the track becomes one scalar: its distance along the loop,
 * from zero up to the total length. GetThePosLevel derives this value from world points, and all
 * scheduling compares it. When a path asks to pass goods in and none of its cars is free, the
 * request is queued and an idle car behind that point is sent there, after which the path reports
 * ready. Goods then ride a car to the path's target point and are handed to the next entity, while
 * idle cars behind a moving car are pushed forward by the same distance.
 */
using System.Collections.Generic;
using UnityEngine;
using static ECS.MotionSimulationFuncs.Animators.RgvAnimatorMgr;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// 环形沿直线平移的RGV
    /// </summary>
    public  class CircularRgvMotion : BaseMotion
    {
        protected Vector3 _targetPos;
        /// <summary>
        /// Distance per update step, fixed once in PlayMotion_Enter and passed unchanged to every
        /// animator task.
        /// </summary>
        protected float _rgvSpeed;//rgv的移动速度
        private Transform _dockObj;
        /// <summary>
        /// Taken from the dock node's child count on enter; the update loop and the search helpers
        /// rely on it matching _rgvAnimators.Count.
        /// </summary>
        private int _rgvNum;//物理设备数量
        /// <summary>
        /// Shared loop counter reused by most methods here; Call_IsCanIntoGoods also passes it by
        /// ref to receive a path index. Calling one such method from inside another's loop over it
        /// would overwrite the counter.
        /// </summary>
        private int _loopIndex;

        /// <summary>
        /// One animator per dock child, in child order, so list index i and _dockObj.GetChild(i)
        /// name the same car.
        /// </summary>
        private List<Animators.CircularRGV_Animator> _rgvAnimators;

        /// <summary>
        /// Set whenever a request is queued or a car may have become free. Apart from the reset on
        /// enter, only UpdateTheWaitReceiveGoodsQueue clears it, once the queue is empty, so a
        /// queued request is retried on every update until a car is sent.
        /// </summary>
        private bool isNeedUpdate; // 是否需要更新等待流转物料的队列
        /// <summary>
        /// Parallel to _waitReceiveGoodsQueue, which holds the path names: entry i stores that
        /// request's track position in y. Both lists always gain and lose entries together.
        /// </summary>
        private List<Vector3> _waitReceiveGoodsPosQueue;
        /// <summary>
        /// One entry per bound path, in _motionPathInfos order. CallBack_FinishMoving sets it true,
        /// and it is set false again when the goods arrive.
        /// </summary>
        private List<bool> _waitReceiveGoodsStateQueue;//等待收货的队列；对应接收物料的Animators； 由于list没有先进先出，只要对应同一个Animator，两个队列同一个索引 （true - 已有物料待取出，false - 无物料待接收）

        /// <summary>
        /// Scratch vector: GetThePosLevel overwrites all of it with an offset from the dock, and
        /// Call_IntoGoodsToTheEquipment reads it afterwards.
        /// </summary>
        protected Vector3 t_vec3;

        private float _lengthOfRgvProtruding;// RGV超出轨道小车的长度
        private float t_straightLength; //直线段长度；由于仿真的小车会超出轨道，只有直线段长度大于小车长时，轨道的头尾段才会建模。

        private float t_radius; //半径 
        /// <summary>
        /// Loop length from CalculateTotalTrackLength. Every track position lies between zero and
        /// this value and wraps past it.
        /// </summary>
        private float t_totalLength;//轨道总长度

        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);

            _rgvAnimators = new List<Animators.CircularRGV_Animator>(2);

            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);

            InitializedRgvPar();
        }

        protected override void PlayMotion_Enter()
        {
            // The dock's children are the car models, and its right and forward axes orient the
            // track in GetThePosLevel.
            _dockObj= _transformC.Owner.ModelTrans.Find("载货台");

            base.PlayMotion_Enter();

            // Example: Speeds[1] = 100 at a delta time of 0.02 s gives 0.02 per step. The value is
            // not refreshed when later frames take longer or shorter.
            _rgvSpeed = _animatorComponent.Speeds[1] * 0.01f * Time.deltaTime;
            _rgvNum = _dockObj.childCount;

            // Track geometry must exist before any car is positioned or any point is converted to
            // a track position.
            ResetTheDeviceObj();

            _rgvAnimators.Clear();
            for (_loopIndex = 0; _loopIndex < _rgvNum; _loopIndex++)
            {
                // Each car gets a pooled animator of the circular type, bound to its dock child.
                // CallBack_StartMoving lets a car that starts a run push the idle cars behind it.
                var _animator = Singleton<Animators.RgvAnimatorMgr>.Instance.GetOneRgvAnimator((int)RGV_TYPE.环形RGV) as Animators.CircularRGV_Animator;
                _animator.ResetTheDeviceObj(_transformC, _dockObj.GetChild(_loopIndex), CallBack_StartMoving);
                _animator.SetTheCirRgvMotion(this);

                _rgvAnimators.Add(_animator);
            }

            // Nothing is queued yet, so the wait queue is not processed until a request arrives.
            isNeedUpdate = false;
        }

        protected override void PlayMotion_Exit()
        {
            // Tasks are released back to front so RemoveAt never shifts an entry that is still to
            // be visited.
            for (_loopIndex = _rgvAnimators.Count - 1; _loopIndex >=0; _loopIndex--)
            {
                _rgvAnimators[_loopIndex].RemoveTheAnimatorTask();
                _rgvAnimators.RemoveAt(_loopIndex);
            }

            base.PlayMotion_Exit();
        }

        public override void PlayMotion_Update()
        {
            if (_isRunning)
            {
                // Every car advances one step first; the wait queue is handled afterwards, so it
                // sees the positions just reached.
                for (_loopIndex = _rgvNum-1; _loopIndex >= 0; _loopIndex--)
                {
                    _rgvAnimators[_loopIndex].UpdateAnimator();
                }

                if (isNeedUpdate)
                    UpdateTheWaitReceiveGoodsQueue();
            }
        }

        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_BindTheMotionPath(t_motionInfo);

            // Adds a not-ready slot for the new path, keeping this list index-aligned with the
            // path lists that Call_RemoveTheMotionPath trims together.
            _waitReceiveGoodsStateQueue.Add(false);
        }

        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int _index = 0;
            // If the path is unknown, nothing path-specific is removed, but its queued request
            // below is still dropped.
            if (this.GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref _index))
            {
                Animators.CircularRGV_Animator _animator = null;
                int _nearAheadIndex = 0;
                float t_posLevel = 0;
                Vector3 _posLevel = Vector3.zero;

                for (_loopIndex = 0; _loopIndex < _rgvAnimators.Count; _loopIndex++)
                {
                    // Every car serving the removed path drops its task and becomes an idle car
                    // following the nearest busy car ahead.
                    if (_rgvAnimators[_loopIndex].IsThePathName(t_motionInfo._PathName.Value))
                    {
                        _animator = _rgvAnimators[_loopIndex];
                        _animator.RemoveTheAnimatorTask();

                        _nearAheadIndex = GetTheNearAheadRgv(_animator.GetThePosLevel().Item1);
                        if (_nearAheadIndex > -1)
                        {
                            // Remaining run of that busy car, from its current value to its
                            // target, wrapped forward. Example on a loop of 17.28: current 16 and
                            // target 1 give -15, which becomes 2.28.
                            t_posLevel = _rgvAnimators[_nearAheadIndex].GetThePosLevel().Item2-_rgvAnimators[_nearAheadIndex].GetThePosLevel().Item1;
                            if (t_posLevel < 0)
                            {
                                t_posLevel = t_totalLength + t_posLevel;
                            }

                            _posLevel = Vector3.zero;
                            // The released car is aimed the same distance past its own position,
                            // wrapped. Example: own position 15.5 plus 2.28 gives 17.78, which is
                            // reduced to 0.5.
                            _posLevel.y = _animator.GetThePosLevel().Item1 + t_posLevel;
                            if (_posLevel.y > t_totalLength)
                            {
                                _posLevel.y -= t_totalLength;
                            }

                            _animator.SetTheAnimatorTask(_posLevel,"",
                                 _dockObj.GetChild(_loopIndex), _loopIndex,
                                 _rgvSpeed, _moveSpeed);

                            // Idle cars queued behind are shifted by the same distance so the line
                            // keeps its spacing.
                            MoveAllTheIdleRgv(_loopIndex, t_posLevel);
                        }
                        else
                        {
                            // With no busy car ahead, each idle car behind is given its current
                            // position as target, which is a move of zero.
                            MoveAllTheIdleRgv(_loopIndex, 0);
                        }
                        
                    }
                }

                //在节点移除时，此路径上有物料，先清除物料
                if (_goodsInfos.Count > 0)
                {
                    for (_loopIndex = _goodsInfos.Count - 1; _loopIndex >= 0; _loopIndex--)
                    {
                        // Goods on the removed path return to the pool, and goods on later paths
                        // drop one index to match the RemoveAt calls below. The reverse loop keeps
                        // RemoveAt from skipping entries.
                        if (_goodsInfos[_loopIndex]._IndexOfPath == _index)
                        {
                            Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[_loopIndex]._GoodsObj);
                            _goodsInfos.RemoveAt(_loopIndex);
                        }
                        else if (_goodsInfos[_loopIndex]._IndexOfPath > _index)
                        {
                            _goodsInfos[_loopIndex]._IndexOfPath -= 1;
                        }
                    }
                }

                // These three lists share one index per path, so all of them must lose the same
                // entry.
                _motionPathInfos.RemoveAt(_index);
                _pathInfos.RemoveAt(_index);
                _waitReceiveGoodsStateQueue.RemoveAt(_index);

                // When the last path is gone, the motion shuts down and releases all its
                // animators.
                if (this._motionPathInfos.Count == 0)
                {
                    this.PlayMotion_Exit();
                }
            }

            // Drops only the first queued request of this path, together with its stored position.
            for (_loopIndex = _waitReceiveGoodsQueue.Count - 1; _loopIndex >= 0; _loopIndex--)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    break;
                }
            }

            // Forces a pass over the wait queue, because the removed tasks may have left idle
            // cars.
            isNeedUpdate = true;
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int _index = 0;
            if (GetTheMotionPathIndex(t_pathName, ref _index))
            {
                // The goods take the path's index and move along the dock's right axis. The ready
                // flag is cleared, so the next request on this path waits for a car again.
                t_goods._IndexOfPath = _index;
                t_goods._moveDir = _dockObj.right;
                _goodsInfos.Add(t_goods);

                _waitReceiveGoodsStateQueue[_index] = false;
            }

            for (_loopIndex = 0; _loopIndex < _rgvAnimators.Count; _loopIndex++)
            {
                var _animator = _rgvAnimators[_loopIndex];

                // Only the first car on this path that carries no goods receives them. If none
                // matches, the goods stay listed without a car.
                if (_animator.IsThePathName(t_pathName) &&
                  !_animator.IsHadGoods())
                {
                    int t_rgvIndex = _animator.GetTheDeviceIndex();

                    // The car is sent to the track position of the path's second target point.
                    // Only y is set: GetThePosLevel has just overwritten the shared t_vec3 with
                    // that point's offset from the dock, so x and z carry that offset.
                    t_vec3.y = GetThePosLevel(_pathInfos[_index]._TargetPosInThePath[1]);
                    _animator.SetTheAnimatorTask(t_vec3, t_pathName,
                                 _dockObj.GetChild(t_rgvIndex), t_rgvIndex,
                                 _rgvSpeed, _moveSpeed, t_goods, CallBack_ReadyForelivery);

                    return;
                }
            }
        }

        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Returns false while the motion is not running.
            if (this._isRunning)
            {
                // If this path already has a queued request, only its ready flag is returned, so a
                // repeated request is never queued twice.
                for (_loopIndex = 0; _loopIndex < _waitReceiveGoodsQueue.Count; _loopIndex++)
                {
                    if (t_pathName == _waitReceiveGoodsQueue[_loopIndex])
                        break;
                }

                if (_loopIndex == _waitReceiveGoodsQueue.Count)
                {
                    // Otherwise it looks for a car already on this path with no goods. If one is
                    // found, the answer is that path's ready flag.
                    for (_loopIndex = 0; _loopIndex < _rgvNum; _loopIndex++)
                    {
                        var _animator = _rgvAnimators[_loopIndex];

                        if (_animator.IsThePathName(t_pathName) &&
                         !_animator.IsHadGoods())
                        {
                            break;
                        }
                    }

                    //当不是等待队列时，且无空闲rgv时；存储到等待队列时，并阻断请求
                    if (_loopIndex == _rgvNum)
                    {
                        // No free car: the request is stored with the track position of the
                        // requested point and refused. A later update sends a car, and the flag
                        // set on its arrival is what a repeat request returns.
                        Vector3 _posLevel = Vector3.zero;

                        _posLevel.y = this.GetThePosLevel(t_targetPos);//由于取出物料时，物料位置发生偏差；这里使用mof的地址坐标建模修改等待队列。

                        _waitReceiveGoodsPosQueue.Add(_posLevel);
                        _waitReceiveGoodsQueue.Add(t_pathName);

                        isNeedUpdate = true;
                        return false;
                    }

                    this.GetTheMotionPathIndex(t_pathName, ref _loopIndex);
                    return _waitReceiveGoodsStateQueue[_loopIndex];
                }

                this.GetTheMotionPathIndex(t_pathName, ref _loopIndex);
                return _waitReceiveGoodsStateQueue[_loopIndex];
            }

            return false;
        }

        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Falls back to this model's position when the previous entity has no interface linked
            // to this entity.
            Vector3 _goodsPos = this._transformC.GetTheModelsPos();
            Transform _t = null;
            for (_loopIndex = 0; _loopIndex < t_lastEntity._InterfaceLinkedID.Count; _loopIndex++)
            {
                // The matching index is the slot on the previous entity whose linked ID is this
                // entity.
                if (t_lastEntity._InterfaceLinkedID[_loopIndex] == _EntityID)
                {
                    //代表需要建模的接口，设置对应的流转物料交接点
                    if (_loopIndex < t_lastEntity._AdsorptionComponent.InterfaceNum)
                    {
                        _t = t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex);
                        _goodsPos = _t.position;
                        // The handover point sits back from the interface along its forward axis
                        // by half the larger horizontal goods size, scaled by 0.01. Example: a
                        // size of 120 by 80 gives 120 * 0.005 = 0.6.
                        _goodsPos -= _t.forward * (Mathf.Max(t_motionInfo._GoodsSize.Value.x, t_motionInfo._GoodsSize.Value.z) * 0.005f);
                    }
                    else
                    {
                        // Slots beyond the modelled interface count keep this model's position and
                        // only take the interface root's height.
                        _goodsPos.y = t_lastEntity._AdsorptionComponent.InterfaceRoot.position.y;
                    }

                    break;
                }
            }

            return _goodsPos;
        }

        protected override bool DeliverGoods(int t_goodsIndex)
        {
            AnimatorSystem.PathPointInfo _pathPointInfo = null;
            MotionSimulationSystem.MotionPathInfo _motionInfo = null;

            _pathPointInfo = _pathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            _motionInfo = _motionPathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];

            // This entity is last when its index is the final one in the path's entity list.
            // Example: three IDs and an index of 2 mean the goods leave the simulation and return
            // to the pool.
            if (_motionInfo._PathEntityIDs.Count == _pathPointInfo._IndexInThePath + 1)
            {
                Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[t_goodsIndex]._GoodsObj);
                _goodsInfos.RemoveAt(t_goodsIndex);
                return true;
            }
            else
            {
                // Otherwise the goods pass to the next entity's motion under the same path name.
                // In both cases they leave this motion's list and the method returns true.
                _animatorSystem.Call_GetTheTargetMotion(_motionInfo._PathEntityIDs[_pathPointInfo._IndexInThePath + 1])
                   .Call_IntoGoodsToTheEquipment(_motionInfo._PathName.Value, _goodsInfos[t_goodsIndex]);

                _goodsInfos.RemoveAt(t_goodsIndex);
                return true;
            }
        }

        
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            // At most one request is served per call. Requests whose paths are gone are skipped,
            // and requests with no idle car stay queued for later updates.
            for (int i = 0;i < _waitReceiveGoodsQueue.Count;i++)
            {
                _receivingPathName = _waitReceiveGoodsQueue[i];
                int t_index = 0;

                if (this.GetTheMotionPathIndex(_receivingPathName, ref t_index))
                {
                    MotionSimulationSystem.MotionPathInfo _motionInfo = null;
                    _motionInfo = _motionPathInfos[t_index];

                    AnimatorSystem.PathPointInfo t_pathInfo = _pathInfos[t_index];
                    Vector3 t_pos = _waitReceiveGoodsPosQueue[i];
                    // Motion of the next entity on the path, attached to the chosen car through
                    // SetTheDeliveGoodsMotion.
                    BaseMotion _motion = this._animatorSystem.Call_GetTheTargetMotion(_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath + 1]);

                    // The candidate is the nearest car behind the requested point, wrapping around
                    // the loop. It is sent only if idle, so a busy car there holds the request
                    // until that car is free.
                    int t_rgv = GetTheNearRgv(t_pos.y);
                    if (t_rgv > -1 &&
                        _rgvAnimators[t_rgv].IsThePathName(""))
                    {
                        // The car takes the requesting path's name, and CallBack_FinishMoving
                        // marks that path ready.
                        _rgvAnimators[t_rgv].SetTheAnimatorTask(t_pos, _receivingPathName,
                                    _dockObj.GetChild(t_rgv), t_rgv,
                                    _rgvSpeed, _moveSpeed, CallBack_FinishMoving);
                        _rgvAnimators[t_rgv].SetTheDeliveGoodsMotion(_motion);

                        _waitReceiveGoodsPosQueue.RemoveAt(i);
                        _waitReceiveGoodsQueue.RemoveAt(i);
                        // The entry is removed at the same index from both parallel lists, and the
                        // flag stays set while other requests remain. The loop stops here because
                        // the lists have just shifted.
                        isNeedUpdate = (_waitReceiveGoodsQueue.Count > 0);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 在RGV准备流转时，对队列中其他空闲的RGV进行移动；以及对物料的归类
        /// </summary>
        /// <param name="t_pathName"></param>
        protected void CallBack_ReadyForelivery(string t_pathName)
        {
            int _index = 0;
            // Finds the first goods entry whose path has this name; after the break, _index holds
            // the goods index rather than the path index.
            for (int i = 0; i < _goodsInfos.Count; i++)
            {
                _index = _goodsInfos[i]._IndexOfPath;
                if (_motionPathInfos[_index]._PathName.Value == t_pathName)
                {
                    _index = i;
                    break;
                }
            }

            for (int i= 0; i < _rgvNum;i++)
            {
                Animators.CircularRGV_Animator t_animator = _rgvAnimators[i];
                // The first car on this path in the PATH state hands over its goods. It is then
                // turned into an idle car following the nearest busy car ahead, and the idle cars
                // behind are shifted, using the same steps as Call_RemoveTheMotionPath.
                if (t_animator.IsThePathName(t_pathName) &&
                    t_animator._AnimatorLevel == (int)Animators.CircularRGV_Animator.STATE.PATH)
                {
                    this.DeliverGoods(_index);

                    int _nearAheadIndex = GetTheNearAheadRgv(t_animator.GetThePosLevel().Item1);
                    if (_nearAheadIndex > -1)
                    {
                        float t_posLevel = _rgvAnimators[_nearAheadIndex].GetThePosLevel().Item2 - _rgvAnimators[_nearAheadIndex].GetThePosLevel().Item1;
                        if (t_posLevel < 0)
                        {
                            t_posLevel = t_totalLength + t_posLevel;
                        }

                        // A local vector, so the shared t_vec3 field is left untouched.
                        Vector3 t_vec3 = Vector3.zero;
                        t_vec3.y = t_animator.GetThePosLevel().Item1 + t_posLevel;
                        if (t_vec3.y > t_totalLength)
                        {
                            t_vec3.y -= t_totalLength;
                        }

                        t_animator.SetTheAnimatorTask(t_vec3,"",
                            _dockObj.GetChild(i), i,
                            _rgvSpeed, _moveSpeed);

                        MoveAllTheIdleRgv(i, t_posLevel);
                    }

                    // A car may have just become free, so the wait queue is processed on the next
                    // update.
                    isNeedUpdate = true;
                    break;
                }
            }
        }

        protected void CallBack_FinishMoving(string t_pathName)
        {
            // An empty name marks an idle repositioning run, which readies no path.
            if (t_pathName == "")
                return;

            // Sets the ready flag of the first bound path with this name; Call_IsCanIntoGoods then
            // returns that flag.
            for (int i = 0; i < _motionPathInfos.Count; i++)
            {
                if (_motionPathInfos[i]._PathName.Value == t_pathName)
                {
                    _waitReceiveGoodsStateQueue[i] = true;
                    break;
                }
            }
        }

        protected void CallBack_StartMoving(int t_rgvIndex)
        {
            if (_rgvAnimators[t_rgvIndex].IsThePathName("")) // 空闲的小车不自动移动
                return;

            // A busy car starting a run pushes the idle cars behind it forward by the length of
            // that run, wrapped as in Call_RemoveTheMotionPath.
            float t_posLevel = _rgvAnimators[t_rgvIndex].GetThePosLevel().Item2 - _rgvAnimators[t_rgvIndex].GetThePosLevel().Item1;
            if (t_posLevel < 0)
            {
                t_posLevel = t_totalLength + t_posLevel;
            }
            MoveAllTheIdleRgv(t_rgvIndex, t_posLevel);
        }

        /// <summary>
        /// 获取RGV所在的位置
        /// </summary>
        /// <param name="t_rgvIndex">RGV索引</param>
        /// <returns></returns>
        public float GetTheRgvPosLevel(int t_rgvIndex)
        {
            return _rgvAnimators[t_rgvIndex].GetThePosLevel().Item1;
        }



        #region RGV的初始化设置相关
        /// <summary>
        /// 初始化RGV相关数据
        /// </summary>
        protected void InitializedRgvPar()
        {
            // Length by which a car model extends past the track. ResetTheDeviceObj subtracts it
            // from both the model width and the car length.
            _lengthOfRgvProtruding = 0.5f;
        }

        /// <summary>
        /// 控制RGV的位置变化情况，调整偏移量
        /// </summary>
        protected void ResetTheDeviceObj()
        {
            // The straight uses the width-based radius before that radius is reduced by the car
            // length and halved. Example: a model of 3 by 8 and a car size of 100 give radius 2.5,
            // straight 5.5, car length 0.5, final radius 1.0 and a total of 2 * (5.5 + π) ≈ 17.28.
            t_radius = _transformC.GetTheModelsSize().x - _lengthOfRgvProtruding;
            t_straightLength = _transformC.GetTheModelsSize().z - t_radius;

            float t_rgvLength = Singleton<Coordinator>.Instance.GetComponent<CircularRGV_DefComponent>(_transformC.Owner)._SizeOfRgv.Value.x*0.01f - _lengthOfRgvProtruding;

            t_radius -= t_rgvLength;
            t_radius *= 0.5f;
            t_totalLength = CalculateTotalTrackLength(t_straightLength, t_radius);
        }
        #endregion

        private float GetThePosLevel(Vector3 t_pos)
        {
            // Writes the point's offset from the dock into the shared t_vec3 field, which callers
            // may read afterwards.
            t_vec3 = t_pos - _dockObj.position;

            //--获取此点在轨道线上的位置距离值，0点位于直线段顶点的中点上；左顺时针、右逆时针增加
            float _straightHalfLength = t_straightLength * 0.5f;//轨道直线长度的一半
            // Side offset along the dock's right axis, clamped to the radius so the Acos below
            // always gets a value from -1 to 1.
            float _curveOffsetX = Vector3.Dot(_dockObj.right, t_vec3); // 偏移半径
            _curveOffsetX = Mathf.Clamp(_curveOffsetX, -t_radius, t_radius);

            // Offset along the dock's forward axis: within half the straight length of zero the
            // point is on a straight, beyond that it is on an arc.
            float _curveOffset = Vector3.Dot(_dockObj.forward, t_vec3); // 在直线还是圆弧
            float _posLevel = 0;
            // The sign of _moveSpeed picks the direction in which values grow. Both branches put
            // zero at the middle of the straight on the negative side of the right axis and cover
            // the loop once.
            if (_moveSpeed > 0)
            {
                // Example with straight 5.5, radius 1 and total 17.28: forward 1 at side -1 gives
                // 1, and the forward arc at side 0 gives 2.75 + π/2 ≈ 4.32. Forward 1 at side +1
                // gives 8.64 - 1 = 7.64, and the rear arc runs from 11.39 to 14.53.
                if (_curveOffset < 0)
                {
                    if (-_curveOffset < _straightHalfLength)// 当前物料在左侧直线上
                    {
                        _posLevel = -_curveOffset;

                        if (_curveOffsetX > 0)
                        {
                            _posLevel += t_totalLength * 0.5f;
                        }
                        else
                        {
                            _posLevel = t_totalLength - _posLevel;
                        }
                    }
                    else//当前物料在左侧圆弧
                    {
                        _posLevel = _curveOffsetX / t_radius;
                        _posLevel = Mathf.Acos(_posLevel) * t_radius;
                        _posLevel += _straightHalfLength;

                        _posLevel += t_totalLength * 0.5f;
                    }
                }
                else if (_curveOffset < _straightHalfLength) // 当前物料在右侧直线上
                {
                    _posLevel = _curveOffset;

                    if (_curveOffsetX > 0)
                    {
                        _posLevel = t_totalLength * 0.5f - _posLevel;
                    }
                }
                else// 当前物料在左侧圆弧
                {
                    _posLevel = -_curveOffsetX / t_radius;
                    _posLevel = Mathf.Acos(_posLevel) * t_radius;
                    _posLevel += _straightHalfLength;
                }
            }
            else
            {
                // Mirror of the branch above: each point maps to the total minus its value there.
                // For example, forward 1 at side -1 gives 17.28 - 1 = 16.28.
                if (_curveOffset < 0)
                {
                    if (-_curveOffset < _straightHalfLength)// 当前物料在左侧直线上
                    {
                        _posLevel = _curveOffset;

                        if (_curveOffsetX > 0)
                        {
                            _posLevel += t_totalLength * 0.5f;
                        }
                        else
                        {
                            _posLevel = -_posLevel;
                        }
                    }
                    else// 当前物料在左侧圆弧
                    {
                        _posLevel = -_curveOffsetX / t_radius;
                        _posLevel = Mathf.Acos(_posLevel) * t_radius;
                        // In this branch the arc value starts at half the straight length, where
                        // the left straight ends, rather than past half the total length.
                        _posLevel += _straightHalfLength;
                    }
                }
                else if (_curveOffset < _straightHalfLength) // 当前物料在右侧直线上
                {
                    _posLevel = _curveOffset;

                    if (_curveOffsetX > 0)
                    {
                        _posLevel = t_totalLength * 0.5f + _posLevel;
                    }
                    else
                    {
                        _posLevel = t_totalLength - _posLevel;
                    }
                }
                else// 当前物料在左侧圆弧
                {
                    _posLevel = _curveOffsetX / t_radius;
                    _posLevel = Mathf.Acos(_posLevel) * t_radius;
                    _posLevel += (t_totalLength+ t_straightLength) * 0.5f;
                }
            }

            return _posLevel;
        }

        /// <summary>
        /// 计算轨道长度
        /// </summary>
        /// <param name="t_straight">直线长度</param>
        /// <param name="t_rad">半径</param>
        /// <returns></returns>
        private float CalculateTotalTrackLength(float t_straight, float t_rad)
        {
            float t_length = 0;
            // Two straights plus two half circles, each half circle measuring π times the radius.
            t_length = t_straight + Mathf.PI * t_rad;

            return t_length * 2;
        }

        /// <summary>
        /// 获取指定位置的最近下一个RGV
        /// </summary>
        /// <param name="t_targetPos"></param>
        /// <returns></returns>
        private int GetTheNearRgv(float t_targetPos)
        {
            int t_rgvIndex = -1;
            float t_nearPos = -1;
            float t_posLevel = 0;

            // Picks the car with the largest position strictly below the target, which is the
            // nearest car behind it; busy and idle cars both count. Example: cars at 2, 7 and 12
            // with target 5 give the car at 2.
            for (int i = 0; i < _rgvNum; i++)
            {
                t_posLevel = _rgvAnimators[i].GetThePosLevel().Item1;

                if (t_posLevel < t_targetPos && t_posLevel > t_nearPos)
                {
                    t_nearPos = t_posLevel;
                    t_rgvIndex = i;
                }
            }

            // With no car behind, the search wraps: the bound moves just past the loop length and
            // the car furthest round is chosen, so target 1 gives the car at 12. -1 is returned
            // only when there are no cars.
            if (t_rgvIndex == -1)
            {
                t_targetPos = t_totalLength + 0.1f;
                for (int i = 0; i < _rgvNum; i++)
                {
                    t_posLevel = _rgvAnimators[i].GetThePosLevel().Item1;

                    if (t_posLevel < t_targetPos && t_posLevel > t_nearPos)
                    {
                        t_nearPos = t_posLevel;
                        t_rgvIndex = i;
                    }
                }
            }

            return t_rgvIndex;
        }

        /// <summary>
        /// 使所有idle的RGV进行移动
        /// </summary>
        /// <param name="t_rgvIndex">rgv的索引</param>
        /// <param name="t_moveDic">移动距离</param>
        private void MoveAllTheIdleRgv(int t_rgvIndex,float t_moveDic)
        {
            float t_posLevel = _rgvAnimators[t_rgvIndex].GetThePosLevel().Item1;
            Vector3 t_vec3 = Vector3.zero;

            // Walks backwards from the given car, with one step per other car at most. Each step
            // looks 0.1 behind the last car reached, wrapping below zero, and moves the car found
            // there the given distance forward. The walk ends at the first busy car or when no car
            // is found.
            for (int i = 1; i < _rgvNum;i++)
            {
                t_posLevel -= 0.1f;
                if (t_posLevel < 0)
                {
                    t_posLevel = t_totalLength + t_posLevel;
                }

                int t_index = GetTheNearRgv(t_posLevel);
                if (t_index == -1)
                    break;

                t_posLevel = _rgvAnimators[t_index].GetThePosLevel().Item1;
                // Example on a loop of 17.28 with distance 3: an idle car at 16 is sent to 19,
                // which is reduced to 1.72.
                t_vec3.y = t_posLevel + t_moveDic;
                if(t_vec3.y > t_totalLength)
                    t_vec3.y -= t_totalLength;

                if (_rgvAnimators[t_index].IsThePathName(""))
                {
                    _rgvAnimators[t_index].SetTheAnimatorTask(t_vec3, "",
                                     _dockObj.GetChild(t_index), t_index,
                                     _rgvSpeed,_moveSpeed);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 获取指定位置的最近前一个RGV
        /// </summary>
        /// <param name="t_targetPos"></param>
        /// <returns></returns>
        private int GetTheNearAheadRgv(float t_targetPos)
        {
            int t_rgvIndex = -1;
            float t_nearPos = t_totalLength + 1;
            float t_posLevel = 0;

            for (int i = 0; i < _rgvNum; i++)
            {
                // Only busy cars, meaning those with a path name, are candidates, and the nearest
                // one strictly ahead of the target is chosen. Example: busy cars at 3 and 9 with
                // target 5 give the car at 9.
                if (!_rgvAnimators[i].IsThePathName(""))
                {
                    t_posLevel = _rgvAnimators[i].GetThePosLevel().Item1;

                    if (t_posLevel > t_targetPos && t_posLevel < t_nearPos)
                    {
                        t_nearPos = t_posLevel;
                        t_rgvIndex = i;
                    }
                }
            }

            // With none ahead, the search wraps and picks the busy car with the lowest position,
            // so target 10 gives the car at 3. -1 means no car is busy.
            if (t_rgvIndex == -1)
            {
                t_targetPos = -1;
                for (int i = 0; i < _rgvNum; i++)
                {
                    if (!_rgvAnimators[i].IsThePathName(""))
                    {
                        t_posLevel = _rgvAnimators[i].GetThePosLevel().Item1;

                        if (t_posLevel > t_targetPos && t_posLevel < t_nearPos)
                        {
                            t_nearPos = t_posLevel;
                            t_rgvIndex = i;
                        }
                    }
                }
            }

            return t_rgvIndex;
        }
    }
}
