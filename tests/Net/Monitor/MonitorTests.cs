using System.Linq;
using EnhancedScrollerDemos.ExpandingCells;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Net
{
    /// <summary>Job 3: the preview's monitoring, as its user sees it: the fault and device lists, a device's tag and
    /// pop-up following its state, an alarming device picked and its pop-up closed.</summary>
    public class MonitorTests
    {
        static string Text(Transform under, string path) => under.Find(path).GetComponent<TMP_Text>().text;

        [Fact]
        public void TheListsNameEachDeviceAndARowFollowsItsStateAndPicksIt()
        {
            var mode = Preview();
            var page = Object.FindObjectOfType<MainPanel>().transform;
            page.Find("Toggles/ErrorList").GetComponent<Toggle>().isOn = true;                   // the fault list: each device, numbered from 00
            var cells = page.Find("ErrorListView/Content").GetComponentsInChildren<ErrorCell>();
            Assert.Equal(new[] { ("00", "堆垛机货架001"), ("01", "堆垛机货架002") }, cells.Select(c => (Text(c.transform, "Index"), Text(c.transform, "Name"))));

            page.Find("Toggles/DeviceList").GetComponent<Toggle>().isOn = true;                  // the device list: its type's row opened on its devices
            EngineHost.Step();
            var type = page.Find("DeviceListVision2").GetComponentInChildren<DeviceCellView>();
            type.transform.Find("headerToggle").GetComponent<Toggle>().isOn = true;
            EngineHost.Step();
            var rows = type.transform.Find("Rows").GetComponentsInChildren<CellChild>();
            Assert.Equal(new[] { ("堆垛机货架001", "运行"), ("堆垛机货架002", "运行") }, rows.Select(r => (Text(r.transform, "devNameText"), Text(r.transform, "mStateName"))));

            mode.GetDevice("堆垛机货架002").state.Value = DevStatus.报警;                       // an alarm as the monitoring data gives it
            Assert.Equal("报警", Text(rows[1].transform, "mStateName"));
            Assert.Equal("redSprite", rows[1].transform.Find("stateImg").GetComponent<Image>().sprite.name);
            rows[1].transform.Find("button").GetComponent<Button>().onClick.Invoke();              // its row picks it: the pop-up, the camera flies there
            Assert.Equal(("堆垛机货架002", "报警"), (Text(page, "dePopWindow/mDevName"), Text(page, "dePopWindow/mStateName")));
            EngineHost.Run(40);
            Assert.Equal(8, Vector3.Distance(Camera.main.transform.position, mode.GetDevice("堆垛机货架002").mBaseModel.selfObj.transform.position), 1);
            NoExceptions();
        }

        [Fact]
        public void ATagFollowsItsDevicesStateAndAnAlarmingDevicePickedKeepsItsAlarmLookUntilItsPopUpCloses()
        {
            var mode = Preview();
            var page = Object.FindObjectOfType<MainPanel>().transform;
            var device = mode.GetDevice("堆垛机货架001");
            var model = device.mBaseModel.selfObj;
            var tag = Object.FindObjectsOfType<Devtips>().Single(t => Text(t.transform, "text") == "堆垛机货架001");   // a tag over each device
            Assert.Equal(model.transform.position + Vector3.up, tag.transform.position);
            var tags = page.Find("Toggles/DeviceTags").GetComponent<Toggle>();
            tags.isOn = true;
            tags.isOn = false;
            Assert.False(tag.gameObject.activeSelf);
            tags.isOn = true;
            Assert.True(tag.gameObject.activeSelf);

            var badge = tag.transform.Find("image").GetComponent<Image>();
            device.state.Value = DevStatus.Normal;                                                // the monitoring data: normal, then an alarm
            Assert.Equal("greenSpt", badge.sprite.name);
            device.state.Value = DevStatus.报警;
            Assert.Equal("redSpt", badge.sprite.name);

            Pick(mode, "堆垛机货架001");                                                          // picked: the chosen layer
            Assert.All(model.GetComponentsInChildren<Transform>(), t => Assert.Equal(9, t.gameObject.layer));
            Input.mousePosition = new Vector3(1, 1, 0);                                          // a click on nothing lets it go: the alarm's layer
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            EngineHost.Run(2);
            Assert.All(model.GetComponentsInChildren<Transform>(), t => Assert.Equal(11, t.gameObject.layer));
            page.Find("dePopWindow/Close").GetComponent<Button>().onClick.Invoke();              // its pop-up closed: the plain layer
            Assert.All(model.GetComponentsInChildren<Transform>(), t => Assert.Equal(8, t.gameObject.layer));
            NoExceptions();
        }
    }
}
