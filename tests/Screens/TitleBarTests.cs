using System.Collections.Generic;
using MainInterfaceUI;
using Tests.Legacy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>The legacy menu's title bar (UIAppSettingBtns, which UI_Control.Start inits): its window buttons, found by their names.</summary>
    public class TitleBarTests
    {
        static Button Press(string name)
        {
            var button = UI_Control.ins.title.GetComponent<UIAppSettingBtns>().buttonsGroup.transform.Find(name).GetComponent<Button>();
            button.onClick.Invoke();
            return button;
        }

        [Fact]
        public void FullScreenTogglesTheWindowAndPassesOnTheUIScale()
        {
            FrontEnd.Start(global::Start.FrontEnds.Menu);
            Screen.width = 1600;                                                // the display, and the UI root's scale its scaler gives
            UIArch.Interface.GetSystem<UISystem>().UiRoot.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            var scales = new List<object>();
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.ChangeResolvingPower, scales.Add);

            Press("FullScreen");                                                // to a window half the screen wide
            Assert.Equal((1600, 900), (Game.Utility.general.ResolutionPrefs.GetResolutionWidth(), Game.Utility.general.ResolutionPrefs.GetResolutionHeight()));
            Assert.Empty(scales);
            EngineHost.Run(15);                                                 // the scale is read 0.2 s later
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), (Vector3)Assert.Single(scales));
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), GlobalData.UICanvasScale);

            Press("FullScreen");                                                // and back to full screen at the saved full size
            EngineHost.Run(15);
            Assert.Equal(1600, Screen.width);
            Assert.True(Screen.fullScreen);
            Assert.Equal(2, scales.Count);
            // all that fails is the window style's call into user32, a host these machines lack
            Assert.All(FrontEnd.Errors, e => Assert.StartsWith("System.DllNotFoundException: Unable to load shared library 'user32.dll'", e));
        }

        [Fact]
        public void ExitAsksBeforeQuitting()
        {
            FrontEnd.Start(global::Start.FrontEnds.Menu);
            Press("Exit");
            var box = Object.FindObjectOfType<MsgBoxWindow>();
            Assert.Equal("确定退出程序吗？", box.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            Assert.False(EngineHost.QuitRequested);
            box.transform.Find("confirmBtn").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.QuitRequested);
            FrontEnd.NoExceptions();
        }
    }
}
