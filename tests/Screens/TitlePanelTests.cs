using System.Collections.Generic;
using System.Linq;
using EnhancedScrollerDemos.ExpandingCells;
using EnhancedUI.EnhancedScroller;
using MainInterfaceUI;
using SyvoZo;
using Tests.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 8: the preview's title bar switches its six pages one at a time; the device page lists the devices by type.</summary>
    public class TitlePanelTests
    {

        /// <summary>A page as its prefab has it, placed in the scene under its own name, where it registers itself.</summary>
        static T Page<T>(Transform root) where T : BasePanel
        {
            var page = Prefabs.Place(Prefabs.Make<T>(typeof(T).Name));
            page.name = typeof(T).Name;
            page.transform.SetParent(root, false);
            return page;
        }

        /// <summary>The device list beside the page (a pop window of the UI): a scroller tall enough for every row, a row prefab with its child-row prefab.</summary>
        static DeviceListVision2 DeviceList(Component page, Transform root)
        {
            var list = new GameObject("DeviceList").AddComponent<DeviceListVision2>();
            list.transform.SetParent(root, false);
            Prefabs.Fill(list);
            list.scroller.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 2000);
            var child = EngineHost.Prefab("DeviceChild").AddComponent<CellChild>();
            Prefabs.Fill(child);
            var row = EngineHost.Prefab("DeviceRow").AddComponent<DeviceCellView>();
            row.Set("childPrefab", child);
            Prefabs.Fill(row);
            var rows = new GameObject("Rows", typeof(RectTransform));
            rows.transform.SetParent(row.transform, false);
            row.Set("content", rows.transform);
            list.cellViewPrefab = row;
            Object.DestroyImmediate(page.transform.Find("deviceListVision2").gameObject);   // the blank one the page was made with
            page.Set("deviceListVision2", list);
            return list;
        }

        [Fact]
        public void TheTitleBarShowsOnePageAtATimeAndTheDevicePageExpandsATypeToItsDevices()
        {
            Fresh.Scene();
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            ui.mUIPanel?.Clear();                                                   // panels of earlier scenes are gone
            DataSave.projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData> { new ProjectManagementInterfaceData("0001", "一号库") };
            DataSave.projectIndex = 0;
            ui.SetUserName("zhang", "pw");
            PreviewScene.Make(("辊道机", Vector3.zero), ("辊道机", new Vector3(3, 0, 0)), ("提升机", new Vector3(6, 0, 0)));   // devices of two types
            var root = new GameObject("UI", typeof(RectTransform)).transform;
            var main = Page<MainPanel>(root);
            foreach (var view in new Component[] { main.GetComponentInChildren<ErrorListView>(true), main.GetComponentInChildren<MonitorView>(true), main.GetComponentInChildren<DePopWindow>(true) })
                Prefabs.Fill(view);
            DeviceList(main, root);
            var dev = Page<DevPanel>(root);
            var list = DeviceList(dev, root);
            Page<SystemPanel>(root);
            Page<HistoricalPanel>(root);
            Page<PermissionPanel>(root).GetComponentsInChildren<MaskView>(true).ToList().ForEach(Prefabs.Fill);
            Page<InventoryPanel>(root);
            var title = Page<TitlePanel>(root);
            EngineHost.Step();                                                      // every page registers itself, hidden

            ui.GetPanel<MainPanel>().OnEnterPanel();                                // as the loading page ends
            ui.GetPanel<TitlePanel>().OnEnterPanel();
            Assert.Equal("一号库管理系统", title.transform.Find("projectName").GetComponent<TMP_Text>().text);
            Assert.Equal("zhang", title.transform.Find("TextMeshProUGUI").GetComponent<TMP_Text>().text);
            Assert.True(main.gameObject.activeSelf);

            title.transform.Find("devTog").GetComponent<Toggle>().isOn = true;      // the device page
            Assert.False(main.gameObject.activeSelf);
            Assert.True(dev.gameObject.activeSelf);
            EngineHost.Step();                                                      // rows replaced this frame are gone at its end
            var rows = list.scroller.GetComponentsInChildren<DeviceCellView>();
            Assert.Equal(new[] { "辊道机", "提升机" }, rows.Select(r => r.transform.Find("headerText").GetComponent<TMP_Text>().text));
            Assert.Equal("2", rows[0].transform.Find("countText").GetComponent<TMP_Text>().text);
            Assert.Equal(new[] { "辊道机001", "辊道机002" },                           // the first type opens on its devices
                list.scroller.GetComponentsInChildren<DeviceCellView>()[0].GetComponentsInChildren<CellChild>().Select(c => c.transform.Find("devNameText").GetComponent<TMP_Text>().text).ToArray());

            list.scroller.GetComponentsInChildren<DeviceCellView>()[1].transform.Find("headerToggle").GetComponent<Toggle>().isOn = true;
            EngineHost.Step();
            var reloaded = list.scroller.GetComponentsInChildren<DeviceCellView>();
            Assert.Empty(reloaded[0].GetComponentsInChildren<CellChild>());         // one type open at a time
            Assert.Equal(new[] { "提升机001" }, reloaded[1].GetComponentsInChildren<CellChild>().Select(c => c.transform.Find("devNameText").GetComponent<TMP_Text>().text).ToArray());

            foreach (var (tab, page) in new (string, BasePanel)[] { ("sysTog", ui.GetPanel<SystemPanel>()), ("hisTog", ui.GetPanel<HistoricalPanel>()),
                         ("perTog", ui.GetPanel<PermissionPanel>()), ("invTog", ui.GetPanel<InventoryPanel>()), ("mainTog", main) })
            {
                title.transform.Find(tab).GetComponent<Toggle>().isOn = true;
                Assert.True(page.gameObject.activeSelf);
                Assert.Single(root.GetComponentsInChildren<BasePanel>(), p => p != title);
            }
            Assert.Equal("zhang", ui.GetPanel<PermissionPanel>().transform.Find("userName").GetComponent<TMP_Text>().text);
        }
    }
}
