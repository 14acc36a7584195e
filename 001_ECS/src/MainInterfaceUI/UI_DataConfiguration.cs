/*
 * A left-side editor window whose close, initialize and open hooks only write a log message naming
 * the window.
 */
using UnityEngine;

namespace MainInterfaceUI
{
    public class UI_DataConfiguration : UI_ModeEditorLeftWindow
    {
        protected override void CloseThisWindow()
        {
            Debug.Log("关闭界面：UI_DataConfiguration");
        }

        protected override void InitThisWindow()
        {
            Debug.Log("初始化界面：UI_DataConfiguration");
        }

        protected override void OpenThisWindow()
        {
            Debug.Log("打开界面：UI_DataConfiguration");
        }
    }
}
