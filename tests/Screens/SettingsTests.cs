using System.Linq;
using EditorMode;
using Tests.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 5: the settings panel keeps its speeds in PlayerPrefs and shows and rebinds the hotkeys.</summary>
    public class SettingsTests
    {
        /// <summary>The settings prefab: three speed sliders with their percent texts, the four buttons, and one row per hotkey given.</summary>
        static SettingPanel MakeSettings(params HotKey[] rows)
        {
            var panel = Prefabs.Make<SettingPanel>("SettingPanel");
            var texts = Enumerable.Range(0, 3).Select(i =>
            {
                var text = new GameObject("speedText" + i).AddComponent<TextMeshProUGUI>();
                text.transform.SetParent(panel.transform, false);
                return text;
            }).ToArray();
            panel.Set("keySpeedText", texts);
            foreach (var key in rows)
            {
                var row = new GameObject(key.ToString()).AddComponent<HotKeyItem>();
                row.transform.SetParent(panel.transform, false);
                row.hotKey = key;
                var button = new GameObject("Button").AddComponent<Button>();
                button.transform.SetParent(row.transform, false);
                button.image = button.gameObject.AddComponent<Image>();
                Prefabs.Fill(row);
            }
            return panel;
        }

        static Button Btn(Component panel, string name) => panel.transform.Find(name).GetComponent<Button>();

        static string RowText(Component panel, HotKey key) => panel.transform.Find(key.ToString() + "/text").GetComponent<TMP_Text>().text;

        [Fact]
        public void SettingsKeepSpeedsAndRebindAHotkeyThroughTheConfirmBox()
        {
            Fresh.Scene();
            Fresh.HotKeyDefaults();
            var box = Prefabs.Place(Prefabs.Make<MsgBoxWindow>("MsgBox"));
            MakeSettings(HotKey.删除, HotKey.文件_保存);
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            ui.mUIPanel?.Clear();                                                   // panels of earlier scenes are gone
            ui.OpenSystem().Wait();
            UIArch.Interface.RegisterModel(new HotKeyManager());                 // as GameEntry registers it
            PlayerPrefs.SetFloat("WheelSpeed", 0.8f);

            ui.PushPanel<SettingPanel>().Wait();
            EngineHost.Step();
            var panel = ui.GetPanel<SettingPanel>();
            Assert.Equal("Delete", RowText(panel, HotKey.删除));
            Assert.Equal(0.8f, panel.transform.Find("wheelSpeedSlider").GetComponent<Slider>().value);
            Assert.Equal("80%", panel.transform.Find("speedText1").GetComponent<TMP_Text>().text.Replace(" ", ""));

            panel.transform.Find("keySpeedSlider").GetComponent<Slider>().value = 0.25f;
            Btn(panel.transform.Find(HotKey.删除.ToString()), "Button").onClick.Invoke();   // record a new key for 删除
            Assert.Equal("设置中...请按下您想要设置的按键", RowText(panel, HotKey.删除));
            Input.SetKey(KeyCode.X, true);
            EngineHost.Step();
            Input.SetKey(KeyCode.X, false);
            EngineHost.Step();
            Assert.Equal("X", RowText(panel, HotKey.删除));

            Btn(panel, "saveBtn").onClick.Invoke();                             // asks first, then saves
            Assert.Equal("确定保存设置吗？", box.GetComponentInChildren<TextMeshProUGUI>(true).text);
            Btn(box, "confirmBtn").onClick.Invoke();
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("KeySpeed"));
            Assert.Equal(new[] { KeyCode.X }, HotKeyManager.InstanceMain.HotKeyMaps[HotKey.删除].currentKeyCodes);

            HotKeyManager.InstanceMain.Init();                                  // read back from the saved file
            Assert.Equal(new[] { KeyCode.X }, HotKeyManager.InstanceMain.HotKeyMaps[HotKey.删除].currentKeyCodes);

            Btn(panel, "resetBtn").onClick.Invoke();                            // reset after confirming
            Btn(box, "confirmBtn").onClick.Invoke();
            Assert.Equal("Delete", RowText(panel, HotKey.删除));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("KeySpeed"));

            Btn(panel, "returnBtn").onClick.Invoke();
            Assert.Empty(ui.PanelStack);
            Assert.False(panel.gameObject.activeSelf);
        }
    
        [Fact]
        public void AKeyTakenFromAnotherActionClearsThatRowAndSaysWhich()
        {
            Fresh.Scene();
            Fresh.HotKeyDefaults();
            Prefabs.Place(Prefabs.Make<SyvoZo.NotificatioManager>("Notification"));
            MakeSettings(HotKey.删除, HotKey.主视图_后移动);
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            ui.mUIPanel?.Clear();                                                   // panels of earlier scenes are gone
            ui.OpenSystem().Wait();
            UIArch.Interface.RegisterModel(new HotKeyManager());
            var logs = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                ui.PushPanel<SettingPanel>().Wait();
                var panel = ui.GetPanel<SettingPanel>();
                EngineHost.Step();
                Assert.Equal("S", RowText(panel, HotKey.主视图_后移动));

                Btn(panel.transform.Find(HotKey.删除.ToString()), "Button").onClick.Invoke();
                Input.SetKey(KeyCode.S, true);                                      // S already moves the view back
                EngineHost.Step();
                Input.SetKey(KeyCode.S, false);
                EngineHost.Step();
                Assert.Equal("S", RowText(panel, HotKey.删除));
                Assert.Equal("", RowText(panel, HotKey.主视图_后移动));
                Assert.Contains(logs, l => l.Contains("热键冲突") && l.Contains("删除"));
                Assert.Empty(SettingPanel.hotKeyManager.HotKeyMaps[HotKey.主视图_后移动].currentKeyCodes);

                var box = Prefabs.Place(Prefabs.Make<MsgBoxWindow>("MsgBox"));
                Btn(panel, "saveBtn").onClick.Invoke();                             // saved: the key moves to 删除
                Btn(box, "confirmBtn").onClick.Invoke();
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
