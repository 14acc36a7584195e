/*
 * Controls the app window through Win32 calls. It minimises the window, switches between full
 * screen and a half-size window, and turns the title bar and system-menu style bits on or off with
 * GetWindowLong and SetWindowLong. OnClickRestore reads the aspect ratio from the AppSetting model
 * and tracks the current mode in isMax. It also saves the full-screen size in ResolutionPrefs so
 * that later switches reuse it.
 */
using System;
using SyvoZo;
using UniRx;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Linq;
using Game.Utility.general;
using UnityEngine.Serialization;

public class AppSettingUtility : IUtility, ICanGetModel
{
    [DllImport("user32.dll")]
    public static extern bool ShowWindow(nint hwnd, int nCmdShow);// 控制窗口展示的方法

    [DllImport("user32.dll")]
    static extern nint GetForegroundWindow();//获取句柄hwnd

    [DllImport("user32.dll")]
    public static extern long GetWindowLong(nint hwd, int nIndex);

    [DllImport("user32.dll")]
    public static extern void SetWindowLong(nint hwd, int nIndex, long dwNewLong);

    const int SW_SHOWMINIMIZED = 2;
    const int SW_SHOWMAXIMIZED = 3;
    const int SW_SHOWRESTORE = 1;

    const int WS_CAPTION = 0xC00000; // 标题
    const int WS_SYSMENU = 0x00080000; // 关闭

    /// <summary>
    /// Window handle used by HideTaskBar and ShowTaskBar; only HideClose and ShowClose reload it
    /// from the foreground window.
    /// </summary>
    nint hwd;

    /// <summary>
    /// True while the app is in full screen; it starts true and each OnClickRestore call flips it.
    /// </summary>
    bool isMax = true;

    int GWL_STYLE = -16;

    void HideTaskBar()
    {
        long style = GetWindowLong(hwd, GWL_STYLE);
        // Only the caption bit is cleared, so the title bar goes away and the other style bits
        // keep their values.
        style = style & ~WS_CAPTION;
        SetWindowLong(hwd, GWL_STYLE, style);
    }

    void ShowTaskBar()
    {
        long style = GetWindowLong(hwd, GWL_STYLE);
        style = style |= WS_CAPTION;
        SetWindowLong(hwd, GWL_STYLE, style);
    }

    void HideClose()
    {
        hwd = GetForegroundWindow();
        long style = GetWindowLong(hwd, GWL_STYLE);
        style = style & ~WS_SYSMENU;
        SetWindowLong(hwd, GWL_STYLE, style);
    }

    void ShowClose()
    {
        hwd = GetForegroundWindow();
        long style = GetWindowLong(hwd, GWL_STYLE);
        style = style |= WS_SYSMENU;
        SetWindowLong(hwd, GWL_STYLE, style);
    }

    public void OnClickMinimize()
    {
        nint hwnd = GetForegroundWindow();
        bool result = ShowWindow(hwnd, SW_SHOWMINIMIZED);
    }

    public void OnClickRestore()
    {
        float aspectRatio = this.GetModel<AppSetting>().AspectRatio;
        if (isMax)
        {
            isMax = !isMax;
            // With a saved size the window becomes half of it in each dimension, e.g. a saved
            // 1920x1080 gives 960x540.
            if (ResolutionPrefs.IsSaveResolution())
            {
                var width = ResolutionPrefs.GetResolutionWidth() / 2;
                var height = ResolutionPrefs.GetResolutionHeight() / 2;
                Screen.SetResolution(width: width, height: height, false, refreshRate: 60);
            }
            else
            {
                var maxWidth = Screen.resolutions.Last().width;
                // Takes half of the smaller of the current screen width and the last listed
                // resolution width; e.g. widths 1920 and 2560 give 960, aspect 1.5 gives height
                // 640, and 1920x1280 is saved.
                var targetWidth = (maxWidth > Screen.width ? Screen.width : maxWidth) / 2;
                var targetHeight = (float)targetWidth / aspectRatio;
                Screen.SetResolution(targetWidth, (int)targetHeight, false, refreshRate: 60);

                ResolutionPrefs.SaveResolution(targetWidth * 2, (int)(targetHeight * 2));
            }

            // The system-menu bits are cleared 0.2 s later on a UniRx timer, using whichever
            // window is in the foreground at that moment.
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ => HideClose());
        }
        else
        {
            if (ResolutionPrefs.IsSaveResolution())
            {
                Screen.SetResolution(width: ResolutionPrefs.GetResolutionWidth(),
                    height: ResolutionPrefs.GetResolutionHeight(), true, refreshRate: 60);
            }
            else
            {
                // Without a saved size, the full-screen height comes from the current width, e.g.
                // width 1920 at aspect 1.5 gives 1280.
                var height = Screen.width / aspectRatio;

                Screen.SetResolution(Screen.width, (int)height, true);
            }

            Screen.fullScreen = true;

            isMax = !isMax;

            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(_ => ShowClose());
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
