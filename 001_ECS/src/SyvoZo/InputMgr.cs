/*
 * Tracks which scene device is under the mouse and which one is selected, raises click and
 * double-click events carrying the device uid, and moves the camera to the selected device through
 * CameraMgr.JumpTarget. Awake publishes the component in the static Intance field and binds the
 * MouseCoder. Update raycasts from the mouse every frame and runs in one of two modes chosen by
 * isChose. In hover mode it calls MouseEnter on the hit device and, on a left click, selects it
 * and restarts the timer. In chosen mode a second click on the same device within maxTime raises
 * the double-click event, and a click on empty space returns to hover mode. OnClick lets other
 * code select a device by uid.
 */
using UnityEngine;
using UnityEngine.Serialization;


namespace SyvoZo
{
    public class InputMgr : UnityEngine.MonoBehaviour
    {
        public delegate void OnOneClick(string obj);

        public delegate void OnDoubleClick(string obj);

        /// <summary>
        /// Set in Awake, so the last InputMgr to wake overwrites any earlier one.
        /// </summary>
        static public InputMgr Intance;

        /// <summary>
        /// Only when this is true does Awake add the OnMouseClick and OnMouseScroll listeners.
        /// </summary>
        public bool isTest;

        [SerializeField] public MouseCoder mMouse = new MouseCoder();

        /// <summary>
        /// Direction passed to CameraMgr.JumpTarget together with the distance 8 whenever the
        /// camera jumps to a device.
        /// </summary>
        private UnityEngine.Vector3 LookView = Vector3.right + Vector3.up;
        /// <summary>
        /// Device last hit in hover mode. It receives QuitChose when another device replaces it or
        /// when the ray misses.
        /// </summary>
        Device curMouseEnterDeivce;
        /// <summary>
        /// Current selection. It is set only by OnClickObj and is compared with the ray hit in
        /// chosen mode.
        /// </summary>
        Device curOnClickDeivce;

        /// <summary>
        /// False means hover mode and true means chosen mode. Only a left click in hover mode sets
        /// it, and only a left click on empty space clears it.
        /// </summary>
        bool isChose;
        /// <summary>
        /// Seconds since the selecting click. Update adds deltaTime every frame and resets the
        /// value to 0 when a device is selected.
        /// </summary>
        float time;
        const float maxTime = 0.5f;

        public event OnOneClick OnOneClickEvent;

        public event OnDoubleClick DoubleClickDeviceEvent;

        private void Awake()
        {
            Intance = this;
            // Creates a MouseCoder if the serialized field is empty, because Bind and the listener
            // calls below dereference it.
            if (mMouse == null)
            {
                mMouse = new MouseCoder();
            }
            mMouse.Bind(this);
            if (isTest)
            {
                mMouse.onClick?.AddListener(OnMouseClick);
                mMouse.onScroll?.AddListener(OnMouseScroll);
            }
        }

        private void OnDestroy()
        {
            // Removes every listener on both events, including any added by other code, not only
            // the test listeners from Awake.
            mMouse.onClick.RemoveAllListeners();
            mMouse.onScroll.RemoveAllListeners();
        }

        private void OnMouseClick(InputWay way, MouseRx rx)
        {
        }

        private void OnMouseScroll(UnityEngine.Vector3 pos, float value)
        {
        }

        /// <summary>
        /// Changes the selection by uid. Empty uids and null lookups leave the current selection
        /// unchanged. When the device differs from the current one, the previous selection gets
        /// QuitError before it is replaced.
        /// </summary>
        private void OnClickObj(string uid)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return;
            }

            Device device = GameMode.Instance.mDeviceMap[uid];
            if (device==null)
            {
                return;
            }
            if (curOnClickDeivce != device)
            {
                if (curOnClickDeivce != null)
                {
                    curOnClickDeivce.QuitError();
                }
                curOnClickDeivce = device;
            }
        }
        /// <summary>
        /// Raises OnOneClickEvent even when the uid was rejected. The camera then jumps to whatever
        /// is selected, which is the previous device if the lookup failed.
        /// </summary>
        public void OnClick(string uid)
        {
            OnClickObj(uid);
            OnOneClickEvent?.Invoke(uid);
            if (curOnClickDeivce != null)
            {
                CameraMgr.Instance.JumpTarget(curOnClickDeivce.mBaseModel.selfObj.transform, LookView, 8f);
            }
        }

        #region 双击返回

        void Update()
        {
            // Accumulates in both modes. It only matters in chosen mode, where it is compared with
            // maxTime.
            time += Time.deltaTime;
            if (!isChose)
            {
                RaycastHit hit;
                if (UnityEngine.Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    // The device key is the name of the hit collider's parent GameObject, so
                    // colliders are expected to sit one level under the device object.
                    GameObject entity = hit.collider.transform.parent.gameObject;
                    Device device = GameMode.Instance.GetDevice(entity.name);
                    if (device != null)
                    {
                        // Runs every frame while a device is hit, even the same one, so a hovered
                        // device receives QuitChose and then MouseEnter each frame.
                        if (curMouseEnterDeivce != null)
                        {
                            curMouseEnterDeivce.QuitChose();
                        }
                        curMouseEnterDeivce = device;
                        curMouseEnterDeivce.MouseEnter();
                        // A left click on the hovered device selects it, raises the single-click
                        // event, enters chosen mode and starts the double-click window at 0.
                        if (UnityEngine.Input.GetMouseButtonDown(0))
                        {
                            Debug.Log(curMouseEnterDeivce.mBaseModel.uid);
                            OnClickObj(curMouseEnterDeivce.mBaseModel.uid);
                            OnOneClickEvent?.Invoke(curMouseEnterDeivce.mBaseModel.uid);
                            isChose = true;
                            time = 0;
                        }
                    }
                }
                else
                {
                    // The field is not cleared, so while the ray misses, the last hovered device
                    // gets QuitChose every frame.
                    if (curMouseEnterDeivce != null)
                    {
                        curMouseEnterDeivce.QuitChose();
                    }

                }
            }
            else
            {
                RaycastHit hit;
                if (UnityEngine.Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition),out hit))
                {
                    GameObject entity = hit.collider.transform.parent.gameObject;
                    Device device = GameMode.Instance.GetDevice(entity.name);
                    // For example, a device is selected at time 0 and clicked again at 0.3 s,
                    // which raises the double-click and jumps the camera. A click at 0.6 s does
                    // nothing and the mode stays chosen.
                    if (device == curOnClickDeivce) 
                    {
                        if (Input.GetMouseButtonDown(0)&&time<maxTime)
                        {
                            DoubleClickDeviceEvent?.Invoke(device.mBaseModel.uid);
                            CameraMgr.Instance.JumpTarget(device.mBaseModel.selfObj.transform, LookView, 8f);
                            return;
                        }
                    }
                    else if (device != null)
                    {
                        // Hovering or clicking a different device is ignored while chosen. Hover
                        // mode only resumes after a click on empty space.
                        return;
                    }
                }
                else
                {
                    // Leaves chosen mode but keeps curOnClickDeivce, so hover handling restarts on
                    // the next frame.
                    if (UnityEngine.Input.GetMouseButtonDown(0))
                    {
                        isChose = false;
                    }
                }
            }

        }
        #endregion
    }
}
