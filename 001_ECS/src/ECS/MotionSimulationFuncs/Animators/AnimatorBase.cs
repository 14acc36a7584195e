/*
 * Holds the state of one animation task and runs it by calling a swappable per-frame delegate from
 * UpdateAnimator. The state covers the target, speeds, device transform, goods, path name and
 * callback. OnInitialized must run before UpdateAnimator, because the delegate starts null.
 * SetTheAnimatorTask fills in a task, and RemoveTheAnimatorTask returns the animator to idle with
 * the no-op delegate. IsCompleteTheMove gives subclasses an overshoot test against the stored move
 * step.
 */
using SyvoZo;
using UnityEngine;

namespace ECS.MotionSimulationFuncs.Animators
{
    public class AnimatorBase
    {
        protected Vector3 _targetPos;
        protected Vector3 _moveTargetPos;
        protected float _moveSpeed;
        protected float _pullingSpeed;

        protected Transform _deviceObj;
        protected int _deviceIndex;

        /// <summary>
        /// Per-update step used by IsCompleteTheMove; its sign on x and z decides which side of the
        /// target counts as passed.
        /// </summary>
        protected Vector3 _moveDelta;
        protected bool _isReceiving;
        /// <summary>
        /// Delegate called by UpdateAnimator each update; replacing it switches the animator's
        /// current phase.
        /// </summary>
        protected System.Action _animatorFunc;
        protected System.Action<string> _callBack;

        protected AnimatorSystem.GoodsInfo _goodsInfo;
        protected string _pathName;

        protected bool _isIdle;

        public virtual void OnInitialized()
        {
            _isReceiving = false;
            _isIdle = true;
            _animatorFunc = Animator_Null;
            _pathName = "";
        }

        public virtual bool IsIdleTheDevice()
        {
            return _isIdle;
        }

        public virtual bool IsThePathName(string t_pathName)
        {
            return t_pathName == _pathName;
        }

        public virtual int GetTheDeviceIndex()
        {
            return _deviceIndex;
        }

        /// <summary>
        /// Clears the task but keeps _deviceObj and _deviceIndex, so GetDeviceObj and
        /// GetTheDeviceIndex still return the last device.
        /// </summary>
        public virtual void RemoveTheAnimatorTask()
        {
            _animatorFunc = Animator_Null;
            _isIdle = true;
            _goodsInfo = null;
            _isReceiving = false;
            _callBack = null;
            _pathName = "";
        }

        public Transform GetDeviceObj()
        {
            return _deviceObj;
        }

        public virtual void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj,
            int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, AnimatorSystem.GoodsInfo t_goodsInfo,
            System.Action<string> t_callBack)
        {
            _deviceObj = t_deviceObj;
            _targetPos = t_targetPos;
            _callBack = t_callBack;
            _goodsInfo = t_goodsInfo;
            _moveSpeed = t_moveSpeed;
            _pullingSpeed = t_pullingSpeed;
            _pathName = t_pathName;
            _deviceIndex = t_deviceIndex;
            _isIdle = false;
        }
        
        /// <summary>
        /// Variant without goods: an empty path name leaves the animator idle, so IsIdleTheDevice
        /// still reports it free. Neither overload changes _animatorFunc.
        /// </summary>
        public virtual void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj,
            int t_deviceIndex, float t_moveSpeed, float t_pullingSpeed, System.Action<string> t_callBack)
        {
            _deviceObj = t_deviceObj;
            _targetPos = t_targetPos;
            _callBack = t_callBack;
            _moveSpeed = t_moveSpeed;
            _pullingSpeed = t_pullingSpeed;
            _goodsInfo = null;
            _pathName = t_pathName;
            _deviceIndex = t_deviceIndex;
            _isIdle = _pathName == "";
        }

        public virtual void UpdateAnimator()
        {
            _animatorFunc();
        }

        protected virtual void Animator_Null()
        {
        }

        protected virtual void Animator_Move()
        {
        }

        /// <summary>
        /// True once the position has passed the target on x or z, in the direction of _moveDelta.
        /// y is ignored, and axes whose step is 0.0001 or less are skipped. Example: step x 0.1,
        /// position x 5, target x 4 gives (4 - 5) × 0.1 &lt; 0, so the move is done. Landing
        /// exactly on the target gives 0, which does not count.
        /// </summary>
        protected bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos)
        {
            t_targetPos.x -= t_pos.x;
            if (t_targetPos.x * _moveDelta.x < 0 && Mathf.Abs(_moveDelta.x) > 0.0001f)
            {
                return true;
            }

            t_targetPos.z -= t_pos.z;
            if (t_targetPos.z * _moveDelta.z < 0 && Mathf.Abs(_moveDelta.z) > 0.0001f)
            {
                return true;
            }

            return false;
        }
    }
}
