using System.Linq;
using MainInterfaceUI;
using PreviewMode.Model;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Legacy
{
    /// <summary>The legacy menu's preview of a scene made in its editor: the devices loaded, the path played, a device picked, the monitoring pages, and back.</summary>
    public class PreviewTests
    {
        [Fact]
        public void APublishedProjectsSceneIsPreviewedWithItsDevicesPathAndPagesAndTheCloseButtonGoesBack()
        {
            var mode = Preview(main => EditorTests.Drop(EditorTests.Listed(main)[1], new Vector3(4, 0, 0)));   // and an AGV stop
            Assert.Equal(new[] { "AGV停靠站001", "直线输送线001", "直线输送线002" }, mode.mDeviceMap.Keys.OrderBy(k => k));
            var goods = Object.FindObjectOfType<PreviewModelsManager>()._GoodsManager;
            Assert.True(EngineHost.RunUntil(() => goods._Goods.Count > 0, 60));                       // the path plays

            var page = Object.FindObjectOfType<MainPanel>();
            Assert.Equal(Vector3.zero, page.transform.Find("dePopWindow/popWindow").localScale);      // the device pop-up stays shut until a device is clicked
            var device = Pick(mode, "直线输送线001");                                                  // a click shows it, a second flies to it
            Assert.Equal("直线输送线001", page.transform.Find("dePopWindow/mDevName").GetComponent<TMP_Text>().text);
            EngineHost.Run(40);
            Assert.Equal(8, Vector3.Distance(Camera.main.transform.position, device.position), 1);

            foreach (var (view, down) in new[] { ("View90", -1f), ("View45", -0.707f), ("View90", -1f) })   // the view from above the scene's centre, back to 45°, and again
            {
                Click(page, "Toggles/" + view);
                EngineHost.Run(40);
                Assert.Equal(down, Camera.main.transform.forward.y, 2);
            }
            Assert.True(Camera.main.transform.position.y > 10 && new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.z).magnitude < 1);

            page.transform.Find("Toggles/DeviceList").GetComponent<Toggle>().isOn = true;              // the monitoring list: two types, three devices
            EngineHost.Step();
            var list = page.transform.Find("DeviceListVision2").GetComponent<DeviceListVision2>();
            Assert.Equal("3", list.transform.Find("sheBeiZongShu").GetComponent<TMP_Text>().text);
            Assert.Equal(new[] { "直线输送线", "AGV停靠站" }, Types(list));
            Click(page, "Toggles/DeviceList");                                                         // it slides away
            EngineHost.Run(40);
            Assert.True(((RectTransform)list.transform).anchoredPosition.x < 0, "the device list stayed");
            Click(page, "Toggles/DeviceTags");                                                         // the tags, shown at load, hidden
            Assert.Empty(Object.FindObjectsOfType<Devtips>());

            var title = Object.FindObjectOfType<TitlePanel>();                                         // the title bar's pages, one at a time
            Assert.Equal("一号库管理系统", title.transform.Find("projectName").GetComponent<TMP_Text>().text);
            Assert.Equal("admin", title.transform.Find("TextMeshProUGUI").GetComponent<TMP_Text>().text);
            title.transform.Find("devTog").GetComponent<Toggle>().isOn = true;
            Assert.True(Object.FindObjectOfType<DevPanel>() != null && Object.FindObjectOfType<MainPanel>() == null);
            EngineHost.Step();
            list = Object.FindObjectOfType<DevPanel>().GetComponentInChildren<DeviceListVision2>();    // its list: the types, the first opened on its devices
            Assert.Equal(new[] { "直线输送线", "AGV停靠站" }, Types(list));
            Assert.Equal(2, list.scroller.GetComponentsInChildren<CellChild>().Length);
            title.transform.Find("perTog").GetComponent<Toggle>().isOn = true;
            Assert.Equal("admin", Object.FindObjectOfType<PermissionPanel>().transform.Find("userName").GetComponent<TMP_Text>().text);
            Click(title, "devTog");                                                                    // the device page again
            Assert.True(Object.FindObjectOfType<DevPanel>() != null, "the device page did not open again");
            NoExceptions();

            title.transform.Find("Close").GetComponent<Button>().onClick.Invoke();                    // back to the menu's projects
            EngineHost.Run(2);
            Assert.True(Find("ProjectManagementInterface").gameObject.activeSelf);
            NoExceptions();
        }

        /// <summary>A click on the page's toggle at the path.</summary>
        static void Click(Component page, string path)
        {
            var toggle = page.transform.Find(path).GetComponent<Toggle>();
            toggle.isOn = !toggle.isOn;
        }

        static string[] Types(DeviceListVision2 list) => list.scroller.GetComponentsInChildren<EnhancedScrollerDemos.ExpandingCells.DeviceCellView>()
            .Select(cell => cell.transform.Find("headerText").GetComponent<TMP_Text>().text).ToArray();
    }
}
