/*
 * Abstract base for sub-windows. OpenWindow and CloseWindow only forward to the subclass hooks,
 * and information carries whatever arguments the opener stores before calling OpenWindow.
 */
using UnityEngine;

namespace MainInterfaceUI
{
    public abstract class UI_ChildWindow : MonoBehaviour
    {
        public object[] information; //界面信息 当前界面物体打开时的信息

        #region 生命周期方法
        //OpenWindow() 和 CloseWindow()
        public void OpenWindow()
        {
            WhenOpenedWindow();
        }

        public void CloseWindow()
        {
            WhenClosedWindow();
        }

        /// <summary>
        /// 当开启窗口时
        /// </summary>
        protected abstract void WhenOpenedWindow();

        /// <summary>
        /// 当关闭窗口时
        /// </summary>
        protected abstract void WhenClosedWindow();
        #endregion
    }
}
