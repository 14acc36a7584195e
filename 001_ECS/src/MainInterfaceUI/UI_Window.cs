using UnityEngine;
using UnityEngine.UIElements;

namespace MainInterfaceUI {
    /// <summary>
    ///  父类接口管理
    /// </summary>
    public abstract class UI_Window : MonoBehaviour {
        public bool useTitle = true;
        /// <summary>
        /// Arguments passed by the opener; subclasses read them in WhenOpenedWindow.
        /// </summary>
        public object[] information;
        #region//生命周期函数

        /// <summary>
        /// 窗口打开时执行
        /// </summary>
        protected abstract void WhenOpenedWindow();

        /// <summary>
        /// 窗口关闭时执行
        /// </summary>
        protected abstract void WhenClosedWindow();

        /// <summary>
        /// OpenWindow and CloseWindow do not change active state; callers call SetActive
        /// themselves.
        /// </summary>
        public void OpenWindow() {
            WhenOpenedWindow();
        }
        public void CloseWindow() {
            WhenClosedWindow();
        }
        #endregion


        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }
    }
}
