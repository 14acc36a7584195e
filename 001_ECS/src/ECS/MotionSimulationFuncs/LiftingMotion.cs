/*
 * Drives a conveyor lift in the motion simulation. A platform Transform moves vertically to the
 * height of an incoming or outgoing path point while goods ride on it, and the goods then slide
 * horizontally to the next machine. Per-frame behaviour is a small state machine held in
 * _animatorFunc (idle, lifting, returning, translating), which PlayMotion_Update runs only while
 * _isRunning is set. Neighbouring machines call Call_IsCanIntoGoods to request a handover: the
 * platform first travels to their height and answers true only once it is parked there, after
 * which they pass the goods with Call_IntoGoodsToTheEquipment. Goods that cannot leave are parked
 * as indices in _waitingIntoGoods and retried on idle updates, and since _goodsInfos, _pathInfos
 * and _motionPathInfos are addressed by position, every removal adjusts the stored indices.
 */
using UnityEngine;

namespace ECS.MotionSimulationFuncs {
    /// <summary>
    /// 配送中心输送系统-升降机逻辑
    /// </summary>
    public class LiftingMotion : BaseMotion {
        /// <summary>
        /// Target the platform lifts toward; the lift check compares only y, but
        /// Call_IntoGoodsToTheEquipment also uses its x/z as the point where incoming goods slide
        /// onto the platform.
        /// </summary>
        private Vector3 _targetHeight;
        /// <summary>
        /// Horizontal destination of the goods in Animator_Translate; only x and z are compared.
        /// </summary>
        protected Vector3 _targetPos;
        /// <summary>
        /// Vertical velocity per second, set in PlayMotion_Enter and turned into a per-frame step
        /// with _leftingDir and the frame time.
        /// </summary>
        private Vector3 _liftingDelta;
        /// <summary>
        /// +1 when the target is above the platform, otherwise -1 (equal heights give -1).
        /// </summary>
        private int _leftingDir;
        /// <summary>
        /// Platform child of the model; moved by the lifting animators and restored on exit.
        /// </summary>
        private Transform _liftingObj;
        /// <summary>
        /// Platform position captured at PlayMotion_Enter; used as the return target and as the
        /// fallback handover height.
        /// </summary>
        private Vector3 _liftingObjDefaultPos;
        /// <summary>
        /// Per-frame displacement, computed once from that frame's Time.deltaTime when a move
        /// starts and reused every frame until the move ends; its sign on each axis is what the
        /// completion checks test against.
        /// </summary>
        private Vector3 _moveDelta;
        
        /// <summary>
        /// Current state step run on each running update; compared by delegate equality with the
        /// Animator_ methods to tell which state is active.
        /// </summary>
        private System.Action _animatorFunc;

        /// <summary>
        /// True while the platform is parked waiting for goods or goods are sliding onto it;
        /// decides whether Animator_Translate lifts afterwards or delivers.
        /// </summary>
        private bool _isReceiving;

        //--------------InitializedMotion------------//

        //初始化输送机动作
        public override void OnInitializedMotion(uint t_entityID) {
            base.OnInitializedMotion(t_entityID);
            // The model must contain a child of this name; Find returns null otherwise and every
            // later position access would throw.
            _liftingObj = _transformC.Owner.ModelTrans.Find("载货台");
            // Starts idle so a running update does nothing until a handover sets a real state.
            _animatorFunc = Animator_Null;
        }

        //-------------PlayMotion------------//
        //动画动作进入执行
        protected override void PlayMotion_Enter() {
            base.PlayMotion_Enter();
            //计算升降机上下的速度
            _liftingDelta = new Vector3(0, _animatorComponent.Speeds[1] * 0.01f, 0);
            _isReceiving = false;
            // Forgets any remembered receiving path so the next requester is treated as new.
            _receivingPathName = "";
            //升降机默认位置
            _liftingObjDefaultPos = _liftingObj.position;
            _animatorFunc = Animator_Null;
            // Only x and z are fixed here; y is set per request in Call_IsCanIntoGoods or
            // SwitchTheReceivingPath before any lift.
            _targetHeight.x = _transformC.GetTheModelsPos().x;
            _targetHeight.z = _transformC.GetTheModelsPos().z;
        }

        //动画动作退出执行
        protected override void PlayMotion_Exit() {
            base.PlayMotion_Exit();
            // Undoes any vertical offset left by an interrupted lift.
            _liftingObj.position = _liftingObjDefaultPos;
        }

        //动画执行
        public override void PlayMotion_Update() {
            // While running only the current state step executes; waiting goods are retried only
            // when the lift is not running.
            if (_isRunning) {
                _animatorFunc();
                return;
            }

            // Walks backwards because entries are removed inside the loop; each entry is an index
            // into _goodsInfos.
            for (int i = _waitingIntoGoods.Count - 1; i >= 0; i--) {
                AnimatorSystem.GoodsInfo temGoodsInfo = _goodsInfos[_waitingIntoGoods[i]];
                MotionSimulationSystem.MotionPathInfo temPathInfo = null;
                AnimatorSystem.PathPointInfo temPointInfo = _pathInfos[temGoodsInfo._IndexOfPath];
                temPathInfo = _motionPathInfos[temGoodsInfo._IndexOfPath];
                // The lift is the last machine on this goods' path; goods on a path that does not
                // hide at the end stay waiting.
                if (temPathInfo._PathEntityIDs.Count == temPointInfo._IndexInThePath + 1) {
                    if (temPathInfo._IsHideInEnd) {
                        //放回货物到对象池里
                        Singleton<PoolsManager>.Instance.PushObj(temGoodsInfo._GoodsObj);
                        int temRemovedIndex = _waitingIntoGoods[i];
                        // Removing shifts later goods down by one, so waiting indices above the
                        // removed one are decremented and the entry pointing at it is dropped;
                        // e.g. waiting [0, 2] after removing goods 0 becomes [1].
                        _goodsInfos.RemoveAt(temRemovedIndex);

                        for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--) {
                            if (_waitingIntoGoods[j] > temRemovedIndex) {
                                _waitingIntoGoods[j]--;
                            }
                            else if (_waitingIntoGoods[j] == temRemovedIndex) {
                                _waitingIntoGoods.RemoveAt(j);
                            }
                        }

                        _receivingPathName = "";
                        //设置升降机返回到默认位置
                        _targetHeight = _liftingObjDefaultPos;
                        _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                        _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                        _animatorFunc = Animator_ReturnDefaultPos;
                    }

                    continue;
                }

                //开始呼叫下一个适配上的动画机交换货物
                BaseMotion temEntityMotion =
                    _animatorSystem.Call_GetTheTargetMotion(temPathInfo._PathEntityIDs[temPointInfo._IndexInThePath + 1]);
                // Asks the next machine on the path whether it takes the goods at the exit point
                // TargetPosInThePath[1]; if that machine is a lift, a false answer may still start
                // it moving toward this height, so the request is repeated on later idle updates.
                if (temEntityMotion.Call_IsCanIntoGoods(temPointInfo._TargetPosInThePath[1], temPathInfo._PathName.Value,
                    temGoodsInfo._GoodsObj.name)) {
                    //开始交换
                    temEntityMotion.Call_IntoGoodsToTheEquipment(temPathInfo._PathName.Value, temGoodsInfo);
                    //移除
                    int temRemovedIndex = _waitingIntoGoods[i];
                    // Same index bookkeeping as in the hide-at-end branch.
                    _goodsInfos.RemoveAt(temRemovedIndex);
                    for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--) {
                        if (_waitingIntoGoods[j] > temRemovedIndex) {
                            _waitingIntoGoods[j]--;
                        }
                        else if (_waitingIntoGoods[j] == temRemovedIndex) {
                            _waitingIntoGoods.RemoveAt(j);
                        }
                    }

                    //设置升降机返回到默认位置
                    _targetHeight = _liftingObjDefaultPos;
                    _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                    _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                    _animatorFunc = Animator_ReturnDefaultPos;
                    // Marks the lift running so the following updates execute the return
                    // animation.
                    _isRunning = true;
                }
            }
        }

        //-----------ForOtherMotion--------//

        //移除指定路径的运动点
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo) {
            // Goods hold positional path indices, so removing a path must also drop its goods and
            // shift every higher index.
            int temIndex = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref temIndex)) {
                // Drops waiting entries for goods of the removed path before those goods are
                // deleted below.
                for (int i = _waitingIntoGoods.Count - 1; i >= 0; i--) {
                    if (_goodsInfos[_waitingIntoGoods[i]]._IndexOfPath == temIndex) {
                        _waitingIntoGoods.RemoveAt(i);
                    }
                }

                //移除等待中的货物
                for (int i = _goodsInfos.Count - 1; i >= 0; i--) {
                    // Backwards so RemoveAt does not skip entries.
                    if (_goodsInfos[i]._IndexOfPath == temIndex) {
                        //放回货物到对象池里
                        Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[i]._GoodsObj);
                        _goodsInfos.RemoveAt(i);
                        // Waiting indices above the removed slot shift down with it.
                        for (int k = 0; k < _waitingIntoGoods.Count; k++) {
                            if (_waitingIntoGoods[k] > i)
                                _waitingIntoGoods[k]--;
                        }
                        _receivingPathName = "";
                        // Any active state is abandoned so no step touches the removed goods.
                        if (_animatorFunc != Animator_Null) {
                            _animatorFunc = Animator_Null;
                        }
                    }
                    else if (_goodsInfos[i]._IndexOfPath > temIndex) {
                        //运动路径顺位大于当前运动路径顺位 顺位减一
                        _goodsInfos[i]._IndexOfPath--;
                    }
                }

                // Clears the receiving name even when no goods of the path were held.
                if (_receivingPathName == t_motionInfo._PathName.Value) {
                    _receivingPathName = "";
                }

                //移除运动路径
                _motionPathInfos.RemoveAt(temIndex);
                // _motionPathInfos and _pathInfos are removed at the same index so they stay
                // aligned.
                _pathInfos.RemoveAt(temIndex);

                if (_motionPathInfos.Count == 0) {
                    // With no paths left the lift stops and the platform is put back.
                    PlayMotion_Exit();
                }
            }

            // Only the first queued entry with this path name is removed.
            for(int i = _waitReceiveGoodsQueue.Count - 1; i >= 0; i--) {
                if(_waitReceiveGoodsQueue[i] == t_motionInfo._PathName.Value) {
                    _waitReceiveGoodsQueue.RemoveAt(i);
                    break;
                }
            }
        }

        //交换货物到升降机身上
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods) {
            // The code below reads _goodsInfos[0], so at least one goods entry must exist after
            // the base call.
            base.Call_IntoGoodsToTheEquipment(t_pathName, t_goods);

            // Distance covered in one frame, also used as the tolerance for 'already there'.
            float temMoveStep = _moveSpeed * Time.deltaTime;
            //判断是否需要先移动到升降机装载台上
            //计算距离
            if (GlobalMath.CalculateDistanceXZ(_liftingObj.position, _goodsInfos[0]._GoodsObj.position) < temMoveStep) {
                _isReceiving = false;
                _targetHeight = _pathInfos[_goodsInfos[0]._IndexOfPath]._TargetPosInThePath[1];
                _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                _animatorFunc = Animator_Lifting;
            }
            else {
                _isReceiving = true;
                // Slides toward _targetHeight at _moveSpeed; on arrival Animator_Translate sees
                // _isReceiving and starts the lift.
                _moveDelta = _targetHeight - _goodsInfos[0]._GoodsObj.position;
                _moveDelta.Normalize();
                _moveDelta *= temMoveStep;
                _targetPos = _targetHeight;
                _animatorFunc = Animator_Translate;
            }

            _isRunning = true;

            //判断货物朝向 构架接接收不需要变更朝向
            int temIndex = _pathInfos[t_goods._IndexOfPath]._IndexInThePath;
            MotionSimulationSystem.MotionPathInfo temMotionPath = _motionPathInfos[t_goods._IndexOfPath];
            //如果是起始位置或者末端位置  始终改变朝向
            if (temIndex == 0 || temIndex == temMotionPath._PathEntityIDs.Count - 1) {
                // At the first or last point of a path the direction always flips.
                t_goods._goodsDir = (byte) (1 - t_goods._goodsDir);
                return;
            }

            uint temLeftID = temMotionPath._PathEntityIDs[_pathInfos[t_goods._IndexOfPath]._IndexInThePath - 1];
            uint temRightID = temMotionPath._PathEntityIDs[_pathInfos[t_goods._IndexOfPath]._IndexInThePath + 1];
            temIndex = 0;
            // Counts how many of the lift's first InterfaceNum interfaces link to the previous or
            // next machine.
            for (int i = 0; i < _adsorptionInfo._AdsorptionComponent.InterfaceNum; i++) {
                if (_adsorptionInfo._InterfaceLinkedID[i] == temLeftID ||
                    _adsorptionInfo._InterfaceLinkedID[i] == temRightID) {
                    temIndex++;
                }
            }

            // Flips unless both neighbours sit on those interfaces; e.g. previous on interface 0
            // but next linked past InterfaceNum gives a count of 1 and a flip.
            if (temIndex != 2) {
                t_goods._goodsDir = (byte) (1 - t_goods._goodsDir);
            }
        }

        //检测升降机是否可以交换货物
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName) {
            // Registers the asking path in the waiting queue on every call, whatever the answer.
            CheckAndAddTheWaittingGoodsQueue(t_pathName);
            // Only an empty lift can take goods; otherwise the answer is false.
            if (_goodsInfos.Count == 0) {
                // Receiving means the platform is parked at some path's height.
                if (_isReceiving) {
                    //检测是否下个运送路径可以进行接收
                    if (_animatorFunc == Animator_Null) {
                        // Another path is asking; it may take over only if the path the platform
                        // is parked for can no longer hand over.
                        if (_receivingPathName != t_pathName) {
                            MotionSimulationSystem.MotionPathInfo temPathInfo = GetTheMotionPathInfo(_receivingPathName);
                            if (temPathInfo != null) {
                                if (CheckTheReceivingPathIsCanHandover(_receivingPathName, temPathInfo._GoodsName)) {
                                    return false;
                                }
                            }

                            // If the new path can hand over, the platform leaves receiving and
                            // moves to its height; this call still returns false.
                            SwitchTheReceivingPath(t_targetPos, t_pathName, t_goodsName);
                        }
                        else {
                            //升降机在待接收
                            if (CheckTheReceivingPathIsCanHandover(t_pathName, t_goodsName)) {
                                _receivingPathName = t_pathName;
                                return true;
                            }
                        }
                    }
                }
                else {
                    // An idle or returning lift can be redirected mid-move; the platform starts
                    // toward the asker's height and the answer stays false until a later call
                    // finds it parked.
                    if (_animatorFunc == Animator_Null || _animatorFunc == Animator_ReturnDefaultPos) {
                        //检测输送机是否可以进行交换
                        if (CheckTheReceivingPathIsCanHandover(t_pathName, t_goodsName)) {
                            _receivingPathName = t_pathName;
                            _targetHeight.y = t_targetPos.y;
                            _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                            _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                            _animatorFunc = Animator_Lifting;
                        }
                    }
                }
            }

            return false;
        }

        //检测下个运送路径可以进行接收
        private bool CheckTheReceivingPathIsCanHandover(string t_pathName, string t_goodsName) {
            // True when goods on this path could continue after the lift, including when the lift
            // is the path's last machine; false for an unknown path.
            int temIndex = 0;
            if (GetTheMotionPathIndex(t_pathName, ref temIndex)) {
                MotionSimulationSystem.MotionPathInfo temMotionPath = _motionPathInfos[temIndex];
                AnimatorSystem.PathPointInfo temPointInfo = _pathInfos[temIndex];
                if (temMotionPath._PathEntityIDs.Count == temPointInfo._IndexInThePath + 1) {
                    return true;
                }

                //判断下一个是不是与升降机接口对接
                //如果不是  就询问右侧的动画机是否可以进行接收
                uint temRightID = temMotionPath._PathEntityIDs[temPointInfo._IndexInThePath + 1];
                // Next machine after the lift on this path.
                BaseMotion temMotion = _animatorSystem.Call_GetTheTargetMotion(temRightID);
                //判断升降机是否有第三个接口
                if (_adsorptionInfo._InterfaceLinkedID.Count == 3) {
                    uint temOutSideID = _adsorptionInfo._InterfaceLinkedID[2];
                    //第三个接口等于右侧ID  直接检测
                    if (temOutSideID == temRightID) {
                        return temMotion.Call_IsCanIntoGoods(temPointInfo._TargetPosInThePath[1], t_pathName, t_goodsName);
                    }
                    else {
                        //检测左侧接口是否不等于当前路径运动点
                        if (temPointInfo._IndexInThePath != 0) {
                            uint temLeftID = temMotionPath._PathEntityIDs[temPointInfo._IndexInThePath - 1];
                            if (temOutSideID == temLeftID) {
                                //可直接检测
                                return temMotion.Call_IsCanIntoGoods(temPointInfo._TargetPosInThePath[1], t_pathName,
                                    t_goodsName);
                            }

                            //检测接口机器身上是否已经有货物了
                            BaseMotion temLeftMotion = _animatorSystem.Call_GetTheTargetMotion(temOutSideID);
                            if (temLeftMotion != null) {
                                if (temLeftMotion.Call_IsHadGoodsInTheEntity()) {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // The final answer comes from the next machine, asked with the exit point
                // TargetPosInThePath[1].
                return temMotion.Call_IsCanIntoGoods(temPointInfo._TargetPosInThePath[1], t_pathName, t_goodsName);
            }

            return false;
        }

        //改变接收运送路径
        private void SwitchTheReceivingPath(Vector3 t_targetPos, string t_pathName, string t_goodsName) {
            // Switches only when the new path can hand over; otherwise the platform stays parked
            // for the old path.
            if (CheckTheReceivingPathIsCanHandover(t_pathName, t_goodsName)) {
                //可以从当前待接收状态转换为可执行状态
                _receivingPathName = t_pathName;
                _isReceiving = false;
                _targetHeight.y = t_targetPos.y;
                _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                _animatorFunc = Animator_Lifting;
            }
        }

        //获取货物的交接位置
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity,
            MotionSimulationSystem.MotionPathInfo t_motionInfo) {
            Vector3 temVector3;
            // With no previous machine, uses the first own interface whose link equals
            // GlobalData.MaxEntity, else the model position at the platform's default height.
            if (t_lastEntity == null) {
                for (int i = 0; i < _adsorptionInfo._InterfaceLinkedID.Count; i++) {
                    if (_adsorptionInfo._InterfaceLinkedID[i] == GlobalData.MaxEntity) {
                        return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    }
                }

                temVector3 = _transformC.GetTheModelsPos();
                // _liftingObjDefaultPos is assigned in PlayMotion_Enter, so this height reflects
                // the platform only after that has run.
                temVector3.y = _liftingObjDefaultPos.y;
                return temVector3;
            }

            temVector3 = _transformC.GetTheModelsPos();
            // Finds the previous machine's interface that links to this lift.
            for (int i = 0; i < t_lastEntity._InterfaceLinkedID.Count; i++) {
                if (t_lastEntity._InterfaceLinkedID[i] == _EntityID) {
                    // Indices at or past InterfaceNum have no interface child to read, so only the
                    // height of the previous machine's interface root is taken; with no link found
                    // the plain model position is returned.
                    if (i < t_lastEntity._AdsorptionComponent.InterfaceNum) {
                        return t_lastEntity._AdsorptionComponent.InterfaceRoot.GetChild(i).position;
                    }
                    else {
                        //超出范围  多余的接口只能获取到高度
                        temVector3.y = t_lastEntity._AdsorptionComponent.InterfaceRoot.position.y;
                        break;
                    }
                }
            }

            return temVector3;
        }

        //设定目标运送位置
        protected override bool DeliverGoods(int t_goodsIndex) {
            // Returns true when the goods left the lift (pooled or handed on) and false when they
            // were put on the wait list.
            AnimatorSystem.PathPointInfo temPointInfo = null;
            MotionSimulationSystem.MotionPathInfo temPathInfo = null;
            temPointInfo = _pathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            temPathInfo = _motionPathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];

            if (temPathInfo._PathEntityIDs.Count == temPointInfo._IndexInThePath + 1) {
                if (temPathInfo._IsHideInEnd) {
                    //放回货物到对象池里
                    Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[t_goodsIndex]._GoodsObj);
                    // Hidden goods go back to the pool and the platform heads back to default.
                    _goodsInfos.RemoveAt(t_goodsIndex);
                    _receivingPathName = "";

                    //设置升降机返回到默认位置
                    _targetHeight = _liftingObjDefaultPos;
                    _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                    _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                    _animatorFunc = Animator_ReturnDefaultPos;
                    return true;
                }

                // Goods that end on the lift but are not hidden stop the lift and wait;
                // PlayMotion_Update then skips them.
                _isRunning = false;
                _waitingIntoGoods.Add(t_goodsIndex);
                return false;
            }

            //开始呼叫下一个适配上的动画机交换货物
            BaseMotion temEntityMotion =
                _animatorSystem.Call_GetTheTargetMotion(temPathInfo._PathEntityIDs[temPointInfo._IndexInThePath + 1]);
            // Same handover request as in PlayMotion_Update.
            if (temEntityMotion.Call_IsCanIntoGoods(temPointInfo._TargetPosInThePath[1], temPathInfo._PathName.Value,
                _goodsInfos[0]._GoodsObj.name)) {
                //开始交换
                temEntityMotion.Call_IntoGoodsToTheEquipment(temPathInfo._PathName.Value, _goodsInfos[0]);
                //移除
                _goodsInfos.RemoveAt(t_goodsIndex);

                //设置升降机返回到默认位置
                _targetHeight = _liftingObjDefaultPos;
                _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                // _isRunning stays true, so the return animation plays on the following updates.
                _animatorFunc = Animator_ReturnDefaultPos;
                return true;
            }

            // The next machine refused: park the goods and let PlayMotion_Update retry while the
            // lift is idle.
            _waitingIntoGoods.Add(t_goodsIndex);
            _isRunning = false;
            return false;
        }

        //---------Animator---------//

        /// <summary>
        /// 空接口
        /// </summary>
        protected void Animator_Null() {
        }

        //升降机升降动作
        protected void Animator_Lifting() {
            // Each frame either finishes the lift or moves platform and goods by one step.
            if (IsLiftingToTargetHeight()) {
                //到达指定高度
                _targetHeight.x = _liftingObj.position.x;
                _targetHeight.z = _liftingObj.position.z;
                _liftingObj.position = _targetHeight;
                // An empty lift has reached a requester's height and waits there for
                // Call_IsCanIntoGoods to return true.
                if (_goodsInfos.Count == 0) {
                    //进入待接收状态
                    _isReceiving = true;
                    _animatorFunc = Animator_Null;
                    return;
                }

                for (int i = _goodsInfos.Count - 1; i >= 0; i--) {
                    //货物上升到平台
                    _goodsInfos[i]._GoodsObj.position = _targetHeight;
                }

                //计算目标点
                _targetPos = _pathInfos[_goodsInfos[0]._IndexOfPath]._TargetPosInThePath[1];
                // The exit target is the path's TargetPosInThePath[1].
                float temMoveStep = _moveSpeed * Time.deltaTime;

                //判断目标点是否接近
                if (GlobalMath.CalculateDistanceXZ(_liftingObj.position, _targetPos) < temMoveStep) {
                    DeliverGoods(0);
                    return;
                }

                _moveDelta = _targetPos - _targetHeight;
                _moveDelta.Normalize();
                // The target is pushed past the exit point by half the goods' length along its
                // direction; e.g. exit at x=2 moving +x with _size[_goodsDir]=1.2 gives x=2.6.
                _targetPos += _moveDelta * _goodsInfos[0]._size[_goodsInfos[0]._goodsDir] * 0.5f;
                _moveDelta *= temMoveStep;

                _animatorFunc = Animator_Translate;
                return;
            }

            //货物与升降机都移动
            for (int i = _goodsInfos.Count - 1; i >= 0; i--) {
                // Goods move by the same step as the platform so they ride on it.
                _goodsInfos[i]._GoodsObj.position += _moveDelta;
            }

            _liftingObj.position += _moveDelta;
        }

        //升降机回原位动画
        protected void Animator_ReturnDefaultPos() {
            // Moves the platform alone; goods are not carried.
            if (IsLiftingToTargetHeight()) {
                //到达指定高度
                _liftingObj.position = _targetHeight;

                // Back at default the lift is neither receiving nor moving.
                _isReceiving = false;
                _animatorFunc = Animator_Null;
                return;
            }

            _liftingObj.position += _moveDelta;
        }

        //升降机平移动作
        protected void Animator_Translate() {
            // Arrival is judged on the first goods only; all goods are then snapped to the target.
            if (IsTranslateToTargetPos(_goodsInfos[0]._GoodsObj.position)) {
                for (int i = _goodsInfos.Count - 1; i >= 0; i--) {
                    //货物到达目标位置
                    _goodsInfos[i]._GoodsObj.position = _targetPos;
                }

                // Goods that slid onto the platform now lift to the exit height; goods sliding off
                // are delivered.
                if (_isReceiving) {
                    _isReceiving = false;
                    _targetHeight = _pathInfos[_goodsInfos[0]._IndexOfPath]._TargetPosInThePath[1];
                    _leftingDir = _targetHeight.y > _liftingObj.position.y ? 1 : -1;
                    _moveDelta = _liftingDelta * _leftingDir * Time.deltaTime;
                    _animatorFunc = Animator_Lifting;
                    return;
                }

                DeliverGoods(0);
                return;
            }

            for (int i = _goodsInfos.Count - 1; i >= 0; i--) {
                //货物平移
                _goodsInfos[i]._GoodsObj.position += _moveDelta;
            }
        }

        //-----------Tools--------------//

        //检测升降机是否升高到目标高度
        private bool IsLiftingToTargetHeight() {
            // Height check only; x and z are ignored.
            return IsCompleteTheMove_Y(_liftingObj.position, _targetHeight, _moveDelta);
        }

        //检测货物是否运送到目标位置
        private bool IsTranslateToTargetPos(Vector3 t_goodsPos) {
            // Horizontal check on x and z only.
            return IsCompleteTheMove(t_goodsPos, _targetPos, _moveDelta);
        }

        //判断是否已经移动到目标位置
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta) {
            // Detects overshoot: the move is done once the remaining offset on an axis points
            // against the step on that axis; e.g. target x 5, position 5.1, step +0.1 gives -0.1 ×
            // 0.1 < 0. An axis with zero step never reports completion.
            t_targetPos.x -= t_pos.x;
            //计算朝向
            if (t_targetPos.x * t_moveDelta.x < 0)
                return true;
            t_targetPos.z -= t_pos.z;
            //计算朝向
            if (t_targetPos.z * t_moveDelta.z < 0)
                return true;
            return false;
        }

        //判断高度是否已经修改到了目标值
        private bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta) {
            // Same sign test on y; a zero vertical step never completes.
            t_targetPos.y -= t_pos.y;
            //计算朝向
            if (t_targetPos.y * t_moveDelta.y < 0)
                return true;
            return false;
        }
    }
}
