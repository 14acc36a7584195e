/*
 * Drives a scene camera from keyboard and mouse input, with helper extensions for enums,
 * transforms and UI rects. CameraMgr turns Update key polling and the drag and scroll callbacks
 * registered in Run into pan, depth, orbit, turn and zoom calls, most of them handed on to
 * CameraUtils together with _AreaBounds. A bit mask in mBanModle, tested with the enum Contain
 * extension, can block each kind of motion. CameraEuler holds the base orientation for clamped
 * turning, and it is re-based after every preset tween finishes. Run must be called for the mouse
 * listeners to be added, and OnDestroy removes them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using SyvoZo.SyvoZo;

namespace SyvoZo
{
    /// <summary>
    /// Turns a camera by angles accumulated from its orientation at the last CheckReset, so
    /// clamping applies to the total turn and not to the absolute euler values.
    /// </summary>
    [Serializable]
    public class CameraEuler
    {
        public Camera mSelf;
        /// <summary>
        /// Base euler angles captured by CheckReset, which the limited branch of CheckTurn adds its
        /// accumulated angles to.
        /// </summary>
        public Vector3 mEuler;

        [Header("Horizontal")]
        public bool isLimit_H;
        /// <summary>
        /// Yaw accumulated since the last reset, kept within mMin_X..mMax_X only while isLimit_H is
        /// set.
        /// </summary>
        public float mAngle_X;
        public float mMin_X;
        public float mMax_X;

        [Header("Vertical")]
        public bool isLimit_V;
        /// <summary>
        /// Pitch accumulated since the last reset, kept within mMin_Y..mMax_Y only while isLimit_V
        /// is set.
        /// </summary>
        public float mAngle_Y;
        public float mMin_Y;
        public float mMax_Y;

        /// <summary>
        /// Rebinds the camera and captures its current orientation as the new base, zeroing both
        /// accumulators so later limited turns are measured from here; a null camera leaves the
        /// base at zero.
        /// </summary>
        public void CheckReset(Camera camera)
        {
            mSelf = camera;
            mEuler = Vector3.zero;
            if (mSelf != null)
            {
                mEuler = mSelf.transform.eulerAngles;
            }

            mAngle_X = 0f;
            mAngle_Y = 0f;
        }

        public void SetHorizontal(float min, float max)
        {
            mMin_X = min;
            mMax_X = max;
        }

        public void SetVertical(float min, float max)
        {
            mMin_Y = min;
            mMax_Y = max;
        }

        /// <summary>
        /// Any negative duration, including the default -1, is replaced by the frame time. With
        /// neither axis limited, the turn is handed to CameraUtils and only applied if it reports a
        /// change; otherwise the turn is always applied and true is returned.
        /// </summary>
        public bool CheckTurn(Vector2 delta, float speed, float duration = -1)
        {
            if (mSelf == null)
            {
                return false;
            }

            if (duration < 0)
            {
                duration = Time.deltaTime;
            }

            Vector3 eulerAngles;
            if (!isLimit_H && !isLimit_V)
            {
                bool isChange = CameraUtils.CheckTurn(mSelf, delta, out eulerAngles, speed, duration);
                if (isChange)
                {
                    mSelf.transform.eulerAngles = eulerAngles;
                }

                return isChange;
            }

            // Example: delta.x 5, speed 10, duration 0.02 adds 1 to the yaw; with limits -30..30
            // and 29.5 already stored, the clamp holds it at 30.
            mAngle_X += delta.x * speed * duration;
            mAngle_Y += delta.y * speed * duration;

            if (isLimit_H)
            {
                mAngle_X = Mathf.Clamp(mAngle_X, mMin_X, mMax_X);
            }

            if (isLimit_V)
            {
                mAngle_Y = Mathf.Clamp(mAngle_Y, mMin_Y, mMax_Y);
            }

            // Yaw goes onto the y euler and pitch is subtracted from x, so a positive vertical
            // delta lowers the x angle from the base.
            eulerAngles = mEuler;
            eulerAngles.x -= mAngle_Y;
            eulerAngles.y += mAngle_X;
            mSelf.transform.eulerAngles = eulerAngles;
            return true;
        }
    }


    public static class EnumExtends
    {
        /// <summary>
        /// Boxes the enum and unboxes it as int, which only succeeds when the enum's underlying
        /// type is int.
        /// </summary>
        public static int ToInt(this Enum self)
        {
            return (int)(ValueType)self;
        }

        /// <summary>
        /// Flag test: true when every bit of type is also set in self, e.g. self 0b0110 with type
        /// 0b0100 gives true. A type whose value is 0 always matches.
        /// </summary>
        public static bool Contain<T>(this T self, T type) where T : Enum
        {
            int src = self.ToInt();
            int dest = type.ToInt();
            return (src & dest) == dest;
        }

        /// <summary>
        /// Same bit test against a raw int mask such as mBanModle; a mask of 0 only matches enum
        /// values that are themselves 0.
        /// </summary>
        public static bool Contain<T>(this int self, T type) where T : Enum
        {
            int dest = type.ToInt();
            return (self & dest) == dest;
        }
    }


    public static class TransformExtends
    {
        /// 四元数转化成方向
        public static Vector3 QuaternionToForward(this Quaternion qua)
        {
            return qua * Vector3.forward;
        }
        /// 欧拉转化成方向
        public static Vector3 EulerToForward(this Vector3 euler)
        {
            // Delegates to Quaternion.Euler, which takes degrees.
            return EulerToForward(euler.x, euler.y, euler.z);
        }

        public static Vector3 EulerToForward(float x, float y, float z)
        {
            return Quaternion.Euler(x, y, z) * Vector3.forward;
        }

        /// 欧拉转化成方向 - 算法1:四元数计算
        public static Vector3 EulerToForward_Compute(this Vector3 euler)
        {
            return EulerToForward_Compute(euler.x, euler.y, euler.z);
        }
        /// <summary>
        /// Builds a quaternion from half angles and rotates Vector3.forward by its matrix. The
        /// angles go into Math.Sin unscaled, so they are read as radians.
        /// </summary>
        public static Vector3 EulerToForward_Compute(float x, float y, float z)
        {
            float sinX = (float)Math.Sin(x * 0.5f);
            float cosX = (float)Math.Cos(x * 0.5f);
            float sinY = (float)Math.Sin(y * 0.5f);
            float cosY = (float)Math.Cos(y * 0.5f);
            float sinZ = (float)Math.Sin(z * 0.5f);
            float cosZ = (float)Math.Cos(z * 0.5f);

            float qx = sinX * cosY * cosZ + cosX * sinY * sinZ;
            float qy = cosX * sinY * cosZ - sinX * cosY * sinZ;
            float qz = cosX * cosY * sinZ - sinX * sinY * cosZ;
            float qw = cosX * cosY * cosZ + sinX * sinY * sinZ;

            // With src (0,0,1), only the third column of the matrix survives: dest becomes (xz+wy,
            // yz-wx, 1-(xx+yy)).
            Vector3 src = Vector3.forward;
            float dx = qx * 2f;
            float dy = qy * 2f;
            float dz = qz * 2f;
            float xx = qx * dx;
            float yy = qy * dy;
            float zz = qz * dz;
            float xy = qx * dy;
            float xz = qx * dz;
            float yz = qy * dz;
            float wx = qw * dx;
            float wy = qw * dy;
            float wz = qw * dz;

            Vector3 dest;
            dest.x = ((1f - (yy + zz)) * src.x) + ((xy - wz) * src.y) + ((xz + wy) * src.z);
            dest.y = ((xy + wz) * src.x) + ((1f - (xx + zz)) * src.y) + ((yz - wx) * src.z);
            dest.z = ((xz - wy) * src.x) + ((yz + wx) * src.y) + ((1f - (xx + yy)) * src.z);
            return dest;
        }

        /// 欧拉转化成方向 - 算法2:球坐标系计算
        public static Vector3 EulerTToForward_Formula(this Vector3 euler)
        {
            return EulerToForward_Formula(euler.x, euler.y, euler.z);
        }
        /// <summary>
        /// Spherical form: x is pitch and y is yaw, both in radians, and z is ignored. Example: x 0
        /// and y 0 give (0,0,1), and y pi/2 gives (1,0,0).
        /// </summary>
        public static Vector3 EulerToForward_Formula(float x, float y, float z)
        {
            float sinX = (float)Math.Sin(x);
            float cosX = (float)Math.Cos(x);
            float sinY = (float)Math.Sin(y);
            float cosY = (float)Math.Cos(y);

            Vector3 dest;
            dest.x = sinY * cosX;
            dest.y = -sinX;
            dest.z = cosY * cosX;
            return dest;
        }

        /// 方向转化成四元数
        public static Quaternion ForwardToQuaternion(this Vector3 forward)
        {
            return Quaternion.LookRotation(forward);
        }

        /// 重置 - 挂接父节点
        public static Transform Identity(this Transform self, Transform parent = null)
        {
            if (self == null)
            {
                return null;
            }

            if (parent != null)
            {
                // Uses the SetParent overload that keeps the world pose, but the local reset just
                // after it overrides that pose.
                self.transform.SetParent(parent);
            }

            self.transform.localPosition = Vector3.zero;
            self.transform.localRotation = Quaternion.identity;
            self.transform.localScale = Vector3.one;

            return self;
        }


        public static bool SetPosition(this Transform self, Vector3 pos, bool isLocal = false)
        {
            if (self == null)
            {
                return false;
            }

            if (isLocal)
            {
                self.localPosition = pos;
            }
            else
            {
                self.position = pos;
            }

            return true;
        }


        public static bool SetRotation(this Transform self, Quaternion qua, bool isLocal = false)
        {
            if (self == null)
            {
                return false;
            }

            if (isLocal)
            {
                self.localRotation = qua;
            }
            else
            {
                self.rotation = qua;
            }

            return true;
        }


        public static bool SetEulerAngles(this Transform self, Vector3 euler, bool isLocal = false)
        {
            if (self == null)
            {
                return false;
            }

            if (isLocal)
            {
                self.localEulerAngles = euler;
            }
            else
            {
                self.eulerAngles = euler;
            }

            return true;
        }


        public static bool SetForward(this Transform self, Vector3 forward)
        {
            if (self == null)
            {
                return false;
            }

            self.forward = forward;
            return true;
        }


        public static bool SetLook(this Transform self, Transform target)
        {
            if (self == null)
            {
                return false;
            }

            self.LookAt(target);
            return true;
        }


        public static void Identity(this Transform self)
        {
            if (self == null)
            {
                return;
            }

            self.localPosition = Vector3.zero;
            self.localScale = Vector3.one;
            self.localRotation = Quaternion.identity;
        }


        public static void SetPosition_X(this Transform self, float x, bool isLocal = false)
        {
            if (self == null)
            {
                return;
            }

            Vector3 pos;
            if (isLocal)
            {
                pos = self.localPosition;
                pos.x = x;
                self.localPosition = pos;
            }
            else
            {
                pos = self.position;
                pos.x = x;
                self.position = pos;
            }
        }


        public static void SetPositionZ(this Transform self, float z, bool isLocal = false)
        {
            if (self == null)
            {
                return;
            }

            Vector3 pos;
            if (isLocal)
            {
                pos = self.localPosition;
                pos.z = z;
                self.localPosition = pos;
            }
            else
            {
                pos = self.position;
                pos.z = z;
                self.position = pos;
            }
        }


        /// 重置UI节点
        public static RectTransform IdentityRect(this Transform self, Transform parent = null)
        {
            if (self == null)
            {
                return null;
            }

            Identity(self, parent);

            if (!(self is RectTransform))
            {
                return null;
            }

            (self as RectTransform).sizeDelta = Vector2.zero;
            (self as RectTransform).anchorMin = Vector2.zero;
            (self as RectTransform).anchorMax = Vector2.one;
            (self as RectTransform).pivot = new Vector2(0.5f, 0.5f);

            RectTransform rect = (self as RectTransform);
            var pos = Screen.safeArea.position;
            var posEnd = Screen.safeArea.position + Screen.safeArea.size;
            // Converts the safe area from pixels to 0..1 anchors. Example: on a 1080x2340 screen
            // with a safe area at (0,90) of size (1080,2160), the anchors become (0,0.0385) to
            // (1,0.9615).
            pos = new Vector2(pos.x / Screen.width, pos.y / Screen.height);
            posEnd = new Vector2(posEnd.x / Screen.width, posEnd.y / Screen.height);

            rect.anchorMin = pos;
            rect.anchorMax = posEnd;

            return rect;
        }


        /// 设置AnchoPos3D
        public static bool SetAnchor3D(this RectTransform self, Vector3 pos)
        {
            if (self == null)
            {
                return false;
            }

            self.anchoredPosition3D = pos;
            return true;
        }


        public static void SetAnchoredPositionX(this RectTransform self, float x)
        {
            if (self == null)
            {
                return;
            }

            var anchopos = self.anchoredPosition;
            anchopos.x = x;
            self.anchoredPosition = anchopos;
        }
    }



    public partial class CameraMgr : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last CameraMgr to awaken is the one held here.
        /// </summary>
        public static CameraMgr Instance; 
        /// <summary>
        /// Source of the mouse click and scroll events; if it or its mouse member is null, Run and
        /// OnDestroy register and remove nothing.
        /// </summary>
        public InputMgr mInput;

        [SerializeField]
        private CameraSpeeder TurnSpeed = new CameraSpeeder();

        [SerializeField]
        private CameraSpeeder MoveSpeed = new CameraSpeeder();

        [SerializeField]
        private CameraSpeeder ScorllSpeed = new CameraSpeeder();

        /// <summary>
        /// Current interaction mode: set to Around or Turn by a left drag, and reset to None by any
        /// non-drag mouse event.
        /// </summary>
        [SerializeField]
        private CamerModel _Model;
        [SerializeField]
        private Camera _Main;
        [SerializeField]
        private Camera _UI;
        [SerializeField]
        private Canvas _Canvas;
        public Camera Main { get { return _Main; } }
        public Camera UI { get { return _UI; } }
        public Canvas Canvas { get { return _Canvas; } }


        [Header("相机参数配置")]
        [SerializeField]
        private bool _IsScorll_Center_MousePos;

        [NoModify]
        [SerializeField]
        private PrefsSO_FloatRange mPrefsSO_Move;
        [NoModify]
        [SerializeField]
        private PrefsSO_FloatRange mPrefsSO_Scroll;
        [NoModify]
        [SerializeField]
        private PrefsSO_FloatRange mPrefsSO_TrunX;
        [NoModify]
        [SerializeField]
        private PrefsSO_FloatRange mPrefsSO_TrunY;

        [SerializeField]
        private float _DefaultDistance = 10;
        [Header("默认目标")]
        [SerializeField]
        private Transform _DefaultTarget;
        [Header("限制区域")]
        [SerializeField]
        private bool _IsDrawArea;
        [SerializeField]
        public Bounds _AreaBounds = new Bounds(Vector3.zero, Vector3.one * 10);

        [SerializeField]
        private CameraEuler _EulerCtrl = new CameraEuler();

        [Header("透视(45°)")]
        [SerializeField]
        public Vector3 _Pos_45 = Vector3.zero;
        [SerializeField]
        public Vector3 _Euler_45 = Vector3.zero;
        [SerializeField]
        public float _FieldOfView = 60;
        [Header("正交(90°)")]
        [SerializeField]
        public Vector3 _Pos_90 = Vector3.zero;
        [SerializeField]
        public Vector3 _Euler_90 = Vector3.zero;
        [SerializeField]
        public float _OrthographicSize = 5;
        /// <summary>
        /// Orthographic zoom range: the size is only reduced while it is above min and only
        /// increased while it is below max.
        /// </summary>
        [SerializeField]
        public int _OrthographicMax = 90;
        [SerializeField]
        public int _OrthographicMin = 15;

        [Header("注视目标")]
        [SerializeField]
        private Transform _LookTran;
        [SerializeField]
        private Transform _LookTarget;
        [SerializeField]
        private Vector3 _LookLocalPos;
        [SerializeField]
        private float _LookDistance = 5;

        [NoModify]
        [SerializeField]
        private int mBanModle;

        private Vector2 scrollDelta = Vector2.zero;
        private Vector2 HNMove = new Vector2();

        private Vector3 AreaMin
        {
            get { return _AreaBounds.min; }
        }
        private Vector3 AreaMax
        {
            get { return _AreaBounds.max; }
        }

        private bool IsOpenTurn = false;
        private bool isRightHold = false;

        private void OnDrawGizmos()
        {
            if (_IsDrawArea)
            {
                Gizmos.color = new Color32(0, 255, 0, 125);
                Gizmos.DrawCube(_AreaBounds.center, _AreaBounds.size);
            }
        }


        /// <summary>
        /// Fills the main camera in the editor only when it is empty; CheckCamera at runtime
        /// overwrites it regardless.
        /// </summary>
        private void OnValidate()
        {
            if (_Main == null)
            {
                _Main = Camera.main;
            }
        }


        private void Awake()
        {
            Instance = this;
            CheckCamera();
        }


        /// <summary>
        /// Each Bind stores the preference asset and reads its stored value at once if it is not
        /// null.
        /// </summary>
        public void BindMove(PrefsSO_FloatRange move)
        {
            mPrefsSO_Move = move;
            mPrefsSO_Move?.Read();
        }


        public void BindTrun(PrefsSO_FloatRange trunX, PrefsSO_FloatRange trunY)
        {
            mPrefsSO_TrunX = trunX;
            mPrefsSO_TrunY = trunY;
            mPrefsSO_TrunX?.Read();
            mPrefsSO_TrunY?.Read();
        }


        public void BindScroll(PrefsSO_FloatRange scroll)
        {
            mPrefsSO_Scroll = scroll;
            mPrefsSO_Scroll?.Read();
        }

        /// <summary>
        /// The default of 0 clears every ban, apart from any enum member whose value is 0, which
        /// Contain always matches.
        /// </summary>
        public void BanModle(int value = 0)
        {
            mBanModle = value;
        }


        /// <summary>
        /// Must be called after setup to register mouse listeners, apply the default target and
        /// distance, and tween into the 45° preset over half a second.
        /// </summary>
        public void Run()
        {
            AddListener();
            CheckLookDefault(_DefaultTarget, _DefaultDistance);
            SetPerspective_45(0.5f);
        }


        private void OnDestroy()
        {
            RemoveListener();
        }


        public void Update()
        {
            // While the pointer is over a UI element, all keyboard camera control is skipped for
            // the frame.
            if (EventSystem.current && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }

            if (enabled && _Model != CamerModel.ScreenMove)
            {
                // With ScreenMove banned, the rest of Update is skipped, so the WASD handling
                // below is skipped as well.
                if (mBanModle.Contain(CamerModel.ScreenMove))
                {
                    return;
                }

                // N pans one way along screen y and H the other, with N winning when both are
                // held.
                if (Input.GetKey(KeyCode.N))
                {
                    HNMove.y = 1;
                    HNMove.x = 0;
                    ScreenMove(HNMove, Time.deltaTime);
                }
                else if (Input.GetKey(KeyCode.H))
                {
                    HNMove.y = -1;
                    HNMove.x = 0;
                    ScreenMove(HNMove, Time.deltaTime);
                }
            }

            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) ||
               Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D))
            {
                // A DepthMove ban returns from Update entirely.
                if (mBanModle.Contain(CamerModel.DepthMove))
                {
                    return;
                }

                Vector2 move = Vector2.zero;
                // Opposing keys do not cancel out: S overrides W and D overrides A, since each is
                // checked later.
                if (Input.GetKey(KeyCode.W))
                {
                    move.y = 1;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    move.y = -1;
                }
                if (Input.GetKey(KeyCode.A))
                {
                    move.x = -1;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    move.x = 1;
                }

                // In orthographic mode the keys pan with the direction inverted; in perspective
                // they drive a depth move.
                if (Main.orthographic)
                {
                    ScreenMove(move * -1, Time.deltaTime);
                }
                else
                {
                    DepthMove(move, Time.deltaTime);
                }
            }
        }


        public void CheckArea(Vector3 min, Vector3 max)
        {
            _AreaBounds.SetMinMax(min, max);
        }


        /// <summary>
        /// Rebinds to Camera.main and re-bases the turn controller on its current orientation.
        /// </summary>
        public void CheckCamera()
        {
            _Main = Camera.main;
            _EulerCtrl.CheckReset(_Main);
        }


        #region InputMgr
        private void AddListener()
        {
            mInput?.mMouse?.onClick?.AddListener(OnMouseClick);
            mInput?.mMouse?.onScroll?.AddListener(OnMouseScroll);
        }


        private void RemoveListener()
        {
            mInput?.mMouse?.onClick?.RemoveListener(OnMouseClick);
            mInput?.mMouse?.onScroll?.RemoveListener(OnMouseScroll);
        }


        private void OnMouseClick(InputWay way, MouseRx rx)
        {
            // Any event other than a drag ends right-hold and the current mode, which is how
            // releasing a button is handled.
            if (way != InputWay.Drag)
            {
                isRightHold = false;
                _Model = CamerModel.None;
                return;
            }

            switch (rx.flag)
            {
                case MouseFlag.Left:
                    // Left drag pans in orthographic mode; in perspective it orbits when a look
                    // target exists and turns otherwise, each subject to its ban bit.
                    if (Main.orthographic)
                    {
                        ScreenMove(rx.dragDelta, Time.deltaTime);
                    }
                    else
                    {
                        if (_LookTarget != null)
                        {
                            //环绕 - UnityEditor
                            if (mBanModle.Contain(CamerModel.Around))
                            {
                                return;
                            }

                            _Model = CamerModel.Around;
                            AroundMove(rx.dragDelta, Time.deltaTime);
                        }
                        else
                        {
                            //旋转 - Game
                            if (mBanModle.Contain(CamerModel.Turn))
                            {
                                return;
                            }

                            _Model = CamerModel.Turn;
                            // The mode is set to Turn even when turning is closed; only the
                            // rotation itself is skipped.
                            if (IsOpenTurn)
                            {
                                TrunMove(rx.dragDelta, Time.deltaTime);
                            }
                        }
                    }
                    break;

                case MouseFlag.Right:
                    if (Main.orthographic)
                    {
                        ScreenMove(rx.dragDelta, Time.deltaTime);
                    }
                    else
                    {
                        // Right drag in perspective only marks the hold, which changes what
                        // ScrollMove does with the wheel.
                        isRightHold = true;
                    }
                    break;


                case MouseFlag.Middle:
                    if (mBanModle.Contain(CamerModel.ScreenMove))
                    {
                        return;
                    }

                    // Middle drag drops any look target before panning, so later left drags turn
                    // instead of orbiting.
                    if (_LookTarget != null)
                    {
                        _LookTarget = null;
                    }

                    ScreenMove(rx.dragDelta, Time.deltaTime);
                    break;

            }
        }


        private void OnMouseScroll(Vector3 pos, float value)
        {
            // Only the y component is set; x stays zero, so after ScrollMove normalizes it only
            // the sign of value matters.
            scrollDelta.y = value;
            ScrollMove(scrollDelta, pos, Time.deltaTime);
        }

        #endregion


        /// 几组API
        /// 1.透视045模式下
        public void JumpTarget(Transform target, Transform tran, float duration = 0.5f)
        {
            if (_Main == null)
            {
                return;
            }

            if (_Main.orthographic)
            {
                SetPerspective_45(0.5f);
            }

            // Turning is re-enabled here after the perspective switch, which already sets it too.
            IsOpenTurn = true;
            SetLookTarget(target, tran, duration);
        }


        /// 2.相机正交小地图模式下
        public void JumpSmallMapTarget(Transform target, Transform tran, float duration = 0.5f)
        {
            if (_Main == null)
            {
                return;
            }

            if (!_Main.orthographic)
            {
                _Main.orthographic = true;
            }

            // Always forces an orthographic size of 10 and closes turning, whatever size was in
            // use.
            _Main.orthographicSize = 10;
            IsOpenTurn = false;
            SetLookTarget(target, tran, duration);
        }

        /// 1.透视045模式下
        public void JumpTarget(Transform target, Vector3 offsetPos, float distance = 1, float duration = 0.5f)
        {
            if (_Main == null)
            {
                return;
            }

            if (_Main.orthographic)
            {
                SetPerspective_45(0.5f);
            }

            SetLookTarget(target, offsetPos, distance, duration);
        }


        public Tweener SetLookTarget(Transform target, Vector3 offsetPos, float distance = 1, float duration = 0.5f)
        {
            if (_Main == null)
            {
                return null;
            }

            // The target and offset are stored before the null check, so passing null clears any
            // look target and returns no tween.
            _LookTarget = target;
            _LookTran = null;
            _LookLocalPos = offsetPos;
            _LookDistance = distance;
            if (_LookTarget == null)
            {
                return null;
            }

            return CameraUtils.RunTo_Target(_Main, _LookTarget, _LookLocalPos, _LookDistance, duration);
        }


        public Tweener SetLookTarget(Transform target, Transform tran, float duration = 0.5f)
        {
            if (_Main == null)
            {
                return null;
            }

            // The target is assigned even when tran is null and no tween starts. When tran is
            // given, target must be non-null, since its InverseTransformPoint is called.
            _LookTarget = target;
            _LookTran = tran;
            if (_LookTran == null)
            {
                return null;
            }

            _LookLocalPos = _LookTarget.InverseTransformPoint(_LookTran.position);
            // The distance is measured from the camera's position before the tween runs.
            _LookDistance = (_LookTran.position - _Main.transform.position).magnitude;
            return CameraUtils.RunTo_Target(_Main, _LookTran, duration);
        }


        /// 移动和旋转
        public void SetLookDefault(Transform target, float distance = 1)
        {
            _DefaultTarget = target;
            _DefaultDistance = distance;
            CheckLookDefault(_DefaultTarget, _DefaultDistance);
        }


        /// <summary>
        /// Dropping the look target makes later left drags turn rather than orbit.
        /// </summary>
        public Tweener SetPerspective_45(float duration = 0.5f)
        {
            if (_Main == null)
            {
                return null;
            }

            if (_LookTarget != null)
            {
                _LookTarget = null;
            }

            CameraUtils.SetPerspective(_Main, _FieldOfView);
            CameraUtils.TrunTo(_Main, _Euler_45, duration);
            var tweener = CameraUtils.MoveTo(_Main, _Pos_45, duration);
            // Assigning onComplete replaces any callback already set on the tween. The re-base
            // waits for the move to finish so that clamped turns measure from the final pose.
            tweener.onComplete = () =>
            {
                _EulerCtrl.CheckReset(_Main);
            };

            IsOpenTurn = true;
            return tweener;
        }


        /// <summary>
        /// Unlike SetPerspective_45, this keeps the look target and leaves IsOpenTurn as it was.
        /// </summary>
        public Tweener SetPerspectiveOther_45(Vector3 targetEulalr, Vector3 targetPos, float duration = 0.5f)
        {
            if (_Main == null)
            {
                return null;
            }

            CameraUtils.SetPerspective(_Main, _FieldOfView);
            CameraUtils.TrunTo(_Main, targetEulalr, duration);
            var tweener = CameraUtils.MoveTo(_Main, targetPos, duration);
            tweener.onComplete = () =>
            {
                _EulerCtrl.CheckReset(_Main);
            };

            return tweener;
        }

        public Tweener SetOrthogonal_90(float duration = 0.5f)
        {
            if (_Main == null)
            {
                return null;
            }

            // Turning is closed in the orthographic view, so left drags pan there and never turn.
            CameraUtils.SetOrthogonal(_Main, _OrthographicSize);
            CameraUtils.TrunTo(_Main, _Euler_90, duration);
            var tweener = CameraUtils.MoveTo(_Main, _Pos_90, duration);
            tweener.onComplete = () =>
            {
                _EulerCtrl.CheckReset(_Main);
            };

            IsOpenTurn = false;
            return tweener;
        }


        #region 视角控制 - Main
        private void ScrollMove(Vector2 scroll, Vector3 pos, float deltaTime)
        {
            if (_Main == null)
            {
                return;
            }

            // Normalizing reduces the input to a direction, so scroll_y is -1, 0 or 1 and the
            // wheel magnitude is dropped.
            var scroll_normal = scroll.normalized;
            float scroll_y = scroll_normal.y;
            if (_Main.orthographic)
            {
                // The bound is checked before the step, so the size can pass it by up to one step:
                // from 17 with min 15, one scroll-in step yields 17 - 5*Value.
                if (scroll_y > 0 && _Main.orthographicSize > _OrthographicMin)
                {
                    // Zooming in scales its step of 5 by the scroll preference, while zooming out
                    // below adds a fixed 5.
                    _Main.orthographicSize -= 5 * mPrefsSO_Scroll.Value;
                }

                if (scroll_y < 0 && _Main.orthographicSize < _OrthographicMax)
                {
                    _Main.orthographicSize += 5;
                }
            }
            else
            {
                // A right-hold scroll changes ScorllSpeed by 0.1 per notch in the scroll
                // direction.
                if (isRightHold)
                {
                    if (scroll_y > 0)
                    {
                        ScorllSpeed.AddNum(0.1f);
                    }

                    if (scroll_y < 0)
                    {
                        ScorllSpeed.AddNum(-0.1f);
                    }
                }
                else
                {
                    if (_IsScorll_Center_MousePos)
                    {
                        CameraUtils.MoveScorll(_Main, _AreaBounds, pos, scroll_y, ScorllSpeed.Value * mPrefsSO_Scroll.Value, deltaTime);
                    }
                    else
                    {
                        CameraUtils.MoveScorll(_Main, _AreaBounds, Vector2.zero, scroll_y, ScorllSpeed.Value * mPrefsSO_Scroll.Value, deltaTime);
                    }
                }
            }
        }


        private void AroundMove(Vector2 delta, float deltaTime)
        {
            if (_Main == null)
            {
                return;
            }

            if (_Main.orthographic)
            {
                return;
            }

            Vector3 pos = _Main.transform.position;
            // A drag counts as over the limit when the camera is already at or past the area edge
            // in the direction the drag would push it. Example: with AreaMin.y 0, a camera at y
            // -0.2 and a positive delta.y sets isOverY.
            bool isOverY = (delta.y > 0 && pos.y <= AreaMin.y) || (delta.y < 0 && pos.y >= AreaMax.y);
            bool isOverX = (delta.x < 0 && (pos.x <= AreaMin.x || pos.z <= AreaMin.z)) ||
                            (delta.x > 0 && (pos.x >= AreaMax.x || pos.z >= AreaMax.z));
            if (isOverY || isOverX)
            {
                // Snaps the camera onto the bounds instead of orbiting, so the next drag starts
                // from inside.
                pos = _AreaBounds.ClosestPoint(pos);
                _Main.transform.position = pos;
                return;
            }

            delta.x *= mPrefsSO_TrunX.Value;
            delta.y *= mPrefsSO_TrunY.Value;
            CameraUtils.CheckAround(_Main, _LookTarget, delta, TurnSpeed.Value, deltaTime);
         }


        private void DepthMove(Vector2 delta, float deltaTime)
        {
            if (ReferenceEquals(_Main, null))
            {
                return;
            }

            // The delta is normalized, so a diagonal key pair moves at the same speed as a single
            // key.
            CameraUtils.MoveDelta(_Main, _AreaBounds, delta.normalized, MoveSpeed.Value * mPrefsSO_Move.Value, deltaTime);
        }


        private void ScreenMove(Vector2 delta, float deltaTime)
        {
            if (ReferenceEquals(_Main, null))
            {
                return;
            }

            // Same call as DepthMove, but with a trailing argument of 1 that selects the
            // screen-plane variant in CameraUtils.
            CameraUtils.MoveDelta(_Main, _AreaBounds, delta.normalized, MoveSpeed.Value * mPrefsSO_Move.Value, deltaTime, 1);
        }


        private void TrunMove(Vector2 delta, float deltaTime)
        {
            // There is no camera check here; CameraEuler.CheckTurn returns false when it holds no
            // camera.
            delta.x *= mPrefsSO_TrunX.Value;
            delta.y *= mPrefsSO_TrunY.Value;
            _EulerCtrl.CheckTurn(delta, TurnSpeed.Value, deltaTime);
        }

        #endregion


        /// 打开或者关闭相机模式
        public void OpenMode(bool state)
        {
            // Disabling stops Unity from calling Update, so keyboard control stops; the mouse
            // listeners stay registered and still respond.
            enabled = state; 
        }
    }
}
