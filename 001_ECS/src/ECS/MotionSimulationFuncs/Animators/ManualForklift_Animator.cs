/*
 * Animates a forklift one small step per call: the method stored in _animatorFunc moves, turns,
 * waits or lifts a little, and when a stage finishes it picks the next stage from _animatorLevel
 * and swaps _animatorFunc. A task without goods (levels 1 to 4) drives along _pathPoints, turning
 * at corners. It then sets the fork just under the goods, slides in, raises the fork to touch them
 * and invokes the callback. A task with goods (levels 4 to 12) lifts the load, backs out, lowers
 * the carriage and drives the path. It then raises to the target height, slides in, lowers the
 * load, drops the fork free, backs out and returns the carriage to rest. Driving is paused and
 * turns are delayed by raycasts that look for objects tagged "Movable". Long lifts move the
 * segments in _liftingArr one after another before the carriage finishes alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    /// <summary>
    /// Shares path, motion and avoidance state with BaseAGV_Animator; the overrides here add
    /// forklift lifting, path shaping and the level-driven stage sequence.
    /// </summary>
    public class ManualForklift_Animator : BaseAGV_Animator
    {
        #region 字段

        /// <summary>
        /// Carriage transform whose height is animated; after ResetTheLiftingObj it holds the
        /// second child looked up by name, while the first looked-up child only seeds _liftingArr.
        /// </summary>
        protected Transform _liftingObj;
        /// <summary>
        /// Lifting segments moved one at a time during long lifts: at most two entries, the first
        /// child found by name and whichever of its own children has the most children.
        /// </summary>
        protected List<Transform> _liftingArr;
        /// <summary>
        /// Height of one lifting segment, read from the BoxCollider size on the first found child;
        /// used to count how many whole segments a lift spans.
        /// </summary>
        float _liftingPartsLength;

        /// <summary>
        /// Index into _liftingArr of the segment currently moving in a multi-segment lift; it
        /// counts up to _liftingArr.Count.
        /// </summary>
        int _liftingLevelIndex;
        /// <summary>
        /// World-space goal for the current segment in multi-segment lifts; also reused as scratch
        /// when resetting local positions.
        /// </summary>
        Vector3 _liftingTargetPos;
        /// <summary>
        /// 拾取货物时，确保货物和AGV之间有这样的间隔
        /// </summary>
        float _minAimLength;

        /// <summary>
        /// 货叉的位置
        /// </summary>
        float _liftDefaultOffsetY;

        /// <summary>
        /// 货物需要与货叉保持的差值
        /// </summary>
        float _goodsOffsetY;

        /// <summary>
        /// 货叉需要与目标点保持的差值
        /// </summary>
        float _forkOffsetYToTarget;

        int _targetPosIndex;

        /// <summary>
        /// 当按路线行走时，当前目标点的(指所在列表中的)下标
        /// </summary>
        int _currentPathIndex;

        /// <summary>
        /// 货叉上升和下降的速度
        /// </summary>
        float _liftSpeed;

        /// <summary>
        /// 电瓶前移框架分级
        /// _animatorLevel = 0 :  正在闲置中...
        /// _animatorLevel = 1 :  前往目标点..
        ///     _animatorLevel = 2 :  电瓶插入到集装箱中..
        ///     then  切换到  _animatorLevel = 3 : 放下集装箱..
        /// _animatorLevel = 4 : 上升
        /// _animatorLevel = 5 : 前往目标点...
        ///     _animatorLevel = 6 :  电瓶插入到集装箱中..
        ///     then  切换到  _animatorLevel = 7 : 放下集装箱..
        /// </summary>
        byte _animatorLevel;

        /// <summary>
        /// Recheck interval set after a Movable hit by the ray-based check; 60 from OnInitialized.
        /// </summary>
        protected byte _maxAvoidCheckNum;

        /// <summary>
        /// Number of equal angle steps a turn is split into; _currFrame counts the steps already
        /// applied.
        /// </summary>
        int _rotateFrame;
        int _currFrame;

        #endregion
        //---------------------------------------------------------
        public override void OnInitialized()
        {
            base.OnInitialized();
            // Carriage travel speed in units per second, multiplied by Time.deltaTime to get the
            // step length.
            _liftSpeed = 0.5f;
            // With these two offsets a pickup stops the fork at target y + 0.05 (0.13 - 0.08),
            // raises it to + 0.13 to touch the goods, and a following loaded task carries them to
            // + 0.21; a drop-off reverses this.
            _goodsOffsetY = 0.13f;
            _forkOffsetYToTarget = 0.08f;
            _AgvType = AGV_Type.manualForklift;
            // Starting recheck interval; the check methods later overwrite it with 3, 20, 60, 200
            // or 250 depending on what they find.
            _avoidCheckDelta = 20;
            _maxAvoidCheckNum = 60;

            // Capacity 2 matches the most segments ResetTheLiftingObj can add.
            _liftingArr = new List<Transform>(2);
        }

        //---------------------------------------------------------
        public override void OnResetTheDeviceObj(TransformComponent t_transC, AnimatorComponent t_animatorC)
        {
            base.OnResetTheDeviceObj(t_transC, t_animatorC);

            // Turn radius is the mean of model depth and width, e.g. x 1.2 and z 2.0 give 1.6; it
            // is also the standoff kept from path points before a turn.
            _roundRadius = (_selfComponent.GetTheModelsSize().z + _selfComponent.GetTheModelsSize().x) * 0.5f;
            _minAimLength = _selfComponent.GetTheModelsSize().z * 0.5f + _roundRadius + _goodsSize;
            // Obstacle ray length equals the distance covered in one second at _moveSpeed.
            _avoidLightLenght = _moveSpeed;

            // Re-finds the lifting parts on the current _deviceObj, rebuilding _liftingArr and the
            // carriage's resting local height.
            ResetTheLiftingObj();
        }

        //---------------------------------------------------------
        public override void SetTheWorkPath(List<Vector3> t_paths)
        {
            base.SetTheWorkPath(t_paths);
            //如果叉车的档杆与当前地面不成垂直，
            //则此叉车是从侧置区域拾取货物
            if (_pathPoints.Count == 2)
            {
                // The original target is saved before index 1 is overwritten, then appended as the
                // last point.
                Vector3 pathPoint = _pathPoints[1];
                Vector3 dirVec = pathPoint - _pathPoints[0];
                if (Mathf.Abs(dirVec.x) > Mathf.Abs(dirVec.z))
                {
                    //路径：开始位置，中间位置，目标位置
                    _pathPoints[1] = _pathPoints[0] + new Vector3(dirVec.x * 0.5f, 0, 0);
                    _pathPoints.Add(_pathPoints[1] + new Vector3(0, 0, dirVec.z));
                    _pathPoints.Add(pathPoint);
                }
                else
                {
                    //路径：开始位置，中间位置，目标位置
                    _pathPoints[1] = _pathPoints[0] + new Vector3(0, 0, dirVec.z * 0.5f);
                    _pathPoints.Add(_pathPoints[1] + new Vector3(dirVec.x, 0, 0));
                    _pathPoints.Add(pathPoint);
                }
            }
        }

        //---------------------------------------------------------
        public override void RemoveTheAnimatorTask()
        {
            base.RemoveTheAnimatorTask();
            // Snaps the carriage back to its resting local height and each segment to local y 0 at
            // once, so the next task starts from the lowered pose.
            if (_deviceObj != null)
            {
                _liftingTargetPos = _liftingObj.localPosition;
                _liftingTargetPos.y = _liftDefaultOffsetY;
                _liftingObj.localPosition = _liftingTargetPos;
                for (int i = 0; i < _liftingArr.Count; i++)
                {
                    _liftingTargetPos = _liftingArr[i].localPosition;
                    _liftingTargetPos.y = 0;
                    _liftingArr[i].localPosition = _liftingTargetPos;
                }
            }
            _animatorFunc = Animator_Null;
            _isIdle = true;
            _goodsInfo = null;
            _callBack = null;

            // Level 0 means no sequence is in progress.
            _animatorLevel = 0;
        }

        //---------------------------------------------------------
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, AnimatorSystem.GoodsInfo t_goodsInfo, Action<string> t_callBack)
        {
            // Entry for a task that starts with goods on the fork: level 4 makes
            // Animator_Lifting_Goods raise the load by _forkOffsetYToTarget and then back out.
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_goodsInfo, t_callBack);

            //1）首先将自己的动作（输送带的滚动速度）切换到暂停状态
            _lastMotion.Call_SetThisEquipmentToPause();

            _animatorLevel = 4;
            _currentPathIndex = 0;

            // The goal is relative to where the carriage already is, so the load rises exactly
            // _forkOffsetYToTarget along the device's up axis.
            _moveTargetPos = _liftingObj.position + _forkOffsetYToTarget * _deviceObj.up;

            // The sign of the height difference picks the step direction; the step length is fixed
            // from this frame's deltaTime and reused on every call until the stage changes.
            _moveDelta = _moveTargetPos.y < _liftingObj.position.y ? -_liftingObj.up : _liftingObj.up;
            _moveDelta *= _liftSpeed * Time.deltaTime;

            //1）叉车的货叉先升到指定高度，
            _animatorFunc = Animator_Lifting_Goods;
        }

        //---------------------------------------------------------
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_callBack);

            // A null _goodsInfo makes UpdateTheMotionState choose the no-goods move and turn
            // steps.
            _goodsInfo = null;
            // Level 1 is the approach leg, during which Animator_Move_NoGoods walks _pathPoints.
            _animatorLevel = 1;
            _isNeedAvoiding = true;
            UpdateTheMotionState();
        }

        //---------------------------------------------------------
        protected void UpdateTheMotionState()
        {
            // Chooses the first motion from the angle between the device's forward axis and the
            // first path leg, rounded to whole degrees: 0 drives straight, 90 drives to the start
            // point, 180 makes a 90° reversing turn, and any other angle snaps the heading before
            // driving. Indexing _pathPoints[1] requires at least two points.
            float angle = 0;

            _currentPathIndex = 1;
            _moveTargetPos = _pathPoints[_currentPathIndex];
            Vector3 dirVec = _moveTargetPos - _pathPoints[_currentPathIndex - 1];
            dirVec.y = 0;
            angle = Vector3.SignedAngle(_deviceObj.forward, dirVec, _deviceObj.up);
            float distance;
            // Rounding means case 0 covers |angle| < 0.5 and case 90 covers 89.5 to 90.5; e.g. 45°
            // falls to default.
            switch (Mathf.RoundToInt(Mathf.Abs(angle)))
            {
                case 0:
                    dirVec = _moveTargetPos - _deviceObj.position;
                    distance = Vector3.Dot(_deviceObj.forward, dirVec);
                    _avoidLightDir = _deviceObj.forward;
                    //这里还不确定目标位置是在AGV的正前方
                    //因此只要下面的条件语句开始生效，就会认为此时的AGV的叉子方向就是正确的
                    if (Mathf.Abs(distance) < _roundRadius)
                    {
                        // Closer than one turn radius along forward: the goal becomes the current
                        // position; otherwise the stop point is one turn radius short of the path
                        // point.
                        _moveTargetPos = _deviceObj.position;
                    }
                    else
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                    _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                    //动作模块是从放下货物之后移动的
                    //在移动完成之后需要将下一级动作模块激活生效
                    //放下货物之后的AGV应该处于没有货物的情况
                    if (_goodsInfo == null)
                        _animatorFunc = Animator_Move_NoGoods;
                    else
                        _animatorFunc = Animator_Move_Goods;
                    break;
                case 90:
                    //目标点是在AGV的的正前方或者正后方
                    //并且AGV的旋转角度大于90度
                    _currentPathIndex = 0;
                    // Index 0 means the next arrival increments to 1 and turns onto the first leg
                    // from the start point.
                    _moveTargetPos = _pathPoints[_currentPathIndex];
                    _moveTargetPos -= _deviceObj.forward * _roundRadius;
                    _moveDelta = _moveTargetPos - _deviceObj.position;
                    _moveDelta.y = 0;
                    // The sideways offset is used as the drive direction only if its horizontal
                    // squared length exceeds 0.1 (about 0.32 units); otherwise forward is used and
                    // a near-zero vector is never normalized.
                    if ((_moveDelta.x * _moveDelta.x) + (_moveDelta.z * _moveDelta.z) > 0.1f)
                        _avoidLightDir = _moveDelta.normalized;
                    else
                        _avoidLightDir = _deviceObj.forward;
                    _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                    //动作模块是从放下货物之后移动的
                    //在移动完成之后需要将下一级动作模块激活生效
                    //放下货物之后的AGV应该处于没有货物的情况
                    if (_goodsInfo == null)
                        _animatorFunc = Animator_Move_NoGoods;
                    else
                        _animatorFunc = Animator_Move_Goods;

                    //需要从移动的初始状态开始检测是否会碰到障碍物
                    _isNeedAvoiding = true;
                    break;
                case 180:
                    dirVec = _moveTargetPos - _deviceObj.position;
                    _avoidLightDir = -_deviceObj.forward;
                    distance = Vector3.Dot(_avoidLightDir, dirVec);
                    // Pivot offset and back-up distance: a third of the rearward distance when the
                    // point lies within three turn radii, else one radius. E.g. radius 1.6 and a
                    // point 3.0 behind give about 1.0; 6.0 behind gives 1.6.
                    if (distance < _roundRadius * 3)
                    {
                        distance *= 0.33f;
                    }
                    else
                        distance = _roundRadius;

                    //需要旋转的角度大于90度
                    angle = -90;

                    //转弯
                    _roundAngleDelta = Time.deltaTime * -_pullingSpeed;
                    // Splits the -90° turn into equal steps: _pullingSpeed 90 and deltaTime 0.02
                    // give a step of -1.8 and 50 frames, and the step is recomputed as -90/50 so
                    // the frames add up to exactly -90°.
                    _rotateFrame = Mathf.FloorToInt(angle / _roundAngleDelta);
                    _roundAngleDelta = angle / _rotateFrame;

                    _currFrame = 0;
                    _currentPathIndex = 0;

                    // The pivot lies to the right at the chosen distance; when the turn ends,
                    // Animator_Rotate_* measures the forward distance left to _moveTargetPos.
                    _roundCenterPos = _deviceObj.position + _deviceObj.right * distance;
                    _moveTargetPos = _deviceObj.position + _avoidLightDir * distance;

                    //动作模块是从放下货物之后移动的
                    //在移动完成之后需要将下一级动作模块激活生效
                    //放下货物之后的AGV应该处于没有货物的情况
                    if (_goodsInfo == null)
                        _animatorFunc = Animator_Rotate_NoGoods;
                    else
                        _animatorFunc = Animator_Rotate_Goods;
                    break;
                default:
                    //叉子方向修正正确之后才进行移动动作
                    _deviceObj.Rotate(_deviceObj.up, angle);

                    // After the instant rotation the device faces the leg, so the same standoff
                    // rule as case 0 applies.
                    dirVec = _moveTargetPos - _deviceObj.position;
                    distance = Vector3.Dot(_deviceObj.forward, dirVec);
                    _avoidLightDir = _deviceObj.forward;
                    //这里还不确定目标位置是在AGV的正前方
                    //因此只要下面的条件语句开始生效，就会认为此时的AGV的叉子方向就是正确的
                    if (Mathf.Abs(distance) < _roundRadius)
                    {
                        _moveTargetPos = _deviceObj.position;
                    }
                    else
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                    _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                    //动作模块是从放下货物之后移动的
                    //在移动完成之后需要将下一级动作模块激活生效
                    //放下货物之后的AGV应该处于没有货物的情况
                    if (_goodsInfo == null)
                        _animatorFunc = Animator_Move_NoGoods;
                    else
                        _animatorFunc = Animator_Move_Goods;
                    break;
            }
        }

        //---------------------------------------------------------
        private void ResetTheLiftingObj()
        {
            //叉车才有的部分
            _liftingArr.Clear();
            // Children are looked up by name on the device; the first one, if present, becomes
            // segment 0 and gives the segment height, then _liftingObj is replaced by the second
            // one, the carriage.
            _liftingObj = _deviceObj.Find("提升结构");
            if (_liftingObj != null)
            {
                _liftingArr.Add(_liftingObj);
                BoxCollider collider = _liftingObj.GetComponent<BoxCollider>();
                if (collider != null)
                {
                    _liftingPartsLength = collider.size.y;
                }

                ResetTheLiftingParts(_liftingObj);
            }
            _liftingObj = _deviceObj.Find("载货台");
            // Stores the carriage's resting local height, used as the ray height in obstacle
            // checks and as the return height after a drop.
            _liftDefaultOffsetY = _liftingObj.localPosition.y;
        }

        //---------------------------------------------------------
        /// <summary>
        /// 检测目标物体是否已移动到目标位置
        /// </summary>
        /// <param name="t_pos"></param>
        /// <param name="t_targetPos"></param>
        /// <returns></returns>
        protected bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos)
        {
            // Done means the carriage has stepped past the goal, so the height left and the step
            // have opposite signs. E.g. goal 1.00, position 1.02, step +0.01 gives -0.02 * 0.01 <
            // 0, so it is done and the caller snaps to the goal. An exact hit (difference 0)
            // counts only after the next step overshoots, and a step under 0.0001 never completes.
            t_targetPos.y -= t_pos.y;
            if (t_targetPos.y * _moveDelta.y < 0 && Mathf.Abs(_moveDelta.y) > 0.0001f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Overlap test with a 0.5-radius sphere placed half the model depth plus 0.6 ahead of the
        /// device; unlike the ray overload it reports any collider on _modelLayer whatever its tag,
        /// and it leaves _isAvoiding and the recheck interval unchanged.
        /// </summary>
        public override bool CheckTheAvoidStateOfAGV(float t_lightLength)
        {
            _avoidLightDir = _deviceObj.forward;
            Vector3 startPos = _deviceObj.position + _avoidLightDir * (_selfComponent.GetTheModelsSize().z * 0.5f + 0.6f);
            //将叉子的位置降低（设备高度的一半 - 0.6）
            startPos -= _deviceObj.up * (_selfComponent.GetTheModelsSize().y * 0.5f - 0.6f);
            //检测到障碍物则立即停止移动
            if (Physics.CheckSphere(startPos, 0.5f, _modelLayer))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts three rays along t_rayVec from t_startPos raised to the carriage's resting height,
        /// half of that, and no height. The first hit tagged Movable sets _isAvoiding and the
        /// recheck interval to _maxAvoidCheckNum; hits with other tags fall through to the next
        /// ray. With no Movable hit it clears _isAvoiding and sets the interval to 20, which also
        /// changes the driving check's pace.
        /// </summary>
        public override bool CheckTheAvoidStateOfAGV(Vector3 t_startPos, Vector3 t_rayVec, float t_lightLength)
        {
            //检测载货台高度的目标物体
            if (Physics.Raycast(t_startPos + Vector3.up * _liftDefaultOffsetY, t_rayVec,
                out _hitinfo, t_lightLength, _modelLayer))
            {
                if (_hitinfo.transform.tag == "Movable")
                {
                    _isAvoiding = true;
                    _avoidCheckDelta = _maxAvoidCheckNum;
                    return _isAvoiding;
                }
            }

            //检测前方离地一定高度的目标物体
            if (Physics.Raycast(t_startPos + Vector3.up * (_liftDefaultOffsetY*0.5f), t_rayVec,
                out _hitinfo, t_lightLength, _modelLayer))
            {
                if (_hitinfo.transform.tag == "Movable")
                {
                    _isAvoiding = true;
                    _avoidCheckDelta = _maxAvoidCheckNum;
                    return _isAvoiding;
                }
            }

            //检测地面是否有可移动的物体
            if (Physics.Raycast(t_startPos, t_rayVec, out _hitinfo, t_lightLength, _modelLayer))
            {
                if (_hitinfo.transform.tag == "Movable")
                {
                    _isAvoiding = true;
                    _avoidCheckDelta = _maxAvoidCheckNum;
                    return _isAvoiding;
                }
            }

            _isAvoiding = false;
            _avoidCheckDelta = 20;
            return _isAvoiding;
        }

        /// <summary>
        /// Throttled obstacle ray used while driving: the counter must exceed _avoidCheckDelta
        /// before a ray is cast, so a cast happens every _avoidCheckDelta + 2 calls. A Movable hit
        /// keeps motion paused and rechecks slowly (200); a clear ray rechecks fast (3). Between
        /// casts _isAvoiding keeps its last value.
        /// </summary>
        protected override void UpdateTheAGVIsBeBlocked()
        {
            if (_currAvoidDelta > _avoidCheckDelta)
                _currAvoidDelta = 0;
            else
            {
                _currAvoidDelta++;
                return;
            }

            // The ray starts at the front face at carriage height and points along _avoidLightDir,
            // which each stage sets to the current heading or its reverse.
            if (Physics.Raycast(_deviceObj.position + _avoidLightDir * (_selfComponent.GetTheModelsSize().z * 0.5f) + _deviceObj.up * _liftDefaultOffsetY, _avoidLightDir, out _hitinfo, _avoidLightLenght, _modelLayer) && _hitinfo.transform.CompareTag("Movable"))
            {
                _isAvoiding = true;
                _avoidCheckDelta = 200;
            }
            else
            {
                _isAvoiding = false;
                _avoidCheckDelta = 3;
            }
        }

        /// <summary>
        /// Adds to _liftingArr the direct child of t_parentObj with the most children; ties keep
        /// the earliest, and children with no children of their own are never picked, so nothing is
        /// added when none has any.
        /// </summary>
        protected void ResetTheLiftingParts(Transform t_parentObj)
        {
            if (t_parentObj.childCount == 0) { return; }
            int childNum = 0;
            int maxChildNum = 0;
            Transform childTrans = null;
            Transform tempTrans = null;
            for (int i = 0; i < t_parentObj.childCount; i++)
            {
                tempTrans = t_parentObj.GetChild(i);
                childNum = tempTrans.childCount;
                if (maxChildNum < childNum)
                {
                    maxChildNum = childNum;
                    childTrans = tempTrans;
                }
            }
            if (childTrans != null)
            {
                _liftingArr.Add(childTrans);
            }
        }

        #region 框架模块方法
        //-----------------------------------
        private void Animator_Move_Goods()
        {
            // The obstacle check comes first so a blocked forklift holds both its own position and
            // the load's.
            UpdateTheAGVIsBeBlocked();
            if (_isAvoiding) { return; }//避障会影响每一级的动作

            //移动完成之后进行其他相关的动作
            if (IsCompleteTheMove(_deviceObj.position, _moveTargetPos))
            {
                //因为浮点数的精度问题，当 正常情况下
                //每次循环的 移动增加量为 _moveSpeed * Time.deltaTime * _moveDir
                //只会增加 数个 浮点数的精度值 将会导致 计算移动结果不是 预期 或者 直接不动了(移动差为0或者直接不动的结果是最重要的)
                _moveDelta = _moveTargetPos - _deviceObj.position;
                _moveDelta.y = 0;
                _deviceObj.position += _moveDelta;
                // The load moves by the same snap offset so it stays on the fork.
                _goodsInfo._GoodsObj.position += _moveDelta;

                //根据当前所处的框架级别，切换动作
                switch (_animatorLevel)
                {
                    // Level 5: backed out with the load; start lowering the carriage to its
                    // resting height above the device and restart _lastMotion.
                    case 5:
                        //将货物插入到集装箱中之后
                        _moveTargetPos = _liftingObj.position;
                        //载货台的高度
                        _moveTargetPos.y = _deviceObj.position.y + _liftDefaultOffsetY;

                        _moveDelta = -_deviceObj.up;
                        _moveDelta *= _liftSpeed * Time.deltaTime;

                        _lastMotion.Call_SetThisEquipmentToRunning();

                        // Whole segments spanned by the lift choose the mode: with
                        // _liftingArr.Count 2 and segment height 1.0, a 1.5 lift gives index 1 so
                        // only the last segment moves; 2.5 gives index 0 and both move; 3.5 gives
                        // -1, clamped to 0. Under one segment uses the single carriage lift.
                        _liftingLevelIndex = Mathf.FloorToInt(Mathf.Abs(_moveTargetPos.y - _liftingObj.position.y) / _liftingPartsLength);
                        if (_liftingLevelIndex > 0 && _liftingArr.Count > 0)
                        {
                            _liftingLevelIndex = _liftingArr.Count - _liftingLevelIndex;
                            if (_liftingLevelIndex < 0)
                            {
                                _liftingLevelIndex = 0;
                            }
                            // The first segment goal is one segment height below the last
                            // segment's current position.
                            _liftingTargetPos = _liftingArr[_liftingArr.Count - 1].position - _deviceObj.up * _liftingPartsLength;
                            _animatorFunc = Animator_MulLifting_Goods;
                        }
                        else
                        {
                            _animatorFunc = Animator_Lifting_Goods;
                        }
                        break;
                    // Level 7: driving the path with the load; each arrival advances
                    // _currentPathIndex.
                    case 7:
                        //放到目标位置上了
                        _currentPathIndex++;

                        // Past the last path point: move to target y + _goodsOffsetY +
                        // _forkOffsetYToTarget so the load clears the target before sliding in.
                        if (_currentPathIndex == _pathPoints.Count)
                        {
                            _moveTargetPos = _targetPos;
                            _moveTargetPos.y = _targetPos.y + _goodsOffsetY + _forkOffsetYToTarget;

                            if (_liftingObj.position.y < _moveTargetPos.y)
                            {
                                // For now this is a unit up or down vector; it places the first
                                // segment goal and is scaled to a per-step length further down.
                                _moveDelta = _deviceObj.up;
                            }
                            else
                                _moveDelta = -_deviceObj.up;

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
                            }
                            else
                            {
                                _animatorFunc = Animator_Lifting_Goods;
                            }
                            _moveDelta *= _liftSpeed * Time.deltaTime;
                        }
                        else
                        { //在放置目标位置之前，需要先转向至目标位置
                            // Otherwise turn toward the next path point; the return below skips
                            // the level increment, so the arrival after the turn is handled by
                            // this case again.
                            _moveTargetPos = _pathPoints[_currentPathIndex];

                            //判断旋转时，是否已经没有阻碍物
                            _afterTurnDir = _moveTargetPos - _deviceObj.position;
                            // The forward distance to the next point becomes the turn radius: the
                            // pivot sits that far to the right for a positive signed angle and to
                            // the left for a negative one.
                            float distance = Vector3.Dot(_deviceObj.forward, _afterTurnDir);
                            //旋转的角度距离
                            float angle = 0;
                            //判断旋转时，是否已经没有阻碍物
                            _afterTurnDir = _moveTargetPos - _pathPoints[_currentPathIndex - 1];
                            _afterTurnDir.y = 0;
                            // On the final leg the pre-turn probe length is that leg's sideways
                            // offset from the heading; on other legs it is the model depth.
                            if (_currentPathIndex == _pathPoints.Count - 1)
                            {
                                _turnCheckLength = Vector3.Dot(_deviceObj.right, _afterTurnDir);
                                _turnCheckLength = Mathf.Abs(_turnCheckLength);
                            }
                            else
                            {
                                //这里的转弯检测射线的长度应该是足够大的 大于1.光线检测的线会与地面平行；2.射线检测的长度需要大于目标点的y偏移值
                                _turnCheckLength = _selfComponent.GetTheModelsSize().z;
                            }

                            _afterTurnDir = _afterTurnDir.normalized;
                            angle = Vector3.SignedAngle(_deviceObj.forward, _afterTurnDir, _deviceObj.up);

                            //转弯
                            _roundAngleDelta = _pullingSpeed;
                            _roundAngleDelta *= Time.deltaTime;
                            // The turn is split as in UpdateTheMotionState but for any angle: 90°
                            // at _pullingSpeed 90 and deltaTime 0.02 gives 50 steps of 1.8°, and
                            // -90° gives 50 steps of -1.8°, because the frame count is made
                            // positive while the step keeps the sign.
                            _rotateFrame = Mathf.FloorToInt(angle / _roundAngleDelta);
                            _rotateFrame = Mathf.Abs(_rotateFrame);
                            _roundAngleDelta = angle / _rotateFrame;

                            _currFrame = 0;
                            _roundCenterPos = _deviceObj.position;
                            _roundCenterPos += angle > 0 ? _deviceObj.right * distance : -_deviceObj.right * distance;

                            // The probe starts one turn radius ahead along the last
                            // _avoidLightDir; a Movable hit hands the turn to
                            // Animator_WaitingRotate_Goods.
                            _checkStartPos = _deviceObj.position + _avoidLightDir * _roundRadius;
                            //在执行旋转之前先检测一下，有没有可能影响到自己旋转的障碍物
                            if (CheckTheAvoidStateOfAGV(_checkStartPos, _afterTurnDir, _turnCheckLength))
                            {
                                _currAvoidDelta = 0;
                                _avoidCheckDelta = _maxAvoidCheckNum;
                                _animatorFunc = Animator_WaitingRotate_Goods;
                            }
                            else
                                _animatorFunc = Animator_Rotate_Goods;
                            return;
                        }
                        break;
                    // Level 9: slid in at drop height; lower the load by _forkOffsetYToTarget so
                    // it rests on the target.
                    case 9:
                        //等到可以转弯的时候放下货物
                        _moveTargetPos.y = _liftingObj.position.y - _forkOffsetYToTarget;
                        _moveDelta = -_deviceObj.up * (_liftSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Lifting_Goods;
                        break;
                    default:
                        break;
                }
                // Shared advance for each case that breaks; turns in case 7 return before reaching
                // it.
                _animatorLevel++;
            }
            else//未到目标点的持续移动
            {
                _deviceObj.position += _moveDelta;
                _goodsInfo._GoodsObj.position += _moveDelta;
            }
        }

        /// <summary>
        /// Waits with the load until the turn is clear: throttled like UpdateTheAGVIsBeBlocked, it
        /// re-probes along _afterTurnDir for two turn radii and then starts the turn already set
        /// up. Each probe rewrites _avoidCheckDelta (60 when blocked, 20 when clear).
        /// </summary>
        private void Animator_WaitingRotate_Goods()
        {

            if (_currAvoidDelta > _avoidCheckDelta)
                _currAvoidDelta = 0;
            else
            {
                _currAvoidDelta++;
                return;
            }

            if (!CheckTheAvoidStateOfAGV(_deviceObj.position + _avoidLightDir * _roundRadius,
                _afterTurnDir, _roundRadius * 2))
            {
                _animatorFunc = Animator_Rotate_Goods;
            }
        }

        /// <summary>
        /// The same wait without goods; the first wait uses the 250 interval set by
        /// Animator_Move_NoGoods, and later waits use the probe's 60.
        /// </summary>
        private void Animator_WaitingRotate_NoGoods()
        {

            if (_currAvoidDelta > _avoidCheckDelta)
                _currAvoidDelta = 0;
            else
            {
                _currAvoidDelta++;
                return;
            }

            if (!CheckTheAvoidStateOfAGV(_deviceObj.position + _avoidLightDir * _roundRadius,
                _afterTurnDir, _roundRadius * 2))
            {
                _animatorFunc = Animator_Rotate_NoGoods;
            }
        }

        //-----------------------------------
        private void Animator_Move_NoGoods()
        {
            // Drives the empty forklift; movement stops while the throttled check holds
            // _isAvoiding.
            UpdateTheAGVIsBeBlocked();
            if (_isAvoiding) { return; }//避障会影响每一级的动作
            //移动完成之后进行其他相关的动作
            if (IsCompleteTheMove(_deviceObj.position, _moveTargetPos))
            {
                //因为浮点数的精度问题，当 正常情况下
                //每次循环的 移动增加量为 _deltaSpeed * Time.deltaTime * _deviceObj.forward
                //只会增加 数个 浮点数的精度值 将会导致 计算移动结果不是 预期 或者 直接不动了(移动差为0或者直接不动的结果是最重要的)
                _moveDelta = _moveTargetPos - _deviceObj.position;
                _moveDelta.y = 0;
                _deviceObj.position += _moveDelta;

                //根据当前所处的框架级别，切换动作
                switch (_animatorLevel)
                {
                    // Level 0: continue straight to the next path point, stopping one turn radius
                    // short.
                    case 0:
                        _currentPathIndex++;
                        _moveTargetPos = _pathPoints[_currentPathIndex];
                        _avoidLightDir = _deviceObj.forward;
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        break;
                    // Level 1: approach leg toward the pickup.
                    case 1:
                        //在此框架木块之前 不需要使用 _deviceObj.up
                        //因为当 AGV到达 目标点的 正下方时  AGV是没有粗体模型的
                        _currentPathIndex++;

                        if (_currentPathIndex == _pathPoints.Count)
                        {
                            // An empty path name ends the approach at the last point: the callback
                            // runs and the method returns before the level advances, so no fork
                            // movement starts.
                            if(_pathName.Length ==0)
                            {
                                _callBack?.Invoke(_pathName);
                                return;
                            }
                            _moveTargetPos = _targetPos;
                            // The fork aims _forkOffsetYToTarget below the goods' contact height
                            // (target y + 0.13 - 0.08 = + 0.05 with the defaults) so it can slide
                            // in underneath.
                            _moveTargetPos.y += _goodsOffsetY - _forkOffsetYToTarget;

                            if (_liftingObj.position.y < _moveTargetPos.y)
                            {
                                _moveDelta = _deviceObj.up;
                            }
                            else
                                _moveDelta = -_deviceObj.up;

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
                        }
                        else
                        { //在获得目标位置之前，需要先转向至目标位置
                            // Same turn setup as the loaded case, but a blocked turn waits with a
                            // 250-call interval.
                            _moveTargetPos = _pathPoints[_currentPathIndex];

                            //判断旋转时，是否已经没有阻碍物
                            _afterTurnDir = _moveTargetPos - _deviceObj.position;
                            float distance = Vector3.Dot(_deviceObj.forward, _afterTurnDir);
                            //旋转的角度距离
                            float angle = 0;
                            //判断旋转时，是否已经没有阻碍物
                            _afterTurnDir = _moveTargetPos - _pathPoints[_currentPathIndex - 1];
                            _afterTurnDir.y = 0;
                            if (_currentPathIndex == _pathPoints.Count - 1)
                            {
                                _turnCheckLength = Vector3.Dot(_deviceObj.right, _afterTurnDir);
                                _turnCheckLength = Mathf.Abs(_turnCheckLength);
                            }
                            else
                            {
                                //这里的转弯检测射线的长度应该是足够大的 大于1.光线检测的线会与地面平行；2.射线检测的长度需要大于目标点的y偏移值
                                _turnCheckLength = _selfComponent.GetTheModelsSize().z;
                            }

                            _afterTurnDir = _afterTurnDir.normalized;
                            angle = Vector3.SignedAngle(_deviceObj.forward, _afterTurnDir, _deviceObj.up);

                            //转弯
                            _roundAngleDelta = _pullingSpeed;
                            _roundAngleDelta *= Time.deltaTime;
                            _rotateFrame = Mathf.FloorToInt(angle / _roundAngleDelta);
                            _rotateFrame = Mathf.Abs(_rotateFrame);
                            _roundAngleDelta = angle / _rotateFrame;

                            _currFrame = 0;
                            _roundCenterPos = _deviceObj.position;
                            _roundCenterPos += angle > 0 ? _deviceObj.right * distance : -_deviceObj.right * distance;

                            _checkStartPos = _deviceObj.position + _avoidLightDir * _roundRadius;
                            //在执行旋转之前先检测一下，有没有可能影响到自己旋转的障碍物
                            if (CheckTheAvoidStateOfAGV(_checkStartPos, _afterTurnDir, _turnCheckLength))
                            {
                                _currAvoidDelta = 0;
                                _avoidCheckDelta = 250;
                                _animatorFunc = Animator_WaitingRotate_NoGoods;
                            }
                            else
                                _animatorFunc = Animator_Rotate_NoGoods;
                            return;
                        }
                        break;
                    // Level 3: slid in under the goods; raise the fork alone by
                    // _forkOffsetYToTarget to touch them.
                    case 3:
                        _moveTargetPos.y = _forkOffsetYToTarget + _liftingObj.position.y;
                        _moveDelta = _liftingObj.up * (_liftSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Lifting_NoGoods;
                        break;
                    // Level 11: backed out after the drop; return the carriage to its resting
                    // height above the device and restart _nextMotion.
                    case 11:
                        _moveTargetPos = _liftingObj.position;
                        //载货台的高度
                        _moveTargetPos.y = _deviceObj.position.y + _liftDefaultOffsetY;
                        if (_moveTargetPos.y > _liftingObj.position.y)
                        {
                            _moveDelta = _deviceObj.up;
                        }
                        else
                            _moveDelta = -_deviceObj.up;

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

                        _nextMotion.Call_SetThisEquipmentToRunning();
                        break;
                    default:
                        break;
                }

                // Advances after every handled arrival except turns and the empty-path-name exit,
                // which return first.
                _animatorLevel++;
            }
            else//未到目标点的持续移动
            {
                _deviceObj.position += _moveDelta;
            }
        }

        //-----------------------------------
        private void Animator_Rotate_Goods()
        {
            // Turns the device and load together about _roundCenterPos by one precomputed angle
            // step per call until _rotateFrame steps are done.
            if (_currFrame < _rotateFrame)
            {
                _avoidLightDir = _deviceObj.forward;
                _deviceObj.RotateAround(_roundCenterPos, _deviceObj.up, _roundAngleDelta);
                _goodsInfo._GoodsObj.RotateAround(_roundCenterPos, _deviceObj.up, _roundAngleDelta);
                _currFrame++;
            }
            else
            {
                _avoidLightDir = _deviceObj.forward;
                // After the turn, the forward distance left to _moveTargetPos decides the stop
                // point.
                float distance = Vector3.Dot(_moveTargetPos - _deviceObj.position, _avoidLightDir);

                // On the final leg, stop minDis short of the placement point (goods size + half
                // depth + 0.1); if already closer than that, the goal is pulled back level with
                // the current position along forward.
                if (_currentPathIndex == _pathPoints.Count - 1)
                {
                    //设置好转向目标点的时候需要将位置设置在一个合适的位置
                    //在放置货物之前 需要 确保货物的位置
                    //确保货物的放置位置和观赏器的位置之间有合适的间距
                    float minDis = _goodsSize + _selfComponent.GetTheModelsSize().z * 0.5f + 0.1f;
                    if (distance < minDis)
                        _moveTargetPos -= _avoidLightDir * distance;
                    else
                        _moveTargetPos -= _avoidLightDir * minDis;
                    _isNeedAvoiding = true;
                }
                else if (distance < _roundRadius)
                    _moveTargetPos -= _avoidLightDir * distance;
                else
                    _moveTargetPos -= _avoidLightDir * _roundRadius;
                _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                _animatorFunc = Animator_Move_Goods;
            }
        }

        /// <summary>
        /// Same turn for the empty forklift; on the final leg a non-empty path name keeps the same
        /// standoff as with goods, while an empty one drives right to the point. _isNeedAvoiding is
        /// cleared on the final leg and set on the others.
        /// </summary>
        private void Animator_Rotate_NoGoods()
        {
            if (_currFrame < _rotateFrame)
            {
                _avoidLightDir = _deviceObj.forward;
                _deviceObj.RotateAround(_roundCenterPos, _deviceObj.up, _roundAngleDelta);
                _currFrame++;
            }
            else
            {
                _avoidLightDir = _deviceObj.forward;

                if (_currentPathIndex == _pathPoints.Count - 1)
                {
                    if (_pathName.Length != 0)
                    {
                        float distance = Vector3.Dot(_moveTargetPos - _deviceObj.position, _avoidLightDir);
                        float minDis = _goodsSize + _selfComponent.GetTheModelsSize().z * 0.5f + 0.1f;
                        //设置好转向目标点的时候需要将位置设置在一个合适的位置
                        //在放置货物之后 就需要 确保AGV的叉子到货物之间没有大的阻碍
                        //确保货物的放置位置和观赏器的位置之间有合适的间距
                        if (distance < minDis)
                            _moveTargetPos -= _avoidLightDir * distance;
                        else
                            _moveTargetPos -= _avoidLightDir * minDis;
                    }
                    _isNeedAvoiding = false;
                }
                else
                {
                    float distance = Vector3.Dot(_moveTargetPos - _deviceObj.position, _avoidLightDir);
                    if (distance < _roundRadius)
                        _moveTargetPos -= _avoidLightDir * distance;
                    else
                        _moveTargetPos -= _avoidLightDir * _roundRadius;
                    _isNeedAvoiding = true;
                }

                _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                _animatorFunc = Animator_Move_NoGoods;
            }
        }
        //-----------------------------------
        //注：转弯的时候不可以检测所有货物类型，货物可能来自于自己携带的，也可能来源于工作台或者地面上
        private void Animator_Lifting_NoGoods()
        {
            // Moves only the carriage; on overshoot it keeps the carriage's own x and z so only
            // the height snaps, then acts on _animatorLevel.
            if (IsCompleteTheMove_Y(_liftingObj.position, _moveTargetPos))
            {
                _moveTargetPos.x = _liftingObj.position.x;
                _moveTargetPos.z = _liftingObj.position.z;
                _liftingObj.position = _moveTargetPos;

                switch (_animatorLevel)
                {
                    // Level 0 ends idle without a callback; the return skips the increment.
                    case 0:
                        _isIdle = true;
                        _animatorFunc = Animator_Null;
                        return;
                    // Level 2: fork at pickup height; drive forward until the device centre is
                    // half its depth minus the goods size short of the target (e.g. depth 2.0,
                    // goods 0.5: 0.5 short).
                    case 2:
                        _avoidLightDir = _deviceObj.forward;
                        _moveTargetPos = _targetPos - _avoidLightDir * (_selfComponent.GetTheModelsSize().z * 0.5f - _goodsSize);
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_NoGoods;
                        break;
                    // Level 4: goods touched; the no-goods task stops here and invokes the
                    // callback, leaving _isIdle unchanged while the level advances to 5.
                    case 4:
                        _animatorFunc = Animator_Null;
                        //回调函数
                        _callBack?.Invoke(_pathName);
                        break;
                    // Level 10: fork has dropped free of the load; reverse by twice the goods size
                    // plus 0.15 to pull out.
                    case 10:
                        _avoidLightDir = -_deviceObj.forward;
                        _moveTargetPos = _deviceObj.position + _avoidLightDir * (_goodsSize * 2 + 0.15f);
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_NoGoods;
                        break;
                    // Level 12: carriage back at rest; clears the task state and invokes the
                    // callback once before dropping it.
                    case 12:
                        //彻底完成动作
                        _animatorFunc = Animator_Null;
                        _isIdle = true;
                        _goodsInfo = null;
                        _animatorLevel = 0;
                        _callBack?.Invoke(_pathName);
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

        /// <summary>
        /// Moves the carriage and load together by the same step.
        /// </summary>
        private void Animator_Lifting_Goods()
        {
            if (IsCompleteTheMove_Y(_liftingObj.position, _moveTargetPos))
            {
                _moveTargetPos.x = _liftingObj.position.x;
                _moveTargetPos.z = _liftingObj.position.z;
                // The load shifts by the snap offset before the carriage position is overwritten,
                // because the offset is read from the old position.
                _goodsInfo._GoodsObj.position += _moveTargetPos - _liftingObj.position;
                _liftingObj.position = _moveTargetPos;

                switch (_animatorLevel)
                {
                    // Level 4: load raised; reverse by twice the goods size plus 0.1 to pull it
                    // out.
                    case 4:
                        //将货物插入到集装箱中
                        _avoidLightDir = -_deviceObj.forward;
                        _moveTargetPos = _deviceObj.position + _avoidLightDir * (_goodsSize * 2 + 0.1f);
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_Goods;
                        _isNeedAvoiding = true;
                        break;
                    // Level 6: carriage lowered with the load; plan the drive along _pathPoints
                    // from the current heading, taking the loaded variants since _goodsInfo is
                    // set.
                    case 6:
                        UpdateTheMotionState();
                        break;
                    // Level 8: load at drop height; drive forward to the same standoff as a pickup
                    // and pause _nextMotion while the load goes in.
                    case 8:
                        _moveTargetPos = _targetPos - _deviceObj.forward * (_selfComponent.GetTheModelsSize().z * 0.5f - _goodsSize);
                        _avoidLightDir = _deviceObj.forward;
                        _moveDelta = _avoidLightDir * (_moveSpeed * Time.deltaTime);
                        _animatorFunc = Animator_Move_Goods;

                        _nextMotion.Call_SetThisEquipmentToPause();
                        break;
                    // Level 10: load set down; keep lowering by another _forkOffsetYToTarget with
                    // the carriage alone, returning before the increment so
                    // Animator_Lifting_NoGoods handles this level. With the defaults the fork ends
                    // at target y + 0.05 (0.21 - 0.08 - 0.08).
                    case 10:
                        _moveTargetPos.y -= _forkOffsetYToTarget;
                        _animatorFunc = Animator_Lifting_NoGoods;
                        return;
                    default:
                        break;
                }

                _animatorLevel++;
            }
            else
            {
                _goodsInfo._GoodsObj.position += _moveDelta;
                _liftingObj.position += _moveDelta;
            }
        }

        /// <summary>
        /// Moves one segment of _liftingArr at a time, together with the carriage and load, until
        /// that segment overshoots _liftingTargetPos, then snaps all three by the same offset and
        /// moves on to the next index.
        /// </summary>
        private void Animator_MulLifting_Goods()
        {
            if (IsCompleteTheMove_Y(_liftingArr[_liftingLevelIndex].position, _liftingTargetPos))
            {
                _liftingTargetPos.x = _liftingArr[_liftingLevelIndex].position.x;
                _liftingTargetPos.z = _liftingArr[_liftingLevelIndex].position.z;

                // The offset is the gap left to the goal, applied equally to the load, carriage
                // and segment so their spacing is kept.
                _liftingTargetPos -= _liftingArr[_liftingLevelIndex].position;

                _goodsInfo._GoodsObj.position += _liftingTargetPos;
                _liftingObj.position += _liftingTargetPos;
                _liftingArr[_liftingLevelIndex].position += _liftingTargetPos;
                _liftingTargetPos = _liftingArr[_liftingLevelIndex].position;

                _liftingLevelIndex++;
                // After the last segment, the single carriage lift covers the rest of the height
                // toward _moveTargetPos.
                if (_liftingLevelIndex == _liftingArr.Count)
                {
                    _animatorFunc = Animator_Lifting_Goods;
                }
                else
                {
                    // Each later segment's goal is one segment height from the previous segment's
                    // final position: above it when descending, below it when ascending.
                    if (_moveDelta.y < 0)
                    {
                        _liftingTargetPos += _liftingPartsLength * _liftingObj.up;
                    }
                    else
                    {
                        _liftingTargetPos -= _liftingPartsLength * _liftingObj.up;
                    }
                    _animatorFunc = Animator_MulLifting_Goods;
                }
            }
            else
            {
                _goodsInfo._GoodsObj.position += _moveDelta;
                _liftingObj.position += _moveDelta;
                _liftingArr[_liftingLevelIndex].position += _moveDelta;
            }
        }

        /// <summary>
        /// The same staged lift without goods: only the carriage and the current segment move.
        /// </summary>
        private void Animator_MulLifting_NoGoods()
        {
            if (IsCompleteTheMove_Y(_liftingArr[_liftingLevelIndex].position, _liftingTargetPos))
            {
                _liftingTargetPos.x = _liftingArr[_liftingLevelIndex].position.x;
                _liftingTargetPos.z = _liftingArr[_liftingLevelIndex].position.z;

                _liftingTargetPos -= _liftingArr[_liftingLevelIndex].position;

                _liftingArr[_liftingLevelIndex].position += _liftingTargetPos;
                _liftingObj.position += _liftingTargetPos;
                _liftingTargetPos = _liftingArr[_liftingLevelIndex].position;

                _liftingLevelIndex++;
                if (_liftingLevelIndex == _liftingArr.Count)
                {
                    _animatorFunc = Animator_Lifting_NoGoods;
                }
                else
                {
                    if (_moveDelta.y < 0)
                    {
                        _liftingTargetPos += _liftingPartsLength * _liftingObj.up;
                    }
                    else
                    {
                        _liftingTargetPos -= _liftingPartsLength * _liftingObj.up;
                    }
                    _animatorFunc = Animator_MulLifting_NoGoods;
                }
            }
            else
            {
                _liftingObj.position += _moveDelta;
                _liftingArr[_liftingLevelIndex].position += _moveDelta;
            }
        }
        #endregion
    }
}
