/*
 * Drives a robotic arm that takes goods from an upstream motion and hands them to a downstream
 * one, moving its joints by one gradient-descent inverse kinematics step per update. While idle,
 * the arm polls a queue of paths whose upstream motions asked Call_IsCanIntoGoods. When a
 * downstream motion can accept goods, the arm reaches to the pickup point and marks that entry
 * ready, then sets the upstream motion running so it can push goods in through
 * Call_IntoGoodsToTheEquipment. _animatorLevel and _animatorFunc form the state machine: 0 polls,
 * 2 reaches to pick up, 3 lifts with the goods, 4 carries them to the drop point, and 1 lifts
 * empty before polling again. The three wait lists stay index-aligned because every removal
 * deletes the same index from each.
 */
namespace ECS.MotionSimulationFuncs
{
    using MotionSimulationFuncs.Animators;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 机器人手臂专属函数
    /// </summary>
    public class AdsRoboticArmMotion : BaseMotion
    {
        //  控制杆
        protected ArmJoint[] _joints;
        //  各个关节的角度(起始位点中获取)
        protected float[] _angles;

        /// <summary>
        /// Finite-difference step, in degrees, added to one joint angle when estimating the slope
        /// of the distance to the target.
        /// </summary>
        private int SamplingDistance = 2; // Sampling distance for partial derivatives, referred to as sampling rate
        /// <summary>
        /// Step scale for gradient descent: the angle moves by this times the gradient. For
        /// example, a gradient of -0.05 turns the joint by +5 degrees in one update.
        /// </summary>
        private const float LearningRate = 100f;
        /// <summary>
        /// Used three ways: as the arrival distance of the end joint, as the gradient magnitude
        /// below which the reach counts as finished, and as the scale from goods size to world
        /// height in Call_GetTheTargetPos.
        /// </summary>
        private const float DistanceThreshold = 0.01f;
        /// <summary>
        /// Combined rotation of the root joint's ancestors, captured once in GetTheRootRotation.
        /// ForwardKinematics starts from it.
        /// </summary>
        private Quaternion _rootRotation;
        /// <summary>
        /// Current IK goal in world space. ToAnimator_Enter and several branches overwrite it
        /// before a new reach begins.
        /// </summary>
        private Vector3 _targetPos;

        /// <summary>
        /// Delegate run on every PlayMotion_Update. It is either Animator_Null (polling) or
        /// Animator_RobotisArm (one IK step).
        /// </summary>
        private Action _animatorFunc;
        /// <summary>
        /// 动画等级，用于区分不同状态的动画。0是无动画，1是向目标点运动，2是向放货点运动，3是向出口运动。
        /// </summary>
        private byte _animatorLevel;
        /// <summary>
        /// Shared scratch index for loops and for GetTheMotionPathIndex output. Every method that
        /// uses it overwrites it, so its value does not persist between calls.
        /// </summary>
        private int _loopIndex;

        /// <summary>
        /// Pickup positions, parallel by index to _waitReceiveGoodsQueue. Entries are added in
        /// Call_IsCanIntoGoods and removed in Call_IntoGoodsToTheEquipment or
        /// Call_RemoveTheMotionPath.
        /// </summary>
        private List<Vector3> _waitReceiveGoodsPosQueue;
        private List<bool> _waitReceiveGoodsStateQueue;
        /// <summary>
        /// Index of the wait entry being served. It is set when a pickup reach starts, and later
        /// used to mark that entry ready and then remove it.
        /// </summary>
        private int _currRecvGoodsIndexOfQueue;

        //  上一个输送带
        private BaseMotion _lastMotion;
        //  下一个输送带
        private BaseMotion _nextMotion;

        public override void OnInitializedMotion(uint t_entityID)
        {
            base.OnInitializedMotion(t_entityID);
            // Capacity 2 is only an initial size; the lists grow as more paths wait.
            _waitReceiveGoodsPosQueue = new List<Vector3>(2);
            _waitReceiveGoodsStateQueue = new List<bool>(2);
            // Needs the model's ArmJoint children to exist, because it reads their starting angles
            // and the root rotation.
            InitializedTheIK();
        }

        #region 运动生命周期

        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();
            // Each run starts in idle polling, level 0.
            ToNull_Enter();
        }

        /// <summary>
        /// 
        /// 如果是机器人手臂，需要做一个调用，用于检查现在不是放货就是取货，如果是取货，或是到取货点的话就停止运行，
        /// 然后上一个输送带调用这个方法，自身运行，直到机器人手臂取完货之后，自身再停止
        /// </summary>
        public override void PlayMotion_Update()
        {
            // The delegate is assigned in PlayMotion_Enter, so this must not run before that.
            _animatorFunc.Invoke();
        }

        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            //  对收货容器进行移除处理
            _loopIndex = _waitReceiveGoodsQueue.Count - 1;
            // Scans from the end and removes only the first match, together with the same index in
            // the position and state lists.
            while (_loopIndex >= 0)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsPosQueue.RemoveAt(_loopIndex);
                    _waitReceiveGoodsStateQueue.RemoveAt(_loopIndex);
                    break;
                }

                --_loopIndex;
            }

            var t_outIndex = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref t_outIndex))
            {
                //  如果不是上一个，就是下一个
                if (_receivingPathName == t_motionInfo._PathName.Value)
                {
                    _receivingPathName = "";
                    // The removed path is the one being served. How the arm recovers depends on
                    // how far the transfer got.
                    switch (_animatorLevel)
                    {
                        //  移动到货物的取货点
                        case 1:
                            // The upstream motion for the removed path is forgotten while the arm
                            // keeps lifting back.
                            _lastMotion = null;
                            break;

                        //  准备把货物移动至当前机器人手臂的最后一个关节
                        case 2:
                            // Pickup is abandoned mid-reach. The arm lifts to 2 units above the
                            // model base straight over its current end joint.
                            _targetPos = _joints[_joints.Length - 1].transform.position;
                            _targetPos.y = _transformC.Owner.ModelTrans.position.y + 2f;
                            ToAnimator_Enter(1, _targetPos);
                            break;

                        // Reached for levels 0, 3 and 4. Any goods being held are dropped and
                        // returned to the pool.
                        default:
                            _targetPos = _joints[_joints.Length - 1].transform.position;
                            _targetPos.y = _transformC.Owner.ModelTrans.position.y + 2f;
                            ToAnimator_Enter(1, _targetPos);
                            // The lift that was just started keeps running. The
                            // held goods are returned to the pool after their layer is restored.
                            _animatorFunc = Animator_RobotisArm;
                            // When levels 3 or 4 hold goods, the goods are at index 0 because the
                            // arm carries one item at a time.
                            if (_goodsInfos.Count > 0)
                            {
                                Singleton<PoolsManager>.Instance.SetModelObjLayerMask(_goodsInfos[0]._GoodsObj.gameObject, Singleton<PoolsManager>.Instance.modelRootObj.gameObject.layer);
                                Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[0]._GoodsObj);
                                _goodsInfos.RemoveAt(0);
                            }
                            break;
                    }
                }

                //  遍历当前货物组
                _loopIndex = _goodsInfos.Count - 1;
                // Walks backwards so RemoveAt does not shift entries not yet visited. Goods on the
                // removed path go back to the pool, and goods whose path index is higher move down
                // by one. For example, with the path at index 1 removed, goods at index 2 become
                // index 1.
                while (_loopIndex >= 0)
                {
                    //  如果该货物存储的属于要被为此的方向数据
                    //  就要手动推入对象池
                    if (_goodsInfos[_loopIndex]._IndexOfPath == t_outIndex)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[_loopIndex]._GoodsObj);
                        _goodsInfos.RemoveAt(_loopIndex);
                    }
                    //  指向的变大的，向后还有这么多，需要动态改变索引
                    else if (_goodsInfos[_loopIndex]._IndexOfPath > t_outIndex)
                    {
                        --_goodsInfos[_loopIndex]._IndexOfPath;
                    }

                    --_loopIndex;
                }

                //  移除当前对应的路径数据
                //  判断，如果该路径数据所在的目标方向组是空的时候，就退出运动
                _motionPathInfos.RemoveAt(t_outIndex);
                // Both path lists lose the same index, keeping them aligned with each other and
                // with the adjusted goods indices.
                _pathInfos.RemoveAt(t_outIndex);
                // With no paths left, the arm stops its motion.
                if (_motionPathInfos.Count == 0)
                {
                    //	设为默认状态
                    PlayMotion_Exit();
                }
            }
        }

        protected override Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            // For the last entity of the path, the target is the arm's current end joint.
            // Otherwise it is the interface root of the next entity, looked up in the adsorption
            // system.
            if (t_indexInPath == t_motionInfo._PathEntityIDs.Count - 1)
                _targetPos = _joints[_joints.Length - 1].transform.position;
            else
            {
                var t_targetEntityID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
                AdsorptionSystem.AdsorptionInfo t_entity;
                _adsorptionSystem.entitys.TryGetValue(t_targetEntityID, out t_entity);
                _targetPos = t_entity._AdsorptionComponent.InterfaceRoot.position;
            }

            //  表示的格子数量 * 小格子的大小，转换为世界的大小，以求得中心位置
            _targetPos += Vector3.up * (t_motionInfo._GoodsSize.Value.y * DistanceThreshold);
            return _targetPos;
        }

        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Goods are handed over at the previous entity's interface root, whatever the path
            // info says.
            return t_lastEntity._AdsorptionComponent.InterfaceRoot.position;
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            //  上一个是指向此实体的运输线，
            if (GetTheMotionPathIndex(t_pathName, ref _loopIndex))
            {
                // Records which path the goods belong to, so CallBack_AnimComplet and DeliverGoods
                // can find the path data later.
                t_goods._IndexOfPath = _loopIndex;


                /*  获取到当前实体
                 *  所在的运动路径数据
                 *  以及所在路径中所处的实体位置
                 */
                var t_motionInfo = _motionPathInfos[_loopIndex];
                var t_pathInfo = _pathInfos[_loopIndex];

                //  寻找上一个输送带
                //  也是将货物运到上一个输送带
                //  当输送带接收货物
                //  就要将机器人手臂停下工作
                _lastMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath - 1]);
                _goodsInfos.Add(t_goods);
                _lastMotion.Call_SetThisEquipmentToPause();

                //	查询当前实体所在路径数组中的下一位置实体
                _nextMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath + 1]);
            }


            //  移除队列中的等待，因为已经离开了
            _waitReceiveGoodsQueue.RemoveAt(_currRecvGoodsIndexOfQueue);
            _waitReceiveGoodsPosQueue.RemoveAt(_currRecvGoodsIndexOfQueue);
            _waitReceiveGoodsStateQueue.RemoveAt(_currRecvGoodsIndexOfQueue);

            //  存储到机器人的最后一个关节组件中
            t_goods._GoodsObj.SetParent(_joints[_joints.Length - 1].transform, true);
            _targetPos = _joints[_joints.Length - 1].transform.position;
            _targetPos.y = _transformC.Owner.ModelTrans.position.y + 2f;
            // Level 3 lifts the goods to 2 units above the model base, directly over the current
            // end joint.
            ToAnimator_Enter(3, _targetPos);
        }
        #endregion

        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            //  找到该线路是否是当前等待区线路之一
            _loopIndex = 0;
            // Linear search for the path name. When the name is absent, the loop ends with
            // _loopIndex equal to Count.
            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                if (t_pathName == _waitReceiveGoodsQueue[_loopIndex])
                {
                    break;
                }

                ++_loopIndex;
            }

            //  如果为-1，那就push进去，在次轮询中等待下一个;
            if (_loopIndex == _waitReceiveGoodsQueue.Count)
            {
                _waitReceiveGoodsPosQueue.Add(t_targetPos);
                _waitReceiveGoodsStateQueue.Add(false);
                _waitReceiveGoodsQueue.Add(t_pathName);
                return false;
            }
            //  否则就进行状态判断
            else
            {
                //  相当于是否已经可以收货了
                return _waitReceiveGoodsStateQueue[_loopIndex];
            }
        }

        //  轮询等待收货队列
        //  更新机器人的行走动画
        private void UpdateTheWaitReceiveGoodsQueue()
        {
            // Polls only while idle, so a new pickup never interrupts a running reach.
            if (_animatorLevel != 0)
            {
                return;
            }

            _loopIndex = 0;

            while (_loopIndex < _waitReceiveGoodsQueue.Count)
            {
                var t_targetPos = Vector3.zero;
                var t_outIndex = 0;
                t_targetPos = _waitReceiveGoodsPosQueue[_loopIndex];
                // _receivingPathName keeps the last path checked, even when that path is not selected.
                _receivingPathName = _waitReceiveGoodsQueue[_loopIndex];
                if (GetTheMotionPathIndex(_receivingPathName, ref t_outIndex))
                {
                    MotionSimulationSystem.MotionPathInfo t_motionInfo = null;
                    t_motionInfo = _motionPathInfos[t_outIndex];
                    var t_pathInfo = _pathInfos[t_outIndex];

                    //  这个轮询遍历的过程数据的循环，每压进去一个，只有一个是可以进行收货的
                    //  因为都是由上一个，压进来，要从下一个那里，拿到收货状态
                    //  如果是可以正常收货的
                    //  那么就让其走入收货状态，并记录当前正在操作的收货队列
                    if (_animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath + 1]).Call_IsCanIntoGoods(t_targetPos, _receivingPathName, t_motionInfo._GoodsName))
                    {
                        //  要去取货
                        _lastMotion = _animatorSystem.Call_GetTheTargetMotion(t_motionInfo._PathEntityIDs[t_pathInfo._IndexInThePath - 1]);
                        // Level 2 moves the end joint to the position the upstream motion gave
                        // when it asked.
                        ToAnimator_Enter(2, t_targetPos);
                        _currRecvGoodsIndexOfQueue = _loopIndex;
                        break;
                    }
                }

                ++_loopIndex;
            }
        }

        /// <summary>
        /// 与移出同理
        /// </summary>
        protected override bool DeliverGoods(int t_goodsIndex)
        {
            //	根据货物的所处隔位方向和类型组里存储的路径下标，获取到运动路径数据
            MotionSimulationSystem.MotionPathInfo t_motionInfo = null;
            // The goods' path index selects the path name passed to the downstream motion.
            t_motionInfo = _motionPathInfos[_goodsInfos[t_goodsIndex]._IndexOfPath];
            //	通过下一个输送带的输送方法将货物附加进输送带上
            _nextMotion.Call_IntoGoodsToTheEquipment(t_motionInfo._PathName.Value, _goodsInfos[t_goodsIndex]);
            //	分离的物体设置父对象为世界
            _goodsInfos[t_goodsIndex]._GoodsObj.SetParent(_transformC.Owner.ModelTrans.parent);
            //	移除释放了的货物数据
            _goodsInfos.RemoveAt(t_goodsIndex);
            return true;
        }

        /// <summary>
        ///  初始化角度数据
        /// </summary>
        private void InitializedTheIK()
        {
            // Joint order comes from Unity's hierarchy traversal. Index 0 is treated as the root
            // and the last index as the end effector.
            _joints = _transformC.Owner.ModelTrans.GetComponentsInChildren<ArmJoint>();
            _angles = new float[_joints.Length];
            for (var i = 0; i < _joints.Length; i++)
            {
                var t_currentJoint = _joints[i];
                // Only the component for each joint's declared axis is read. Any other axis value
                // leaves the angle at 0.
                switch (t_currentJoint._rotationAxis)
                {
                    case 'x':
                        _angles[i] = t_currentJoint.transform.localRotation.eulerAngles.x;
                        break;
                    case 'y':
                        _angles[i] = t_currentJoint.transform.localRotation.eulerAngles.y;
                        break;
                    case 'z':
                        _angles[i] = t_currentJoint.transform.localRotation.eulerAngles.z;
                        break;
                }
            }
            GetTheRootRotation();
        }
        private void GetTheRootRotation()
        {
            // Calculate the combined rotation of the parent objects of the root joint exactly once
            int depth = 0;
            Transform rootParent = _joints[0].transform.parent;
            // Counts ancestors up to the scene root, which sets the size of the array below.
            while (rootParent != null)
            {
                depth++;
                rootParent = rootParent.parent;
            }

            _rootRotation = Quaternion.identity;
            if (depth == 0)
                return;

            Transform[] parents = new Transform[depth];
            parents[0] = _joints[0].transform.parent;
            for (int i = 1; i < depth; i++)
                parents[i] = parents[i - 1].parent;

            // Multiplies from the topmost ancestor down, giving the root joint's parent rotation
            // in world space at initialization.
            for (int i = depth - 1; i >= 0; i--)
                _rootRotation *= parents[i].localRotation;
        }

        /// <summary>
        /// 正矩阵运动
        /// </summary>
        public Vector3 ForwardKinematics(float[] angles)
        {
            // Starts at the root joint's world position. Each later joint adds its offset, rotated
            // by all earlier joint angles.
            var prevPoint = _joints[0].transform.position;

            var rotation = _rootRotation;
            // The last angle never enters this sum, so the end joint's own rotation does not move
            // the computed point.
            for (var i = 1; i < _joints.Length; i++)
            {
                rotation *= Quaternion.AngleAxis(angles[i - 1], _joints[i - 1].RotationAxis);
                prevPoint += rotation * _joints[i].GetThePosOffset();
            }

            return prevPoint;
        }

        public float DistanceFromTarget()
        {
            var point = ForwardKinematics(_angles);
            // This is the cost that PartialGradient and InverseKinematics try to reduce.
            return GlobalMath.CalculateDistanceSquare(point, _targetPos);
        }

        public float PartialGradient(int i)
        {
            var angle = _angles[i];

            var f_x = DistanceFromTarget();

            // Forward difference: the cost is evaluated again with this joint turned by
            // SamplingDistance degrees, and the angle is then restored. For example, 4.0 before
            // and 3.9 after gives a gradient of -0.05.
            _angles[i] += SamplingDistance;
            var f_x_plus_d = DistanceFromTarget();

            var gradient = (f_x_plus_d - f_x) / SamplingDistance;

            _angles[i] = angle;

            return gradient;
        }

        /// <summary>
        /// 反矩阵运动
        /// </summary>
        public void InverseKinematics()
        {
            //  如果距离很小，就直接回调并返回
            if (Vector3.Distance(_targetPos, _joints[_joints.Length - 1].transform.position) < DistanceThreshold)
            {
                CallBack_AnimComplet();
                return;
            }
            // Updates run from the second-to-last joint toward the root. Each gradient already
            // sees the angles changed earlier in the same pass, which is one descent step per
            // frame.
            for (var i = _joints.Length - 2; i >= 0; i--)
            {
                var gradient = PartialGradient(i);

                // A nearly flat slope on any joint ends the reach, even if the end joint is still
                // outside the arrival distance.
                if (Mathf.Abs(gradient) < DistanceThreshold)
                {
                    CallBack_AnimComplet();
                    return;
                }
                _angles[i] -= LearningRate * gradient;

                var t_currentJoint = _joints[i];

                //	约束处理
                if (t_currentJoint._MinAngle != t_currentJoint._MaxAngle)
                {
                    _angles[i] = Mathf.Clamp(_angles[i], t_currentJoint._MinAngle, t_currentJoint._MaxAngle);
                }

                //	角度赋值
                switch (t_currentJoint._rotationAxis)
                {
                    //	水平方向运动
                    case 'x':
                        t_currentJoint.transform.localEulerAngles = new Vector3(_angles[i], 0, 0);
                        break;

                    //	垂直方向运动
                    case 'z':
                        t_currentJoint.transform.localEulerAngles = new Vector3(0, 0, _angles[i]);
                        break;

                    //	垂直带状运动
                    case 'y':
                        t_currentJoint.transform.localEulerAngles = new Vector3(0, _angles[i], 0);
                        break;
                }
            }
        }

        #region 动画函数


        /// <summary>
        /// 匯回到默认
        /// </summary>
        private void ToNull_Enter()
        {
            _animatorLevel = 0;
            _animatorFunc = Animator_Null;
        }

        /// <summary>
        /// 空动画(等待)：空闲时轮询等待收货队列
        /// </summary>
        protected void Animator_Null()
        {
            UpdateTheWaitReceiveGoodsQueue();
        }

        /// <summary>
        /// 目标指定动画
        /// </summary>
        /// <param name="t_targetPos">目标点</param>
        protected void ToAnimator_Enter(byte t_level, Vector3 t_targetPos)
        {
            _animatorLevel = t_level;
            _targetPos = t_targetPos;
            _animatorFunc = Animator_RobotisArm;
        }

        /// <summary>
        /// 抓取中动画
        /// </summary>
        protected void Animator_RobotisArm()
        {
            InverseKinematics();
        }

        /// <summary>
        /// 动画完成回调
        /// </summary>
        protected void CallBack_AnimComplet()
        {
            switch (_animatorLevel)
            {
                //  =========取货点到货物取货点
                case 1:
                    // Level 1 finishes an empty lift. The arm goes back to polling, or stops if no
                    // path is left.
                    ToNull_Enter();
                    if (_motionPathInfos.Count == 0)
                    {
                        //  自身没有路径 待机
                        PlayMotion_Exit();
                    }
                    else
                    {
                        // The downstream motion, paused before delivery, starts again. Polling
                        // runs right away, so a waiting path can be served in the same frame.
                        _nextMotion?.Call_SetThisEquipmentToRunning();
                        UpdateTheWaitReceiveGoodsQueue();
                    }
                    _nextMotion = null;
                    break;

                //  取货的一个动画完成，要放置到机器人手臂
                case 2:
                    // Marks the served entry ready, so the upstream motion's next
                    // Call_IsCanIntoGoods returns true once it is running again.
                    _waitReceiveGoodsStateQueue[_currRecvGoodsIndexOfQueue] = true;
                    _lastMotion.Call_SetThisEquipmentToRunning();
                    break;

                //  =========取货点到货物最后一个关节点
                //  表示已经拿到货物了
                case 3:
                    // The goods' path index selects the path info whose second target position is
                    // the drop point.
                    var t_pathInfo = _pathInfos[_goodsInfos[0]._IndexOfPath];

                    _lastMotion?.Call_SetThisEquipmentToRunning();
                    ToAnimator_Enter(4, t_pathInfo._TargetPosInThePath[1]);
                    break;

                //  =========从机械臂出口点放出来
                case 4:
                    // The downstream motion is paused before the goods are handed over. Level 1
                    // completion restarts it.
                    _nextMotion?.Call_SetThisEquipmentToPause();
                    DeliverGoods(0);
                    _targetPos = _joints[_joints.Length - 1].transform.position;
                    _targetPos.y = _transformC.Owner.ModelTrans.position.y + 2f;
                    ToAnimator_Enter(1, _targetPos);
                    break;
            }
        }

        #endregion
    }
}
