/*
 * Moves a cart around a closed loop of two straight runs joined by half circles. The cart's place
 * is held as one scalar level from 0 to the loop length, not as a world position.
 * ResetTheDeviceObj sizes the loop from the model and turns the cart's current position into a
 * level. Each SetTheAnimatorTask then picks a per-frame function: Animator_Move raises the level
 * and rebuilds the transform through UpdateThePosOfRgv, and Animator_Translate slides goods onto
 * or off the cart. Spacing depends on the neighbour's level from the shared CircularRgvMotion, so
 * SetTheCirRgvMotion and SetTheDeliveGoodsMotion must be called before carts move or deliver.
 */
using System;
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    //环形RGV系统
    public class CircularRGV_Animator : RGV_Animator
    {
        /// <summary>
        /// Values of _AnimatorLevel: PATH while the cart puts its goods off to the path's next device.
        /// </summary>
        public enum STATE
        {
            /// <summary>
            /// Stored in _AnimatorLevel while the cart waits for the next device and pushes goods
            /// onto it; 0 means idle or pulling goods on, and 1 means travelling.
            /// </summary>
            PATH = 2,
        }
        /// <summary>
        /// Receives the goods at delivery; Animator_WaitDeliverGoods polls it for room.
        /// </summary>
        protected BaseMotion _nextMotion;
        /// <summary>
        /// Track reference: all loop geometry is measured along its right and forward axes, and its
        /// child count bounds _parentIndex.
        /// </summary>
        protected Transform _dockObj;
        /// <summary>
        /// Cart child that holds the goods, so they ride along whenever the cart transform is
        /// rebuilt.
        /// </summary>
        protected Transform _goodsRoot;
        private float _lengthOfRgvProtruding;
        //环形总长度
        private float t_totalLength;
        //直线轨迹部分长度
        private float t_straightLength;
        //轨迹半径
        private float t_radius;
        /// <summary>
        /// Current position along the loop; MoveTheRgv subtracts t_totalLength once it passes the
        /// loop length.
        /// </summary>
        private float t_rgvPosLevel;
        /// <summary>
        /// Target level, read from the y component of the task's target position rather than used
        /// as a height.
        /// </summary>
        protected float t_targetPosLevel;
        //RGV距离货物的偏置
        private float _deliverGoodsOffset;
        /// <summary>
        /// Local height of the cart, written back on every rebuild because UpdateThePosOfRgv
        /// computes only x and z.
        /// </summary>
        private float t_rgvOffsetY;
        private CircularRgvMotion t_cirRgvMotion;
        /// <summary>
        /// Index of the cart ahead in the travel direction; its level decides whether this cart may
        /// step.
        /// </summary>
        private int _parentIndex;
        /// <summary>
        /// Smallest allowed forward gap along the loop to the cart ahead.
        /// </summary>
        private float _PaddingOfCar;
        private float _parentPosLevel;
        /// <summary>
        /// Scratch vector shared by GetThePosLevel and UpdateThePosOfRgv.
        /// </summary>
        protected Vector3 t_vec3;

        public override void OnInitialized()
        {
            base.OnInitialized();
            //1/2的小车长度伸出RGV导轨，伸出部分无法作用
            _lengthOfRgvProtruding = 0.5f;
        }

        /// <summary>
        /// Returns the current level and the target level carried in _targetPos.y.
        /// </summary>
        public (float,float) GetThePosLevel()
        {
            return (t_rgvPosLevel, _targetPos.y);
        }

        /// <summary>
        /// 判断小车是否有货物
        /// </summary>
        /// <returns></returns>
        public bool IsHadGoods()
        {
            return _goodsInfo != null;
        }

        public override void ResetTheDeviceObj(TransformComponent t_transC,
            Transform t_deviceObj, Action<int> t_callBack)
        {
	        base.ResetTheDeviceObj(t_transC, t_deviceObj, t_callBack);

	        //载货台
	        _dockObj = t_selfTransC.Owner.ModelTrans.Find("载货台");
	        // Example: model size x 4, z 10 and cart size x 100, z 50 give radius 3.5, straight 10
	        // - 3.5 = 6.5, offset 1 and padding 1. The straight uses this first radius, before the
	        // steps below turn it into (3.5 - 0.5) / 2 = 1.5 and halve the offset to 0.5, for a
	        // loop of about 22.42.
	        t_radius = t_selfTransC.GetTheModelsSize().x - _lengthOfRgvProtruding;
	        t_straightLength = t_selfTransC.GetTheModelsSize().z - t_radius;
	        var t_RGVComponent = Singleton<Coordinator>.Instance.GetComponent<CircularRGV_DefComponent>(t_selfTransC.Owner);
	        _deliverGoodsOffset = t_RGVComponent._SizeOfRgv.Value.x * 0.01f;
            _PaddingOfCar = t_RGVComponent._SizeOfRgv.Value.z * 0.02f;

            var t_vec = _deliverGoodsOffset - _lengthOfRgvProtruding;
	        //轨道半径!!
	        t_radius = t_radius - t_vec;
	        _deliverGoodsOffset *= 0.5f;
            t_radius *= 0.5f;

	        var t_animator = Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(t_selfTransC.Owner);
	        // Per-frame step from the entry at index 1 of Speeds. A later task replaces it, but
	        // its sign here decides which direction GetThePosLevel assumes just below.
	        _moveSpeed = t_animator.Speeds[1] * 0.01f * Time.deltaTime; 

	        // The loop length must be known before GetThePosLevel, which uses it to place the
	        // current position.
	        t_totalLength = CalculateTotalTrackLength(t_straightLength, t_radius);
	        t_rgvPosLevel = GetThePosLevel(_deviceObj.position);
	        t_targetPosLevel = t_rgvPosLevel;
	        _animatorFunc = Animator_Null;
            _AnimatorLevel = 0;
            _isIdle = false;
	        t_rgvOffsetY = _deviceObj.localPosition.y;
        }

        /// <summary>
        /// Source of every cart's level; must be set before Animator_Move runs.
        /// </summary>
        public void SetTheCirRgvMotion(CircularRgvMotion t_Motion)
        {
            t_cirRgvMotion = t_Motion;
        }

        /// <summary>
        /// Next motion that must accept goods before they are pushed off the cart.
        /// </summary>
        public void SetTheDeliveGoodsMotion(BaseMotion t_nextMotion)
        {
            _nextMotion = t_nextMotion;
        }

        public override void RemoveTheAnimatorTask()
        {
            // Goods still under the cart go back under the pool's model root before the base call,
            // so they do not stay attached to it.
            if (_goodsInfo != null && _goodsRoot.childCount > 0)
            {
	            _goodsInfo._GoodsObj.SetParent(Singleton<PoolsManager>.Instance.modelRootObj);
            }
            base.RemoveTheAnimatorTask();
        }

        /// <summary>
        /// 设置动画函数，3个级别对应3个函数
        /// 坐标为世界坐标
        /// </summary>
        /// <param name="t_targetPos"></param>
        /// <param name="t_deviceObj"></param>
        /// <param name="t_deviceIndex"></param>
        /// <param name="t_moveSpeed"></param>
        /// <param name="t_pullingSpeed"></param>
        /// <param name="t_goodsInfo"></param>
        /// <param name="t_callBack"></param>
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, 
            int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, AnimatorSystem.GoodsInfo t_goodsInfo, Action<string> t_callBack)
        {
	        _deviceObj = t_deviceObj;
	        _targetPos = t_targetPos;
	        _callBack = t_callBack;
            _goodsInfo = t_goodsInfo;
	        _moveSpeed = t_moveSpeed;
	        _pullingSpeed = t_pullingSpeed;
            _pathName = t_pathName;
	        _deviceIndex = t_deviceIndex;
	        
	        // First stage: pull the goods horizontally to the cart's position at the goods' own
	        // height, one _pullingSpeed·deltaTime step per frame in Animator_Translate.
	        _moveTargetPos = _deviceObj.position;
	        //货物也要需要改变Y
	        _moveTargetPos.y = t_goodsInfo._GoodsObj.position.y;
	        _moveDelta = _moveTargetPos - t_goodsInfo._GoodsObj.position;
	        _moveDelta.Normalize();
	        _moveDelta *= _pullingSpeed * Time.deltaTime;
	        _animatorFunc = Animator_Translate;
            _AnimatorLevel = 0;
	        //更改货物的父节点
	        _goodsRoot = _deviceObj.Find("辅色占位");
	        // SetParent keeps the goods' world position, and from here on they follow the cart
	        // transform.
	        _goodsInfo._GoodsObj.SetParent(_goodsRoot);
	        
	        t_targetPosLevel = _targetPos.y;
	        //找到前一个
	        if (_moveSpeed > 0f)
	        {
		        _parentIndex = _deviceIndex + 1;
		        if (_parentIndex == _dockObj.childCount)
		        {
			        _parentIndex = 0;
		        }
	        }
	        else
	        {
		        _parentIndex = _deviceIndex - 1;
		        if (_parentIndex == -1)
		        {
			        _parentIndex = _dockObj.childCount - 1;
		        }
	        }

	        t_rgvOffsetY = _deviceObj.localPosition.y;
        }

        /// <summary>
        /// 不携带货物的情况下，将目标坐标进行缩放后，默认RGV为矩形轨迹
        /// </summary>
        /// <param name="targetPos"></param>
        /// <param name="deviceObj"></param>
        /// <param name="deviceIndex"></param>
        /// <param name="moveSpeed"></param>
        /// <param name="pullingSpeed"></param>
        /// <param name="callBack"></param>
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj,
	        int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, Action<string> t_callBack = null)
        {
	        _deviceObj = t_deviceObj;
	        _targetPos = t_targetPos;
	        _callBack = t_callBack;
	        _moveSpeed = t_moveSpeed;
	        _pullingSpeed = t_pullingSpeed;
	        // With no goods, MoveTheRgv ends the task on arrival instead of starting a delivery.
	        _goodsInfo = null;
            _pathName = t_pathName;
	        _deviceIndex = t_deviceIndex;
	        
	        _animatorFunc = Animator_Move;
            _AnimatorLevel = 1;
	        t_targetPosLevel = _targetPos.y;
            // The start-move callback fires with this cart's index as travel begins.
            _startMoveCallBack?.Invoke(_deviceIndex);
	        //找到前一个
	        t_rgvOffsetY = _deviceObj.localPosition.y;
	        if (_moveSpeed > 0f)
	        {
		        _parentIndex = _deviceIndex + 1;
		        if (_parentIndex == _dockObj.childCount)
		        {
			        _parentIndex = 0;
		        }
	        }
	        else
	        {
		        _parentIndex = _deviceIndex - 1;
		        if (_parentIndex == -1)
		        {
			        _parentIndex = _dockObj.childCount - 1;
		        }
	        }
        }

        protected override void Animator_Move()
        {
	        MoveTheRgv(_moveSpeed);
        }

        /// <summary>
        /// Each moving step raises the level by |t_dic|; a negative speed only changes how
        /// UpdateThePosOfRgv maps levels onto the track. The gap to the cart ahead is measured
        /// forward with wrap. Example: loop 22.42, own level 21 and neighbour 0.5 give 0.5 + 22.42
        /// - 21 = 1.92. Below _PaddingOfCar the cart holds for this frame.
        /// </summary>
        private void MoveTheRgv(float t_dic)
        {
        	// Distance is the plain difference of levels, so a target at a lower level still reads
        	// as far away, and the cart keeps going forward through the wrap to reach it.
        	if (Mathf.Abs(t_targetPosLevel - t_rgvPosLevel) > Mathf.Abs(t_dic))
        	{
        		_parentPosLevel = t_cirRgvMotion.GetTheRgvPosLevel(_parentIndex);
        		//判断距离
        		if (_parentPosLevel > t_rgvPosLevel)
        		{
        			if (_parentPosLevel - t_rgvPosLevel < _PaddingOfCar)
        			{
        				//停止
        				return;
        			}
        		}
        		else
        		{
        			if (_parentPosLevel + t_totalLength - t_rgvPosLevel < _PaddingOfCar)
        			{
        				//停止
                        return;
        			}
        		}
        		t_rgvPosLevel += Mathf.Abs(t_dic);
        		if (t_rgvPosLevel > t_totalLength)
        		{
        			t_rgvPosLevel -= t_totalLength;
        		}
        		UpdateThePosOfRgv();
        		return;
        	}
        	//主要解决精度问题
        	t_rgvPosLevel = t_targetPosLevel;
        	UpdateThePosOfRgv();
        	// An empty arrival ends the task. A non-empty path name first sets _isReceiving, so
        	// the goods pulled on next start a loaded move instead of finishing.
        	if (_goodsInfo == null)
        	{
                //当没有货物的时候，必须拿到目标坐标
        		if (_pathName != "")
        		{
        			//让货物获取目标坐标
                    _isReceiving = true;
        		}
        		//切换状态
        		_animatorFunc = Animator_Null;
        		_callBack?.Invoke(_pathName);
        		_AnimatorLevel = 0;
        		return;
        	}

        	// The drop point lies on the cart's -right side. It is _deliverGoodsOffset plus half
        	// the _size entry indexed by _goodsDir away from the goods.
        	_moveDelta = -_deviceObj.right;
        	_moveTargetPos = _goodsInfo._GoodsObj.position + _moveDelta *
        	    (_deliverGoodsOffset + _goodsInfo._size[(int)_goodsInfo._goodsDir] * 0.5f);
        	_moveDelta *= _pullingSpeed * Time.deltaTime;
        	// Delivery waits in Animator_WaitDeliverGoods until the next motion accepts the goods.
        	_animatorFunc = Animator_WaitDeliverGoods;
            _AnimatorLevel = (int)STATE.PATH;
        }

        //检测容量是否允许进入
        protected void Animator_WaitDeliverGoods()
        {
	        // Polled every frame; the cart stays at level 2 until the next motion accepts the drop
	        // point, path name and goods name.
	        if (_nextMotion.Call_IsCanIntoGoods(_moveTargetPos, _pathName, _goodsInfo._GoodsObj.name))
	        {
		        _animatorFunc = Animator_Translate;
	        }
        }
        
        protected override void Animator_Translate()
        {
	        // Moves the goods by the fixed _moveDelta each frame. On arrival the remaining
	        // horizontal gap is closed exactly, and the goods keep their height.
	        if (IsTranslateToTargetPos(_goodsInfo._GoodsObj.position))
	        {
        		_moveDelta = _moveTargetPos - _goodsInfo._GoodsObj.position;
        		_moveDelta.y = 0f;
        		_goodsInfo._GoodsObj.position += _moveDelta;
			
        		// Receiving means the goods are now on the cart, so travel toward t_targetPosLevel
        		// begins at level 1.
        		if (_isReceiving)
        		{
        			_isReceiving = false;
        			//要走到目标点
        			var t_side = Vector3.Dot(_deviceObj.forward, _targetPos - _moveTargetPos);
        			_moveTargetPos += t_side * _deviceObj.forward;
        			_animatorFunc = Animator_Move;
                    _AnimatorLevel = 1;
        			_startMoveCallBack?.Invoke(_deviceIndex);
        			return;
        		}

        		// Delivered goods go back under the pool's model root so they stop following the
        		// cart, then the task data is cleared.
        		if (_goodsInfo != null && _goodsRoot.childCount > 0)
        		{
			        _goodsInfo._GoodsObj.SetParent(Singleton<PoolsManager>.Instance.modelRootObj);
		        }
        		_animatorFunc = Animator_Null;
        		_callBack?.Invoke(_pathName);
        		_goodsInfo = null;
                _pathName = "";
                _AnimatorLevel = 0;
        		return;
        	}
        	_goodsInfo._GoodsObj.position += _moveDelta;
        }
        
        /// <summary>
        /// 0表示右侧，1表示后侧，2表示左侧，3表示前侧，向右走为理论正方向
        /// 即右边和前边为正方向，左边和后面为反方向
        /// 以载货台侧面方向为X抽，航道方向为Z轴
        /// 已知设备朝向和世界坐标，计算对应的环形位置，
        /// 顺时针方向移动则右边为中值，左边到中值，前边+中值为中值，后边+中值直到为总长度
        /// </summary>
        /// <returns></returns>
        private float GetThePosLevel(Vector3 t_pos)
        {
	        // Measures x across and z along the dock, with x clamped to the radius so Acos stays
	        // within [-1, 1]. For positive speed, level 0 is z = 0 on the -x side and rises toward
	        // +z. With straight 6.5 and radius 1.5: x -1.5, z 2 reads 2; x 1.5, z 2 reads 11.21 -
	        // 2 = 9.21; x 0, z 4.75 on the front corner reads acos(0)·1.5 + 3.25 ≈ 5.61.
	        t_vec3 = t_pos - _dockObj.position;
        	var t_halfLength = t_straightLength * .5f;
        	var x = Vector3.Dot(_dockObj.right, t_vec3);
        	x = Mathf.Clamp(x, -t_radius, t_radius);
        	var z = Vector3.Dot(_dockObj.forward, t_vec3);
        	var t_level = 0f;
        	if (_moveSpeed > 0f)
        	{
        		if (z < 0f)
        		{
        			if (-z < t_halfLength)
        			{
        				//处于后侧的直线轨道上
        				t_level = -z;
        				if (x > 0f)
        				{
        					t_level += 0.5f * t_totalLength;
        				}
        				else
        				{
        					t_level = t_totalLength - t_level;
        				}
        			}
        			else
        			{
        				//处于拐角上
        				t_level = x / t_radius;
        				t_level = Mathf.Acos(t_level) * t_radius;
        				t_level += t_halfLength;
        				t_level += 0.5f * t_totalLength;
        			}
        		}
        		else if (z < t_halfLength)
        		{
        			//前侧直线
        			t_level = z;
        			if (x > 0f)
        			{
        				t_level = 0.5f * t_totalLength - t_level;
        			}
        		}
        		else
        		{
        			//前侧右边拐角
        			t_level = -x / t_radius;
        			t_level = Mathf.Acos(t_level) * t_radius;
        			t_level += t_halfLength;
        		}
        	}
        	else
        	{
        		// This branch serves a non-positive _moveSpeed; level 0 is still z = 0 on the -x
        		// side but grows toward -z.
        		if (z < 0f)
        		{
        			if (-z < t_halfLength)
        			{
        				//后侧直线
        				t_level = z;
        				if (x > 0f)
        				{
        					t_level += 0.5f * t_totalLength;
        				}
        				else
        				{
        					t_level = -t_level;
        				}
        			}
        			else
        			{
        				//处于拐角上
        				t_level = x / t_radius;
        				t_level = Mathf.Acos(t_level) * t_radius;
        				t_level += t_halfLength;
        				t_level += 0.5f * t_straightLength;
        			}
        		}
        		else if (z < t_halfLength)
        		{
        			//前侧直线
        			t_level = z;
        			if (x > 0f)
        			{
        				t_level = 0.5f * t_totalLength + t_level;
        			}
        			else
        			{
        				t_level = t_totalLength - t_level;
        			}
        		}
        		else
        		{
        			//前侧右边拐角
        			t_level = -x / t_radius;
        			t_level = Mathf.Acos(t_level) * t_radius;
        			t_level += (t_totalLength + t_straightLength) * 0.5f;
        		}
        	}
        	return t_level;
        }
        
        /// <summary>
        /// Two straights plus two half circles: (straight + π·radius)·2, for example (6.5 + 4.71)·2
        /// ≈ 22.42.
        /// </summary>
        private float CalculateTotalTrackLength(float t_straight, float t_rad)
        {
        	var t_circleLength = Mathf.PI * t_rad;
        	return (t_straight + t_circleLength) * 2f;
        }

        
        /// <summary>
        /// 更加已知的环形坐标计算，小车所在的环形坐标
        /// </summary>
        private void UpdateThePosOfRgv()
        {
	        // Rebuilds the cart's local transform from t_rgvPosLevel one segment at a time. For
	        // positive speed with half straight 3.25 and loop 22.42, the segment bounds are 3.25,
	        // 7.96, 14.46 and 19.17.
	        var t_halfLength = t_straightLength * .5f;
	        if (_moveSpeed > 0f)
	        {
		        if (t_rgvPosLevel < t_halfLength)
		        {
			        //右后方
			        t_vec3.x = -t_radius;
			        t_vec3.z = t_rgvPosLevel;
			        t_vec3.y = t_rgvOffsetY;
			        _deviceObj.localPosition = t_vec3;
			        _deviceObj.localEulerAngles = Vector3.zero;
		        }
		        else if (t_rgvPosLevel < (t_totalLength - t_straightLength) * 0.5f)
		        {
			        //后方右拐角
			        t_vec3 = Vector3.zero;
			        // Rotation is reset first so RotateAround turns the cart from the corner's
			        // start pose.
			        _deviceObj.localEulerAngles = t_vec3;
			        t_vec3.x = -t_radius;
			        t_vec3.z = t_halfLength;
			        t_vec3.y = t_rgvOffsetY;
			        _deviceObj.localPosition = t_vec3;
			        var t_theLevel = t_rgvPosLevel - t_halfLength;
			        //计算弧度角度
			        var t_lengthOfRoad = Mathf.PI * t_radius;
			        // Arc length over the half-circle length times 180 gives degrees; a quarter of
			        // π·radius into the corner gives 90°.
			        var t_angle = t_theLevel / t_lengthOfRoad * 180f;
			        t_vec3 = _dockObj.position + _dockObj.forward * t_halfLength;
			        _deviceObj.RotateAround(t_vec3, _dockObj.up, t_angle);
		        }
		        else if (t_rgvPosLevel < (t_totalLength + t_straightLength) * 0.5f)
		        {
			        //左方直线
			        t_vec3 = Vector3.zero;
			        // The +x side faces the other way, so yaw is 180°; the same vector is then
			        // reused for the position.
			        t_vec3.y = 180f;
			        _deviceObj.localEulerAngles = t_vec3;
			        t_vec3.y = t_rgvOffsetY;
			        t_vec3.x = t_radius;
			        t_vec3.z = t_totalLength * 0.5f - t_rgvPosLevel;
			        _deviceObj.localPosition = t_vec3;
		        }
		        else if (t_rgvPosLevel > t_totalLength - t_halfLength)
		        {
			        //左前直线
			        t_vec3 = Vector3.zero;
			        t_vec3.x = -t_radius;
			        // Levels above total - half map back onto negative z and reach z = 0 as the
			        // level wraps to 0.
			        t_vec3.z = t_rgvPosLevel - t_totalLength;
			        t_vec3.y = t_rgvOffsetY;
			        _deviceObj.localPosition = t_vec3;
			        _deviceObj.localEulerAngles = Vector3.zero;
		        }
		        else
		        {
			        //前方右转拐角
			        t_vec3 = Vector3.zero;
			        t_vec3.y = 180f;
			        _deviceObj.localEulerAngles = t_vec3;
			        t_vec3.x = t_radius;
			        t_vec3.y = t_rgvOffsetY;
			        t_vec3.z = -t_halfLength;
			        _deviceObj.localPosition = t_vec3;
			        // Arc length in this corner counts from total/2 + half, which equals its lower
			        // bound (total + straight)/2.
			        var t_theLevel = t_rgvPosLevel - t_halfLength - t_totalLength * 0.5f;
			        //计算弧度角度
			        var t_lengthOfRoad = Mathf.PI * t_radius;
			        var t_angle = t_theLevel / t_lengthOfRoad * 180f;
			        t_vec3 = _dockObj.position - _dockObj.forward * t_halfLength;
			        _deviceObj.RotateAround(t_vec3, _dockObj.up, t_angle);
		        }
	        }
	        else
	        {
		        // Negative speed mirrors each segment along z and turns the corners by -t_angle.
		        if (t_rgvPosLevel < t_halfLength)
		        {
			        //右后方
			        t_vec3.x = -t_radius;
			        t_vec3.z = -t_rgvPosLevel;
			        t_vec3.y = t_rgvOffsetY;
			        _deviceObj.localPosition = t_vec3;
			        _deviceObj.localEulerAngles = Vector3.zero;
		        }
		        else if (t_rgvPosLevel < (t_totalLength - t_straightLength) * 0.5f)
		        {
			        //后方右拐角
			        t_vec3 = Vector3.zero;
			        _deviceObj.localEulerAngles = t_vec3;
			        t_vec3.x = -t_radius;
			        t_vec3.z = -t_halfLength;
			        t_vec3.y = t_rgvOffsetY;
			        _deviceObj.localPosition = t_vec3;
			        var t_theLevel = t_rgvPosLevel - t_halfLength;
			        //计算弧度角度
			        var t_lengthOfRoad = Mathf.PI * t_radius;
			        var t_angle = t_theLevel / t_lengthOfRoad * 180f;
			        t_vec3 = _dockObj.position - _dockObj.forward * t_halfLength;
			        _deviceObj.RotateAround(t_vec3, _dockObj.up, -t_angle);
		        }
		        else if (t_rgvPosLevel < (t_totalLength + t_straightLength) * 0.5f)
		        {
			        //左方直线
			        t_vec3 = Vector3.zero;
			        t_vec3.y = 180f;
			        _deviceObj.localEulerAngles = t_vec3;
			        t_vec3.y = t_rgvOffsetY;
			        t_vec3.x = t_radius;
			        t_vec3.z = t_rgvPosLevel - t_totalLength * 0.5f;
			        _deviceObj.localPosition = t_vec3;
		        }
		        else if (t_rgvPosLevel > t_totalLength - t_halfLength)
		        {
			        //左前直线
			        t_vec3.y = t_rgvOffsetY;
			        t_vec3.x = -t_radius;
			        t_vec3.z = t_totalLength - t_rgvPosLevel;
			        _deviceObj.localPosition = t_vec3;
			        _deviceObj.localEulerAngles = Vector3.zero;
		        }
		        else
		        {
			        //前方左转拐角
			        t_vec3 = Vector3.zero;
			        t_vec3.y = 180f;
			        _deviceObj.localEulerAngles = t_vec3;
			        t_vec3.x = t_radius;
			        t_vec3.y = t_rgvOffsetY;
			        t_vec3.z = t_halfLength;
			        _deviceObj.localPosition = t_vec3;
			        var t_theLevel = t_rgvPosLevel - t_halfLength - t_totalLength * 0.5f;
			        //计算弧度角度
			        var t_lengthOfRoad = Mathf.PI * t_radius;
			        var t_angle = t_theLevel / t_lengthOfRoad * 180f;
			        t_vec3 = _dockObj.position + _dockObj.forward * t_halfLength;
			        _deviceObj.RotateAround(t_vec3, _dockObj.up, -t_angle);
		        }
	        }
        }

    }
}
