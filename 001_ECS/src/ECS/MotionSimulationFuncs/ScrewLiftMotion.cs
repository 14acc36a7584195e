/*
 * Moves goods along a helix on a spiral elevator entity, each frame turning them about the
 * elevator model's centre and raising or lowering them by a fixed step. The rotation direction,
 * radius, travel time and pitch are derived once from the first bound path in
 * FirstBindAnimatorPath. _goodsInfos and _goodsRunningTimes are parallel lists indexed together,
 * and each goods item's _IndexOfPath points into the parallel _pathInfos and _motionPathInfos
 * lists. Only the front goods item is checked against the travel time and handed to the next
 * equipment on its path.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// 螺旋升降机的运动表现
    /// </summary>
    public class ScrewLiftMotion : BaseMotion
    {
        
        protected SpiralElevator_DefComponent _defComponent;

        private Transform t_downObj;
        private Transform t_upObj;

        /// <summary>
        /// Seconds each goods item has spent on the helix, kept at the same index as its entry in
        /// _goodsInfos.
        /// </summary>
        private List<float> _goodsRunningTimes;

        /// <summary>
        /// True when goods travel upward: the exit is the upper interface, the angle is positive
        /// and the lift step is positive.
        /// </summary>
        private bool t_isClockwise;//是否顺时针
        protected float _runningTime;
        private float _circularRadius;

        //角度
        private float _circularAngle;
        /// <summary>
        /// Tilt in degrees applied to goods on entry and removed on exit so they follow the slope
        /// of the helix.
        /// </summary>
        private float _goodsPitchAngle;

        //旋转速度
        private float _rotateSpeedAngle;
        private float _rotateSpeedLift;

        /// <summary>
        /// Per-frame rotation, lift and time step, computed from Time.deltaTime once when the first
        /// path is bound and reused every frame.
        /// </summary>
        private float _rotateDelta;
        private float _liftDelta;
        private float _deltaTime;

        private Vector3 _circularCenter;

        #region 外部方法

        /// <summary>
        /// Looks up the adsorption, animator and transform data for this entity, then fetches the
        /// elevator definition from the transform owner; it must run before any path is bound.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            _maxNumOfGoods = 10;
            _EntityID = t_entityID;
            _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>(4);
            _pathInfos = new List<AnimatorSystem.PathPointInfo>(4);
            _goodsInfos = new List<AnimatorSystem.GoodsInfo>(_maxNumOfGoods);
            _goodsRunningTimes = new List<float>(_maxNumOfGoods);

            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _animatorSystem = Singleton<Coordinator>.Instance.GetSystem<AnimatorSystem>();


            _adsorptionInfo = null;
            _adsorptionSystem.entitys.TryGetValue(_EntityID, out _adsorptionInfo);
            _animatorSystem.Entities.TryGetValue(_EntityID, out _animatorComponent);
            _interactionsSystem.Entities.TryGetValue(_EntityID, out _transformC);
            _defComponent = Singleton<Coordinator>.Instance.GetComponent<SpiralElevator_DefComponent>(_transformC.Owner);
        }

        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Interface child 0 is used as the lower end and child 1 as the upper end of the
            // helix.
            t_downObj = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(0);
            t_upObj = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(1);
        }

        /// <summary>
        /// Records where this elevator sits in the new path. The first bound path also sets up the
        /// elevator and fixes the helix geometry.
        /// </summary>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo t_pathInfo = null;
            uint t_targetID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; ++i)
            {
                if (t_motionInfo._PathEntityIDs[i] == t_targetID)
                {
                    t_pathInfo = new AnimatorSystem.PathPointInfo();
                    t_pathInfo._IndexInThePath = i;
                    // Both target slots hold the exit interface position; slot 1 is later passed
                    // to the next equipment as its target.
                    t_pathInfo._TargetPosInThePath = new Vector3[] { Vector3.zero, Call_GetTheTargetPos(t_motionInfo, i) };
                    t_pathInfo._TargetPosIndex = 1;
                    t_pathInfo._TargetPosInThePath[0] = t_pathInfo._TargetPosInThePath[1];
                    break;
                }
            }

            _pathInfos.Add(t_pathInfo);
            _motionPathInfos.Add(t_motionInfo);

            // When this elevator is the first entity of the new path, goods parked at the end of a
            // non-hiding path are moved onto the new path and motion resumes, so a follow-on path
            // can pick them up.
            if(t_pathInfo._IndexInThePath == 0)
            {
                for(int i = 0,len = _goodsInfos.Count; i < len; ++i)
                {
                    int t_goodIndex = _goodsInfos[i]._IndexOfPath;

                    t_motionInfo = _motionPathInfos[t_goodIndex];
                    if( _pathInfos[t_goodIndex]._IndexInThePath == t_motionInfo._PathEntityIDs.Count - 1 && 
                        !t_motionInfo._IsHideInEnd)
                    {
                        _goodsInfos[i]._IndexOfPath = _pathInfos.Count - 1;
                        _isRunning = true;
                    }
                }
            }

            // Geometry is computed only for the first path; later paths reuse its direction and
            // speeds.
            if(_pathInfos.Count == 1)
            {
                FirstBindAnimatorPath();
            }
        }

        /// <summary>
        /// Drops goods on the removed path back to the pool and shifts the path indices of the
        /// remaining goods so they stay aligned with the shortened lists.
        /// </summary>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int t_removeIndex = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref t_removeIndex))
            {
                //移除流水线上对应的货物模型
                for (int i = _goodsInfos.Count - 1; i >= 0; --i)
                {
                    // The loop walks backwards so RemoveAt does not skip the next item. Example:
                    // removing path 1 pools goods on path 1 and turns index 2 into 1.
                    if (_goodsInfos[i]._IndexOfPath == t_removeIndex)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[i]._GoodsObj);

                        _goodsInfos.RemoveAt(i);
                        _goodsRunningTimes.RemoveAt(i);
                    }
                    else if (_goodsInfos[i]._IndexOfPath > t_removeIndex)
                    {
                        _goodsInfos[i]._IndexOfPath -= 1;
                    }
                }


                // With no paths left the elevator exits; otherwise a stopped elevator restarts
                // only if its front goods item has not yet finished the helix.
                _motionPathInfos.RemoveAt(t_removeIndex);
                _pathInfos.RemoveAt(t_removeIndex);
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                    return;
                }
                else if (!_isRunning && _goodsRunningTimes.Count > 0 && _goodsRunningTimes[0] < _runningTime)
                {
                    // A front goods item still short of _runningTime is not waiting on a handover,
                    // so motion can continue.
                    _isRunning = true;
                }
            }
        }

        /// <summary>
        /// Uses the first path's neighbour heights to pick the direction, then derives arc length,
        /// travel time, angular speed, lift speed and pitch.
        /// </summary>
        protected void FirstBindAnimatorPath()
        {
            AnimatorSystem.PathPointInfo t_pathInfo = _pathInfos[0];
            MotionSimulationSystem.MotionPathInfo t_motionInfo = _motionPathInfos[0];

            //判断旋梯是关联 上一个设备还是下一个设备
            if (t_pathInfo._IndexInThePath + 1 == t_motionInfo._PathEntityIDs.Count)
            {
                TransformComponent t_transformC = null;
                // When the elevator ends the path it compares with the previous entity, and it is
                // upward when the elevator model is higher than that entity.
                uint t_beforeID = t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath - 1];
                _interactionsSystem.Entities.TryGetValue(t_beforeID, out t_transformC);
                t_isClockwise = _transformC.GetTheModelsPos().y > t_transformC.GetTheModelsPos().y;
            }
            else
            {
                TransformComponent t_transformC = null;
                uint t_beforeID = t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath + 1];
                _interactionsSystem.Entities.TryGetValue(t_beforeID, out t_transformC);
                // Otherwise it compares with the next entity, and it is upward when that entity is
                // higher.
                t_isClockwise = _transformC.GetTheModelsPos().y < t_transformC.GetTheModelsPos().y;
            }

            t_pathInfo._TargetPosInThePath[1] = Call_GetTheTargetPos(t_motionInfo, t_pathInfo._IndexInThePath);
            t_pathInfo._TargetPosInThePath[0] = t_pathInfo._TargetPosInThePath[1];
            _circularAngle = t_isClockwise ? _defComponent._ElevatorTotalAngle : -_defComponent._ElevatorTotalAngle;
            // Radius is the distance from the model centre to the lower interface, measured along
            // that interface's right axis.
            _circularRadius = Vector3.Dot(_transformC.GetTheModelsPos() - t_downObj.position, t_downObj.right);

            _circularCenter = _transformC.GetTheModelsPos();
            // For example, radius 1 and angle 360 give 2π × 1 × 360 × 0.00278 ≈ 6.29.
            float t_minLength = 2 * Mathf.PI * _circularRadius * _circularAngle * 0.00278f;

            //算好的水平旋转的时间
            _runningTime = t_minLength / _moveSpeed;
            // Taking the absolute value keeps the time positive when the angle, and so the length,
            // is negative.
            _runningTime = Mathf.Abs(_runningTime);

            _rotateSpeedAngle = _circularAngle / _runningTime;
            _rotateSpeedLift = _defComponent._ElevatorHeight.Value * 0.01f;
            // The height value is scaled by 0.01. With length 6.29 and height value 300, the ratio
            // 3/6.29 gives about 28.5 degrees; a ratio above 1 makes Mathf.Asin return NaN.
            _goodsPitchAngle = Mathf.Asin(_rotateSpeedLift / t_minLength) * Mathf.Rad2Deg;
            _rotateSpeedLift /= _runningTime;

            // Downward travel negates both the lift step and the tilt, while the angle sign was
            // already set from the direction.
            if (!t_isClockwise)
            {
                _rotateSpeedLift = -_rotateSpeedLift;
                _goodsPitchAngle = -_goodsPitchAngle;
            }

            _deltaTime = Time.deltaTime;
            _rotateDelta = _rotateSpeedAngle * _deltaTime;
            _liftDelta = _rotateSpeedLift * _deltaTime;
        }

        /// <summary>
        /// Advances goods only while running; a stopped elevator freezes every goods item in place.
        /// </summary>
        public override void PlayMotion_Update()
        {
            if (_isRunning)
            {
                UpdateTheRunning_Wait();
            }
        }
        #endregion

        #region 内部方法

        /// <summary>
        /// 获取流水线的目标点
        /// </summary>
        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            // The exit point depends on direction: upward goods leave at the upper interface,
            // downward goods at the lower one.
            if (t_isClockwise)
            {
                return t_upObj.position;
            }
            return t_downObj.position;
        }

        /// <summary>
        /// 获取物料对接位置，因为物料坐标是在货架层板的平面中心
        /// 因此要设置在上一个料架的中心点
        /// </summary>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            //需要获取货物接口的位置坐标
            Transform t_interface = null;
            // Finds the interface linked to the upstream entity by matching its ID, then returns a
            // point set back from that interface along its forward axis by its first child's z
            // scale.
            for (int i = 0, len = _adsorptionInfo._InterfaceLinkedID.Count(); i < len; ++i)
            {
                //获取当前接口是连接的哪个物体
                if (_adsorptionInfo._InterfaceLinkedID[i] == t_lastEntity._AdsorptionComponent.Owner.ID)
                {
                    t_interface = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(i);
                    break;
                }
            }

            Vector3 t_char = t_interface.position;
            //将位置记录在杆子的中心
            float t_offset = t_interface.GetChild(0).localScale.z;
            t_char -= t_interface.forward * t_offset;

            return t_char;
        }

        /// <summary>
        /// Goods are accepted only for a path already bound here; otherwise they are not added to
        /// the lists. Accepted goods are tilted by the helix pitch about their right or forward
        /// axis, depending on their orientation.
        /// </summary>
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int t_indexOfPath = 0;
            if (GetTheMotionPathIndex(t_pathName, ref t_indexOfPath))
            {
                t_goods._IndexOfPath = t_indexOfPath;
                //增加角度
                if (t_goods._goodsDir == AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive)
                {
                    t_goods._GoodsObj.Rotate(t_goods._GoodsObj.right, _goodsPitchAngle);
                }
                else
                {
                    t_goods._GoodsObj.Rotate(t_goods._GoodsObj.forward, _goodsPitchAngle);
                }

                _goodsInfos.Add(t_goods);
                // Each goods item starts with zero elapsed time and is appended at the back, so
                // the first item is always the one that entered earliest.
                _goodsRunningTimes.Add(0f);
            }
        }

        #region 直通运动
        /// <summary>
        /// Handles the front goods item once it has run longer than _runningTime, then turns and
        /// lifts every goods item by one step if the elevator is still running.
        /// </summary>
        protected void UpdateTheRunning_Wait()
        {
            if (_goodsRunningTimes.Count == 0)
            {
                return;
            }

            //先判断移动方式-在这里检查后续设备是什么运动
            AnimatorSystem.GoodsInfo t_goods = null;
            if (_goodsRunningTimes[0] > _runningTime)
            {
                AnimatorSystem.PathPointInfo t_pathInfo = null;
                MotionSimulationSystem.MotionPathInfo t_motionPath = null;
                t_goods = _goodsInfos[0];

                t_pathInfo = _pathInfos[t_goods._IndexOfPath];
                t_motionPath = _motionPathInfos[t_goods._IndexOfPath];

                #region 检查移入第二个设备
                // At the end of the path, goods are either returned to the pool or left parked,
                // which stops the elevator until a follow-on path is bound or a path is removed.
                if (t_pathInfo._IndexInThePath == t_motionPath._PathEntityIDs.Count - 1)
                {
                    //隐藏货物
                    if (t_motionPath._IsHideInEnd)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(t_goods._GoodsObj);

                        _goodsInfos.RemoveAt(0);
                        _goodsRunningTimes.RemoveAt(0);
                    }
                    else
                    {
                        _isRunning = false;
                    }
                }
                else
                {
                    // The next entity on the path is asked to accept the goods at slot 1's exit
                    // position, under the path name and the goods object name.
                    BaseMotion t_motion = _animatorSystem.Call_GetTheTargetMotion(t_motionPath._PathEntityIDs[t_pathInfo._IndexInThePath + 1]);

                    if (t_goods._goodsDir == AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive)
                    {
                        // The entry tilt is undone before handover so the goods leave level.
                        t_goods._GoodsObj.Rotate(t_goods._GoodsObj.right, -_goodsPitchAngle);
                    }
                    else
                    {
                        t_goods._GoodsObj.Rotate(t_goods._GoodsObj.forward, -_goodsPitchAngle);
                    }


                    //检查下一个设备是否有货物
                    if (t_motion.Call_IsCanIntoGoods(t_pathInfo._TargetPosInThePath[1], t_motionPath._PathName.Value, t_goods._GoodsObj.name))
                    {
                        // On acceptance the goods pass to the next equipment and leave both
                        // parallel lists together.
                        t_motion.Call_IntoGoodsToTheEquipment(t_motionPath._PathName.Value, t_goods);
                        _goodsInfos.RemoveAt(0);
                        _goodsRunningTimes.RemoveAt(0);
                    }
                    else
                    {
                        // A refused handover stops all goods on the helix so the front item does
                        // not overrun the exit.
                        _isRunning = false;
                    }
                }
                #endregion
            }
            #region 货物沿螺旋运动
            // Rechecked because the handover above may have stopped motion in this same frame.
            if (_isRunning)//防止因为第二个设备移动设置了暂停状态
            {
                for (int i = 0; i < _goodsInfos.Count; ++i)
                {
                    t_goods = _goodsInfos[i];

                    // Rotation is about the elevator model's up axis through the stored centre;
                    // height is then added directly to world y.
                    t_goods._GoodsObj.RotateAround(_circularCenter, _transformC.Owner.ModelTrans.up, _rotateDelta);
                    var t_position = t_goods._GoodsObj.position;
                    t_position.y += _liftDelta;

                    t_goods._GoodsObj.position = t_position;

                    _goodsRunningTimes[i] += _deltaTime;
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// 输送链条是否能输入的判断
        /// </summary>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // The elevator accepts goods whenever it is running, whatever the position, path or
            // name passed in.
            return _isRunning;
        }
        #endregion

        #region 运动判断
        /// <summary>
        /// Overshoot test on world x, then z, with no small-step guard: true once the remaining
        /// offset on an axis has the opposite sign to the step.
        /// </summary>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos -= t_pos;
            if (t_targetPos.x * t_moveDelta.x < 0)
            {
                return true;
            }
            else if (t_targetPos.z * t_moveDelta.z < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the remaining angle is smaller in size than one rotation step. For example,
        /// 0.5 remaining with a step of -1 gives completion.
        /// </summary>
        private bool IsCompleteTheRotate(float t_currAngleY, float t_targetAngelY, float t_rotateDeltaY)
        {
            t_targetAngelY -= t_currAngleY;
            t_targetAngelY = Mathf.Abs(t_targetAngelY);
            t_rotateDeltaY = Mathf.Abs(t_rotateDeltaY);
            if (t_targetAngelY < t_rotateDeltaY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True once the remaining height has the opposite sign to the y step; a zero step never
        /// completes.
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

        #endregion
    }
}
