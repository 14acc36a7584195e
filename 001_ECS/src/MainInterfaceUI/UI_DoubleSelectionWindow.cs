/*
 * Popup window that shows a message, shrinking its font when the given title is longer than eight
 * characters, and wires its close button to hide the window.
 */
using TMPro;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    /// <summary>
    /// 双选模式
    /// </summary>
    public class UI_DoubleSelectionWindow : UI_PopWindow
    {
        public Button closeWindow;
        public bool isAddL;
        public TMP_Text info;
        public override void OnOpenWindow(string title, string information)
        {
            // Titles over eight characters give size 12 and all others give 16. The title text
            // itself is not displayed here.
            if (title.Length > 8)
            {
                //修改最后打开窗口的字体大小
                info.fontSize = 12;
            }
            else if (title.Length <= 8)
            {
                info.fontSize = 16;
            }

            info.text = information;

            // Adds OnlyClose to the close button when isAddL is false; the null-conditional skips
            // this when no button is assigned.
            if (!isAddL)
            {
                closeWindow?.onClick.AddListener(OnlyClose);
            }
        }
    }
}
