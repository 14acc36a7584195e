/*
 * Extension methods on Camera and Canvas that convert world or screen points to UI-local
 * coordinates and compute camera moves, turns, dolly steps and orbits from input deltas. The
 * results are applied either at once or as DOTween tweens. The Check methods only compute a
 * position or angle into an out value and return false for a null camera. MoveDelta, MoveScorll
 * and TrunDelta write that result to the transform, while the MoveTo_ and RunTo methods animate to
 * it. The Bounds overloads wrap the Check results and fall back to the current position when the
 * computed point lies outside. A negative duration means Time.deltaTime, so per-frame callers get
 * frame-rate-scaled steps. CheckAround is the exception that rotates the transform directly.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SyvoZo.SyvoZo
{
    /// <summary>
    /// 镜头工具类
    /// </summary>
    public static class CameraUtils
    {
        #region 屏幕世界工具集
        /// <summary>
        /// Two cameras are involved. main, which defaults to Camera.main, projects worldPos to the
        /// screen, and self is the camera given to the canvas mapping, so self should be the camera
        /// that renders uiCanvas.
        /// </summary>
        public static Vector2 WorldToUIPoint(this Camera self, Vector3 worldPos, RectTransform uiCanvas, Camera main = null)
        {
            if (self == null)
            {
                return Vector2.zero;
            }
            if (main == null)
            {
                main = Camera.main;
            }
            Vector3 screenVec = main.WorldToScreenPoint(worldPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiCanvas, screenVec, self, out Vector2 lp);
            return lp;
        }
        /// <summary>
        /// Uses the canvas's own RectTransform and worldCamera. For a Screen Space Overlay canvas
        /// worldCamera is null, which ScreenPointToLocalPointInRectangle treats as overlay.
        /// </summary>
        public static Vector2 WorldToUIPoint(this Canvas self, Vector3 worldPos, Camera main = null)
        {
            if (self == null)
            {
                return Vector2.zero;
            }
            if (main == null)
            {
                main = Camera.main;
            }
            Vector3 screenVec = main.WorldToScreenPoint(worldPos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(self.transform as RectTransform, screenVec, self.worldCamera, out Vector2 lp);
            return lp;
        }
        /// <summary>
        /// The bool from ScreenPointToLocalPointInRectangle is ignored, so lp is returned even when
        /// the mapping fails. There is no null check here.
        /// </summary>
        public static Vector2 ScreenToUIPoint(this Camera self, Vector2 screenPos, RectTransform uiCanvas)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiCanvas, screenPos, self, out Vector2 lp);
            return lp;
        }
        public static Vector2 ScreenToUIPoint(this Canvas self, Vector2 screenPos)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(self.transform as RectTransform, screenPos, self.worldCamera, out Vector2 lp);
            return lp;
        }

        #endregion

        #region 判断移动 
        /// <summary>
        /// Each mode scales the delta by speed times duration. Mode 0 moves along right and forward
        /// and flies into the view. Mode 1 moves along negative right and up, a drag-style pan. Any
        /// other value moves along right and along the camera's forward flattened onto the ground.
        /// For example, delta (1,0), speed 10 and duration 0.1 move 1 unit along right in every
        /// mode except mode 1, which moves 1 unit the opposite way.
        /// </summary>
        public static bool CheckMove(this Camera self, Vector2 delta, out Vector3 pos, float speed, float duration = -1f, int way = 0)
        {
            pos = Vector3.zero;
            if (self == null)
            {
                return false;
            }
            if (duration < 0)
            {
                duration = Time.deltaTime;
            }
            pos = self.transform.position;
            switch (way)
            {
                case 0:
                    pos += self.transform.right.normalized * delta.x * speed * duration;
                    pos += self.transform.forward.normalized * delta.y * speed * duration;
                    break;
                case 1:
                    pos += self.transform.right.normalized * -delta.x * speed * duration;
                    pos += self.transform.up.normalized * -delta.y * speed * duration;
                    break;
                default:
                    float deltaX = delta.x;
                    float deltaY = delta.y;
                    Vector3 pos1 = Vector3.ProjectOnPlane(pos, Vector3.up);
                    // The difference of the two projections equals the camera forward projected
                    // onto the XZ plane, so vertical movement is removed.
                    Vector3 forward = Vector3.ProjectOnPlane(pos + self.transform.forward.normalized, Vector3.up) - pos1;
                    // When the camera looks straight down its forward projects to zero. Its up
                    // vector, flattened the same way, then gives the on-screen ahead direction.
                    if (forward == Vector3.zero)
                    {
                        forward = Vector3.ProjectOnPlane(self.transform.up, Vector3.up);
                    }
                    forward = forward.normalized;
                    float sep = deltaY;


                    pos += self.transform.right.normalized * deltaX * speed * duration;
                    pos += forward * sep * speed * duration;
                    break;
            }
            return true;
        }
        #endregion

        #region 判断旋转
        /// <summary>
        /// Pitch comes from delta.y and yaw from delta.x, both scaled by speed and duration. The
        /// result goes only into the out value, and TrunDelta applies it.
        /// </summary>
        public static bool CheckTurn(this Camera self, Vector2 delta, out Vector3 euler, float speed, float duration = -1f)
        {
            euler = Vector3.zero;
            if (self == null)
            {
                return false;
            }
            if (duration < 0)
            {
                duration = Time.deltaTime;
            }
            // eulerAngles reads each component in [0,360). The branch flips the pitch direction
            // when the read-back roll is 180 or more, so a drag keeps the same on-screen
            // direction.
            euler = self.transform.eulerAngles;
            // 录制软件对于角度使用不寻常欧拉角表达
            if (euler.z < 180)
            {
                euler.x -= delta.y * speed * duration;
            }
            else
            {
                euler.x += delta.y * speed * duration;
            }

            euler.y += delta.x * speed * duration;
            // Called with the default min and max, so both angles are only wrapped and never
            // clamped. For example, 370 becomes 10.
            euler.x = ClampAngle(euler.x);
            euler.y = ClampAngle(euler.y);
            return true;
        }
        /// <summary>
        /// The loops bring the angle into [-360,360], so 725 becomes 365 and then 5. A clamp
        /// applies only when min is below max and max is nonzero.
        /// </summary>
        static float ClampAngle(float angle, float min = 0, float max = 0)
        {
            for (; angle < -360; angle += 360)
            {

            }
            for (; angle > 360; angle -= 360)
            {

            }
            if (min < max && max != 0)
            {
                angle = Mathf.Clamp(angle, min, max);
            }
            return angle;
        }
        #endregion

        #region 判断平移
        /// <summary>
        /// The step is add × speed × duration, so add 2, speed 5 and duration 0.1 give 1 unit. A
        /// nonzero screen position zooms toward the point under that pixel, and (0,0) counts as no
        /// position, so the step follows the camera forward.
        /// </summary>
        public static bool CheckForward(this Camera self, Vector2 screen, float add, out Vector3 pos, float speed, float duration = -1)
        {
            pos = Vector3.zero;
            if (self == null)
            {
                return false;
            }
            if (duration < 0)
            {
                duration = Time.deltaTime;
            }
            float step = add * speed * duration;
            pos = self.transform.position;
            // 默认平移方向
            Vector3 front = self.transform.forward;
            if (screen.magnitude > 0)
            {

                Vector3 sevec = screen;
                // Depth 1 places the point one unit in front of the camera, so subtracting the
                // camera position gives a ray direction through that pixel.
                sevec.z = 1;
                front = self.ScreenToWorldPoint(sevec) - pos;
            }
            pos += front.normalized * step;
            return true;
        }
        #endregion

        #region 判断环绕
        /// <summary>
        /// Unlike the other Check methods, this one rotates the camera transform immediately and
        /// computes no out value. It pitches around the target about the camera's right axis, then
        /// yaws about world up.
        /// </summary>
        public static bool CheckAround(this Camera self, Transform target, Vector2 delta, float speed, float duration = -1)
        {

            if (self == null)
            {
                return false;
            }
            if (target == null)
            {
                return false;
            }
            if (duration < 0)
            {
                duration = Time.deltaTime;
            }
            Vector3 pos = self.transform.position;
            Vector3 euler = self.transform.eulerAngles;
            Vector3 tarPos = target.transform.position;

            float rotationY = delta.x * speed * duration;
            float rotationX = -delta.y * speed * duration;


            // The pitch is clamped so that the predicted euler.x lands in [15,85]. For example, x
            // 80 with rotationX 10 predicts 90, so the camera rotates only 5 and ends at 85.
            float resultX = euler.x + rotationX;
            if (resultX < 15)
            {
                self.transform.RotateAround(tarPos, self.transform.right, rotationX + (15 - resultX));
            }
            else if (resultX > 85)
            {
                self.transform.RotateAround(tarPos, self.transform.right, rotationX - (resultX - 85));
            }
            else
            {
                self.transform.RotateAround(tarPos, self.transform.right, rotationX);
            }
            // Yawing about world up rather than a local axis keeps the horizon level while
            // orbiting.
            self.transform.RotateAround(tarPos, Vector3.up, rotationY);

            return true;
        }
        #endregion
        /// <summary>
        /// 移动后的 看向目标位置能直接继承
        /// </summary>
        /// 位置=目标位置-屏幕某向量（某向量的计数是单位向量）（默认也就是视角方向）*distance(默认为摄像机原点与目标之间的距离)
        public static Vector3 CheckTarget_LookPos(this Camera self, Vector3 target, Vector3 localPos, float distance = -1)
        {
            if (self == null)
            {
                return Vector3.zero;
            }
            // The result is target − normalize(−localPos) × distance, which is target +
            // normalize(localPos) × distance. For example, target (0,0,0), localPos (0,5,−5) and
            // distance −1 use distance ≈ 7.07 and return (0,5,−5).
            Vector3 dri = Vector3.zero - localPos;

            Vector3 dri2 = target;

            // With a zero localPos the direction is camera to target. The default distance then
            // becomes 0, so the target itself is returned.
            if (localPos == Vector3.zero)
            {
                dri = target - self.transform.position;
            }

            if (distance < 0)
            {
                distance = localPos.magnitude;
            }
            return dri2 - dri.normalized * distance;
        }
        #region 脱离边界
        /// <summary>
        /// 判定是否只平移后不脱离边界
        /// </summary>
        public static bool CheckMove(this Camera self, Bounds bound, Vector2 delta, out Vector3 pos, float speed, float duration = -1f, int way = 0)
        {
            if (!self.CheckMove(delta, out pos, speed, duration, way))
            {
                return false;
            }
            // An out-of-bounds result is discarded rather than clamped. The camera stays put and
            // true is still returned.
            if (!bound.Contains(pos))
            {
                pos = self.transform.position;
            }
            return true;
        }
        /// <summary>
        /// 远近后不脱离边界
        /// </summary>
        public static bool CheckForward(this Camera self, Bounds bound, Vector2 screen, float add, out Vector3 pos, float speed, float duration = -1)
        {
            if (!self.CheckForward(screen, add, out pos, speed, duration))
            {
                return false;
            }
            // Same rule as the bounded CheckMove: leaving the box cancels the step, and it is not
            // shortened.
            if (!bound.Contains(pos))
            {
                pos = self.transform.position;
            }
            return true;
        }
        #endregion

        #region 立刻修改
        /// <summary>
        /// The immediate variants here each call the matching Check method and write its result to
        /// the transform only when that method returns true.
        /// </summary>
        public static bool MoveScorll(this Camera self, Vector2 screen, float value, float speed, float duration = -1)
        {
            bool isResult = self.CheckForward(screen, value, out Vector3 pos, speed, duration);
            if (isResult)
            {
                self.transform.position = pos;
            }
            return isResult;
        }
        public static bool MoveScorll(this Camera self, Bounds bound, Vector2 screen, float value, float speed, float duration = -1)
        {
            bool isResult = self.CheckForward(bound, screen, value, out Vector3 pos, speed, duration);
            if (isResult)
            {
                self.transform.position = pos;
            }
            return isResult;
        }
        public static bool MoveDelta(this Camera self, Vector2 delta, float speed, float duration = -1f, int way = 0)
        {
            bool isResult = self.CheckMove(delta, out Vector3 pos, speed, duration, way);
            if (isResult)
            {
                self.transform.position = pos;
            }
            return isResult;
        }
        public static bool MoveDelta(this Camera self, Bounds bound, Vector2 delta, float speed, float duration = -1f, int way = 0)
        {
            bool isResult = self.CheckMove(bound, delta, out Vector3 pos, speed, duration, way);
            if (isResult)
            {
                self.transform.position = pos;
            }
            return isResult;
        }
        /// <summary>
        /// Writes Euler angles directly, so the result carries any pitch-sign flip and wrapping
        /// done by CheckTurn.
        /// </summary>
        public static bool TrunDelta(this Camera self, Vector2 delta, float speed, float duration = -1)
        {
            bool isResult = self.CheckTurn(delta, out Vector3 euler, speed, duration);
            if (isResult)
            {
                self.transform.eulerAngles = euler;
            }
            return isResult;
        }

        #endregion
        #region 动画修改

        /// <summary>
        /// Returns null for a null camera, and otherwise the DOMove tween so the caller can chain
        /// or kill it.
        /// </summary>
        public static Tweener MoveTo(this Camera self, Vector3 target, float duration = 0.5f)
        {
            if (self == null)
            {
                return null;
            }
            return self.transform.DOMove(target, duration);
        }
        /// <summary>
        /// When worldUp is omitted it is the zero vector. Callers in this class pass Vector3.up.
        /// </summary>
        public static Tweener LookTo(this Camera self, Vector3 target, Vector3 worldUp = default, float duration = 0.5f, AxisConstraint axis = AxisConstraint.None)
        {
            if (self == null)
            {
                return null;
            }
            return self.transform.DODynamicLookAt(target, duration, axis, worldUp);
        }
        public static Tweener TrunTo(this Camera self, Vector3 angle, float duration = 0.5f)
        {
            if (self == null)
            {
                return null;
            }
            return self.transform.DORotate(angle, duration);
        }

        /// <summary>
        /// 运动到目标点，且保持目标点看向摄像机
        /// </summary>
        /// <param name="target">看向的目标点</param>
        /// <param name="duration">时长</param>
        /// <param name="lookPercent">看向时间占比[-1,1]，负值，则最后看向。正数则开始匹配看向</param>
        public static Tweener RunTo(this Camera self, Vector3 target, Vector3 localPos, float distance = -1, float duration = 0.5f, float lookPercent = 0f)
        {
            if (self == null)
            {
                return null;
            }
            // The destination comes from CheckTarget_LookPos, so localPos and distance place the
            // camera relative to target.
            Vector3 worldPos = self.CheckTarget_LookPos(target, localPos, distance);
            // A value of 0 runs the move and the look in parallel for the full duration. Only the
            // move tween is returned.
            if (lookPercent == 0)
            {
                var result = self.MoveTo(worldPos, duration);
                self.LookTo(target, Vector3.up, duration, AxisConstraint.None);
                return result;
            }
            else
            {
                if (lookPercent > 1)
                {
                    lookPercent = 1;
                }
                if (lookPercent < -1)
                {
                    lookPercent = -1;
                }
                // With duration 1 and lookPercent 0.3, the camera looks for 0.3 s, then moves for
                // 0.7 s after a 0.3 s delay. With −0.3 it moves for 0.7 s and then looks for 0.3
                // s. A value of ±1 leaves a zero-length move.
                bool lastLook = (lookPercent > 0);
                float lookPercentAbs = Mathf.Abs(lookPercent);
                float look = duration * lookPercentAbs;
                float changeTime = duration * (1 - lookPercentAbs);
                Tweener tweener = null;
                if (lastLook)
                {
                    self.LookTo(target, Vector3.up, look, axis: AxisConstraint.None);
                    tweener = self.MoveTo(worldPos, changeTime).SetDelay(look);
                }
                else
                {
                    tweener = self.MoveTo(worldPos, changeTime);
                    // This assignment replaces any onComplete already on the tween. The later look
                    // tween is not returned, and killing the move before it completes skips the
                    // look.
                    tweener.onComplete = () => { self.LookTo(target, Vector3.up, look); };
                }
                return tweener;

            }


        }

        /// <summary>
        /// 运动到目标点，且保持目标点看向摄像机
        /// </summary>
        /// <param name="worldPos">世界的摄像机位置</param>
        /// <param name="duration">时长</param>
        /// <param name="lookPercent">看向时间占比[-1,1]，负值，则最后看向。正数则开始匹配看向</param>
        public static Tweener RunTo(this Camera self, Vector3 worldPos, Vector3 worldAngle, float duration = 0.5f, float lookPercent = 0)
        {
            if (self == null)
            {
                return null;
            }
            // Same timing split as the target-based RunTo, except that DORotate turns the camera
            // to the fixed worldAngle instead of looking at a point.
            if (lookPercent == 0)
            {
                var result = self.MoveTo(worldPos, duration);
                self.TrunTo(worldAngle, duration);
                return result;
            }
            else
            {
                if (lookPercent > 1)
                {
                    lookPercent = 1;
                }
                if (lookPercent < -1)
                {
                    lookPercent = -1;
                }
                bool lastTrun = (lookPercent > 0);
                float lookPercentAbs = Mathf.Abs(lookPercent);
                float look = duration * lookPercentAbs;
                float changeTime = duration * (1 - lookPercentAbs);
                Tweener tweener = null;
                if (lastTrun)
                {
                    self.TrunTo(worldAngle, look);
                    tweener = self.MoveTo(worldPos, changeTime).SetDelay(look);
                }
                else
                {
                    tweener = self.MoveTo(worldPos, changeTime);
                    tweener.onComplete = () => { self.TrunTo(worldAngle, look); };
                }
                return tweener;
            }
        }
        /// <summary>
        /// The same duration sets both the step size in CheckForward and the tween length. A null
        /// camera returns null.
        /// </summary>
        public static Tweener MoveTo_Scorll(this Camera self, Vector2 screen, float value, float speed, float duration = -1.0f)
        {
            if (!self.CheckForward(screen, value, out Vector3 pos, speed, duration))
            {
                return null;
            }
            return self.MoveTo(pos, duration);
        }
        public static Tweener MoveTo_Scorll(this Camera self, Bounds bound, Vector2 screen, float value, float speed, float duration = -1.0f)
        {
            if (!self.CheckForward(bound, screen, value, out Vector3 pos, speed, duration))
            {
                return null;
            }
            return self.MoveTo(pos, duration);
        }
        public static Tweener MoveTo_Delta(this Camera self, Vector2 delta, float speed, float duration = -1, int way = 0)
        {
            if (!self.CheckMove(delta, out Vector3 pos, speed, duration, way))
            {
                return null;
            }
            return self.MoveTo(pos, duration);
        }
        public static Tweener MoveTo_Delta(this Camera self, Bounds bound, Vector2 delta, float speed, float duration = -1, int way = 0)
        {
            if (!self.CheckMove(bound, delta, out Vector3 pos, speed, duration, way))
            {
                return null;
            }
            return self.MoveTo(pos, duration);
        }
        /// <summary>
        /// 摄像机看向目标位置
        /// </summary>
        public static Tweener RunTo_Target(this Camera self, Transform target, Vector3 localPos, float distance = 1,float duration = 0.5f, float lookPercent = 0f)
        {

            if (self == null)
            {
                return null;
            }
            if (target == null)
            {
                return null;
            }
            // The default distance here is 1, unlike RunTo's −1. Unless overridden, the camera
            // ends 1 unit from the target along localPos.
            return self.RunTo(target.position, localPos,distance, duration, lookPercent);
        }
        public static Tweener RunTo_Target(this Camera self, Transform target, float duration = 0.5f, float lookPercent = 0f)
        {
            if (self == null)
            {
                return null;
            }
            if (target == null)
            {
                return null;
            }
            // Copies the target's pose: the camera moves to the target position and adopts its
            // Euler angles, rather than looking at it.
            return self.RunTo(target.position, target.eulerAngles, duration, lookPercent);
        }
        #endregion

        #region 默认参数
        /// <summary>
        /// 正交修改参数。负数则不修改
        /// </summary>
        public static void SetOrthogonal(this Camera self, float size = -1, float nearClip = -1, float farClip = -1)
        {
            if (self == null)
            {
                return;
            }
            // Always switches to orthographic. Any negative argument, such as the default −1,
            // keeps the camera's current value.
            self.orthographic = true;
            self.orthographicSize = size >= 0 ? size : self.orthographicSize;
            self.nearClipPlane = nearClip >= 0 ? nearClip : self.nearClipPlane;
            self.farClipPlane = farClip >= 0 ? farClip : self.farClipPlane;
        }
        /// <summary>
        /// 透视修改参数。 负数则不修改
        /// </summary>
        public static void SetPerspective(this Camera self, float fieldOfView = -1f, float nearClip = -1, float farClip = -1)
        {
            if (self == null)
            {
                return;
            }
            // Always switches to perspective. Negative arguments keep the current field of view
            // and clip planes.
            self.orthographic = false;
            self.fieldOfView = fieldOfView >= 0 ? fieldOfView : self.fieldOfView;
            self.nearClipPlane = nearClip >= 0 ? nearClip : self.nearClipPlane;
            self.farClipPlane = farClip >= 0 ? farClip : self.farClipPlane;
        }
        #endregion


        #region 特殊集合
        /// <summary>
        /// The ray is cast from Camera.main, not from self, which is only null-checked. With no
        /// layer names GetMask gives 0, so nothing is hit.
        /// </summary>
        public static bool ClickRaycast(this Camera self, Vector2 screenPos, out RaycastHit hit, params string[] layerNames)
        {
            hit = default;
            if (self == null)
            {
                return false;
            }
            if (Camera.main == null)
            {
                return false;
            }
            return Physics.Raycast(Camera.main.ScreenPointToRay(screenPos), out hit, int.MaxValue, LayerMask.GetMask(layerNames));
        }
        #endregion
    }


}
