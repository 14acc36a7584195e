/*
 * Base for cart animators that move a cart in straight lines through the per-frame function held
 * in _animatorFunc. Animator_Move shifts the cart, and any goods on it, by _moveDelta until
 * _moveTargetPos is reached. Animator_Translate slides the goods alone. An empty arrival ends the
 * task, or marks _isReceiving when a path name is set, so the next finished translate starts a
 * loaded move. A loaded arrival pushes the goods toward _targetPos and ends idle.
 */
using System;
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    //RGV动画层级为3级
    //分别将RGV车体移动到货物底部、RGV车体作用于货物移动的过程、货物移动朝向RGV的范围（到代表RGV的起点位置）
    public class RGV_Animator : AnimatorBase
    {
        /// <summary>
        /// 0 when idle or moving goods, 1 while the cart travels; the circular subclass also uses
        /// 2.
        /// </summary>
        public byte _AnimatorLevel;

        protected TransformComponent t_selfTransC;
        
        /// <summary>
        /// Called with the device index whenever a cart starts to travel.
        /// </summary>
        protected Action<int> _startMoveCallBack;
        /// <summary>
        /// 重置RGV的状态
        /// </summary>
        /// <param name="t_deviceObj"></param>
        /// <param name="t_callBack"></param>
        public virtual void ResetTheDeviceObj(TransformComponent t_transC, Transform t_deviceObj, Action<int> t_callBack)
        {
	        t_selfTransC = t_transC;
	        _deviceObj = t_deviceObj;
	        _startMoveCallBack = t_callBack;
        }
        protected override void Animator_Null() { }
        
        protected override void Animator_Move()
        {
	        if (IsRgvMoveToTargetPos())
	        {
		        // Closes the last partial step exactly while keeping the cart's height.
		        _moveDelta = _moveTargetPos - _deviceObj.position;
		        _moveDelta.y = 0f;
		        _deviceObj.position += _moveDelta;


		        if (_goodsInfo == null)
		        {
                    //当没有货物的时候，必须拿到目标坐标
        		    if (_pathName != "")
        		    {
        		    	//让货物获取目标坐标
                        _isReceiving = true;
        		    }
        		    _callBack?.Invoke(_pathName);
        		    _animatorFunc = Animator_Null;
                }
		        else
		        {
			        // On a loaded arrival the goods get the same final shift, then are pushed
			        // horizontally toward _targetPos at _pullingSpeed.
			        _goodsInfo._GoodsObj.position += _moveDelta;
			        
			        _moveTargetPos = _targetPos;
			        _moveDelta = _moveTargetPos - _goodsInfo._GoodsObj.position;
			        _moveDelta.y = 0f;
			        _moveDelta.Normalize();
			        _moveDelta *= _pullingSpeed * Time.deltaTime;
			        _animatorFunc = Animator_Translate;
		        }
                _AnimatorLevel = 0;
	        }
	        else
	        {
		        if (_goodsInfo != null)
		        {
			        _goodsInfo._GoodsObj.position += _moveDelta;
		        }
		        _deviceObj.position += _moveDelta;
	        }
        }

        protected virtual void Animator_Translate()
        {
	        if (IsTranslateToTargetPos(_goodsInfo._GoodsObj.position))
	        {
        		_moveDelta = _moveTargetPos - _goodsInfo._GoodsObj.position;
        		_moveDelta.y = 0f;
        		_goodsInfo._GoodsObj.position += _moveDelta;
			
        		if (_isReceiving)
        		{
        			_isReceiving = false;
        			//要走到目标点
        			var t_side = Vector3.Dot(_deviceObj.forward, _targetPos - _moveTargetPos);
        			_moveTargetPos += t_side * _deviceObj.forward;
        			//方向
        			t_side = t_side < 0f ? -1 : 1;
        			_moveDelta = _deviceObj.forward * (t_side * _moveSpeed * Time.deltaTime);
        			_animatorFunc = Animator_Move;
        			_AnimatorLevel = 1;
        			_startMoveCallBack?.Invoke(_deviceIndex);
        		}
        		else
        		{
        			//先切换状态
        			_animatorFunc = Animator_Null;
					_isIdle = true;
        			_AnimatorLevel = 0;
        			// State is reset before the callback, so a task the callback starts is not
        			// overwritten here.
        			_callBack?.Invoke(_pathName);
                    _pathName = "";
        		}
        		return;
	        }
        	_goodsInfo._GoodsObj.position += _moveDelta;
        }

        private bool IsRgvMoveToTargetPos()
        {
	        return IsCompleteTheMove(_deviceObj.position, _moveTargetPos);
        }

        protected bool IsTranslateToTargetPos(Vector3 t_goodsPos)
        {
	        return IsCompleteTheMove(t_goodsPos, _moveTargetPos);
        }
    }
}
