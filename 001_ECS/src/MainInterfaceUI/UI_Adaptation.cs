/*
 * Sets a full-screen 16:9 resolution that fits the primary monitor, whose size is read through the
 * Win32 GetSystemMetrics call, so this works only on Windows.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace MainInterfaceUI
{
    public class UI_Adaptation
    {
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics", SetLastError = true)]
        private static extern int GetSystemMetrics(int nIndex);

        public static int h;
        public static int w;
        public static int scaleRatio; //比例 1/1 4/4 等

        /// <summary>
        /// 窗口自适应函数
        /// </summary>
        public static void Adaptation()
        {
            w = GetSystemMetrics(0);
            h = GetSystemMetrics(1);

            // Integer division compares aspect ratios. For 2560x1080: 160 > 120, so the width
            // becomes 1920*1080/1080 = 1920. For 1280x1024: 80 is not greater than 113, so the
            // height becomes 1080*1280/1920 = 720.
            if (w / 16 > h / 9)
            {
                w = (int)(1920f * (h / 1080f));


                Screen.SetResolution(w, h, true);
                Debug.LogError("设置 分别率：" + w + " , " + h + " (" + Screen.width + " , " + Screen.height + ")");
            }
            else
            {
                h = (int)(1080f * (w / 1920f));


                Screen.SetResolution(w, h, true);
                Debug.LogError("设置 分别率：" + w + " , " + h + " (" + Screen.width + " , " + Screen.height + ")");
            }
        }
    }
}
