/*
 * Moves an orthographic camera: the wheel changes orthographicSize within 2–20, and middle-drag
 * pans by an amount scaled with that size. Hotkeys pan in the camera plane. ResetTheCamera must
 * run before OnUpdateMove, because it supplies _orthoCamera and rebinds _cameraTrans.
 * SetTheTargetPos centres a point on screen without changing the camera's depth along its view
 * axis.
 */
using ECS;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EditorMode.UI.Tools
{
    /// <summary>
    /// 正交视图用的摄像机的移动。
    /// </summary>
    public class Move_OrthographicCamera : MoveBase_Camera
    {
        private float moveSpeed = 0.5f; //Q\E\W\A\S\D控制上下左右移动速度
        /// <summary>
        /// Assigned only by ResetTheCamera.
        /// </summary>
        protected Camera _orthoCamera;
        private float keySpeed;
        private float rationSpeed;

        public void ResetTheCamera(Camera t_cam)
        {
            _orthoCamera = t_cam;
            _cameraTrans = _orthoCamera.transform;
        }

        public override void OnEnterMove()
        {
            base.OnEnterMove();
            keySpeed = PlayerPrefs.GetFloat("KeySpeed", 0.5f);
            rationSpeed = PlayerPrefs.GetFloat("RationSpeed", 0.5f);
        }

        public override void OnUpdateMove()
        {
            if (EventSystem.current.IsPointerOverGameObject())
                return;

            // A scroll of 0.1 shrinks the size by 0.5, zooming in. The result is clamped to 2–20.
            _orthoCamera.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 5;
            _orthoCamera.orthographicSize = Mathf.Clamp(_orthoCamera.orthographicSize, 2, 20);

            // The pan scales with orthographicSize, so a drag covers a similar share of the screen
            // at any zoom. Example: size 10, Mouse X 1, rationSpeed 0.5 gives 10 × 0.1 × 2 × 0.5 =
            // 1 unit. This runs before the LeftControl check, so it still works while Ctrl is
            // held.
            if (Input.GetMouseButton(2))
            {
                _cameraTrans.position -= _cameraTrans.right *
                                         (Input.GetAxis("Mouse X") * _orthoCamera.orthographicSize * 0.1f * 2f *
                                          rationSpeed);
                _cameraTrans.position -= _cameraTrans.up *
                                         (Input.GetAxis("Mouse Y") * _orthoCamera.orthographicSize * 0.1f * 2f *
                                          rationSpeed);
            }

            if (Input.GetKey(KeyCode.LeftControl))
                return;

            // Left and right translate by the camera's right vector in world space. Forward and
            // back move along the camera's local up, which is screen-up in an orthographic view.
            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_左移动))
            {
                _cameraTrans.Translate(_cameraTrans.right * -moveSpeed * keySpeed, Space.World);
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_右移动))
            {
                _cameraTrans.Translate(_cameraTrans.right * moveSpeed * keySpeed, Space.World);
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_前移动))
            {
                _cameraTrans.Translate(Vector3.up * moveSpeed * keySpeed, Space.Self);
            }

            if (HotKeyManager.InstanceMain.CheckInput(HotKey.主视图_后移动))
            {
                _cameraTrans.Translate(Vector3.up * -moveSpeed * keySpeed, Space.Self);
            }
        }

        /// <summary>
        /// Keeps only the component of the camera's offset along forward and re-applies it from the
        /// target. Example: camera (0,10,0), forward (0,-1,0), target (3,0,4): the offset is
        /// (-3,10,-4) and the dot product is -10, giving (3,10,4). Without animation the camera
        /// jumps there; otherwise only _targetPos is set.
        /// </summary>
        public override void SetTheTargetPos(Vector3 t_targetPos, bool t_isAnimToTarget)
        {
            _targetPos = _cameraTrans.position - t_targetPos;
            _targetPos = t_targetPos + _cameraTrans.forward * Vector3.Dot(_targetPos, _cameraTrans.forward);
            if (!t_isAnimToTarget)
            {
                _cameraTrans.transform.position = _targetPos;
            }
        }
    }
}
