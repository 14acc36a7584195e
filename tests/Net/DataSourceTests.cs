using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using StandIns;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Net
{
    /// <summary>
    /// The data source panel as its user opens it: the editor's PLC toggle, over a command server on this machine (its
    /// host mapped there); presses, typed text, dropdown choices and clicks from there.
    /// </summary>
    static class DataPanel
    {
        public const string Sources = "_SwitchDataSourcePanelControl/_DataSourceObj/DataSourceView/";
        public const string Plcs = "_SwitchDataSourcePanelControl/_DataSourceObj/PLCPathView/";
        public const string Blocks = "_SwitchDataSourcePanelControl/_DataSourceObj/PLCDataView/";
        public const string Points = "_SwitchDataSourcePanelControl/_DataSourceObj/CollectView/";
        public const string Models = Points + "mask/_plcAttributeModelView/";

        /// <summary>A command server (with its catalogue of controller brands and CPUs), the editor open on a new scene, the
        /// panel opened by its toggle.</summary>
        public static CommandServer Open()
        {
            var server = new CommandServer();
            EngineHost.HostMap[global::Start.EditorPages.CommandHost] = server.Address;
            Player.OpenEditor();
            Player.Find<Toggle>("TitleBar/Modes/PlcTog").isOn = true;
            Assert.True(Player.Top is DataSourcePanel);
            EngineHost.Step();                                           // the panel is up from the next frame
            return server;
        }

        /// <summary>Runs frames until the task is done; its result.</summary>
        public static T Done<T>(System.Threading.Tasks.Task<T> task)
        {
            Assert.True(EngineHost.RunUntil(() => task.IsCompleted));
            return task.Result;
        }

        /// <summary>The server's records of a list command, filtered as the views filter them.</summary>
        public static List<T> Listed<T>(string command, string key, string value, string op = "=") where T : class =>
            Done(SyvoZo.NetMgr.WebApi.GetTheListDataFromWeb<T>(key, value, op, "SystemProject", command));

        /// <summary>A click on a custom toggle (its pointer trigger).</summary>
        public static void Click(string path) => Player.Find<EventTrigger>(path).OnPointerClick(new PointerEventData(EventSystem.current));

        /// <summary>A new player holds none of the last panel's views: their static events start empty, as in a new process.</summary>
        [ModuleInitializer]
        internal static void Hook() => EngineHost.Resetting += () =>
        {
            foreach (var view in new[] { typeof(DataSourceView), typeof(PLCPathView), typeof(PLCDataView), typeof(CollectView), typeof(PLCAttributeModelView) })
                foreach (var field in view.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
        };
    }

    /// <summary>Job 1: data sources, their PLCs, blocks and points added, changed, deleted and paged from the data source panel.</summary>
    public class DataSourceTests
    {
        [Fact]
        public void ThePanelKeepsItsRecordsOnTheCommandServerPagesThePointsAndClosesAgain()
        {
            using var server = DataPanel.Open();
            var logs = new List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += onLog;

            // a data source: the form, its save, the server's record shown as the chosen one
            Player.Press(DataPanel.Sources + "AddBtn");
            Player.Type(DataPanel.Sources + "editorObj/dataName", "Line 1");
            Player.Type(DataPanel.Sources + "editorObj/Explain", "conveyor PLCs");
            Player.Press(DataPanel.Sources + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_DataSource>("GetSysDsListAsync", "DsName", "Line 1").Count == 1));
            Assert.True(EngineHost.RunUntil(() => Player.Find<TextMeshProUGUI>(DataPanel.Sources + "showObj/dataName").text == "Line 1"));

            // a PLC of that source, its brand and CPU chosen from the server's catalogue (the first brand's CPUs listed first)
            Player.Press(DataPanel.Plcs + "_addNewPlcPathObj");
            var brands = Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/plcType");
            var cpus = Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/cpuType");
            Assert.True(EngineHost.RunUntil(() => cpus.options.Count == 5));
            Assert.Equal(new[] { "S7", "MC", "FINS", "Modbus TCP" }, brands.options.Select(o => o.text));
            brands.value = 1;
            Assert.True(EngineHost.RunUntil(() => cpus.options.Count == 3));
            cpus.value = 2;
            foreach (var (part, text) in new[] { ("one", "192"), ("two", "168"), ("three", "0"), ("four", "10"), ("five", "1") })
                Player.Type(DataPanel.Plcs + "editorObj/iPInput/" + part, text);
            Player.Type(DataPanel.Plcs + "editorObj/port", "102");
            Player.Type(DataPanel.Plcs + "editorObj/explain", "PLC A");
            Player.Type(DataPanel.Plcs + "editorObj/AcquisitionInterval", "5");
            var mode = Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/AcquisitionMode");
            var unit = Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/AcquisitionUnit");
            mode.value = 1;                                                                         // 周期性获取, every 5 s
            unit.value = 2;
            Player.Press(DataPanel.Plcs + "editorObj/SaveBtn");
            var source = DataPanel.Listed<Sys_DataSource>("GetSysDsListAsync", "DsName", "Line 1").Single().DsID;
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcPath>("GetSysPlcListAsync", "DsID", source).Count == 1));
            var plc = DataPanel.Listed<Sys_PlcPath>("GetSysPlcListAsync", "DsID", source).Single();
            Assert.Equal(("MC", "iQ-R", "192.168.0.10,1", 102, 1, "2"), (plc.PLCBrandID, plc.CpuTypeID, plc.PLCIP, plc.PLCPort, plc.CollectType, plc.CollectIntvUnit));
            Assert.Equal(("周期性获取", "5s"), Collected());

            // its description changed from its pane's edit button, the form last left on the first brand, mode and unit (a new
            // PLC begun and cancelled): the server's record keeps its brand, CPU, mode and unit
            Player.Press(DataPanel.Plcs + "_addNewPlcPathObj");
            Player.Press(DataPanel.Plcs + "editorObj/CancelBtn");
            DataPanel.Click(DataPanel.Plcs + "Content/PLCPathViewRow");
            Player.Press(DataPanel.Plcs + "showObj/EditBtn");
            Assert.Equal((1, 2), (mode.value, unit.value));
            mode.value = 0;                                                     // changed and a part of its IP emptied: the save refused,
            Player.Type(DataPanel.Plcs + "editorObj/iPInput/one", "");          // its tip's cancel puts the PLC back in the form
            Player.Press(DataPanel.Plcs + "editorObj/SaveBtn");
            MsgBoxWindow.Instance.Get<Button>("cancelBtn").onClick.Invoke();
            Player.Type(DataPanel.Plcs + "editorObj/explain", "PLC B");
            Player.Press(DataPanel.Plcs + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcPath>("GetSysPlcListAsync", "DsID", source).Single().Remark == "PLC B"));
            plc = DataPanel.Listed<Sys_PlcPath>("GetSysPlcListAsync", "DsID", source).Single();
            Assert.Equal(("MC", "iQ-R", 1, "2"), (plc.PLCBrandID, plc.CpuTypeID, plc.CollectType, plc.CollectIntvUnit));
            Assert.Equal(("周期性获取", "5s"), Collected());

            // a block of that PLC, of type M; two attribute models one after the other (each a type, three attributes added and one removed), both listed;
            // then 14 points of the block, each of the first type and attribute chosen from the form's dropdowns: 12 to a page
            Player.Press(DataPanel.Blocks + "_addNewPlcDataObj");
            foreach (var (field, text) in new[] { ("Code", "1"), ("Start", "0"), ("End", "100"), ("DeviceDescription", "DB1") })
                Player.Type(DataPanel.Blocks + "editorObj/" + field, text);
            Player.Find<TMP_Dropdown>(DataPanel.Blocks + "editorObj/DataType").value = 1;
            Player.Press(DataPanel.Blocks + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcData>("GetSysPlcBlockListAsync", "PLCID", plc.PLCID).Count == 1));
            var block = DataPanel.Listed<Sys_PlcData>("GetSysPlcBlockListAsync", "PLCID", plc.PLCID).Single().BlockID;
            Assert.Equal("M", DataPanel.Listed<Sys_PlcData>("GetSysPlcBlockListAsync", "PLCID", plc.PLCID).Single().BlockType);

            // the block edited to DB from its pane's edit button, the form last left on DB (a new block begun and cancelled):
            // the server's record is DB; then edited to M, its save refused (its number emptied) and the block put back in
            // the form by the tip's cancel, M chosen again: the record is M
            var blockType = Player.Find<TMP_Dropdown>(DataPanel.Blocks + "editorObj/DataType");
            Player.Press(DataPanel.Blocks + "_addNewPlcDataObj");
            Player.Press(DataPanel.Blocks + "editorObj/CancelBtn");
            DataPanel.Click(DataPanel.Blocks + "Content/PLCDataViewRow");
            Player.Press(DataPanel.Blocks + "showObj/EditBtn");
            Assert.Equal("M", blockType.captionText.text);
            blockType.value = 0;
            Player.Press(DataPanel.Blocks + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcData>("GetSysPlcBlockListAsync", "PLCID", plc.PLCID).Single().BlockType == "DB"));
            Player.Press(DataPanel.Blocks + "showObj/EditBtn");
            blockType.value = 1;
            Player.Type(DataPanel.Blocks + "editorObj/Code", "");
            Player.Press(DataPanel.Blocks + "editorObj/SaveBtn");
            MsgBoxWindow.Instance.Get<Button>("cancelBtn").onClick.Invoke();
            Assert.Equal(("DB", "1"), (blockType.captionText.text, Player.Find<TMP_InputField>(DataPanel.Blocks + "editorObj/Code").text));
            blockType.value = 1;
            Player.Press(DataPanel.Blocks + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcData>("GetSysPlcBlockListAsync", "PLCID", plc.PLCID).Single().BlockType == "M"));
            Player.Press(DataPanel.Points + "_toolBtnRoot/ModelBtn");
            foreach (var (type, names) in new[] { ("辊道机", new[] { "速度", "位置" }), ("链式机", new[] { "温度", "电流" }) })
            {
                Player.Press(DataPanel.Models + "_addNewPlcModeObj");
                var types = Player.Find<TMP_Dropdown>(DataPanel.Models + "editorObj/_equipmentType");
                types.value = types.options.FindIndex(o => o.text == type);
                for (int i = 0; i < 3; i++)
                    Player.Press(DataPanel.Models + "editorObj/AddBtn");
                Player.Press("_RemoveBtn", Player.Find<Transform>(DataPanel.Models + "editorObj/Attributes").GetComponentInChildren<PLCAttributeItemChild>());
                foreach (var (attribute, name) in Player.Find<Transform>(DataPanel.Models + "editorObj/Attributes").GetComponentsInChildren<PLCAttributeItemChild>().Zip(names))
                    Player.Type("_InputField", name, attribute);
                Player.Press(DataPanel.Models + "editorObj/SaveBtn");
                Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcAttribute>("GetSysPlcAttributeListAsync", "SysDeviceTypeID", type).Select(a => a.PLCAttrName).SequenceEqual(names)));
            }
            Assert.Equal(new[] { "辊道机", "链式机" }, Player.Find<Transform>(DataPanel.Models + "Content").GetComponentsInChildren<Toggle_Custom>().Select(row => row._text.text));
            var attributes = DataPanel.Listed<Sys_PlcAttribute>("GetSysPlcAttributeListAsync", "SysDeviceTypeID", "辊道机").ToDictionary(a => a.PLCAttrName, a => a.PLCAttrID);
            Player.Press(DataPanel.Models + "CloseBtn");
            var rows = Player.Find<Transform>(DataPanel.Points + "Rows");
            for (int i = 0; i < 14; i++)
            {
                Assert.True(EngineHost.RunUntil(() => Player.Find<Transform>(DataPanel.Points + "_toolBtnRoot").gameObject.activeInHierarchy));
                Player.Press(DataPanel.Points + "_toolBtnRoot/AddBtn");
                foreach (var (field, text) in new[] { ("deviceID", "D1"), ("attributeNumber", "P" + i), ("dataPath", i.ToString()), ("readQuantity", "2") })
                    Player.Type(DataPanel.Points + "mask/createCollection/" + field, text);
                Player.Find<TMP_Dropdown>(DataPanel.Points + "mask/createCollection/deviceType").value = 1;
                Player.Find<TMP_Dropdown>(DataPanel.Points + "mask/createCollection/attributeName").value = 1;
                Player.Press(DataPanel.Points + "mask/createCollection/SaveBtn");
                int n = i + 1;
                Assert.True(EngineHost.RunUntil(() => !Player.Find<Transform>(DataPanel.Points + "mask").gameObject.activeSelf && rows.GetComponentsInChildren<CollectChild>().Length == Math.Min(n, 12)));
            }
            Player.Press(DataPanel.Points + "uI_PageControl/NextBtn");
            Assert.Equal(2, rows.GetComponentsInChildren<CollectChild>().Length);

            // a point deleted from its row (P12, the second page's first): the one after it renumbered, the page redrawn
            Player.Press(DataPanel.Points + "Rows/Point0/Delete");
            Assert.True(EngineHost.RunUntil(() => rows.GetComponentsInChildren<CollectChild>().Length == 1));
            Assert.Equal(new[] { "12", "辊道机", "速度", "P13" }, new[] { "number", "sheBeiLeiXin", "shuXinName", "ShuXinCode" }.Select(label => Player.Find<TextMeshProUGUI>(DataPanel.Points + "Rows/Point0/" + label).text));
            Assert.Equal(13, DataPanel.Listed<Sys_PlcPoint>("GetSysPlcPointListAsync", "BlockID", block).Count);

            // P13 edited from its row to the type's second attribute: each point on the server carries its attribute's ID
            Player.Press(DataPanel.Points + "Rows/Point0/Editor");
            Player.Find<TMP_Dropdown>(DataPanel.Points + "mask/createCollection/attributeName").value = 2;
            Player.Press(DataPanel.Points + "mask/createCollection/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_PlcPoint>("GetSysPlcPointListAsync", "BlockID", block).Single(p => p.PointCode == "P13").PLCAttrID == attributes["位置"]));
            Assert.All(DataPanel.Listed<Sys_PlcPoint>("GetSysPlcPointListAsync", "BlockID", block).Where(p => p.PointCode != "P13"), p => Assert.Equal(attributes["速度"], p.PLCAttrID));

            // the source renamed through its pane's edit button
            DataPanel.Click(DataPanel.Sources + "Content/DataSourceViewRow");
            Player.Press(DataPanel.Sources + "showObj/EditBtn");
            Player.Type(DataPanel.Sources + "editorObj/dataName", "Line 2");
            Player.Press(DataPanel.Sources + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_DataSource>("GetSysDsListAsync", "DsName", "Line 2").Count == 1));

            // with the server gone, an add fails and says so; the panel closes with the editor's toggle
            server.Dispose();
            Player.Press(DataPanel.Sources + "AddBtn");
            Player.Type(DataPanel.Sources + "editorObj/dataName", "Line 3");
            Player.Type(DataPanel.Sources + "editorObj/Explain", "-");
            Player.Press(DataPanel.Sources + "editorObj/SaveBtn");
            string failed = UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20034).Content;
            Assert.True(EngineHost.RunUntil(() => logs.Any(l => l.Contains(failed))));
            Application.logMessageReceived -= onLog;
            Player.Press(DataPanel.Sources + "editorObj/CancelBtn");
            Player.UI.GetPanel<UIModelInterfacePanel>().transform.Find("TitleBar/Modes/EditorTog").GetComponent<Toggle>().isOn = true;
            Assert.True(Player.Top is UIModelInterfacePanel);
        }

        [Fact]
        public void ABrandPickedAgainBeforeAnotherBrandsCpusAreInKeepsItsOwnCpus()
        {
            using var server = DataPanel.Open();
            Source("Line 1");
            Player.Press(DataPanel.Plcs + "_addNewPlcPathObj");
            var brands = Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/plcType");
            var cpus = Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/cpuType");
            Assert.True(EngineHost.RunUntil(() => cpus.options.Count == 5));
            var s7 = cpus.options.Select(o => o.text).ToArray();
            brands.value = 1;                                                   // MC picked, and S7 picked again before MC's CPUs are in:
            brands.value = 0;                                                   // MC's, when they come, are not shown under S7
            Assert.False(EngineHost.RunUntil(() => cpus.options.Count != 5, 100));
            brands.value = 1;
            Assert.True(EngineHost.RunUntil(() => cpus.options.Count == 3));
            brands.value = 0;                                                   // nor kept as S7's
            Assert.Equal(s7, cpus.options.Select(o => o.text));
        }

        [Fact]
        public void ANewPlcsUntouchedDescriptionIsRefusedAgainAfterTheTipPutsTheFormBack()
        {
            using var server = DataPanel.Open();
            var source = Source("Line 1");
            Player.Press(DataPanel.Plcs + "_addNewPlcPathObj");
            Assert.True(EngineHost.RunUntil(() => Player.Find<TMP_Dropdown>(DataPanel.Plcs + "editorObj/cpuType").options.Count == 5));
            var box = MsgBoxWindow.Instance.GetComponent<CanvasGroup>();
            void Fill()                                                         // all but the description, left as the form shows it
            {
                foreach (var (part, text) in new[] { ("one", "192"), ("two", "168"), ("three", "0"), ("four", "10"), ("five", "1") })
                    Player.Type(DataPanel.Plcs + "editorObj/iPInput/" + part, text);
                Player.Type(DataPanel.Plcs + "editorObj/port", "102");
                Player.Type(DataPanel.Plcs + "editorObj/AcquisitionInterval", "5");
            }
            Fill();
            Player.Press(DataPanel.Plcs + "editorObj/SaveBtn");
            Assert.Equal(1f, box.alpha);                                        // refused; its tip's cancel puts back a new form
            MsgBoxWindow.Instance.Get<Button>("cancelBtn").onClick.Invoke();
            Fill();
            Player.Press(DataPanel.Plcs + "editorObj/SaveBtn");
            Assert.Equal(1f, box.alpha);                                        // refused again: nothing reaches the server
            EngineHost.Run(10);
            Assert.Empty(DataPanel.Listed<Sys_PlcPath>("GetSysPlcListAsync", "DsID", source));
        }

        /// <summary>A data source added from the panel's add button; its ID on the server.</summary>
        static string Source(string name)
        {
            Player.Press(DataPanel.Sources + "AddBtn");
            Player.Type(DataPanel.Sources + "editorObj/dataName", name);
            Player.Type(DataPanel.Sources + "editorObj/Explain", "-");
            Player.Press(DataPanel.Sources + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => DataPanel.Listed<Sys_DataSource>("GetSysDsListAsync", "DsName", name).Count == 1));
            Assert.True(EngineHost.RunUntil(() => Player.Find<TextMeshProUGUI>(DataPanel.Sources + "showObj/dataName").text == name));
            return DataPanel.Listed<Sys_DataSource>("GetSysDsListAsync", "DsName", name).Single().DsID;
        }

        /// <summary>The chosen PLC's mode and interval as its pane shows them.</summary>
        static (string, string) Collected() =>
            (Player.Find<TextMeshProUGUI>(DataPanel.Plcs + "showObj/AcquisitionMode").text, Player.Find<TextMeshProUGUI>(DataPanel.Plcs + "showObj/AcquisitionInterval").text);
    }
}
