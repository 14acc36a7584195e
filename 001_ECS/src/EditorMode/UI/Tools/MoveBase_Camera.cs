/*
 * Base for camera movement helpers. It holds the bound camera transform, a target position and a
 * per-step fraction, offers enter, update and exit hooks, and provides a step that eases the
 * camera toward the target.
 */
using SyvoZo;
using UnityEngine;

namespace EditorMode.UI.Tools
{
    public class MoveBase_Camera
    {
        protected ViewWinTool _viewToolControl;
        protected Transform    _cameraTrans;
        protected Vector3      _targetPos;
        protected float             _fixedMoveDelta;
        /// <summary>
        /// 将此类与cameraTrans相绑定
        /// </summary>
        /// <param name="t_cameraTrans"></param>
        public virtual void OnInitializedMove(Transform t_cameraTrans,ViewWinTool t_viewTool)
        {
            _viewToolControl = t_viewTool;
            _cameraTrans = t_cameraTrans;
            _fixedMoveDelta = Time.fixedDeltaTime * 5;
        }
        public virtual void OnEnterMove() { }
        public virtual void OnUpdateMove() { }
        public virtual void OnExitMove() { }

        /// <summary>
        /// 设置相机移动的目标位置
        /// </summary>
        /// <param name="t_targetPos">目标位置</param>
        /// <param name="t_isAnimToTarget">相机以动画的方式移动到目标位置</param>
        public virtual void SetTheTargetPos(Vector3 t_targetPos,bool t_isAnimToTarget) { }
        /// <summary>
        /// Returns true while the camera is still moving and false on the call that snaps it onto
        /// the target.
        /// </summary>
        public virtual bool IsAndUpdateTheCameraAimToTarget()
        {
            Vector3 vecT = _targetPos - _cameraTrans.position;
            // Each call covers a fixed fraction of the remaining gap. The snap test works out to
            // "remaining distance below 1" for any positive fraction. Example: with fixedDeltaTime
            // 0.02 the fraction is 0.1, so 5 units away moves 0.5, and the camera snaps once
            // within 1 unit.
            vecT *= _fixedMoveDelta;
            if(Vector3.Magnitude(vecT) < _fixedMoveDelta)
            {
                _cameraTrans.position = _targetPos;
                return false;
            }
            _cameraTrans.position += vecT;
            return true;
        }
    }
}
