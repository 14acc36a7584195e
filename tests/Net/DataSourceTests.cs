using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StandIns;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Net
{
    /// <summary>Job 1: data sources, PLCs, blocks and points added, changed, deleted and listed through NetMgr.WebApi.</summary>
    public class DataSourceTests
    {
        [Fact]
        public void TheViewsKeepTheirRecordsOnTheCommandServerAndPageThePoints()
        {
            using var server = new CommandServer();
            using var scene = NetScene.Make();
            NetMgr.BindWebApiNetConfig(server.Url);
            Singleton<PoolsManager>.Instance.Initlaztion();
            var api = NetMgr.WebApi;
            // the server's tables of controller brands and CPUs
            Assert.True(NetScene.Done(api.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcBrandAsync", "{'PLCBrandID':'','ProtocolName':'S7'}")));
            Assert.True(NetScene.Done(api.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcBrandAsync", "{'PLCBrandID':'','ProtocolName':'Modbus'}")));
            Assert.True(NetScene.Done(api.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcCpuAsync", "{'CpuTypeID':'','PLCBrandID':'1','CpuName':'S7-1200'}")));
            var logs = new List<string>();
            Application.LogCallback onLog = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += onLog;

            var tabs = Views.Tabs(new GameObject("Tabs").AddComponent<BackGroundColorChange>());
            var sources = Views.Make<DataSourceView>("DataSourceView");
            var plcs = Views.Make<PLCPathView>("PLCPathView");
            var blocks = Views.Make<PLCDataView>("PLCDataView");
            var points = Views.Make<CollectView>("CollectView");
            foreach (var view in new Component[] { sources, plcs, blocks, points }) view.Set("_bgColorChange", tabs);
            sources.Set("dataSourcePerfab", Views.Row<DataSourceChild>("DataSourceRow"));
            plcs.Set("dataSourcePerfab", Views.Row<PLCPathChild>("PLCRow"));
            blocks.Set("dataSourcePerfab", Views.Row<PLCDataChild>("BlockRow"));
            // the point editor lists the same attribute models as the page
            var pointForm = points.Get<CreateCollection>("createCollection");
            Object.DestroyImmediate(pointForm._PlcAttributeModelView.gameObject);
            pointForm._PlcAttributeModelView = points.Get<PLCAttributeModelView>("_plcAttributeModelView");
            var pointRows = Enumerable.Range(0, 12).Select(i => Views.Make<CollectChild>("PointRow")).ToList();
            points.Set("m_CollectItems", pointRows);
            EngineHost.Step();

            // a data source: the editor's form, the view's add, the server's id, its row selected and shown
            sources.OpenNew();
            var dsEditor = sources.Get<DataSourceEditor>("editorObj");
            dsEditor.Get<TMP_InputField>("dataName").text = "Line 1";
            dsEditor.Get<TMP_InputField>("Explain").text = "conveyor PLCs";
            dsEditor.Save();
            Assert.True(EngineHost.RunUntil(() => sources.currentDataSources?.Count == 1 && sources.currentDataSource?.DataSourceID != null));
            Assert.Equal("Line 1", sources.Get<DataSourceShow>("showObj").Get<TextMeshProUGUI>("dataName").text);
            var listed = NetScene.Done(api.GetTheListDataFromWeb<Sys_DataSource>("DsName", "Line", "CONTAINS", "SystemProject", "GetSysDsListAsync"));
            Assert.Equal((sources.currentDataSource.DataSourceID, 1), (listed.Single().DsID, listed.Single().IsUse));

            // a PLC of that source: brands and CPUs come from the server's lists
            plcs.OpenNew();
            var plcEditor = plcs.Get<PLCPathEditor>("editorObj");
            var brands = plcEditor.Get<TMP_Dropdown>("plcType");
            var cpus = plcEditor.Get<TMP_Dropdown>("cpuType");
            Assert.True(EngineHost.RunUntil(() => brands.options.Count == 2 && cpus.options.Count == 1));
            Assert.Equal(new[] { "S7", "Modbus" }, brands.options.Select(o => o.text));
            Assert.Equal("S7-1200", cpus.options[0].text);
            brands.value = 1;                                     // Modbus: its CPUs come from the server, none
            Assert.True(EngineHost.RunUntil(() => cpus.options.Count == 0));
            brands.value = 0;                                     // S7 again: its CPUs from the editor's cache
            Assert.Equal(("S7", "S7-1200"), (brands.captionText.text, cpus.captionText.text));
            var ip = plcEditor.Get<IPInput>("iPInput");
            (ip.one.text, ip.two.text, ip.three.text, ip.four.text, ip.five.text) = ("192", "168", "0", "10", "1");
            plcEditor.Get<TMP_InputField>("port").text = "102";
            plcEditor.Get<TMP_InputField>("explain").text = "PLC A";
            plcEditor.Get<TMP_InputField>("AcquisitionInterval").text = "5";
            plcEditor.Save();
            Assert.True(EngineHost.RunUntil(() => sources.currentDataSource.values.Count == 1 && plcs.currentPlcPath?.PLCID != null));
            var plc = NetScene.Done(api.GetTheListDataFromWeb<Sys_PlcPath>("DsID", sources.currentDataSource.DataSourceID, "=", "SystemProject", "GetSysPlcListAsync")).Single();
            Assert.Equal(("S7", "S7-1200", "192.168.0.10,1", 102), (plc.PLCBrandID, plc.CpuTypeID, plc.PLCIP, plc.PLCPort));

            // a block of that PLC, then 14 points of the block: 12 to a page
            blocks.OpenNew();
            var blockEditor = blocks.Get<PLCEditor>("editorObj");
            (blockEditor.Get<TMP_InputField>("Code").text, blockEditor.Get<TMP_InputField>("Start").text) = ("1", "0");
            (blockEditor.Get<TMP_InputField>("End").text, blockEditor.Get<TMP_InputField>("DeviceDescription").text) = ("100", "DB1");
            blockEditor.Save();
            Assert.True(EngineHost.RunUntil(() => blocks.currentPlcData?.BlockID != null && points.Get<PLCData>("_currPlcData") != null));
            for (int i = 0; i < 14; i++)
            {
                points.OpenNew();
                pointForm.Get<TMP_InputField>("deviceID").text = "D1";
                pointForm.Get<TMP_InputField>("attributeNumber").text = "P" + i;
                pointForm.Get<TMP_InputField>("dataPath").text = i.ToString();
                pointForm.Get<TMP_InputField>("readQuantity").text = "2";
                pointForm.Save();
                int n = i + 1;
                Assert.True(EngineHost.RunUntil(() => blocks.currentPlcData.collectDatas.Count == n && blocks.currentPlcData.collectDatas[n - 1].PointID != null));
            }
            Assert.Equal(12, pointRows.Count(r => r.gameObject.activeSelf));
            points.Get<UIPageCtrl>("uI_PageControl").OnNextBtnClick();
            Assert.Equal(2, pointRows.Count(r => r.gameObject.activeSelf));
            var kept = NetScene.Done(api.GetTheListDataFromWeb<Sys_PlcPoint>("BlockID", blocks.currentPlcData.BlockID, "=", "SystemProject", "GetSysPlcPointListAsync", true));
            Assert.Equal(10, kept.Count);                         // the list command's page of 10
            Assert.Equal("P12", blocks.currentPlcData.collectDatas[12].AttributeCode);

            // an attribute model (equipment type + attribute names): one add per name, then an edit that drops one
            points.OpenThePlCAttributeModePage();
            var models = points.Get<PLCAttributeModelView>("_plcAttributeModelView");
            models.Set("_PLCEquipmentPerfab", Views.Row<PLCAttributeModelChild>("ModelRow"));
            models.OpenNew();
            var modelEditor = models.Get<PLCAttributeModelEditor>("editorObj");
            modelEditor.Get<TMP_Dropdown>("_equipmentType").captionText.text = "辊道机";
            modelEditor.Event_CreateNewAttribute();
            modelEditor.Event_CreateNewAttribute();
            var names = modelEditor.Get<List<PLCAttributeItemChild>>("_attributeItems");
            (names[0]._InputField.text, names[1]._InputField.text) = ("速度", "报警");
            modelEditor.Event_Canfire();
            Assert.True(EngineHost.RunUntil(() => models.currentPLCModeDataList.Count == 1));
            Assert.Equal(new[] { "速度", "报警" }, models.currentPLCModeDataList[0]._AttributeItems);
            List<Sys_PlcAttribute> Attributes() => NetScene.Done(api.GetTheListDataFromWeb<Sys_PlcAttribute>("SysDeviceTypeID", "辊道", "CONTAINS", "SystemProject", "GetSysPlcAttributeListAsync"));
            Assert.Equal(models.currentPLCModeDataList[0]._AttributeItemsID, Attributes().Select(a => a.PLCAttrID));
            models.OpenEditor();
            names[1]._RemoveBtn.onClick.Invoke();
            modelEditor.Get<TMP_Dropdown>("_equipmentType").captionText.text = "辊道机A";
            modelEditor.Event_Canfire();
            Assert.True(EngineHost.RunUntil(() => Attributes().Count == 1));
            Assert.Equal(("辊道机A", "速度"), (Attributes()[0].SysDeviceTypeID, Attributes()[0].PLCAttrName));
            models.RemoveData();
            Assert.True(EngineHost.RunUntil(() => Attributes().Count == 0));
            Assert.Empty(models.currentPLCModeDataList);

            // a point deleted: the rest renumbered, the second page redrawn; then the source renamed
            CollectView.DeleteDataEvent(blocks.currentPlcData.collectDatas[0]);
            Assert.True(EngineHost.RunUntil(() => blocks.currentPlcData.collectDatas.Count == 13));
            Assert.Equal("0", blocks.currentPlcData.collectDatas[0].serialNumber);
            Assert.Single(pointRows, r => r.gameObject.activeSelf);
            Assert.Equal(13, NetScene.Done(api.GetTheListDataFromWeb<Sys_PlcPoint>("BlockID", blocks.currentPlcData.BlockID, "=", "SystemProject", "GetSysPlcPointListAsync")).Count);
            sources.currentDataSource.DataName = "Line 2";
            DataSourceView.SaveDataSourceEvent(sources.currentDataSource);
            Assert.True(EngineHost.RunUntil(() => NetScene.Done(api.GetTheListDataFromWeb<Sys_DataSource>("DsName", "Line 2", "=", "SystemProject", "GetSysDsListAsync")).Count == 1));

            // with the server gone, an add fails and says so
            server.Dispose();
            sources.OpenNew();
            dsEditor.Get<TMP_InputField>("dataName").text = "Line 3";
            dsEditor.Get<TMP_InputField>("Explain").text = "-";
            dsEditor.Save();
            string failed = UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20034).Content;
            Assert.True(EngineHost.RunUntil(() => logs.Any(l => l.Contains(failed))));
            Assert.Single(sources.currentDataSources);
            Application.logMessageReceived -= onLog;
        }
    }
}
