using System.Collections.Generic;
using EditorMode;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Screens
{
    /// <summary>Job 5: the settings panel, opened from the editor's options, keeps its speeds in PlayerPrefs and shows, rebinds and resets the hotkeys.</summary>
    public class SettingsTests
    {
        /// <summary>The editor's options menu, then its settings.</summary>
        static SettingPanel OpenSettings()
        {
            Player.Press("TitleBar/OptionsBtn");
            Player.Press("TitleBar/Options/SettingBtn");
            EngineHost.Step();
            return Assert.IsType<SettingPanel>(Player.Top);
        }

        static string RowText(HotKey key) => Player.Find<TMP_Text>(key + "/text").text;

        /// <summary>The message box's confirm button, as the settings ask before saving and resetting.</summary>
        static void Confirm() => Player.UI.UiRoot.transform.Find("MsgBoxWindow/confirmBtn").GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void SettingsKeepSpeedsRebindAHotkeyAndResetThemAll()
        {
            Player.OpenEditor();
            var top = GameObject.Find("CameraControl").transform.Find("Ortho_Camera").GetComponent<Camera>();
            var panel = OpenSettings();
            Assert.Equal("Alpha1", RowText(HotKey.顶视图));
            Player.Find<Slider>("keySpeedSlider").value = 0.25f;
            Assert.Equal("25%", Player.Find<TMP_Text>("KeySpeedText").text.Replace(" ", ""));
            Player.Press(HotKey.顶视图 + "/Button");                                      // record a new key for the top view
            Assert.Equal("设置中...请按下您想要设置的按键", RowText(HotKey.顶视图));
            Key(KeyCode.X);
            Assert.Equal("X", RowText(HotKey.顶视图));
            Player.Press("saveBtn");                                                    // asks first, then saves
            Confirm();
            Player.Press("returnBtn");
            Assert.IsType<UIModelInterfacePanel>(Player.Top);
            Assert.False(panel.gameObject.activeSelf);
            Assert.NotSame(top, GameGizmos.Instance.MainCamera);
            Key(KeyCode.X);                                                             // the editor takes the new key at once
            Assert.Same(top, GameGizmos.Instance.MainCamera);
            Player.Press("TitleBar/CameraViews/FreeViewBtn");

            OpenSettings();                                                             // opened again: read back
            Assert.Equal(0.25f, Player.Find<Slider>("keySpeedSlider").value);
            Assert.Equal("X", RowText(HotKey.顶视图));
            Player.Press("resetBtn");                                                   // reset after confirming, saved and taken at once
            Confirm();
            Assert.Equal("Alpha1", RowText(HotKey.顶视图));
            Assert.Equal(0.5f, Player.Find<Slider>("keySpeedSlider").value);
            Player.Press("returnBtn");
            Key(KeyCode.X);
            Assert.NotSame(top, GameGizmos.Instance.MainCamera);
            Key(KeyCode.Alpha1);                                                        // the default key again
            Assert.Same(top, GameGizmos.Instance.MainCamera);
        }

        [Fact]
        public void AKeyTakenFromAnotherActionClearsThatRowAndSaysWhich()
        {
            var logs = new List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                Player.OpenEditor();
                OpenSettings();
                Assert.Equal("S", RowText(HotKey.主视图_后移动));
                Player.Press(HotKey.删除 + "/Button");
                Key(KeyCode.S);                                                         // S already moves the view back
                Assert.Equal("S", RowText(HotKey.删除));
                Assert.Equal("", RowText(HotKey.主视图_后移动));
                Assert.Contains(logs, l => l.Contains("热键冲突") && l.Contains("删除"));

                Player.Press("saveBtn");                                                // saved: the key moves to 删除
                Confirm();
                Assert.Equal(new[] { KeyCode.S }, HotKeyManager.InstanceMain.HotKeyMaps[HotKey.删除].currentKeyCodes);
                Assert.Empty(HotKeyManager.InstanceMain.HotKeyMaps[HotKey.主视图_后移动].currentKeyCodes);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }
    }
}
