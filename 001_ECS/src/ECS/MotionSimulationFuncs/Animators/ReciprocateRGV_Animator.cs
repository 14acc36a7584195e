/*
 * Cart animator that travels back and forth along its own forward axis. The loaded task pulls the
 * goods horizontally onto the cart at level 0. The empty task moves the cart at level 1 to the
 * point on its forward line nearest the target.
 */
using System;
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    //往覆式RGV系统
    public class ReciprocateRGV_Animator : RGV_Animator
    {
        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj,
            int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, AnimatorSystem.GoodsInfo t_goodsInfo,
            Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_goodsInfo,
                t_callBack);

            _moveTargetPos = _deviceObj.position;
	        //货物也要需要改变Y
	        _moveTargetPos.y = t_goodsInfo._GoodsObj.position.y;
	        _moveDelta = _moveTargetPos - t_goodsInfo._GoodsObj.position;
	        _moveDelta.Normalize();
	        _moveDelta *= _pullingSpeed * Time.deltaTime;
	        _animatorFunc = Animator_Translate;
            _AnimatorLevel = 0;
        }

        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj,
            int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_callBack);

            //计算偏移的另一个点
            var t_x = Vector3.Dot(_deviceObj.forward, (_targetPos - _deviceObj.position));
            _moveTargetPos = t_x * _deviceObj.forward + _deviceObj.position;
            //方向
            t_x = t_x < 0f ? -1 : 1;
            _moveDelta = _deviceObj.forward * (t_x * _moveSpeed * Time.deltaTime);
            _animatorFunc = Animator_Move;
            _AnimatorLevel = 1;
        }
    }
}
