/*
 * Simulates a rack that passes goods to and from hoist devices on each motion path it belongs to.
 * Inbound goods arriving through Call_IntoGoodsToTheEquipment take a single per-path slot and are
 * tweened onto the hoist's animation transform. Once the tween finishes they are flagged ready,
 * and PlayMotion_Update polls those slots and submits an inbound task to the GALDEREXSystem found
 * or added on the model. Outbound flow starts in Call_BirthGoodsToAnimatorSystem, which builds a
 * placeholder goods record and requests an outbound task. GetTheLiftingEquipment resolves a hoist
 * from the name of the interface child linked to an entity, and feeds the per-path hoist map that
 * inbound handling indexes directly.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UniRx;
using System;
using SyvoZo;
using Unity.VisualScripting;



namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// Per-path state lives in two dictionaries keyed by path name. OnInitializedMotion must run
    /// before the members that use _galderexSystem, because it is the one that sets that field.
    /// </summary>
    public class MultiDirGALDEREXShelvesMotion : BaseMotion
    {
        /// <summary>
        /// RGV货架库自身的定义
        /// </summary>
        private VariableRgvShelves_DefComponent _rgvShelvesDefComponent;
        /// <summary>
        /// 可变大小RGV货架结构形变
        /// </summary>
        private DeformationFuncs.VariableRgvShelvesDeformation _shelvesDeformation;
        /// <summary>
        /// Hoist serving each path, keyed by path name; entries are added or replaced by
        /// Call_GetTheTargetPos, Call_GetTheHandoverPosOfGoods and Call_BirthGoodsToAnimatorSystem,
        /// and dropped in Call_RemoveTheMotionPath.
        /// </summary>
        private Dictionary<string, GALDEREXGoodsHoist> _galderexGoodsHoists = new Dictionary<string, GALDEREXGoodsHoist>();
        /// <summary>
        /// One goods slot per path name; a null value or a missing key means the path can accept
        /// new goods (see Call_IsCanIntoGoods).
        /// </summary>
        private Dictionary<string, AnimatorSystem.GoodsInfo> _pathGoodsInfoDic = new Dictionary<string, AnimatorSystem.GoodsInfo>();
        /// <summary>
        /// Holds the _IsExitTotally subscriptions made in Call_BindTheMotionPath.
        /// </summary>
        private CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// 搬运货物的移动动画
        /// </summary>
        public Tween _goodsMoveTween;
        /// <summary>
        /// Taken from the owner's model in OnInitializedMotion, or added there when the model has
        /// none.
        /// </summary>
        public GALDEREXSystem _galderexSystem;
        /// <summary>
        /// Fetched from the owner's model on first use in Call_RemoveTheMotionPath when still null.
        /// </summary>
        public TaskCenterSystem _taskCenterSystem;
        /// <summary>
        /// Fetched from the owner's model on first use in GetTheLiftingEquipment when still null.
        /// </summary>
        public WarehouseDevModels _warehouseDevModels;
        /// <summary>
        /// 岔路的货物入库完成后，查询是否还可以入库
        /// </summary>
        private void UpdateTheRunning_Wait()
        {
            // Nothing is waiting, so the per-frame scan ends at once.
            if (_pathGoodsInfoDic.Count == 0)
            {
                return;
            }
            foreach (var _pathGoodsInfo in _pathGoodsInfoDic.Values)
            {
                // A null slot is a free path, so there is nothing to submit.
                if (_pathGoodsInfo == null) continue;
                {
                    // Only goods whose path is currently playing are submitted; goods on a stopped
                    // path wait in their slot.
                    var info = _motionPathInfos.Find(info => info._PathName.Value == _pathGoodsInfo._PathName);

                    if(info!=null && info._Playing.Value)
                    {
                        // Ready is set when the move tween completes; the in-warehouse flag set
                        // below keeps the same goods from being submitted again on later frames.
                        // If the task is refused, the goods stay ready and are retried on the next
                        // update.
                        if (_pathGoodsInfo._isReadyInWarehouse && !_pathGoodsInfo._isInWarehouse)
                        {
                            Debug.Log("有货物在等待进入货架"+_pathGoodsInfo._GoodsObj.name);
                            // The per-path hoist must already exist in _galderexGoodsHoists. The
                            // indexer throws if Call_GetTheTargetPos or
                            // Call_GetTheHandoverPosOfGoods never registered one for this path.
                            if(_galderexSystem.AddInWarehouseTask(_galderexGoodsHoists[_pathGoodsInfo._PathName], _pathGoodsInfo, 0, _pathGoodsInfo._PathName, TaskTypeEnum.入库))
                            {
                                // The hoist gets the path, a back-reference to this motion and the
                                // goods only after the task is accepted.
                                _galderexGoodsHoists[_pathGoodsInfo._PathName].AddMotionInfo(info);
                                _galderexGoodsHoists[_pathGoodsInfo._PathName].mMultiDirGalderexShelvesMotion = this;
                                _galderexGoodsHoists[_pathGoodsInfo._PathName].mInWarehouseGoodsInfo = _pathGoodsInfo;
                                _pathGoodsInfo._isInWarehouse = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 提升机及sc和提升机交互(呼叫移动物体到指定机构)
        /// </summary>
        /// <param name="t_motionPathInfo"></param>
        /// <param name="t_goodsInfo"></param>
        /// <returns></returns>
        public bool Call_LinerMotion(MotionSimulationSystem.MotionPathInfo t_motionPathInfo, AnimatorSystem.GoodsInfo t_goodsInfo)
        {
            //进行一次碰撞检测
            var linkM = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[1]);
            // The next entity on the path (index 1) decides whether it can take the goods at their
            // current world position.
            var IsCanIntoGoods = linkM.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value, t_goodsInfo._GoodsObj.name);
            if (IsCanIntoGoods)
            {
                // Handed on, the goods leave the rack for the scene's models, as the stacker's do.
                t_goodsInfo._GoodsObj.SetParent(Singleton<PoolsManager>.Instance.modelRootObj, true);
                // The receiving motion now owns the goods and records them in its own slot for
                // this path.
                linkM.Call_IntoGoodsToTheEquipment(t_motionPathInfo._PathName.Value, t_goodsInfo);
                return true;
            }
            else
            {
                // A refusal stops this motion's running flag and leaves the goods where they are.
                _isRunning = false;
                return false;
            }
        }
        /// <summary>
        /// 射线检测，下一个能否进入货物
        /// </summary>
        /// <param name="t_motionPathInfo"></param>
        /// <param name="t_goodsInfo"></param>
        /// <returns></returns>
        public bool Call_NextIsCanIntoGoods(MotionSimulationSystem.MotionPathInfo t_motionPathInfo, AnimatorSystem.GoodsInfo t_goodsInfo)
        {
            // Same check as in Call_LinerMotion, but without handing the goods over or touching
            // the running flag.
            var linkM = _animatorSystem.Call_GetTheTargetMotion(t_motionPathInfo._PathEntityIDs[1]);
            return linkM.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_motionPathInfo._PathName.Value, t_goodsInfo._GoodsObj.name);
        }
        /// <summary>
        /// 解除对该货物的引用
        /// </summary>
        /// <param name="t_goodsInfo"></param>
        public bool Call_RemoveGoodsInfo(MotionSimulationSystem.MotionPathInfo motionPathInfo, AnimatorSystem.GoodsInfo t_goodsInfo)
        {
            // Goods belonging to another path are left alone; the method reports true either way.
            if (t_goodsInfo._PathName == motionPathInfo._PathName.Value)
            {
                _goodsInfos.Remove(t_goodsInfo);
            }
            return true;
        }
        /// <summary>
        /// 能否传入货物，用于碰撞检测
        /// </summary>
        /// <param name="goodsInfo"></param>
        public void Call_SetCanInto(AnimatorSystem.GoodsInfo goodsInfo)
        {
            if (goodsInfo == null)
                return;
            AnimatorSystem.GoodsInfo goodsInfo1;
            // The slot is cleared only when it still holds the same game object, so a newer goods
            // on that path is not released by a stale call.
            if (_pathGoodsInfoDic.TryGetValue(goodsInfo._PathName, out goodsInfo1) && goodsInfo1 != null && goodsInfo._GoodsObj == goodsInfo1._GoodsObj)
            {
                // The key is kept with a null value, which Call_IsCanIntoGoods treats as free.
                _pathGoodsInfoDic[goodsInfo._PathName] = null;
            }
        }
        public void Call_RemoveTween()
        {
            if (_goodsMoveTween != null)
            {
                // Killing without completing means the OnComplete in Call_IntoGoodsToTheEquipment
                // does not run, so the goods are not flagged ready.
                _goodsMoveTween.Kill(false);
                _goodsMoveTween = null;
            }
        }

        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            // Looks up this rack's definition component and its deformation function from the
            // owning entity.
            _rgvShelvesDefComponent = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(this._transformC.Owner);
            _shelvesDeformation = Coordinator.Instance.GetSystem<ECS.DeformationSystem>().GetDeformationFunction
                    <ECS.DeformationFuncs.VariableRgvShelvesDeformation>(_transformC.Owner);
            // Reuses a GALDEREXSystem already on the model so every motion on the same model
            // shares one instance.
            if(!_transformC.Owner.ModelTrans.TryGetComponent<GALDEREXSystem>(out _galderexSystem))
            {
                _galderexSystem = _transformC.Owner.ModelTrans.transform.AddComponent<GALDEREXSystem>();
            }
        }
        /// <summary>
        /// 初始化堆垛机参数
        /// </summary>
        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Passes this motion to the system while setting up the grid.
            _galderexSystem.InitGridInfo(false, this);
        }
        public override void PlayMotion_Update()
        {
            // Each frame only polls the waiting inbound goods.
            UpdateTheRunning_Wait();
        }
        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
        }

        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_BindTheMotionPath(t_motionInfo);
            // Binding a path resets the system's call counter to zero.
            _galderexSystem.callNum = 0;
            // Forcing the flag to false before subscribing means the handler acts only when the
            // path later reports true, at which point the goods count and car count updates are
            // started.
            t_motionInfo._IsExitTotally.Value = false;
            t_motionInfo._IsExitTotally.Subscribe(value =>
            {
                if (value)
                {
                    _galderexSystem.Call_UpdateTheNumOfGoods(true, true);
                    _galderexSystem.StartUpdateNumOfCarsCoroutine();
                }
            }).AddTo(_disposable);
        }

        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            base.Call_RemoveTheMotionPath(t_motionInfo);
            // Any tween still moving the goods on this path is stopped before the slot is freed.
            if (_pathGoodsInfoDic.TryGetValue(t_motionInfo._PathName.Value, out var removedGoods) && removedGoods != null)
                removedGoods._GoodsObj.transform.DOKill();
            // The indexer adds the key if it is absent, so the path ends up free either way.
            _pathGoodsInfoDic[t_motionInfo._PathName.Value] = null;
            if(_galderexGoodsHoists.ContainsKey(t_motionInfo._PathName.Value))
            {
                // Queued hoist tasks and the task centre entries for this hoist and path are
                // cleared before the mapping is dropped.
                _galderexGoodsHoists[t_motionInfo._PathName.Value].ClearTasks();
                //防止任务叠加不生成
                if (_taskCenterSystem == null)
                {
                    _transformC.Owner.ModelTrans.TryGetComponent(out _taskCenterSystem);
                }
                _taskCenterSystem.RemoveTaskByHoistDevRealCode(_galderexGoodsHoists[t_motionInfo._PathName.Value].CurModel.RealCode,t_motionInfo);
                _galderexGoodsHoists.Remove(t_motionInfo._PathName.Value);
            }
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // First goods on a path create an empty slot.
            if(!_pathGoodsInfoDic.TryGetValue(t_pathName, out var goodsInfo))
            {
                _pathGoodsInfoDic.Add(t_pathName, null);
            }
            // The path already holds goods, so these are ignored; callers are expected to have
            // asked Call_IsCanIntoGoods first.
            if (_pathGoodsInfoDic[t_pathName] != null)
                return;
            _pathGoodsInfoDic[t_pathName] = t_goods;
            // Not ready until the move tween finishes, so UpdateTheRunning_Wait leaves them alone
            // meanwhile.
            _pathGoodsInfoDic[t_pathName]._isReadyInWarehouse = false;
            // Stamping the path name lets Call_SetCanInto and UpdateTheRunning_Wait find this slot
            // later.
            t_goods._PathName = t_pathName;
            base.Call_IntoGoodsToTheEquipment(t_pathName, t_goods);
            //区分货物出库入库状态
            //isOutOfTheWarehouse=true表示出库,出库的入库接口是move的根节点AnimTrans，统一换成父节点
            //这里给入库接在最前方DateSC的节点的父节点上
            if (t_goods._GoodsObj.transform.parent != _galderexGoodsHoists[t_pathName].mAnimTrans)
            {
                t_goods._GoodsObj.transform.parent = _galderexGoodsHoists[t_pathName].mAnimTrans;
            }
            //因Y是接口问题，Z是深度问题
            var quoV = new Vector3(0, t_goods._GoodsObj.transform.localPosition.y, t_goods._GoodsObj.transform.localPosition.z);
            var quoPos = _galderexGoodsHoists[t_pathName].mAnimTrans.TransformPoint(quoV);
            // SetParent keeps the world position, so the tween starts from where the goods
            // currently are.
            t_goods._GoodsObj.transform.SetParent(_galderexSystem._goodsRoot);
            // With SetSpeedBased, 0.8 is a speed in units per second rather than a duration. Only
            // the latest tween is kept in this field, so a later path's goods replace it.
            _goodsMoveTween = t_goods._GoodsObj.transform.DOMove(quoPos, 0.8f).SetSpeedBased().OnComplete(() =>
            {
                //把入库那个任务留到完成时（弹出机输送货物到提升机）提升机再驱动到指定机构
                _pathGoodsInfoDic[t_pathName] = t_goods;
                // Marks the goods ready so the next update submits their inbound task.
                _pathGoodsInfoDic[t_pathName]._isReadyInWarehouse = true;
                // Ensures a Pallet component exists; setting a component's name renames its game
                // object, so the goods object gets the code from MathUtil.GetRandomCode.
                var pallet = t_goods._GoodsObj.GetComponent<Pallet>();
                if (pallet == null)
                {
                    pallet = t_goods._GoodsObj.AddComponent<Pallet>();
                }
                pallet.name = MathUtil.GetRandomCode(10, "sln");
            }).SetAutoKill();
        }
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // One goods per path: an unknown path or a null slot accepts, an occupied slot
            // refuses.
            if (!_pathGoodsInfoDic.TryGetValue(t_pathName, out var goodsInfo))
            {
                return true;
            }
            if (goodsInfo == null)
                return true;
            return false;
        }
        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            //区分进货出货节点
            //出库
            Vector3 vector3 = Vector3.zero;
            // The last entity on the path is the exit, so goods go to this rack's interface root.
            if (t_indexInPath == t_motionInfo._PathEntityIDs.Count - 1)
            {
                vector3 = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
                return vector3;
            }
            //入库
            var nextId = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
            // Otherwise the next entity supplies the handover point; the hoist lookup that follows
            // only updates the path's hoist mapping and does not change the returned position.
            vector3 = _animatorSystem.Call_GetTheTargetMotion(nextId).Call_GetTheHandoverPosOfGoods(_adsorptionInfo, t_motionInfo);

            var targetGALDEREX = GetTheLiftingEquipment(nextId);
            // When the next entity is not a hoist, the position is returned without registering
            // anything.
            if (targetGALDEREX == null)
                return vector3;

            if (_galderexGoodsHoists == null)
            {
                _galderexGoodsHoists = new Dictionary<string, GALDEREXGoodsHoist>();
            }
            // Replace or add, so the most recent lookup wins for this path.
            if (_galderexGoodsHoists.ContainsKey(t_motionInfo._PathName.Value))
            {
                _galderexGoodsHoists[t_motionInfo._PathName.Value] = targetGALDEREX;
            }
            else
            {
                _galderexGoodsHoists.Add(t_motionInfo._PathName.Value, targetGALDEREX);
            }
            return vector3;
        }
        /// <summary>
        /// 获取一层或二层当前交互口的位置方向给提升机
        /// 出入库由提升机驱动，所以重点是返回货物最后一段的位置并检测是否可以进入货物
        /// </summary>
        /// <param name="t_lastEntity"></param>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity
            , MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            //出库/入库
            //应根据到达交接口时所剩余的可移动轴确定交接点的方向，movex=0则应出到货架的交接口的X轴相应偏移处（即随着移动轴的移动确定交接口的最终坐标）,否则类似wrs凌驾货架的出口
            
            var tuple = GetTheLiftingEquipment(t_lastEntity._AdsorptionComponent.Owner.ID);
            // No hoist is linked to the previous entity, so the rack's model position is used.
            if (tuple == null)
                return _transformC.GetTheModelsPos();
            // This route is the inbound direction, so the hoist is switched out of outbound mode.
            tuple.isOutWarehouse = false;
            if (_galderexGoodsHoists == null)
            {
                _galderexGoodsHoists = new Dictionary<string, GALDEREXGoodsHoist>();
            }
            if (_galderexGoodsHoists.ContainsKey(t_motionInfo._PathName.Value))
            {
                _galderexGoodsHoists[t_motionInfo._PathName.Value] = tuple;
            }
            else
            {
                _galderexGoodsHoists.Add(t_motionInfo._PathName.Value, tuple);
            }
            var trans = t_lastEntity._AdsorptionComponent.Owner.ModelTrans;
            // Whether the previous entity sits more than 0.1 off the hoist's local x axis is
            // stored per path and later selects the offset direction below.
            bool xIsTrue = Mathf.Abs(tuple.transform.InverseTransformPoint(trans.position).x) > 0.1f;
            tuple.AddIsWithOutFirstLevelInfo(t_motionInfo._PathName.Value, xIsTrue);

            var pos = _transformC.GetTheModelsPos();
            var curEntityID = t_lastEntity._AdsorptionComponent.Owner.ID;
            // The loop does not break, so if several interfaces link to the same entity, the last
            // one within InterfaceNum wins.
            for (var i = 0; i < _adsorptionInfo._InterfaceLinkedID.Count; i++)
            {
                if (_adsorptionInfo._InterfaceLinkedID[i] == curEntityID
                    && i < _adsorptionInfo._AdsorptionComponent.InterfaceNum)
                {
                    pos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    // Only a two-entity path is offset by 0.6: along z when the flag is set,
                    // otherwise along x. Example: an interface at (5, 0, 3) with the flag set
                    // gives (5, 0, 2.4).
                    if(t_motionInfo._PathEntityIDs.Count == 2)
                    {
                        if (tuple.isWithOutFirstLevel[t_motionInfo._PathName.Value])
                            pos.z -= 0.6f;
                        else
                            pos.x -= 0.6f;
                    }
                }
            }
            return pos;
        }
        /// <summary>
        /// 出库生成货物
        /// </summary>
        /// <param name="t_MotionPath"></param>
        /// <returns></returns>
        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            foreach (var path in _motionPathInfos)
            {
                // Only a playing path with this name that starts at this rack can send goods out.
                if (path._PathName.Value == t_MotionPath._PathName.Value && path._Playing.Value 
                    && path._PathEntityIDs[0] == _EntityID)
                {
                    // The cached hoist is used when present; otherwise it is resolved from the
                    // path's second entity, and a path without one is skipped.
                    if (!_galderexGoodsHoists.TryGetValue(path._PathName.Value, out var targetGalderex))
                    {
                        targetGalderex = GetTheLiftingEquipment(path._PathEntityIDs[1]);
                        if (targetGalderex == null)
                            continue;
                        _galderexGoodsHoists.Add(path._PathName.Value, targetGalderex);
                    }

                    //创建虚假货物传递
                    AnimatorSystem.GoodsInfo goodsInfo = new AnimatorSystem.GoodsInfo()
                    {
                        _goodsDir = 1,
                    };
                    // Sizes are scaled by 0.01 and reordered z, x, y. Example: goods size (120,
                    // 100, 80) gives {0.8, 1.2, 1.0}.
                    goodsInfo._size = new[]
                    {
                        path._GoodsSize.Value.z * 0.01f, path._GoodsSize.Value.x * 0.01f,
                        path._GoodsSize.Value.y * 0.01f
                    };
                    goodsInfo._PathName = path._PathName.Value;

                    // Records the path on the system before requesting the outbound task.
                    _galderexSystem._curMotionPathInfo = path;
                    //出库时先进行出库申请，记录出库的路径名
                    if (_galderexSystem.AddOutWarehouseTask(targetGalderex, 0, TaskTypeEnum.出库, goodsInfo, path))
                    {                        
                        // The hoist is set up for outbound work only when the task is accepted.
                        // Its direction flag comes from the interface transform's local x offset,
                        // using the same 0.1 threshold as inbound.
                        targetGalderex.AddMotionInfo(path);
                        targetGalderex.mMultiDirGalderexShelvesMotion = this;
                        targetGalderex.isOutWarehouse = true;
                        var interfaceTrans = targetGalderex.mInterfaceTrans;
                        bool xIsTrue = Mathf.Abs(targetGalderex.transform.InverseTransformPoint(interfaceTrans.position).x) > 0.1f;
                        targetGalderex.AddIsWithOutFirstLevelInfo(path._PathName.Value, xIsTrue);
                    }
                }
            }
            // Reports true even when no path matched or no task was accepted.
            return true;
        }
        /// <summary>
        /// 补充获取提升机接口方向
        /// </summary>
        /// <param name="t_linkEquipmentID"></param>
        /// <returns></returns>
        public GALDEREXGoodsHoist GetTheLiftingEquipment(uint t_linkEquipmentID)
        {
            string interfaceName = string.Empty;
            int index = 0;
            // The name of the interface child linked to the requested entity is used as the
            // hoist's real code.
            for (; index < _adsorptionInfo._AdsorptionComponent.InterfaceNum; index++)
            {
                uint interfaceCode = _adsorptionInfo._InterfaceLinkedID[index];
                if (interfaceCode == t_linkEquipmentID)
                {
                    interfaceName = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(index).name;
                    break;
                }
            }
            // If no interface matched, or its name has no hyphen, the goods count is updated and
            // the scan is repeated.
            if (!interfaceName.Contains("-"))
            {
                _galderexSystem.Call_UpdateTheNumOfGoods(true);
                for (index = 0; index < _adsorptionInfo._AdsorptionComponent.InterfaceNum; index++)
                {
                    uint interfaceCode = _adsorptionInfo._InterfaceLinkedID[index];
                    if (interfaceCode == t_linkEquipmentID)
                    {
                        interfaceName = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(index).name;
                        break;
                    }
                }
            }
            if (_warehouseDevModels == null)
            {
                _transformC.Owner.ModelTrans.TryGetComponent(out _warehouseDevModels);
            }
            // The device is looked up by that real code in the model's WarehouseDevModels.
            var targetGalderex = _warehouseDevModels.GetDevByRealCode(interfaceName);
            if (targetGalderex == null)
            {
                Debug.LogError($"提升机ID{interfaceName}未初始化");
                // Callers treat null as "not a hoist" and skip registration.
                return null;
            }
            else
            {
                var hoistEquipment = targetGalderex.Obj.GetComponent<GALDEREXGoodsHoist>();
                //控制提升机交互接口方向
                if (_interactionsSystem.Entities.TryGetValue(t_linkEquipmentID, out TransformComponent targetT))
                {
                    hoistEquipment.mInterfaceTrans = targetT.Owner.ModelTrans;
                    hoistEquipment.mGALDEREXTrans = _transformC.Owner.ModelTrans;
                }
                return hoistEquipment;
            }
        }
    }
}
