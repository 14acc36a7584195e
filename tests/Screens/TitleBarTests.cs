using System.Collections.Generic;
using MainInterfaceUI;
using Tests.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>The title bar's window buttons, found by their names.</summary>
    public class TitleBarTests
    {
        [Fact]
        public void FullScreenTogglesTheWindowAndPassesOnTheUIScale()
        {
            Fresh.Scene();
            Screen.width = 1600;
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.OpenSystem().Wait();
            ui.UiRoot.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            var scales = new List<object>();
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.ChangeResolvingPower, scales.Add);
            var prefab = Prefabs.Make<UIAppSettingBtns>("Title");
            foreach (var name in new[] { "Minimize", "FullScreen", "Exit" })
                new GameObject(name).AddComponent<Button>().transform.SetParent(prefab.buttonsGroup.transform, false);
            var title = Prefabs.Place(prefab);
            var fullScreen = title.buttonsGroup.transform.Find("FullScreen").GetComponent<Button>();

            fullScreen.onClick.Invoke();                                        // to a window half the screen wide
            Assert.Equal((800, 450), (Game.Utility.general.ResolutionPrefs.GetResolutionWidth(), Game.Utility.general.ResolutionPrefs.GetResolutionHeight()));
            Assert.Empty(scales);
            EngineHost.Run(15);                                                 // the scale is read 0.2 s later
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), (Vector3)Assert.Single(scales));
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), GlobalData.UICanvasScale);

            fullScreen.onClick.Invoke();                                        // and back to full screen at that size
            EngineHost.Run(15);
            Assert.Equal(800, Screen.width);
            Assert.True(Screen.fullScreen);
            Assert.Equal(2, scales.Count);
        }
    
        [Fact]
        public void ExitAsksBeforeQuitting()
        {
            Fresh.Scene();
            var box = Prefabs.Place(Prefabs.Make<MsgBoxWindow>("MsgBox"));
            var prefab = Prefabs.Make<UIAppSettingBtns>("Title");
            new GameObject("Exit").AddComponent<Button>().transform.SetParent(prefab.buttonsGroup.transform, false);
            var title = Prefabs.Place(prefab);

            title.buttonsGroup.transform.Find("Exit").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("确定退出程序吗？", box.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            Assert.False(EngineHost.QuitRequested);
            box.transform.Find("confirmBtn").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
