/*
 * Simulates a multi-shuttle rack that takes goods off a conveyor path through a goods lift and
 * sends stored goods back out. Inbound goods pass through three steps. `Call_IsCanIntoGoods` gates
 * entry, `Call_IntoGoodsToTheEquipment` tweens the goods onto the lift's station and queues a Take
 * entry, and `PlayMotion_Update` then turns each ready lift slot into an in-warehouse task on
 * `MultiShuttleWarehouseSystem`. Outbound goods are created in `Call_BirthGoodsToAnimatorSystem`
 * as out-warehouse tasks and handed to the next device by `Call_LinerMotion`. State is shared
 * through three things: a map from path name to lift, a map from lift code to a two-slot (A/B)
 * goods model, and an integer flag that stops entry checks and goods acceptance from overlapping.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ECS;
using ECS.DeformationFuncs;
using SyvoZo;
using System.Linq;
using System.Threading;
using UniRx;
using Unity.VisualScripting;
using Random = UnityEngine.Random;

namespace ECS.MotionSimulationFuncs
{
    public class MultiShuttleShelvesMotion : BaseMotion
    {
        /// <summary>
        /// Path name to the lift serving that path, filled lazily by target-position,
        /// handover-position and birth calls, and removed when the path is unbound; lookups by path
        /// name in the entry methods throw if the path was never mapped here.
        /// </summary>
        private Dictionary<string, MultiShuttleGoodsLift> _goodsLifts = new();

        /// <summary>
        /// 储存Key 路径名称 Value:入口ID
        /// </summary>
        private Dictionary<string, uint> _pathStationIDDic = new();

        /// <summary>
        /// Keyed by the lift's `CurModel.RealCode`, so every path sharing one lift shares one A/B
        /// slot pair; an entry is created on first entry check and then reused, with
        /// `IsReady`/`IsDone` reset once both slots are empty again.
        /// </summary>
        private readonly Dictionary<string, GoodsModel> _goodsModelDic = new();

        /// <summary>
        /// 货架形变
        /// </summary>
        private ECS.DeformationFuncs.MultiRgvShelvesDeformation _shelvesDeformation;

        /// <summary>
        /// 货架定义函数
        /// </summary>
        private MultiRgvShelves_DefComponent _shelvesDefComponent;

        /// <summary>
        /// Holds only the most recently started goods tween, so `Call_RemoveTween` can stop at most
        /// that one.
        /// </summary>
        public Tween _goodsMoveTween;

        /// <summary>
        /// 货架系统
        /// </summary>
        public MultiShuttleWarehouseSystem _warehouseSystem;

        /// <summary>
        /// Owns the `_IsExitTotally` subscriptions made in `Call_BindTheMotionPath`.
        /// </summary>
        private CompositeDisposable _disposable = new();
        public MultiShuttleTaskCenterSystem _taskCenterSystem;
        public WarehouseDevModels _warehouseDevModels;

        /// <summary>
        /// 0/1 flag taken with `Interlocked.Exchange`. A call that finds it already 1 does not
        /// wait: the entry check returns false and goods acceptance does nothing.
        /// </summary>
        private int mLock = 0;

        /// <summary>
        /// Runs every update. For each lift slot pair marked ready, it asks the warehouse for an
        /// in-warehouse task, slot A first and then slot B, but only while that goods' path is
        /// playing and the goods has finished its move onto the lift.
        /// </summary>
        private void UpdateTheRunning_Wait()
        {
            //遍历当前条码是否能准备添加更新任务队列
            foreach (var _goodsModel in _goodsModelDic.Values)
            {
                // `IsReady` is set in the tween's completion: right after A for a single station,
                // or only once B exists for a double station, so a double pair is never started
                // half-filled.
                if (_goodsModel.IsReady)
                {
                    //查看货物位A是否存在
                    if (!_goodsModel.IsDone && _goodsModel.GoodsInfoA != null)
                    {
                        //查找对应的路径
                        MotionSimulationSystem.MotionPathInfo t_pathInfoA = _motionPathInfos.Find(
                            info => info._PathName.Value == _goodsModel.GoodsInfoA._PathName);
                        //检测路径是否在执行
                        if (t_pathInfoA._Playing.Value)
                        {
                            // `_isReadyInWarehouse` becomes true when the move tween completes,
                            // and `_isInWarehouse` marks the task as already submitted, so each
                            // goods is submitted at most once.
                            if (_goodsModel.GoodsInfoA._isReadyInWarehouse && !_goodsModel.GoodsInfoA._isInWarehouse)
                            {
                                // Floor -10 and the position side below match the Take entry
                                // queued in `Call_IntoGoodsToTheEquipment`: slot A goes on the
                                // right side of a left lift, or the left side otherwise.
                                Debug.Log("有工位A货物在等待进入货架" + _goodsModel.GoodsInfoA._GoodsObj.name);

                                //添加任务
                                if (_warehouseSystem.AddInWarehouseTask(
                                        _goodsLifts[_goodsModel.GoodsInfoA._PathName],
                                        _goodsModel.GoodsInfoA,
                                        -10,
                                        _goodsModel.GoodsInfoA._PathName,
                                        TaskTypeEnum.入库,
                                        _goodsLifts[_goodsModel.GoodsInfoA._PathName].mIsLeftLift
                                            ? PosType.RightPos
                                            : PosType.LeftPos))
                                {
                                    // Only a task the warehouse accepted registers the path with
                                    // the lift and gives it a back-reference to this motion; a
                                    // refusal leaves the flags unchanged, so the next update
                                    // retries.
                                    _goodsLifts[_goodsModel.GoodsInfoA._PathName].AddMotionInfo(t_pathInfoA);
                                    _goodsLifts[_goodsModel.GoodsInfoA._PathName].mMultiDirGalderexShelvesMotion = this;

                                    // For a single-station pair (B null) submitting A finishes the
                                    // pair; for a double station `IsDone` stays false so B is
                                    // still checked.
                                    _goodsModel.GoodsInfoA._isInWarehouse = true;
                                    //根据是不是双工位进行判断是否是完成了条码的运送
                                    _goodsModel.IsDone = _goodsModel.GoodsInfoB == null;
                                }
                            }
                        }
                    }

                    // B waits until A has been submitted. If A was already released (null), the
                    // comparison with false fails and B is still handled.
                    if (_goodsModel.GoodsInfoA?._isInWarehouse == false) continue;
                    //查看当前是不是双工位
                    if (!_goodsModel.IsDone && _goodsModel.GoodsInfoB != null)
                    {
                        //查找对应的路径
                        MotionSimulationSystem.MotionPathInfo t_pathInfoB =
                            _motionPathInfos.Find(info => info._PathName.Value == _goodsModel.GoodsInfoB._PathName);

                        //检测路径是否在执行
                        if (t_pathInfoB._Playing.Value)
                        {
                            // Same gating as for A, but the side is mirrored: B takes the left
                            // side of a left lift and the right side of a right one.
                            if (_goodsModel.GoodsInfoB._isReadyInWarehouse && !_goodsModel.GoodsInfoB._isInWarehouse)
                            {
                                Debug.Log("有工位B货物在等待进入货架" + _goodsModel.GoodsInfoB._GoodsObj.name);

                                //添加任务
                                if (_warehouseSystem.AddInWarehouseTask(
                                        _goodsLifts[_goodsModel.GoodsInfoB._PathName],
                                        _goodsModel.GoodsInfoB,
                                        -10,
                                        _goodsModel.GoodsInfoB._PathName, TaskTypeEnum.入库,
                                        _goodsLifts[_goodsModel.GoodsInfoB._PathName].mIsLeftLift
                                            ? PosType.LeftPos
                                            : PosType.RightPos))
                                {
                                    // Submitting B always completes the pair, since B exists only
                                    // at a double station.
                                    _goodsLifts[_goodsModel.GoodsInfoB._PathName].AddMotionInfo(t_pathInfoB);
                                    _goodsLifts[_goodsModel.GoodsInfoB._PathName].mMultiDirGalderexShelvesMotion = this;

                                    _goodsModel.GoodsInfoB._isInWarehouse = true;
                                    //根据是不是双工位进行判断是否是完成了条码的运送
                                    _goodsModel.IsDone = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands goods to the device at index 1 of the path. It tries that device's entry check
        /// first, and only if that check passes does it reparent the goods and push them in.
        /// </summary>
        public bool Call_LinerMotion(MotionSimulationSystem.MotionPathInfo t_motionPathInfo, AnimatorSystem.GoodsInfo t_goodsInfo)
        {
            BaseMotion targetMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[1]);
            //查看能否允许设备添加货物
            if (targetMotion.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value,
                    t_goodsInfo._GoodsObj.name))
            {
                // Handed on, the goods leave the rack for the scene's models, as the stacker's do.
                t_goodsInfo._GoodsObj.SetParent(Singleton<PoolsManager>.Instance.modelRootObj, true);
                targetMotion.Call_IntoGoodsToTheEquipment(t_motionPathInfo._PathName.Value, t_goodsInfo);

                return true;
            }
            else
            {
                // A refused handover stops this motion's running flag, and the caller gets false.
                _isRunning = false;
                return false;
            }
        }

        /// <summary>
        /// 查看下一个设备是否能进入到货物
        /// </summary>
        /// <param name="t_motionPathInfo"></param>
        /// <param name="t_goodsInfo"></param>
        /// <returns></returns>
        public bool Call_NextIsCanIntoGoods(MotionSimulationSystem.MotionPathInfo t_motionPathInfo,
            AnimatorSystem.GoodsInfo t_goodsInfo)
        {
            // Same entry check as `Call_LinerMotion`, but with no handover and no change to the
            // running flag.
            BaseMotion targetMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[1]);
            return targetMotion.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value,
                t_goodsInfo._GoodsObj.name);
        }

        /// <summary>
        /// 当物体到达末尾的时候，移除货物信息
        /// </summary>
        /// <param name="motionPathInfo"></param>
        /// <param name="t_goodsInfo"></param>
        public bool Call_RemoveGoodsInfo(MotionSimulationSystem.MotionPathInfo motionPathInfo,
            AnimatorSystem.GoodsInfo t_goodsInfo)
        {
            // Goods are dropped from the tracked list only when they belong to the given path. The
            // result is true either way.
            if (t_goodsInfo._PathName == motionPathInfo._PathName.Value)
            {
                _goodsInfos.Remove(t_goodsInfo);
            }

            return true;
        }

        /// <summary>
        /// 用于释放占用的条码，使能进入下一个条码
        /// </summary>
        /// <param name="goodsInfo"></param>
        public void Call_SetCanInto(AnimatorSystem.GoodsInfo goodsInfo)
        {
            if (goodsInfo == null)
                return;
            //根据提升机的条码取出对应的货物信息
            GoodsModel goodsModel = _goodsModelDic[_goodsLifts[goodsInfo._PathName].CurModel.RealCode];

            if (goodsModel.GoodsInfoA == goodsInfo)
                goodsModel.GoodsInfoA = null;

            if (goodsModel.GoodsInfoB == goodsInfo)
                goodsModel.GoodsInfoB = null;


            // Both slots empty resets the pair, which lets `Call_IsCanIntoGoods` accept a new A.
            if (goodsModel.GoodsInfoA == null && goodsModel.GoodsInfoB == null)
            {
                goodsModel.IsReady = false;
                goodsModel.IsDone = false;
            }
        }

        public void Call_RemoveTween()
        {
            if (_goodsMoveTween != null)
            {
                // Kill without completing, so the completion callback never runs and no Take entry
                // is queued for goods still in flight.
                _goodsMoveTween.Kill(false);
                _goodsMoveTween = null;
            }
        }

        #region 继承的方法(固定)

        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            // Fetches the rack definition and deformation for the owning entity, then gets the
            // warehouse system on the owner's model or adds one if it is missing.
            _shelvesDefComponent = Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(_transformC.Owner);
            _shelvesDeformation =
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(
                    _transformC.Owner);
            _warehouseSystem = _transformC.Owner.ModelTrans.TryGetComponent<MultiShuttleWarehouseSystem>(
                out _warehouseSystem)
                ? _warehouseSystem
                : _transformC.Owner.ModelTrans.transform.AddComponent<MultiShuttleWarehouseSystem>();
        }

        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();

            //初始化一个错开的网格，初始化网格的指定位置为空货架，并且销毁多余的网格子物体
            _warehouseSystem.InitGridInfo(false, this);
        }

        /// <summary>
        /// The base update is not called here; each frame only drives the wait loop that submits
        /// in-warehouse tasks.
        /// </summary>
        public override void PlayMotion_Update()
        {
            //更新工作模式
            UpdateTheRunning_Wait();
        }

        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
        }

        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_BindTheMotionPath(t_motionInfo);
            // Binding a path resets the warehouse's call counter before the exit subscription is
            // set up.
            _warehouseSystem.callNum = 0;

            // Forcing the flag to false before subscribing keeps the cleanup below from running at
            // bind time, even if the first value is delivered immediately.
            t_motionInfo._IsExitTotally.Value = false;

            t_motionInfo._IsExitTotally.Subscribe(value =>
            {
                if (value)
                {
                    // When the path exits fully, goods and shuttle counts are refreshed and every
                    // task the lift holds for this path is dropped.
                    _warehouseSystem.Call_UpdateTheNumOfGoods(true, true);
                    _warehouseSystem.StartUpdateNumOfCarsCoroutine();
                    if (_goodsLifts.ContainsKey(t_motionInfo._PathName.Value))
                        _goodsLifts[t_motionInfo._PathName.Value]
                            .ClearTasksTotally(t_motionInfo._PathName.Value);
                }
            }).AddTo(_disposable);
        }

        /// <summary>
        /// Unbinding clears this path's goods out of both A/B pair maps, this motion's and the
        /// warehouse system's. It then removes the lift's tasks and the task-center entries for the
        /// lift, and finally forgets the path-to-lift mapping.
        /// </summary>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_RemoveTheMotionPath(t_motionInfo);
            //清理货物信息
            if (_goodsLifts.TryGetValue(t_motionInfo._PathName.Value, out var removedLift) &&
                _goodsModelDic.TryGetValue(removedLift.CurModel.RealCode,
                    out var goodsModel))
            {
                // Only slots whose goods came from this path are cleared; the other slot of a
                // shared lift stays.
                if (goodsModel.GoodsInfoA != null)
                    if (goodsModel.GoodsInfoA._PathName == t_motionInfo._PathName.Value)
                    {
                        goodsModel.GoodsInfoA = null;
                    }

                if (goodsModel.GoodsInfoB != null)
                    if (goodsModel.GoodsInfoB._PathName == t_motionInfo._PathName.Value)
                    {
                        goodsModel.GoodsInfoB = null;
                    }

                if (goodsModel.GoodsInfoA == null && goodsModel.GoodsInfoB == null)
                {
                    goodsModel.IsReady = false;
                    goodsModel.IsDone = false;
                }
            }

            // The same clearing for the warehouse system's own pair map, found through the lift's
            // code.
            if (removedLift != null && _warehouseSystem._goodsModelDic.TryGetValue(removedLift.CurModel.RealCode,
                    out var warehouseGoodsModel))
            {
                if (warehouseGoodsModel.GoodsInfoA != null)
                    if (warehouseGoodsModel.GoodsInfoA._PathName == t_motionInfo._PathName.Value)
                    {
                        warehouseGoodsModel.GoodsInfoA = null;
                    }

                if (warehouseGoodsModel.GoodsInfoB != null)
                    if (warehouseGoodsModel.GoodsInfoB._PathName == t_motionInfo._PathName.Value)
                    {
                        warehouseGoodsModel.GoodsInfoB = null;
                    }

                if (warehouseGoodsModel.GoodsInfoA == null && warehouseGoodsModel.GoodsInfoB == null)
                {
                    warehouseGoodsModel.IsReady = false;
                    warehouseGoodsModel.IsDone = false;
                }
            }


            //清理相对应的数据
            if (_goodsLifts.ContainsKey(t_motionInfo._PathName.Value))
            {
                //清理任务
                _goodsLifts[t_motionInfo._PathName.Value]
                    .ClearTasks(t_motionInfo._PathName.Value);
                // The task center is looked up on the owner's model only when first needed.
                if (_taskCenterSystem is null)
                {
                    _transformC.Owner.ModelTrans.TryGetComponent<MultiShuttleTaskCenterSystem>(out _taskCenterSystem);
                }

                // This must run before the mapping is removed, because the lift's code is read
                // through `_goodsLifts`.
                _taskCenterSystem.RemoveTaskByHoistDevRealCode(
                    _goodsLifts[t_motionInfo._PathName.Value].CurModel.RealCode,
                    t_motionInfo);
                _goodsLifts.Remove(t_motionInfo._PathName.Value);
            }

            // Any goods still tweening onto the lift are stopped without being queued.
            Call_RemoveTween();
        }

        /// <summary>
        /// 告诉这个设备将货物进入设备
        /// </summary>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // Accepts goods onto the lift's station. It fills slot A, or slot B when the pair is
            // double, then moves the goods to the lift's animated root. When the move finishes, it
            // queues a Take entry and marks the pair ready. If the flag is already held, the goods
            // are not accepted at all.
            var count = 0;
            if (Interlocked.Exchange(ref mLock, 1) == count)
            {
                t_goods._isReadyInWarehouse = false;
                // Requires `Call_IsCanIntoGoods` to have created the pair for this lift's code,
                // and the path to be mapped to a lift and a station.
                var goodsModel = _goodsModelDic[_goodsLifts[t_pathName].CurModel.RealCode];
                //双工位的判断
                if (goodsModel.GoodsInfoA == null)
                {
                    goodsModel.GoodsInfoA = t_goods;
                    goodsModel.GoodsInfoA._PathName = t_pathName;
                    goodsModel.GoodsInfoA._stationID = _pathStationIDDic[t_pathName];

                    //A进入后随机决定是否启动双工位
                    goodsModel.IsDoubleStation = Random.Range(0, 2) == 0;
                }
                else if (goodsModel.IsDoubleStation)
                {
                    goodsModel.GoodsInfoB = t_goods;
                    goodsModel.GoodsInfoB._PathName = t_pathName;
                    goodsModel.GoodsInfoB._stationID = _pathStationIDDic[t_pathName];
                }

                // Repeated outside the branches so that path and station are also set when neither
                // slot is taken, that is, when A is full and the pair is single.
                t_goods._PathName = t_pathName;
                t_goods._stationID = _pathStationIDDic[t_pathName];

                base.Call_IntoGoodsToTheEquipment(t_pathName, t_goods);

                //ZMK提升机给亲生提升机添加父级
                if (t_goods._GoodsObj.transform.parent != _goodsLifts[t_pathName].mAnimTrans)
                {
                    t_goods._GoodsObj.transform.parent = _goodsLifts[t_pathName].mAnimTrans;
                }


                //ZMK提升机的参数
                float t_localPosX = Mathf.Abs(t_goods._GoodsObj.transform.localPosition.x) > 0.5f
                    ? 0
                    : t_goods._GoodsObj.transform.localPosition.x;


                //计算出这个Local的坐标 目标位置的世界坐标
                Vector3 targetPos = _goodsLifts[t_pathName].mAnimTrans.TransformPoint(
                    new Vector3(t_localPosX, t_goods._GoodsObj.transform.localPosition.y,
                        t_goods._GoodsObj.transform.localPosition.z));
                // The world target is computed while the goods are still under the lift; they are
                // then moved under the warehouse goods root, keeping their world position, before
                // the tween starts.
                t_goods._GoodsObj.transform.SetParent(_warehouseSystem._goodsRoot);


                // `SetSpeedBased` makes 0.8 a speed in units per second, so the travel time grows
                // with distance.
                _goodsMoveTween = t_goods._GoodsObj.transform.DOMove(targetPos, 0.8f, false).SetSpeedBased().OnComplete(
                    () =>
                    {
                        //通过攀爬机构将物体送入货架系统中
                        Pallet pallet = t_goods._GoodsObj.GetComponent<Pallet>();
                        //如果没有托盘就添加托盘
                        if (pallet == null)
                        {
                            pallet = t_goods._GoodsObj.AddComponent<Pallet>();
                        }

                        // Each arrival renames the pallet with a fresh random code, and the Take
                        // entry refers to the pallet by this code.
                        pallet.name = SyvoZo.MathUtil.GetRandomCode();

                        //双工位无法放入货物
                        bool isCanInto = goodsModel.IsDoubleStation
                            ? goodsModel.GoodsInfoB != null
                            : !goodsModel.IsDoubleStation;

                        MultiShuttleGoodsLift liftingEquipment = _goodsLifts[t_pathName];


                        // A Take entry with B unset uses the A side (right of a left lift, left
                        // otherwise), and with B set it uses the opposite side, matching the sides
                        // used in `UpdateTheRunning_Wait`.
                        liftingEquipment.AddTakeOrPutModel(new TakeOrPutModel()
                        {
                            type = TakeOrPutType.Take,
                            pallet = pallet,
                            palletCode = pallet.name,
                            posType = !liftingEquipment.mIsLeftLift
                                ? goodsModel.GoodsInfoB is null ? PosType.LeftPos : PosType.RightPos
                                : goodsModel.GoodsInfoB is null
                                    ? PosType.RightPos
                                    : PosType.LeftPos,
                            floor = -10,
                            inOrOut = TaskTypeEnum.入库,
                            pathName = t_pathName,
                            carModel = liftingEquipment.CurModel,
                            stationID = _pathStationIDDic[t_pathName],
                            goodsInfo = t_goods
                        });
                        t_goods._isReadyInWarehouse = true;
                        goodsModel.IsReady = isCanInto;
                    }).SetAutoKill(true);
                // The flag is released once the tween is scheduled, not when it completes.
                Interlocked.Exchange(ref mLock, 0);
            }
        }

        /// <summary>
        /// 查看该设备是否可以允许存在已知路径的指定名字的货物。
        /// </summary>
        /// <param name="t_targetPos"></param>
        /// <param name="t_pathName"></param>
        /// <param name="t_goodsName"></param>
        /// <returns></returns>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            var count = 0;
            // The checks run in this order: free storage, a lift mapped to the path, a Put entry
            // queued on the lift, the lift being at the station, a free level, and then free A/B
            // slots. Every early refusal releases the flag before returning.
            if (Interlocked.Exchange(ref mLock, 1) == count)
            {
                //判断是不是还有货架可以入库
                if (_warehouseSystem.mStorageDic.Values.Select(x => x[0]).Count(x => x.Count > 0) <= 0)
                {
                    Interlocked.Exchange(ref mLock,0);
                    return false;
                }

                //判断提升机信号
                _goodsLifts.TryGetValue(t_pathName, out var curGoodsLift);
                if (curGoodsLift is null)
                {
                    Interlocked.Exchange(ref mLock,0);
                    return false;
                }

                // The Put entry is queued before the station and slot checks, so it is added even
                // when the checks that follow refuse entry.
                curGoodsLift.AddTakeOrPutModel(new TakeOrPutModel()
                {
                    type = TakeOrPutType.Put,
                    floor = -10,
                    pathName = t_pathName,
                    carModel = curGoodsLift.CurModel,
                    stationID = _pathStationIDDic[t_pathName]
                });

                //是否上下检测到物体
                if (!curGoodsLift.isLiftOnStationPos)
                {
                    Interlocked.Exchange(ref mLock, 0);
                    return false;
                }

                //启动下一个货到这里
                if (_warehouseSystem.GetLevelRandom(curGoodsLift).Count <= 0)
                {
                    Interlocked.Exchange(ref mLock, 0);
                    return false;
                }

                // The first entry check for a lift creates its A/B pair.
                if (!_goodsModelDic.TryGetValue(curGoodsLift.CurModel.RealCode, out var goodsModel))
                {
                    _goodsModelDic.Add(curGoodsLift.CurModel.RealCode, new GoodsModel());
                    goodsModel = _goodsModelDic[curGoodsLift.CurModel.RealCode];
                }

                //双工位需要两个空位
                if (goodsModel.GoodsInfoA != null && !goodsModel.IsDoubleStation)
                {
                    Interlocked.Exchange(ref mLock, 0);
                    return false;
                }
                else if (goodsModel.GoodsInfoB != null)
                {
                    Interlocked.Exchange(ref mLock, 0);
                    return false;
                }

                Interlocked.Exchange(ref mLock, 0);
                // Passes only if the newest entry on the lift's take/put list is for this path's
                // station.
                return _pathStationIDDic[t_pathName] == curGoodsLift.mTakeOrPutList.Last().stationID;
            }

            return false;
        }

        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo,
            int t_indexInPath)
        {
            Vector3 _targetPos = Vector3.zero;
            // At the last entity on the path, goods head for this rack's interface root.
            if (t_indexInPath == t_motionInfo._PathEntityIDs.Count - 1)
            {
                _targetPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
            }
            else
            {
                //获取下一个设备的目标位置
                uint t_nextEntityID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
                // Otherwise it asks the next device for its handover point, and the lift nearest
                // that device becomes the lift for this path.
                _targetPos = _animatorSystem.Call_GetTheTargetMotion(t_nextEntityID)
                    .Call_GetTheHandoverPosOfGoods(_adsorptionInfo, t_motionInfo);

                //提升机添加工位点
                MultiShuttleGoodsLift liftingEquipment = GetTheLiftingEquipment(t_nextEntityID);
                if (liftingEquipment == null)
                    return _targetPos;

                //添加字典关联，用于查看设备投递信息
                _goodsLifts ??= new Dictionary<string, MultiShuttleGoodsLift>();

                if (_goodsLifts.ContainsKey(t_motionInfo._PathName.Value))
                {
                    _goodsLifts[t_motionInfo._PathName.Value] = liftingEquipment;
                }
                else
                {
                    _goodsLifts.Add(t_motionInfo._PathName.Value, liftingEquipment);
                }
            }

            return _targetPos;
        }

        /// <summary>
        /// 获取对象有货物时候的交互点的坐标
        /// </summary>
        /// <param name="t_lastEntity"></param>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(
            AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            //添加关联值 作为判断知道当前提升机对应的路径名称，用于执行投递结束的条码任务
            var t_liftingEquipment = GetTheLiftingEquipment(t_lastEntity._AdsorptionComponent.Owner.ID);
            // With no lift found, goods are handed over at the rack model's own position.
            if (t_liftingEquipment == null)
                return _transformC.GetTheModelsPos();
            // An inbound handover clears the lift's outbound mark.
            t_liftingEquipment.isOutWarehouse = false;

            //添加字典关联，用于查看设备投递信息
            _goodsLifts ??= new Dictionary<string, MultiShuttleGoodsLift>();

            if (_goodsLifts.ContainsKey(t_motionInfo._PathName.Value))
            {
                _goodsLifts[t_motionInfo._PathName.Value] = t_liftingEquipment;
            }
            else
            {
                _goodsLifts.Add(t_motionInfo._PathName.Value, t_liftingEquipment);
            }

            Transform _interfaceTrans = t_lastEntity._AdsorptionComponent.Owner.ModelTrans;
            var t_targetPos = _transformC.GetTheModelsPos();
            uint t_stationID = t_lastEntity._AdsorptionComponent.Owner.ID;

            //找到与其最近的接口
            var distance = 0f;
            var index = 0;

            // Picks the interface child nearest the previous device's model; the zero start value
            // makes child 0 the first candidate.
            for (int i = 0; i < _adsorptionInfo._AdsorptionComponent.InterfaceRoot.childCount; i++)
            {
                var t_distance =
                    Vector3.Distance(
                        _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position,
                        t_lastEntity._AdsorptionComponent.Owner.ModelTrans
                            .position);
                if (distance == 0 || t_distance < distance)
                {
                    distance = t_distance;
                    index = i;
                }
            }

            // The offset is applied in the interface root's local space: 0.4 back along its z axis
            // from the chosen child.
            t_targetPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.TransformPoint(
                _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(index).localPosition -
                new Vector3(0, 0, 0.4f));

            // Height is taken from the previous device's child transform with that name, not from
            // the rack's interface.
            t_targetPos.y = _interfaceTrans.FindComponent_BFS<Transform>("接口").position.y;

            //告诉ZMK对应的层数 1.用与判断托盘的Y轴 2. 计算出提取货架位置信息
            t_liftingEquipment.AddStationPos(t_stationID, t_targetPos.y);
            _pathStationIDDic.TryAdd(t_motionInfo._PathName.Value, t_stationID);

            return t_targetPos;
        }


        /// <summary>
        /// 根据路径出生货物动画信息至模拟系统中
        /// </summary>
        /// <param name="t_MotionPath"></param>
        /// <returns></returns>
        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {

            // Creates outbound goods for the given path, but only while it is playing and this
            // rack is its first entity. Whether the out-warehouse task is accepted or not, the
            // result is true.
            foreach (var t_motionPathInfo in _motionPathInfos)
            {
                if (t_motionPathInfo._PathName.Value == t_MotionPath._PathName.Value && t_motionPathInfo._Playing.Value &&
                    t_motionPathInfo._PathEntityIDs[0] == _EntityID)
                {
                    //添加字典关联，用于查看设备投递信息
                    if (!_goodsLifts.TryGetValue(t_motionPathInfo._PathName.Value, out var liftingEquipment))
                    {
                        // A path with no nearby lift is skipped.
                        liftingEquipment = GetTheLiftingEquipment(t_motionPathInfo._PathEntityIDs[1]);
                        if (liftingEquipment == null)
                            continue;
                        _goodsLifts.Add(t_motionPathInfo._PathName.Value, liftingEquipment);
                    }


                    var t_goods = new AnimatorSystem.GoodsInfo()
                    {
                        _goodsDir = 1,
                    };

                    _pathStationIDDic.TryAdd(t_motionPathInfo._PathName.Value, t_motionPathInfo._PathEntityIDs[1]);
                    // Path sizes are scaled by 0.01 and reordered z, x, y: a size of (120, 100,
                    // 150) gives {1.5, 1.2, 1.0}.
                    t_goods._size = new float[]
                    {
                        t_motionPathInfo._GoodsSize.Value.z * 0.01f,
                        t_motionPathInfo._GoodsSize.Value.x * 0.01f,
                        t_motionPathInfo._GoodsSize.Value.y * 0.01f
                    };
                    t_goods._PathName = t_motionPathInfo._PathName.Value;
                    // The station is the second entity on the path, the device that receives the
                    // goods.
                    t_goods._stationID = t_motionPathInfo._PathEntityIDs[1];


                    //更新当前货架系统的路径点
                    _warehouseSystem._curMotionPathInfo = t_motionPathInfo;


                    if (_warehouseSystem.AddOutWarehouseTask(liftingEquipment, 0, TaskTypeEnum.出库, t_goods,
                            t_motionPathInfo))
                    {
                        // Only an accepted task binds the path to the lift and marks the lift as
                        // outbound.
                        liftingEquipment.AddMotionInfo(t_motionPathInfo);
                        liftingEquipment.mMultiDirGalderexShelvesMotion = this;
                        liftingEquipment.isOutWarehouse = true;
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// 获取相对应的提升设备
        /// </summary>
        public MultiShuttleGoodsLift GetTheLiftingEquipment(uint t_linkEquipmentID)
        {
            // The device registry is looked up on the owner's model only when first needed.
            if (_warehouseDevModels is null)
            {
                _transformC.Owner.ModelTrans.TryGetComponent<WarehouseDevModels>(out _warehouseDevModels);
            }

            _animatorSystem.Entities.TryGetValue(t_linkEquipmentID, out var animatorC);
            // The linked ID must belong to an animator entity; if it does not, there is no lift.
            if (animatorC == null) return null;
            var liftingEquipments = _warehouseDevModels.GetDevsByName("货物提升机");
            if (liftingEquipments.Count == 0)
            {
                // With no lift models registered, goods counts are still refreshed before
                // returning null.
                _warehouseSystem.Call_UpdateTheNumOfGoods(true, false); //刷新数量
                return null;
            }

            var distance = 0f;
            var index = 0;
            // Same nearest search as for interfaces: lift 0 is the first candidate, and any nearer
            // lift replaces it.
            for (int i = 0; i < liftingEquipments.Count; i++)
            {
                var t_distance = Vector3.Distance(liftingEquipments[i].Obj.transform.position,
                    animatorC.Owner.ModelTrans.position);
                if (distance == 0 || t_distance < distance)
                {
                    distance = t_distance;
                    index = i;
                }
            }

            var t_liftingEquipment = liftingEquipments[index].Obj.GetComponent<MultiShuttleGoodsLift>();

            // The interface and rack transforms are set only when the linked device also has an
            // interaction entity.
            if (_interactionsSystem.Entities.TryGetValue(t_linkEquipmentID, out var interactionC))
            {
                t_liftingEquipment.mInterfaceTrans = interactionC.Owner.ModelTrans;

                t_liftingEquipment.mGALDEREXTrans = _transformC.Owner.ModelTrans;
            }

            // Needs a child with that name somewhere under the linked device's model for the
            // station height.
            t_liftingEquipment.AddStationPos(t_linkEquipmentID,
                animatorC.Owner.ModelTrans.FindComponent_BFS<Transform>("接口").position.y);
            return t_liftingEquipment;
        }

        #endregion
    }
}
