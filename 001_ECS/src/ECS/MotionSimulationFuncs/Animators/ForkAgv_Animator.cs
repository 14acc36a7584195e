/*
 * Drives a forklift AGV model through a staged pick-and-drop sequence. It swaps the
 * `_animatorFunc` step method and advances the `_animatorLevel` stage counter. A task without
 * goods starts at stage 1: it follows the path, turns, sets the carriage to pre-pick height, backs
 * in, lifts and invokes the callback. A task with goods starts at stage 5: it lifts and pulls out,
 * lowers, follows the path, turns to back up to the drop point, sets the load down, drives clear
 * and lowers the carriage. Move, rotate and lift step methods advance one increment per call and
 * pick their successor from `_animatorLevel` when they complete. Throttled raycasts can freeze
 * driving, and turns wait on their own clearance check.
 */
using System.Collections.Generic;
using UnityEngine;
using static ECS.AnimatorSystem;

namespace ECS.MotionSimulationFuncs.Animators
{
    /// <summary>
    /// 叉车执行机构，响应外部的动作指令。（功能移动，取货，避让，与单纯的做旋转不一样。）
    /// </summary>
    public class ForkAgv_Animator : BaseAGV_Animator
    {
        /// <summary>
        /// 叉车提升结构
        /// </summary>
        protected Transform _liftingObj;
        /// <summary>
        /// 提升结构节数。只包括纯提升节，(0，1，2，3)，不含货叉；最后一节才是货叉，不包含在内返回的值也将是一个列表中包含一个h空的列表
        /// </summary>
        protected List<Transform> _liftingArr;
        /// <summary>
        /// 单节提升节的长度
        /// </summary>
        private float _liftingPartsLength;
        /// <summary>
        /// 提升节层
        /// </summary>
        private int _liftingLevelIndex;
        /// <summary>
        /// 提升目标高度。不是索引
        /// </summary>
        private Vector3 _liftingTargetPos;
        /// <summary>
        /// 目标距离AGV的最短距离，该数值就是最短路径
        /// </summary>
        private float _minAimLength;
        /// <summary>
        /// 叉车提升节的初始高度：叉车的初始高度就是卡板的高度
        /// </summary>
        private float _liftDefaultOffsetY;
        /// <summary>
        /// 叉车货物初始的偏移高度
        /// </summary>
        private float _goodsOffsetY;
        /// <summary>
        /// 叉车到目的地时货叉的高度偏移
        /// </summary>
        private float _forkOffsetYToTarget;
        /// <summary>
        /// 叉车的目标AGV转向页面序列
        /// </summary>
        private int _targetPosIndex;
        /// <summary>
        /// 叉车行进到目标路径点的索引
        /// </summary>
        private int _currentPathIndex;
        /// <summary>
        /// 叉车提升的速度
        /// </summary>
        private float _liftSpeed;
        /// <summary>
        /// 叉车动画的程序进度，此表示的是动作过程！！！
        /// </summary>
        private byte _animatorLevel;
        /// <summary>
        /// 静态避让最大的检测步骤
        /// </summary>
        protected byte _maxAvoidCheckNum;
        /// <summary>
        /// 叉车旋转的总帧数
        /// </summary>
        private int _rotateFrame;
        /// <summary>
        /// 叉车当前的帧数
        /// </summary>
        private int _currFrame;

        /// <summary>
        /// Sets the fixed tuning after the base initialisation. The lift speed is later multiplied
        /// by `Time.deltaTime` wherever `_moveDelta` is built. The offsets feed the pick and drop
        /// heights, e.g. a pick y of 1.0 gives 1.05 and then 1.13. For the blocking-check
        /// intervals, 20 is the short one and 60 the long one used after an obstacle is seen. The
        /// list capacity of 2 matches `ResetTheLiftingObj`, which adds the mast and at most one
        /// further stage.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            _liftSpeed = 0.5f;
            _goodsOffsetY = 0.130f;
            _forkOffsetYToTarget = 0.080f;
            _AgvType = AGV_Type.forkAGV;
            _avoidCheckDelta = 20;
            _maxAvoidCheckNum = 60;
            _liftingArr = new List<Transform>(2);
        }

        /// <summary>
        /// Derives turn geometry from the model size. `_roundRadius` is the mean of length (z) and
        /// width (x), so length 2 and width 1 give 1.5. `_minAimLength` adds half the length, that
        /// radius and the goods size, giving 1 + 1.5 + `_goodsSize`. The blocking ray length equals
        /// `_moveSpeed`, so faster vehicles look further ahead. The lift parts are then rebuilt
        /// from the current device model.
        /// </summary>
        public override void OnResetTheDeviceObj(TransformComponent t_transC ,AnimatorComponent t_animatorC)
        {
            base.OnResetTheDeviceObj(t_transC,t_animatorC);
            //最短路径必须小于路径长度的1/3---这里限制调度的逻辑
            _roundRadius = (_selfComponent.GetTheModelsSize().z+ _selfComponent.GetTheModelsSize().x)*0.5f;
            _minAimLength = _selfComponent.GetTheModelsSize().z * 0.5f + _roundRadius + _goodsSize;
            //叉车AGV的长度基本上比宽度要大
            _avoidLightLenght = _moveSpeed;
            ResetTheLiftingObj();
        }

        /// <summary>
        /// Expands a two-point path into four points so the route runs in axis-aligned legs. It
        /// goes half the dominant axis, then the whole minor axis, then the remaining half.
        /// Example: (0,0,0) to (10,0,4) becomes (0,0,0), (5,0,0), (5,0,4), (10,0,4). The inserted
        /// corners keep the first point's y, and when the minor component is zero the two corners
        /// coincide. Paths of any other length are left as the base call set them.
        /// </summary>
        public override void SetTheWorkPath(List<Vector3> t_paths)
        {
            base.SetTheWorkPath(t_paths);
            if(_pathPoints.Count==2)
            {
                // The final point is copied before index 1 is overwritten with the first corner.
                Vector3 t_finalPos = _pathPoints[1];
                Vector3 t_disVec = _pathPoints[1] - _pathPoints[0];
                // On a tie between |x| and |z| the else branch runs, so the z half is travelled
                // first.
                if(Mathf.Abs(t_disVec.x)>Mathf.Abs(t_disVec.z))
                {
                    _pathPoints[1] = _pathPoints[0] + new Vector3(t_disVec.x * 0.5f, 0.0f, 0.0f);
                    _pathPoints.Add(_pathPoints[1] + new Vector3(0.0f, 0.0f, t_disVec.z));
                    _pathPoints.Add(t_finalPos);
                }
                else
                {
                    _pathPoints[1] = _pathPoints[0] + new Vector3(0.0f, 0.0f, t_disVec.z * 0.5f);
                    _pathPoints.Add(_pathPoints[1] + new Vector3(t_disVec.x, 0.0f, 0.0f));
                    _pathPoints.Add(t_finalPos);
                }
            }
        }

        /// <summary>
        /// Abort path. When a device is assigned, the carriage goes back to its resting local
        /// height and every entry of `_liftingArr`, including the mast at index 0, goes back to
        /// local y 0. The task state, goods, callback and stage counter are cleared in every case,
        /// so the next task starts from stage 0 state.
        /// </summary>
        public override void RemoveTheAnimatorTask()
        {
            base.RemoveTheAnimatorTask();
            if (_deviceObj != null)
            {//重置升降节高度
                _liftingTargetPos = _liftingObj.localPosition;
                _liftingTargetPos.y = _liftDefaultOffsetY;
                _liftingObj.localPosition = _liftingTargetPos;
                //重置其升级节高度
                for (int i = 0; i < _liftingArr.Count; i++)
                {
                    _liftingTargetPos = _liftingArr[i].localPosition;
                    _liftingTargetPos.y = 0.0f;
                    _liftingArr[i].localPosition = _liftingTargetPos;
                }
            }
            _animatorFunc = Animator_Null;
            _isIdle = true;
            _goodsInfo = null;
            _callBack = null;
            _animatorLevel = 0;
        }

        /// <summary>
        /// Starts the carrying phase at stage 5, which is the first case `Animator_Lifting_Goods`
        /// handles. The carriage rises by `_forkOffsetYToTarget` along the device up axis to take
        /// the load. The previous equipment is paused first. `_moveDelta` is the per-call lift
        /// step, built from the frame time sampled at this moment.
        /// </summary>
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, int t_deviceIndex
            , float t_moveSpeed, float t_pullingSpeed, GoodsInfo t_goodsInfo, System.Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_goodsInfo, t_callBack);
            _lastMotion.Call_SetThisEquipmentToPause();//上一个设备关闭
            _animatorLevel = 5;//变更程序进度
            _currentPathIndex = 0;
            _moveTargetPos = _liftingObj.position + _forkOffsetYToTarget * _deviceObj.up;
            _moveDelta = _moveTargetPos.y < _liftingObj.position.y ? -_liftingObj.up : _liftingObj.up;
            _moveDelta *= _liftSpeed * Time.deltaTime;
            _animatorFunc = Animator_Lifting_Goods;
        }

        /// <summary>
        /// Starts the approach phase at stage 1 with avoidance on and no goods, then picks the
        /// first motion from the first path leg. `UpdateTheMotionState` reads `_pathPoints[1]`, so
        /// the path must hold at least two points when this runs.
        /// </summary>
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, int t_deviceIndex
            , float t_moveSpeed, float t_pullingSpeed, System.Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_callBack);
            _goodsInfo = null;
            _animatorLevel = 1;//变更程序进度
            _isNeedAvoiding = true;//此时叉车允许避让
            UpdateTheMotionState();
        }

        /// <summary>
        /// 确定动作状态
        /// </summary>
        protected void UpdateTheMotionState()
        {//路径长度必须大于或等于2:路径还需要包含停止取货路径，所以不可能只有1条路径
            // Measures the signed angle from the heading to the first leg, `_pathPoints[0]` to
            // `[1]` flattened. It switches on the rounded absolute value in whole degrees, so only
            // 0, 90 and 180 get their own branch; 89.6 counts as 90 while 45 takes the default
            // branch.
            float t_angle = 0.0f;//转弯角度
            _currentPathIndex = 1;//具体角度和动画第一个动作
            _moveTargetPos = _pathPoints[_currentPathIndex];
            Vector3 t_moveVec = _moveTargetPos - _pathPoints[_currentPathIndex-1];
            t_moveVec.y =0.0f;
            t_angle = Vector3.SignedAngle(_deviceObj.forward, t_moveVec, _deviceObj.up);
            switch (Mathf.RoundToInt(Mathf.Abs(t_angle)))
            {
                case 0://不转换执行所有动作
                    // Already aligned. With three points, the target is pushed one radius beyond
                    // the first point. Otherwise the vehicle stops one radius short of it, or
                    // stays put when less than a radius remains along the heading; radius 1.5 with
                    // 1.2 to go arrives at once.
                    if(_pathPoints.Count==3)
                    {//说明目标点到潜在的转向点的距离小于两个转弯直径
                        _avoidLightDir = _deviceObj.forward;
                        _moveTargetPos += _avoidLightDir * _roundRadius;
                    }
                    else
                    {//路径长度、减去转弯半径得到转弯点，如果已经超过转弯点直接作为转弯点
                        t_moveVec = _moveTargetPos - _deviceObj.position;
                        float t_length = Vector3.Dot(_deviceObj.forward, t_moveVec);
                        _avoidLightDir = _deviceObj.forward;
                        if(Mathf.Abs(t_length)<_roundRadius)
                        {
                            _moveTargetPos = _deviceObj.position;
                        }
                        else
                        {
                            _moveTargetPos -= _avoidLightDir * _roundRadius;
                        }
                        
                    }
                    _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                    _animatorFunc = Animator_Move_NoGoods;
                    break;
                case 90://不用转向的最终转弯：且转弯角度为90度
                    // Perpendicular first leg. With two points, the target is one radius past
                    // `_pathPoints[1]` along the current heading. Otherwise the vehicle heads for
                    // a point one radius short of `_pathPoints[0]`. It steers straight at that
                    // point unless the squared horizontal distance is 0.1 or less (about 0.32
                    // units), where the current forward is kept.
                    if(_pathPoints.Count==2)
                    {//说明此时仅仅留出叉车转向的时间
                        _moveTargetPos += _deviceObj.forward * _roundRadius;
                        _moveDelta = _deviceObj.forward;
                    }
                    else
                    {
                        _currentPathIndex = 0;
                        _moveTargetPos = _pathPoints[_currentPathIndex];
                        //获取终点前的转弯点
                        _moveTargetPos -= _deviceObj.forward * _roundRadius;
                        _moveDelta = _moveTargetPos - _deviceObj.position;
                        _moveDelta.y = 0.0f;
                        if (_moveDelta.x* _moveDelta.x + _moveDelta.z* _moveDelta.z > 0.1f)
                        {
                            _avoidLightDir = _moveDelta.normalized;
                        }
                        else
                        {
                            _avoidLightDir = _deviceObj.forward;
                        }
                    }
                    // In the two-point branch `_avoidLightDir` is not set above, so the step
                    // direction is whatever it already held. Avoidance is switched off for this
                    // start.
                    _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                    _animatorFunc = Animator_Move_NoGoods;
                    _isNeedAvoiding = false;
                    break;
                // Reversed first leg: the vehicle swings a quarter turn backwards about a pivot to
                // its right at distance d. d is a third of the forward distance to the point when
                // that is under three radii, otherwise one radius. Radius 1.5 with the point 3
                // ahead gives about 0.99. A point behind the vehicle gives a negative d, which
                // puts the pivot on the left.
                case 180:
                    t_moveVec = _moveTargetPos - _deviceObj.position;
                    float t_deviceLength = Vector3.Dot(_deviceObj.forward, t_moveVec);
                    _avoidLightDir = -_deviceObj.forward;
                    if (Mathf.Abs(t_deviceLength) < _roundRadius*3.0f)
                    {
                        t_deviceLength *= 0.33f;
                    }else
                    {
                        t_deviceLength = _roundRadius;
                    }
                    t_angle = -90.0f;
                    // The per-call angle is the negated frame time times the pulling speed. The
                    // frame count is floored and the step recomputed so the steps add up to
                    // exactly −90°. Example: 0.03 s and 45 give −1.35, 66 frames, then about
                    // −1.364 per call.
                    _roundAngleDelta = Time.deltaTime * -_pullingSpeed;
                    _rotateFrame = Mathf.FloorToInt(t_angle / _roundAngleDelta);
                    _roundAngleDelta = t_angle / _rotateFrame;
                    _currFrame = 0;
                    _currentPathIndex = 0;//剩余途径
                    _roundCenterPos = _deviceObj.position + (_deviceObj.right* t_deviceLength);
                    _moveTargetPos = _deviceObj.position + _avoidLightDir * t_deviceLength;
                    _animatorFunc = Animator_Rotate_NoGoods;
                    break;
                // Any other angle. The model first turns on the spot by the signed angle. The
                // forward projection to the first point then chooses between stopping one radius
                // short and arriving at once, as in the aligned case.
                default:
                    _deviceObj.Rotate(_deviceObj.up, t_angle);
                    t_moveVec = _moveTargetPos - _deviceObj.position;
                    t_deviceLength = Vector3.Dot(_deviceObj.forward, t_moveVec);
                    _avoidLightDir = _deviceObj.forward;
                    if (Mathf.Abs(t_deviceLength) < _roundRadius)
                    {
                        _moveTargetPos = _deviceObj.position;
                    }
                    else
                    {
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                    }
                    _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                    _animatorFunc = Animator_Move_NoGoods;
                    break;
            }
        }

        /// <summary>
        /// 重置叉车提升结构的信息
        /// </summary>
        private void ResetTheLiftingObj()
        {
            // Rebuilds `_liftingArr` from the model. The child named 提升结构 becomes entry 0, and its
            // `BoxCollider` height sets the stage length; without a collider the previous length
            // is kept. `ResetTheLiftingParts` may add one more stage. `_liftingObj` is then
            // repointed to the child named 载货台, so afterwards it is the part the lift step methods
            // move with the goods. Its current local y becomes the resting height used by later
            // lowers and resets.
            _liftingArr.Clear();
            _liftingObj = _deviceObj.Find("提升结构");
            if (_liftingObj != null)
            {
                _liftingArr.Add(_liftingObj);
                BoxCollider t_boxCollider = _liftingObj.GetComponent<BoxCollider>();
                if (t_boxCollider != null)
                {
                    _liftingPartsLength = t_boxCollider.size.y;
                }
                ResetTheLiftingParts(_liftingObj);
            }
            _liftingObj = _deviceObj.Find("载货台");
            _liftDefaultOffsetY = _liftingObj.localPosition.y;
        }

        /// <summary>
        /// 判断在Y轴完成移动
        /// </summary>
        /// <param name="t_pos">当前位置</param>
        /// <param name="t_targetPos">目标位置</param>
        /// <returns></returns>
        protected bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos)
        {
            // Overshoot test on y only: it is true once the remaining gap points against the step,
            // meaning the target was passed. Example: lift at 1.0, target 1.5, step +0.01 gives
            // 0.5 × 0.01 > 0, so false. At 1.505 the gap is −0.005, the product is negative, so
            // true. An exact landing gives 0 and is not reported, and a step with |y| ≤ 0.0001
            // never completes.
            t_targetPos.y -= t_pos.y;
            if (t_targetPos.y * _moveDelta.y < 0.0f && Mathf.Abs(_moveDelta.y) > 0.0001f)
            {//那如果差距本身为正或者负，这要移动的方向和差值不一致那就是已经经过了目标点
                return true;
            }
            return false;
        }

        /// <summary>
        /// 用在行进方向检测----此检测会有偏差，对，比如：将障碍物放置叉车的左侧或右侧
        /// </summary>
        /// <param name="t_lightLength">避让检测的距离</param>
        /// <returns>是否避让</returns>
        public override bool CheckTheAvoidStateOfAGV(float t_lightLength)
        {
            // Probes a sphere of radius 0.5 centred 0.6 beyond the front half-length. Along the
            // device down axis it sits 0.6 above the model bottom when the origin is at
            // mid-height, so it spans about 0.1 to 1.1 above the bottom. Any collider on
            // `_modelLayer` counts, whatever its tag, and `_avoidLightDir` is reset to forward as
            // a side effect.
            _avoidLightDir = _deviceObj.forward;
            Vector3 t_scopePos = _deviceObj.position + _avoidLightDir * (_selfComponent.GetTheModelsSize().z*0.5f+0.6f);
            t_scopePos -= _deviceObj.up * (_selfComponent.GetTheModelsSize().y * 0.5f - 0.6f);
            if (Physics.CheckSphere(t_scopePos, 0.5f, _modelLayer))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设备静态避让检测：当叉车要转向时，统一使用静态避让状态
        /// </summary>
        /// <param name="t_startPos">静态避让检测开始点</param>
        /// <param name="t_rayVec">射线检测方向</param>
        /// <param name="t_lightLength">避让检测的距离</param>
        /// <returns>是否避让</returns>
        public override bool CheckTheAvoidStateOfAGV(Vector3 t_startPos, Vector3 t_rayVec, float t_lightLength)
        {//此骨骼检测不应该比AGV的检测短。
            // Casts along `t_rayVec` at 0.1, 0.2 and 0.3 above the model bottom, taking
            // `t_startPos` at mid-height and offsetting along world up. Only a nearest hit tagged
            // Movable blocks, so a ray stopped by an untagged collider passes even with a Movable
            // object behind it. A block also sets the long recheck interval, and a clear result
            // restores 20.
            Vector3 t_checkFromPos = t_startPos - Vector3.up  * (_selfComponent.GetTheModelsSize().y * 0.5f-0.1f);
            if (Physics.Raycast(t_checkFromPos, t_rayVec, out _hitinfo, t_lightLength, _modelLayer) 
                && _hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                _avoidCheckDelta = _maxAvoidCheckNum;
                return _isAvoiding;
            }
            t_checkFromPos.y += 0.1f;
            if (Physics.Raycast(t_checkFromPos, t_rayVec, out _hitinfo, t_lightLength, _modelLayer)
                && _hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                _avoidCheckDelta = _maxAvoidCheckNum;
                return _isAvoiding;
            }
            t_checkFromPos.y += 0.1f;
            if (Physics.Raycast(t_checkFromPos, t_rayVec, out _hitinfo, t_lightLength, _modelLayer)
                && _hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                _avoidCheckDelta = _maxAvoidCheckNum;
                return _isAvoiding;
            }
            _isAvoiding = false;
            _avoidCheckDelta = 20;
            return _isAvoiding;
        }

        protected override void UpdateTheAGVIsBeBlocked()
        {
            // Throttles the forward ray: the counter climbs to `_avoidCheckDelta` and the ray
            // fires on the following call. With an interval of 20 it fires once every 22 calls. On
            // skipped calls `_isAvoiding` keeps its last value, so a stopped vehicle stays stopped
            // at least until the next firing.
            if (_currAvoidDelta > _avoidCheckDelta)
            {
                _currAvoidDelta = 0;
            }
            else
            {
                _currAvoidDelta++;
                return;
            }
            // The ray starts at the face the vehicle is driving toward, raised by the carriage's
            // resting height. Both the offset and the direction use `_avoidLightDir`, so when
            // reversing it starts at the rear. It reaches `_avoidLightLenght` and only
            // Movable-tagged hits stop the vehicle.
            if (Physics.Raycast(_deviceObj.position + _avoidLightDir * (_selfComponent.GetTheModelsSize().z * 0.5f)
                 + _deviceObj.up * _liftDefaultOffsetY, _avoidLightDir, out _hitinfo, _avoidLightLenght, _modelLayer))
            {
                if (_hitinfo.transform.CompareTag("Movable"))//暂时给AGV打上Movable的标记
                {
                    _isAvoiding = true;
                    return;
                }
            }
            _isAvoiding = false;
        }

        #region 私有函数
        /// <summary>
        /// 叉车提升节的重置
        /// </summary>
        /// <param name="t_parentObj"></param>
        protected void ResetTheLiftingParts(Transform t_parentObj)
        {
            // Adds at most one direct child of `t_parentObj`: the one with the most children of
            // its own, with the first winning a tie. A child without children is never chosen,
            // because its count must beat the starting value 0. Deeper descendants are not
            // scanned.
            if (t_parentObj.childCount == 0)
            {
                return;
            }
            int t_maxChildCount = 0;
            int t_childCount = 0;
            Transform t_childObj = null;
            Transform t_unityChildTransform = null;
            for (int i = 0; i < t_parentObj.childCount; i++)
            {
                t_unityChildTransform = t_parentObj.GetChild(i);
                t_childCount = t_unityChildTransform.childCount;
                if (t_maxChildCount < t_childCount)
                {
                    t_maxChildCount = t_childCount;
                    t_childObj = t_unityChildTransform;
                }
            }
            if (t_childObj != null)
            {
                _liftingArr.Add(t_childObj);
            }
        }



        private void Animator_Move_Goods()
        {
            // One driving step with the load. Nothing moves while `_isAvoiding` is set. The load
            // is shifted by the same vector as the vehicle on every step and on the final snap, so
            // it keeps its place on the forks.
            UpdateTheAGVIsBeBlocked();
            if (_isAvoiding)
            {
                return;
            }
            if (IsCompleteTheMove(_deviceObj.position, _moveTargetPos))
            {
                //设置到目标位置
                _moveDelta = _moveTargetPos - _deviceObj.position;
                _moveDelta.y = 0.0f;
                _deviceObj.position += _moveDelta;
                _goodsInfo._GoodsObj.position += _moveDelta;//同时取货物的位置纠正
                switch (_animatorLevel)
                {
                    // Stage 6, after pulling out with the load: bring the carriage back to its
                    // resting height above the vehicle and restart `_lastMotion`. The step is
                    // scaled before the multi-stage target is built, which uses −up explicitly.
                    case 6:
                        _moveTargetPos = _liftingObj.position;
                        _moveTargetPos.y = _deviceObj.position.y + _liftDefaultOffsetY;//提升节+底部距离
                        _moveDelta = -_deviceObj.up;//-
                        _moveDelta *= _liftSpeed * Time.deltaTime;
                        //下降时通知卸货地设备启动
                        _lastMotion.Call_SetThisEquipmentToRunning();
                        // Whole stage lengths to travel decide the lift mode. With two entries and
                        // length 0.5, a 0.7 drop gives 1 and starts at index 1, so only the last
                        // stage moves. A 1.2 drop gives 2 and starts at index 0, so both stages
                        // move in turn. Under 0.5 gives 0 and the carriage moves alone. Larger
                        // counts clamp to index 0.
                        _liftingLevelIndex = Mathf.FloorToInt(Mathf.Abs(_moveTargetPos.y - _liftingObj.position.y) / _liftingPartsLength);
                        if (_liftingLevelIndex > 0 && _liftingArr.Count > 0)
                        {
                            _liftingLevelIndex = _liftingArr.Count - _liftingLevelIndex;
                            if (_liftingLevelIndex < 0)
                            {
                                _liftingLevelIndex = 0;
                            }
                            // The first stage target is one stage length below the current last
                            // stage, matching the downward step.
                            _liftingTargetPos = _liftingArr[_liftingArr.Count - 1].position - _deviceObj.up * _liftingPartsLength;
                            _animatorFunc = Animator_MulLifting_Goods;
                            break;
                        }
                        _animatorFunc = Animator_Lifting_Goods;
                        break;
                    // Stage 8: reached the approach point or a corner with the load. The method
                    // aims at the next path point and sets up a turn about a pivot.
                    case 8:
                        //此时取到了货，路径点走完，计算下一个目标位置，设置动作为旋转
                        _currentPathIndex++;
                        _moveTargetPos = _pathPoints[_currentPathIndex];
                        _afterTurnDir = _moveTargetPos - _deviceObj.position;
                        //确定提升轴方向的偏差量
                        float t_liftingDir_length = Vector3.Dot(_deviceObj.forward, _afterTurnDir);
                        float t_angle = 0.0f;
                        _afterTurnDir = _moveTargetPos- _pathPoints[_currentPathIndex-1];
                        _afterTurnDir.y = 0.0f;
                        // On the final leg the vehicle turns its rear toward the travel direction
                        // so it can back to the drop point. The angle is measured to the reversed
                        // leg, the clearance length is the leg's sideways extent, and avoidance is
                        // switched off.
                        if(_currentPathIndex== _pathPoints.Count - 1)//此时到路径点的终点，此时相反方向
                        {
                            //提升轴方向偏差量：带目标胶囊体的保存124.5，
                            //此时表示所动路径的线程距离目标位置的距离，目标位置不带货物和目标位置带货物的
                            //距离是不一样的。
                            //一、.逻辑1：目标位置在安全区域
                            _turnCheckLength = Vector3.Dot(_afterTurnDir,_deviceObj.right);
                            _turnCheckLength = Mathf.Abs(_turnCheckLength);
                            //进行中断避让检测：起点为轴向位置，避让长度为叉车的长度，需要知道运动的方向：即转弯方向。
                            _afterTurnDir = _afterTurnDir.normalized;
                            t_angle = Vector3.SignedAngle(_deviceObj.forward, -_afterTurnDir, _deviceObj.up);
                            _roundAngleDelta = -_pullingSpeed;
                            _isNeedAvoiding = false;
                            _avoidLightDir = -_deviceObj.forward;
                        }
                        else
                        {//转向的过程中应该先检车提升轴方向是否正常：不能放置货物就障碍物前面
                            //更上一次运动得到转弯点的方法不一样，一此基于提升节方向，二基与车头方向
                            _turnCheckLength = _selfComponent.GetTheModelsSize().z;
                            //进行中断避让检测：骨架轴满足不能低于5cm，只检测满足车高的
                            //避让长度为叉车的长度，需要知道运动的方向：即转弯方向。
                            _afterTurnDir = _afterTurnDir.normalized;
                            t_angle = Vector3.SignedAngle(_deviceObj.forward, _afterTurnDir, _deviceObj.up);
                            _roundAngleDelta = _pullingSpeed;
                            _avoidLightDir = _deviceObj.forward;
                        }
                        
                        //首先进行避让检测
                        //计算转弯角度:向量夹角
                        _roundAngleDelta *= Time.deltaTime;
                        _rotateFrame = Mathf.FloorToInt(t_angle / _roundAngleDelta);
                        _rotateFrame = Mathf.Abs(_rotateFrame);
                        _roundAngleDelta = t_angle / _rotateFrame;
                        _currFrame = 0;
                        _roundCenterPos = _deviceObj.position;
                        // A positive angle, clockwise seen from above in Unity, puts the pivot to
                        // the right; otherwise it goes to the left.
                        _roundCenterPos += t_angle > 0.0f ? _deviceObj.right * t_liftingDir_length : -_deviceObj.right * t_liftingDir_length;
                        // The clearance check starts one radius out along `_avoidLightDir`, ahead
                        // or behind for the reversing turn, and runs along the new leg. If it is
                        // blocked, the turn waits in `Animator_WaitingRotate_Goods` with a fresh
                        // counter and the long interval.
                        _checkStartPos = _deviceObj.position + _avoidLightDir * _roundRadius;
                        if (CheckTheAvoidStateOfAGV(_checkStartPos, _afterTurnDir, _turnCheckLength))//此时不能转弯
                        {
                            _currAvoidDelta = 0;
                            _avoidCheckDelta = _maxAvoidCheckNum;
                            _animatorFunc = Animator_WaitingRotate_Goods;
                        }
                        else
                        {
                            _animatorFunc = Animator_Rotate_Goods;
                        }
                        // Returns without advancing the stage. Stage 8 repeats at each corner, and
                        // only the final turn in `Animator_Rotate_Goods` moves it to 9.
                        return;
                    case 9:
                        // Stage 9, backed up to the drop point: move the carriage to drop y plus
                        // both offsets, so drop y 1.0 gives 1.21, and pause `_nextMotion`. The
                        // direction is still a unit vector when the stage target is built, and it
                        // is scaled by speed only afterwards.
                        _moveTargetPos = _liftingObj.position;
                        _moveTargetPos.y = _targetPos.y + _goodsOffsetY + _forkOffsetYToTarget;
                        _moveDelta = _moveTargetPos.y > _liftingObj.position.y ? _deviceObj.up : -_deviceObj.up;
                        _nextMotion.Call_SetThisEquipmentToPause();
                        _liftingLevelIndex = Mathf.FloorToInt(Mathf.Abs(_moveTargetPos.y - _liftingObj.position.y) / _liftingPartsLength);
                        if (_liftingLevelIndex > 0 && _liftingArr.Count > 0)
                        {
                            _liftingLevelIndex = _liftingArr.Count - _liftingLevelIndex;
                            if (_liftingLevelIndex < 0)
                            {
                                _liftingLevelIndex = 0;
                            }
                            _liftingTargetPos = _liftingArr[_liftingArr.Count - 1].position + _moveDelta * _liftingPartsLength;
                            _animatorFunc = Animator_MulLifting_Goods;

                        }else
                        {
                            _animatorFunc = Animator_Lifting_Goods;
                        }
                        _moveDelta *= _liftSpeed * Time.deltaTime;
                        break;
                    //取货完成将到达目标位置---此时启提高降提升结构，
                    case 11:
                        // Stage 11, reversed in with the load: lower by one fork offset so the
                        // load sits at drop y + `_goodsOffsetY`. Only y of `_moveTargetPos`
                        // matters to the lift methods, which copy x and z from the carriage. The
                        // return keeps stage 11 for `Animator_Lifting_Goods`.
                        _moveTargetPos.y = _liftingObj.position.y - _forkOffsetYToTarget;
                        _moveDelta = -_deviceObj.up * (_liftSpeed * Time.deltaTime);//说明是下降moveDelta
                        _animatorFunc = Animator_Lifting_Goods;
                        return;
                    default:
                        break;
                }
                // Stages that end with `break`, including ones without a case, advance by one;
                // cases that `return` keep the counter.
                _animatorLevel++;
            }
            else
            {
                // Not there yet: vehicle and load take one more step.
                _deviceObj.position += _moveDelta;
                _goodsInfo._GoodsObj.position += _moveDelta;//实现平移
            }
        }

        /// <summary>
        /// One driving step without a load. It follows the same blocking and snap rules as
        /// `Animator_Move_Goods`, and its stages cover the approach and the drive-out after
        /// dropping.
        /// </summary>
        private void Animator_Move_NoGoods()
        {
            UpdateTheAGVIsBeBlocked();
            if (_isAvoiding)
            {
                return;
            }
            if (IsCompleteTheMove(_deviceObj.position, _moveTargetPos))
            {
                //设置到目标位置
                _moveDelta = _moveTargetPos - _deviceObj.position;
                _moveDelta.y = 0.0f;
                _deviceObj.position += _moveDelta;
                switch (_animatorLevel)
                {
                    //设置到目标位置进行转弯
                    case 0:
                        //订场转向
                        _currentPathIndex++;
                        // Stage 0: step to the next path point and stop one radius short along the
                        // current heading; the counter then becomes 1.
                        _moveTargetPos = _pathPoints[_currentPathIndex];
                        _avoidLightDir = _deviceObj.forward;
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime );
                        break;
                    // Stage 1: at a turn point. A homing run (empty `_pathName`) invokes the
                    // callback and stops once the index passes the second-to-last point; with four
                    // points, that happens when it reaches 3. A work run returns unchanged when
                    // the index reaches the point count. Otherwise the turn is set up as in stage
                    // 8 of `Animator_Move_Goods`.
                    case 1:
                        _currentPathIndex++;
                        if (_pathName.Length == 0)
                        {
                            if(_currentPathIndex > _pathPoints.Count - 2)
                            {//归位,如果没有接下来的路径，剩余路径为0 停车 
                                _callBack?.Invoke(_pathName);
                                _animatorFunc = Animator_Null;
                                return;
                            }
                        }
                        else
                        {
                            if(_currentPathIndex== _pathPoints.Count)
                            {//任务执行状态，如果没有接下来的路径，停车 
                                return;
                            }
                        }
                        _moveTargetPos = _pathPoints[_currentPathIndex];
                        _afterTurnDir = _moveTargetPos - _deviceObj.position;
                        //确定提升轴方向的偏差量
                        float t_liftingDir_length = Vector3.Dot(_deviceObj.forward, _afterTurnDir);
                        float t_angle = 0.0f;
                        _afterTurnDir = _moveTargetPos- _pathPoints[_currentPathIndex-1];
                        _afterTurnDir.y = 0.0f;
                        // Only work runs reverse into the last point; a homing run turns forward
                        // even on its final leg and keeps avoidance on.
                        if (_currentPathIndex == _pathPoints.Count-1&&_pathName.Length>0)
                        {
                            _avoidLightDir = -_deviceObj.forward;
                            //考虑到转弯后是不是要后退？
                            _turnCheckLength = Vector3.Dot(_deviceObj.right, _afterTurnDir);
                            _turnCheckLength = Mathf.Abs(_turnCheckLength);
                            t_angle = Vector3.SignedAngle(_deviceObj.forward, -_afterTurnDir, _deviceObj.up);
                            _roundAngleDelta = -_pullingSpeed;
                            _isNeedAvoiding = false;
                        }
                        else
                        {
                            //动作执行中间拐弯的情况下应该是要避让的
                            _turnCheckLength = _selfComponent.GetTheModelsSize().z;
                            _afterTurnDir = _afterTurnDir.normalized;
                            t_angle = Vector3.SignedAngle(_deviceObj.forward, _afterTurnDir, _deviceObj.up);
                            _roundAngleDelta = _pullingSpeed;
                            _isNeedAvoiding = true;
                        }
                        //首先进行避让检测
                        //计算转弯角度:向量夹角
                        _roundAngleDelta *= Time.deltaTime;
                        _rotateFrame = Mathf.FloorToInt(t_angle / _roundAngleDelta);
                        _rotateFrame = Mathf.Abs(_rotateFrame);
                        _roundAngleDelta = t_angle / _rotateFrame;
                        _currFrame = 0;
                        _roundCenterPos = _deviceObj.position;
                        _roundCenterPos += t_angle > 0.0f ? _deviceObj.right * t_liftingDir_length : -_deviceObj.right * t_liftingDir_length;
                        _checkStartPos = _deviceObj.position + _avoidLightDir * _roundRadius;
                        if (CheckTheAvoidStateOfAGV(_checkStartPos, _afterTurnDir, _turnCheckLength))//此时不能转弯
                        {
                            _currAvoidDelta = 0;
                            _avoidCheckDelta = _maxAvoidCheckNum;
                            _animatorFunc = Animator_WaitingRotate_NoGoods;

                        }
                        else
                        {
                            _animatorFunc = Animator_Rotate_NoGoods;
                        }
                        return; 
                    // Stage 2, before backing in: set the carriage to pick y + `_goodsOffsetY` −
                    // `_forkOffsetYToTarget`. Pick y 1.0 gives 1.05, and stage 4 later adds the
                    // offset for 1.13. The unit direction is used for the stage target, then
                    // scaled at the end.
                    case 2:
                        _moveTargetPos = _targetPos;//前高度偏移
                        _moveTargetPos.y += _goodsOffsetY- _forkOffsetYToTarget;
                        if (_liftingObj.position.y < _moveTargetPos.y)
                        {
                            _moveDelta = _deviceObj.up;
                        }
                        else
                        {
                            _moveDelta = -_deviceObj.up;
                        }
                        _liftingLevelIndex = Mathf.FloorToInt(Mathf.Abs(_moveTargetPos.y - _liftingObj.position.y) / _liftingPartsLength);
                        if (_liftingLevelIndex > 0 && _liftingArr.Count > 0)
                        {
                            _liftingLevelIndex = _liftingArr.Count - _liftingLevelIndex;
                            if (_liftingLevelIndex < 0)
                            {
                                _liftingLevelIndex = 0;
                            }
                            _liftingTargetPos = _liftingArr[_liftingArr.Count - 1].position + _moveDelta * _liftingPartsLength;
                            _animatorFunc = Animator_MulLifting_NoGoods;

                        }
                        else
                        {
                            _animatorFunc = Animator_Lifting_NoGoods;
                        }
                        _moveDelta *= _liftSpeed * Time.deltaTime;
                        break;
                    // Stage 4, backed in: raise the carriage by one fork offset from where it is,
                    // along the carriage's own up axis.
                    case 4:
                        _moveTargetPos.y = _forkOffsetYToTarget + _liftingObj.position.y;
                        _moveDelta = _liftingObj.up * (_liftSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Lifting_NoGoods;
                        break;
                    // Stage 13, clear of the dropped load: return the carriage to its resting
                    // height. The callback fires and `_nextMotion` starts before the lowering
                    // finishes. The return keeps 13, which the lift step raises to 14 on arrival.
                    case 13:
                        _moveTargetPos = _liftingObj.position;
                        _moveTargetPos.y = _deviceObj.position.y + _liftDefaultOffsetY;//提升节+底部距离
                        if (_moveTargetPos.y > _liftingObj.position.y)//+
                        {
                            _moveDelta = _deviceObj.up;
                        }else
                        {
                            _moveDelta = - _deviceObj.up;
                        }
                        _liftingLevelIndex = Mathf.FloorToInt(Mathf.Abs(_moveTargetPos.y - _liftingObj.position.y) / _liftingPartsLength);
                        if (_liftingLevelIndex > 0 && _liftingArr.Count > 0)
                        {
                            _liftingLevelIndex = _liftingArr.Count - _liftingLevelIndex;
                            if (_liftingLevelIndex < 0)
                            {
                                _liftingLevelIndex = 0;
                            }
                            _liftingTargetPos = _liftingArr[_liftingArr.Count - 1].position + _moveDelta * _liftingPartsLength;
                            _animatorFunc = Animator_MulLifting_NoGoods;
                        }
                        else
                        {
                            _animatorFunc = Animator_Lifting_NoGoods;
                        }
                        _moveDelta *= _liftSpeed * Time.deltaTime;
                        _callBack?.Invoke(_pathName);
                        _nextMotion.Call_SetThisEquipmentToRunning();
                        return;
                    default:
                        break;
                }
                _animatorLevel++;
            } else
            {
                // Not there yet: one more step along `_moveDelta`.
                _deviceObj.position += _moveDelta;//实现平移
            }
        }

        private void Animator_WaitingRotate_Goods()
        {
            // Retries the turn clearance at the interval set by the last check, so 60 after a
            // block gives one check every 62 calls. The saved start, direction and length repeat
            // the same rays. The prepared rotation is resumed unchanged once clear.
            if (_currAvoidDelta > _avoidCheckDelta)
            {
                _currAvoidDelta = 0;
            }
            else
            {
                _currAvoidDelta++;
                return;
            }
            if (!CheckTheAvoidStateOfAGV(_checkStartPos, _afterTurnDir, _turnCheckLength))
            {
                _animatorFunc = Animator_Rotate_Goods;
            }
        }

        private void Animator_WaitingRotate_NoGoods()
        {
            // Same wait as the loaded variant, resuming `Animator_Rotate_NoGoods` when the rays
            // are clear.
            if (_currAvoidDelta > _avoidCheckDelta)
            {
                _currAvoidDelta = 0;
            }
            else
            {
                _currAvoidDelta++;
                return;
            }
            if (!CheckTheAvoidStateOfAGV(_checkStartPos, _afterTurnDir, _turnCheckLength))
            {
                _animatorFunc = Animator_Rotate_NoGoods;
            }
        }

        private void Animator_Rotate_Goods()
        {
            // Turns the vehicle and load together about `_roundCenterPos` for `_rotateFrame`
            // calls, using the evenly divided angle, so the steps add up to the planned turn.
            if (_currFrame < _rotateFrame)
            {
                _avoidLightDir = _deviceObj.forward;
                _deviceObj.RotateAround(_roundCenterPos, _deviceObj.up, _roundAngleDelta);
                //随行
                _goodsInfo._GoodsObj.RotateAround(_roundCenterPos, _deviceObj.up, _roundAngleDelta);
                _currFrame++;
            }
            else
            {
                // After the final turn, stage 8 becomes 9 and the vehicle backs toward the drop
                // point, stopping `_goodsSize` + half length + 0.1 short. Goods 0.6 and length 2
                // give 1.7, so with 5 to go it travels 3.3. When it is already closer, the whole
                // backward component is removed and no reverse travel remains.
                if (_currentPathIndex == _pathPoints.Count - 1)//最后转弯
                {
                    _animatorLevel++;
                    Vector3 t_checkVec = _moveTargetPos - _deviceObj.position;
                    _avoidLightDir = -_deviceObj.forward;
                    float t_deviceLength = Vector3.Dot(t_checkVec, _avoidLightDir);
                    //为了通视直接获取时间偏差：添加一个动作
                    float t_timeoutLength = _goodsSize + _selfComponent.GetTheModelsSize().z * 0.5f + 0.1f;
                    if (t_deviceLength < t_timeoutLength)
                    {//允许把货物甩出去
                        _moveTargetPos -= t_deviceLength * _avoidLightDir;
                    }
                    else
                    {
                        _moveTargetPos -= t_timeoutLength * _avoidLightDir;//防止避让
                    }
                }
                else
                {//实际的运动路线上有转弯点的情况且为带货物的转弯，需要预留取货时间
                    _avoidLightDir = _deviceObj.forward;
                    //目标位置与车头之间的距离差值
                    if (_currentPathIndex == _pathPoints.Count-2)
                    {//有取货时间
                        _moveTargetPos += _avoidLightDir * _roundRadius;
                    }
                    else
                    {//无取货时间
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                    }
                }

                _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                _animatorFunc = Animator_Move_Goods;
            }
        }

        private void Animator_Rotate_NoGoods()
        {
            // Turns the unloaded vehicle about the pivot, keeping the avoid direction on the
            // current heading during the arc.
            if (_currFrame < _rotateFrame)
            {
                _avoidLightDir = _deviceObj.forward;
                _deviceObj.RotateAround(_roundCenterPos, _deviceObj.up, _roundAngleDelta);
                //避让方向是机头前进方向
                _currFrame++;
            }
            else
            {
                //动作去除
                if (_currentPathIndex == _pathPoints.Count - 1)//最后转弯
                {
                    // A homing run keeps its target and drives forward. A work run advances the
                    // stage from 1 to 2 and backs in with the same stop rule as the loaded final
                    // turn.
                    if (_pathName.Length == 0)
                    {//归位动作
                        _avoidLightDir = _deviceObj.forward;
                    }
                    else
                    {//不为0，工作动作
                        _animatorLevel++;
                        Vector3 t_checkVec = _moveTargetPos - _deviceObj.position;
                        _avoidLightDir = -_deviceObj.forward;
                        float t_deviceLength = Vector3.Dot(t_checkVec, _avoidLightDir);
                        float t_timeoutLength = _goodsSize + _selfComponent.GetTheModelsSize().z * 0.5f + 0.1f;
                        if (t_deviceLength < t_timeoutLength)
                        {//允许把货物甩出去
                            _moveTargetPos -= t_deviceLength * _avoidLightDir;
                        }
                        else
                        {
                            _moveTargetPos -= t_timeoutLength * _avoidLightDir;//防止避让
                        }
                    }
                    
                }
                else
                {//实际的运动路线上有转弯点的情况，需要预留取货时间
                    _avoidLightDir = _deviceObj.forward;
                    //目标位置与车头之间的距离差值
                    float t_deviceLength = Vector3.Dot(_moveTargetPos - _deviceObj.position, _avoidLightDir);
                    // Only work runs overshoot the second-to-last point by a radius; homing aims
                    // straight at it. On earlier legs the stop is one radius short, or immediate
                    // when less than a radius remains.
                    if (_currentPathIndex == _pathPoints.Count - 2)
                    {//有取货时间
                        if (_pathName.Length != 0)
                        {
                            _moveTargetPos += _avoidLightDir * _roundRadius;
                        }
                    }
                    else if (t_deviceLength < _roundRadius)
                    {//无取货时间
                        _moveTargetPos -= t_deviceLength * _avoidLightDir;
                    }
                    else
                    {
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                    }
                }
                _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                _animatorFunc = Animator_Move_NoGoods;
            }
        }


        private void Animator_Lifting_NoGoods()
        {
            // Moves only the carriage along y. On arrival x and z come from the carriage, so the
            // snap corrects height only.
            if (IsCompleteTheMove_Y(_liftingObj.position, _moveTargetPos))
            {//设置到目标位置
                _moveTargetPos.x = _liftingObj.position.x;
                _moveTargetPos.z = _liftingObj.position.z;
                _liftingObj.position = _moveTargetPos;
                switch (_animatorLevel)
                {
                    // Stage 0: an idle lift ended, so the vehicle goes idle and the return skips
                    // the increment.
                    case 0:
                        _isIdle = true;
                        _animatorFunc = Animator_Null;
                        return;
                    // Stage 3, carriage at pre-pick height: back in until the centre is half the
                    // length minus `_goodsSize` ahead of `_targetPos`. Length 2 and goods 0.6 give
                    // 0.4.
                    case 3:
                        _moveTargetPos = _targetPos + _deviceObj.forward * (_selfComponent.GetTheModelsSize().z * 0.5f-_goodsSize);
                        _avoidLightDir = -_deviceObj.forward;
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_NoGoods;
                        break;
                    // Stage 5, forks raised: the approach is done, so stop and report; the counter
                    // becomes 6. The loaded `SetTheAnimatorTask` sets 5 for the carrying phase.
                    case 5:
                        _animatorFunc = Animator_Null;
                        _callBack?.Invoke(_pathName);
                        break;
                    // Stage 12, load released: drive forward 2 × `_goodsSize` + 0.1 to pull the
                    // forks clear.
                    case 12:
                        _avoidLightDir = _deviceObj.forward;
                        _moveTargetPos = _deviceObj.position + _avoidLightDir * (_goodsSize * 2.0f+0.1f);
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_NoGoods;
                        break;
                    // Stage 14: clear the task. The shared increment below then leaves the counter
                    // at 1, not 0.
                    case 14:
                        _animatorFunc = Animator_Null;
                        _isIdle = true;
                        _goodsInfo = null;
                        _animatorLevel = 0;
                        _callBack = null;
                        break;
                    default:
                        break;
                }
                _animatorLevel++;
            }
            else
            {
                _liftingObj.position += _moveDelta;
            }
        }

        private void Animator_Lifting_Goods()
        {
            // Like the unloaded lift, but the load follows the carriage. On arrival the load's
            // correction is computed from the carriage position before the carriage is snapped, so
            // these two lines must stay in this order.
            if (IsCompleteTheMove_Y(_liftingObj.position, _moveTargetPos))
            {//设置到目标位置
                _moveTargetPos.x = _liftingObj.position.x;
                _moveTargetPos.z = _liftingObj.position.z;
                _goodsInfo._GoodsObj.position += _moveTargetPos- _liftingObj.position;//取货
                _liftingObj.position = _moveTargetPos;
                switch (_animatorLevel)
                {
                    //第一次使用
                    case 5:
                        // Stage 5, load lifted: pull forward 2 × `_goodsSize` with avoidance on.
                        _avoidLightDir = _deviceObj.forward;
                        _moveTargetPos = _deviceObj.position + _avoidLightDir * ( _goodsSize * 2.0f);
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_Goods;
                        _isNeedAvoiding =true;
                        break;
                    case 7:
                        // Stage 7, carriage lowered: head for `_pathPoints[0]` and stop one radius
                        // short. When the forward component of the remaining distance is under a
                        // radius, the target is pulled back by that component instead.
                        _currentPathIndex = 0;
                        _moveTargetPos = _pathPoints[_currentPathIndex];
                        _moveDelta = _moveTargetPos - _deviceObj.position;
                        _moveDelta.y = 0.0f;
                        //需要计算出进入弯道之前的位置
                        float t_liftingDir_length = Vector3.Dot(_moveDelta, _deviceObj.forward);
                        _avoidLightDir = _moveDelta.normalized;
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        if(t_liftingDir_length<_roundRadius)
                        {
                            _moveTargetPos -= t_liftingDir_length * _avoidLightDir;//得到转弯半径前的路径
                        }
                        else
                        {
                            _moveTargetPos -=  _avoidLightDir * _roundRadius;//得到转弯半径前的路径
                        }        
                        _animatorFunc = Animator_Move_Goods;
                        break;

                    case 10:
                        // Stage 10, at drop height: back in toward `_targetPos` with the same stop
                        // offset as unloaded stage 3.
                        _moveTargetPos = _targetPos + _deviceObj.forward * (_selfComponent.GetTheModelsSize().z * 0.5f-_goodsSize);
                        _avoidLightDir = -_deviceObj.forward;
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_Goods;
                        break;
                    case 11:
                        //到达了与卸货点可以放置的时机，设置为卸货状态
                        _moveTargetPos -= _deviceObj.up * _forkOffsetYToTarget;
                        _animatorFunc = Animator_Lifting_NoGoods;
                        _goodsInfo = null;
                        break;
                    default:break;
                }
                _animatorLevel++;
            }
            else
            {
                // Not there yet: load and carriage rise or fall by one step together.
                _goodsInfo._GoodsObj.position += _moveDelta;//实现平移
                _liftingObj.position += _moveDelta;//实现平移
            }
        }

        private void Animator_MulLifting_Goods()
        {
            // Moves one mast stage at a time, starting at `_liftingLevelIndex`. Each call shifts
            // only the current `_liftingArr` entry, the carriage and the load.
            if (IsCompleteTheMove_Y(_liftingArr[_liftingLevelIndex].position, _liftingTargetPos))
            {//设置到目标位置
                _liftingTargetPos.x = _liftingArr[_liftingLevelIndex].position.x;
                _liftingTargetPos.z = _liftingArr[_liftingLevelIndex].position.z;
                // _liftingTargetPos becomes the correction that is left. The next stage target is
                // then built from the position of the stage that has just finished.
                _liftingTargetPos -= _liftingArr[_liftingLevelIndex].position;//得到差量
                _goodsInfo._GoodsObj.position += _liftingTargetPos;//取货
                _liftingObj.position += _liftingTargetPos;
                _liftingArr[_liftingLevelIndex].position += _liftingTargetPos;//实现平移
                _liftingTargetPos = _liftingArr[_liftingLevelIndex].position;
                _liftingLevelIndex++;
                // After the last listed stage, `Animator_Lifting_Goods` finishes the carriage
                // travel to `_moveTargetPos`, which still holds the overall lift target.
                if (_liftingLevelIndex == _liftingArr.Count)
                {
                    _animatorFunc = Animator_Lifting_Goods;
                }
                else
                {
                    // The next stage target is the finished stage moved one length against travel.
                    // Going up from a finish at y 2.0 with length 0.5 gives 1.5.
                    if(_moveDelta.y<0.0f)
                    {
                        _liftingTargetPos += _liftingPartsLength * _liftingObj.up;//取货
                    }else
                    {
                        _liftingTargetPos -= _liftingPartsLength * _liftingObj.up;//取货
                    }
                    _animatorFunc = Animator_MulLifting_Goods;
                }
            }
            else
            {
                _goodsInfo._GoodsObj.position += _moveDelta;//实现平移
                _liftingObj.position += _moveDelta;//实现平移
                _liftingArr[_liftingLevelIndex].position += _moveDelta;//实现平移
            }
        }


        private void Animator_MulLifting_NoGoods()
        {
            // Unloaded counterpart of the staged lift: each call moves the current stage and the
            // carriage. Arrival corrections and next-stage targets follow the same rules as
            // `Animator_MulLifting_Goods`.
            if (IsCompleteTheMove_Y(_liftingArr[_liftingLevelIndex].position, _liftingTargetPos))
            {//设置到目标位置
                _liftingTargetPos.x = _liftingArr[_liftingLevelIndex].position.x;
                _liftingTargetPos.z = _liftingArr[_liftingLevelIndex].position.z;
                _liftingTargetPos -= _liftingArr[_liftingLevelIndex].position;//得到差量
                _liftingArr[_liftingLevelIndex].position += _liftingTargetPos;//实现平移
                _liftingObj.position += _liftingTargetPos;
                _liftingTargetPos = _liftingArr[_liftingLevelIndex].position;
                _liftingLevelIndex++;
                // Once every listed stage has moved, `Animator_Lifting_NoGoods` finishes the
                // carriage travel.
                if (_liftingLevelIndex == _liftingArr.Count)
                {
                    _animatorFunc = Animator_Lifting_NoGoods;
                } else
                {
                    if (_moveDelta.y < 0.0f)
                    {
                        _liftingTargetPos += _liftingPartsLength * _liftingObj.up;//取货
                    }
                    else
                    {
                        _liftingTargetPos -= _liftingPartsLength * _liftingObj.up;//取货
                    }
                    _animatorFunc = Animator_MulLifting_NoGoods;
                }
            }
            else
            {
                _liftingObj.position += _moveDelta;//实现平移
                _liftingArr[_liftingLevelIndex].position += _moveDelta;//实现平移
            }
        }
        #endregion
    }
}
