/*
 * Holds a static reference to the popup controller and opens its double-selection popup. Awake
 * stores the instance and OnDestroy clears it, and Start hides every UI_PopWindow among its
 * children. Each DoubleSelectionWindow overload ends in the four-argument form. That form wraps
 * the text in a color tag chosen by PopType, shows the window, and opens it with an empty title,
 * passing confirm and cancel as the first and second button actions.
 */
using UnityEngine;
using UnityEngine.Events;

namespace MainInterfaceUI
{
    /// <summary>
    /// Picks the text color that AddInformationColorType applies.
    /// </summary>
    public enum PopType
    {
        extraInformation,
        logW,
        logB,
        warning,
        error,
        custom
    }

    public class UI_PopWindowsControl : MonoBehaviour
    {
        static UI_PopWindowsControl Instance;
        public UI_PopWindow doubleSelectionWindow;

        public static UI_PopWindowsControl ins
        {
            get
            {
                if (Instance == null)
                {
                    Instance = new UI_PopWindowsControl();
                }
                return Instance;
            }
        }

        UI_PopWindowsControl()
        {
            Instance = this;
        }

        private void Awake()
        {
            Instance = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            var t = GetComponentsInChildren<UI_PopWindow>();
            foreach (var item in t)
            {
                item.OnlyClose();
            }
        }

        #region 双选窗口

        /// <summary>
        /// 打开包含信息的窗口
        /// 单确认按钮
        /// </summary>
        /// <param name="info">信息</param>
        /// <param name="action">确认动作</param>
        public void DoubleSelectionWindow(string info, UnityAction action, PopType pt = PopType.custom)
        {
            // Routes to the four-argument overload with no cancel action.
            DoubleSelectionWindow(info, action, null, pt);
        }

        public void DoubleSelectionWindow(string info)
        {
            // Passing null as the action picks the three-argument overload, so this call also
            // reaches the four-argument form, with no actions.
            DoubleSelectionWindow(info, null, PopType.custom);
        }

        /// <summary>
        /// 打开包含信息的窗口
        /// 双确认按钮
        /// </summary>
        /// <param name="info"></param>
        /// <param name="confirm"></param>
        /// <param name="cancel"></param>
        public void DoubleSelectionWindow(string info, UnityAction confirm, UnityAction cancel, PopType pt = PopType.custom)
        {
            // The null-conditionals below skip showing and opening when no window is assigned.
            info = AddInformationColorType(info, pt);
            doubleSelectionWindow?.gameObject.SetActive(true);
            doubleSelectionWindow?.OpenPopWindow("", info, confirm, cancel);
        }

        #endregion 双选窗口

        private void OnDestroy()
        {
            Instance = null;
        }

        public string AddInformationColorType(string info, PopType pt)
        {
            // Wraps the text in a TextMeshPro rich-text color tag. Any PopType without a case,
            // here extraInformation and custom, returns the text as given.
            switch (pt)
            {
                case PopType.logW:
                    return "<color=#ffffffff>" + info + "</color>";

                case PopType.logB:
                    return "<color=#000000ff>" + info + "</color>";

                case PopType.warning:
                    return "<color=#00ff00ff>" + info + "</color>";

                case PopType.error:
                    return "<color=#ff0000ff>" + info + "</color>";

                default:
                    return info;
            }
        }
    }
}
