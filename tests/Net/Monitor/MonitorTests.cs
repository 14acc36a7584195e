using System.Linq;
using PreviewMode.Model;
using UnityEngine;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Net
{
    /// <summary>Job 3: the preview's devices mapped by id; a state change switches their layers; the simulated alarms' tick.</summary>
    public class MonitorTests
    {
        [Fact]
        public void DevicesAreMappedByIdAndAnAlarmSwitchesTheirLayersAndClears()
        {
            var mode = Preview();
            Assert.Equal(new[] { "堆垛机货架001", "堆垛机货架002" }, mode.mDeviceMap.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "堆垛机货架" }, mode.devType);
            var device = mode.GetDevice("堆垛机货架002");
            var parts = device.mBaseModel.selfObj.GetComponentsInChildren<Transform>();

            // an alarm as the monitoring data gives it: the model and its parts go to layer 11; chosen, 9; deselected, back to 11
            device.state.Value = DevStatus.报警;
            device.Error();
            Assert.All(parts, t => Assert.Equal(11, t.gameObject.layer));
            mode.OnChoseEquip("堆垛机货架002");
            Assert.Equal(9, device.mBaseModel.selfObj.layer);
            mode.NoChoseEquip("堆垛机货架002");
            Assert.Equal(11, device.mBaseModel.selfObj.layer);

            // the alarm cleared: layer 8
            device.QuitError();
            device.state.Value = DevStatus.Normal;
            Assert.All(parts, t => Assert.Equal(8, t.gameObject.layer));

            // the simulated alarms run on the ten-second tick until removed
            var alarm = new AnalogAlarm();
            mode.TenSecond += alarm.Analog;
            alarm.RemoveEvent();
            mode.StartTick();
            EngineHost.Run(5);
            Assert.DoesNotContain(mode.mDeviceMap.Values, d => d.state.Value == DevStatus.报警);
            NoExceptions();
        }
    }
}
