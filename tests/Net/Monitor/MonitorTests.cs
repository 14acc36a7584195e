using System.Linq;
using PreviewMode.Model;
using SyvoZo;
using Tests.Framework;
using Tests.Legacy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Net
{
    /// <summary>Job 3: the preview's devices mapped by id; a state change switches their layers, tags and lists follow.</summary>
    public class MonitorTests
    {
        [Fact]
        public void DevicesAreMappedByIdAndAnAlarmShowsAndClears()
        {
            LegacyScene.Fresh();
            LegacyScene.Conveyor("辊道机");
            LegacyScene.Host().tag = "MainCamera";
            new GameObject("InputMgr").AddComponent<InputMgr>();
            var gizmos = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
            var equipments = new GameObject("EquipmentManager").AddComponent<EquipmentManager>();
            var models = new GameObject("ModelManager").AddComponent<ModelManager>();
            equipments.OnInitialized(gizmos);
            models.OnInitialized(gizmos);
            var tag = Prefabs.Make<Devtips>("DevTag");
            var modeObject = new GameObject("GameMode");
            modeObject.SetActive(false);
            var mode = modeObject.AddComponent<GameMode>();
            mode.Set("_EquipmentManager", equipments);
            mode.Set("_ModelManager", models);
            mode.Set("devTag", tag.gameObject);
            modeObject.SetActive(true);
            EngineHost.Step();
            for (int i = 0; i < 3; i++) equipments.Call_CreateTheModel("辊道机");

            mode.FixedMap();
            mode.FixedTag();
            Assert.Equal(new[] { "辊道机001", "辊道机002", "辊道机003" }, mode.mDeviceMap.Keys);
            Assert.Equal(new[] { "辊道机" }, mode.devType);
            var device = mode.GetDevice("辊道机002");
            Assert.Equal("辊道机002", device.mBaseModel.selfObj.name);
            var badge = device.DevTag.Get<Image>("image");

            // an alarm: the tag turns red, the model and its parts go to layer 11; chosen, 9; deselected, back to 11
            device.state.Value = DevStatus.报警;
            Assert.Same(device.DevTag.Get<Sprite>("redSpt"), badge.sprite);
            device.Error();
            Assert.All(device.mBaseModel.selfObj.GetComponentsInChildren<Transform>(), t => Assert.Equal(11, t.gameObject.layer));
            mode.OnChoseEquip("辊道机002");
            Assert.Equal(9, device.mBaseModel.selfObj.layer);
            mode.NoChoseEquip("辊道机002");
            Assert.Equal(11, device.mBaseModel.selfObj.layer);

            // the lists follow: the error list names each device, a device's row shows its state as it changes
            var errors = Views.Make<ErrorListView>("ErrorList");
            errors.Set("prefab", Prefabs.Make<ErrorCell>("ErrorCell").gameObject);
            errors.Set("content", Views.Child<RectTransform>(errors, "Content"));
            errors.SetData(mode.mDeviceMap.Values.ToList());
            Assert.Equal(new[] { "辊道机001", "辊道机002", "辊道机003" },
                errors.GetComponentsInChildren<ErrorCell>().Select(c => c.Get<TMPro.TextMeshProUGUI>("Name").text));
            var row = Views.Make<CellChild>("DeviceRow");
            string clicked = null;
            row.SetData(uid => clicked = uid, "辊道机002", 0);
            Assert.Equal("报警", row.Get<TMPro.TextMeshProUGUI>("mStateName").text);
            row.Get<Button>("button").onClick.Invoke();
            Assert.Equal("辊道机002", clicked);

            // the alarm cleared: layer 8, the tag green again
            device.QuitError();
            device.state.Value = DevStatus.Normal;
            Assert.All(device.mBaseModel.selfObj.GetComponentsInChildren<Transform>(), t => Assert.Equal(8, t.gameObject.layer));
            Assert.Same(device.DevTag.Get<Sprite>("greenSpt"), badge.sprite);
            Assert.Equal("Normal", row.Get<TMPro.TextMeshProUGUI>("mStateName").text);

            // the simulated alarms run on the ten-second tick until removed
            var alarm = new AnalogAlarm();
            mode.TenSecond += alarm.Analog;
            alarm.RemoveEvent();
            mode.StartTick();
            EngineHost.Run(5);
            Assert.DoesNotContain(mode.mDeviceMap.Values, d => d.state.Value == DevStatus.报警);
            Assert.Empty(LegacyScene.Errors);
        }
    }
}
