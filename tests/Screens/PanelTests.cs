using Tests.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 8: the panels the panel stack pushes open, show their data and close.</summary>
    public class PanelTests
    {
        [Fact]
        public void PushedPanelsShowTheirDataAndClose()
        {
            Fresh.Scene();
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            ui.mUIPanel?.Clear();                                                   // panels of earlier scenes are gone
            var permissionPrefab = Prefabs.Make<PermissionPanel>("PermissionPanel");
            Prefabs.Fill(permissionPrefab.GetComponentInChildren<MaskView>(true));
            Prefabs.Make<InventoryPanel>("InventoryPanel");
            Prefabs.Make<SystemPanel>("SystemPanel");
            Prefabs.Make<HistoricalPanel>("HistoricalPanel");
            var data = Prefabs.Make<DataSourcePanel>("DataSourcePanel");
            Prefabs.Fill(data._SwitchDataSourcePanelControl);
            Prefabs.Fill(data._SwitchDataSourcePanelControl._DataSourceToggle);
            Prefabs.Fill(data._SwitchDataSourcePanelControl._EquipPropsToggle);
            data._SwitchDataSourcePanelControl._EquipPropsMgr.gameObject.SetActive(false);
            ui.OpenSystem().Wait();
            var messagePrefab = Prefabs.Make<MessagePanel>("MessagePanel");
            Widgets.SetUi<ScalePopWindow>(messagePrefab, "popWindow").transform.localScale = Vector3.zero;                                    // the message pop-up starts shrunk
            var message = Prefabs.Place(messagePrefab);                         // a scene panel registers itself
            message.name = "MessagePanel";
            message.transform.SetParent(ui.UiRoot.transform, false);
            var popup = message.transform.Find("popWindow");
            EngineHost.Step();

            ui.SetUserName("zhang", "secret");
            ui.PushPanel<PermissionPanel>().Wait();
            var permission = ui.GetPanel<PermissionPanel>();
            Assert.True(permission.gameObject.activeSelf);
            Assert.Equal("zhang", Text(permission, "userName"));
            Assert.Equal("secret", Text(permission, "passWord"));
            Assert.Equal("男", Text(permission, "male"));
            permission.Delete();                                                // the main account stays
            Assert.Equal("主账号不允许删除", Text(permission, "maskView/textMeshPro"));

            ui.PushPanel<InventoryPanel>().Wait();
            ui.GetPanel<InventoryPanel>().OnClick();                            // a notice through the message panel
            Assert.Equal("该界面未接入数据，仅为展示界面", message.GetComponentInChildren<TextMeshProUGUI>(true).text);
            EngineHost.Run(40);
            Assert.Equal(Vector3.one, popup.localScale);
            EngineHost.Run(5 * 60);                                             // it closes itself after five seconds
            Assert.Equal(Vector3.zero, popup.localScale);

            ui.PushPanel<SystemPanel>().Wait();
            ui.PushPanel<HistoricalPanel>().Wait();
            Assert.True(ui.GetPanel<HistoricalPanel>().gameObject.activeSelf);
            ui.PopTopPanel();
            ui.PopTopPanel();
            Assert.False(ui.GetPanel<SystemPanel>().gameObject.activeSelf);

            ui.PushPanel<DataSourcePanel>().Wait();                             // the data-source half is shown first
            var switcher = ui.GetPanel<DataSourcePanel>()._SwitchDataSourcePanelControl;
            Assert.True(switcher._DataSourceToggle._isOn);
            Assert.True(switcher._DataSourceObj.activeSelf);
            Assert.False(switcher._EquipPropsMgr.gameObject.activeSelf);

            ui.GetPanel<PermissionPanel>().Pop();                               // popping a lower panel pops those above it
            Assert.Empty(ui.PanelStack);
            Assert.False(ui.GetPanel<DataSourcePanel>().gameObject.activeSelf);
            Assert.False(permission.gameObject.activeSelf);
        }

        static string Text(Component panel, string child) => panel.transform.Find(child).GetComponentInChildren<TextMeshProUGUI>(true).text;
    }
}
