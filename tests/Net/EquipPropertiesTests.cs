using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Net
{
    /// <summary>Job 2: attribute models named, edited and deleted; an equipment type gets a model's attributes, their decode
    /// tables and bit ranges, confirmed or cancelled.</summary>
    public class EquipPropertiesTests
    {
        const string Page = "_SwitchDataSourcePanelControl/_EquipPropsMgr/";

        [Fact]
        public void AnAttributeModelBecomesAnEquipmentTypesControllerTypeWithItsAttributesDecodedConfirmedOrCancelled()
        {
            using var server = DataPanel.Open();
            List<Sys_PlcAttribute> Attributes() => DataPanel.Listed<Sys_PlcAttribute>("GetSysPlcAttributeListAsync", "SysDeviceTypeID", "辊道", "CONTAINS");

            // an attribute model from the points' page: the type (first in its list) and two attribute names
            Player.Press(DataPanel.Points + "_toolBtnRoot/ModelBtn");
            Player.Press(DataPanel.Models + "_addNewPlcModeObj");
            Player.Press(DataPanel.Models + "editorObj/AddBtn");
            Player.Press(DataPanel.Models + "editorObj/AddBtn");
            var names = Player.Find<Transform>(DataPanel.Models + "editorObj/Attributes").GetComponentsInChildren<PLCAttributeItemChild>();
            Player.Type(DataPanel.Models + "editorObj/Attributes/" + names[0].name + "/_InputField", "速度");
            Player.Type("_InputField", "报警", names[1]);
            Player.Press(DataPanel.Models + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => Attributes().Count == 2));
            Assert.Equal(new[] { ("辊道机", "速度"), ("辊道机", "报警") }, Attributes().Select(a => (a.SysDeviceTypeID, a.PLCAttrName)));
            // edited: one name removed; then the page closed
            Player.Press(DataPanel.Models + "showObj/EditBtn");
            names[1]._RemoveBtn.onClick.Invoke();
            Player.Press(DataPanel.Models + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => Attributes().Count == 1));
            // deleted from its pane, then made again: listed again in the row the list kept
            Player.Press(DataPanel.Models + "showObj/DelBtn");
            Assert.True(EngineHost.RunUntil(() => Attributes().Count == 0));
            Player.Press(DataPanel.Models + "_addNewPlcModeObj");
            Player.Press(DataPanel.Models + "editorObj/AddBtn");
            Player.Type("_InputField", "速度", Player.Find<Transform>(DataPanel.Models + "editorObj/Attributes").GetComponentInChildren<PLCAttributeItemChild>());
            Player.Press(DataPanel.Models + "editorObj/SaveBtn");
            Assert.True(EngineHost.RunUntil(() => Player.Find<Transform>(DataPanel.Models + "Content").GetComponentsInChildren<Toggle_Custom>().Select(row => row._text.text).SequenceEqual(new[] { "辊道机" })));
            Player.Press(DataPanel.Models + "CloseBtn");
            Assert.False(Player.Find<Transform>(DataPanel.Points + "mask").gameObject.activeSelf);

            // the equipment page: a new type, its controller type the model: the five standard attributes, editing on
            DataPanel.Click("_SwitchDataSourcePanelControl/_EquipPropsToggle");
            EngineHost.Step();
            var page = Player.Find<EquipPropertiesMgr>("_SwitchDataSourcePanelControl/_EquipPropsMgr");
            Assert.True(page.gameObject.activeInHierarchy);
            Assert.Equal(new[] { "无", "辊道机" }, page._PLCEquipType_DropDown.options.Select(o => o.text));
            Player.Press(Page + "_AddTheNewEquipType");
            page._PLCEquipType_DropDown.value = 1;
            Assert.True(page._EditorState);
            var basic = page._BasicConfigControl;
            var texts = UIArch.Interface.GetSystem<MultiLanguageSystem>();
            var types = page.Get<List<EquipPropertiesMgr.St_AttributeParameter>>("_attributeParameters");
            Assert.Equal(Enumerable.Range(20134, 5).Select(id => texts.GeTextData(id).Content), types[0]._BasicConfiguration.Select(a => a._AttributeName));
            Assert.Equal(new[] { "无", "速度" }, basic._AttributeTrans_DropDown.options.Select(o => o.text));

            // the first attribute read bit by bit: bits 0..3, one decode row, then confirmed
            basic._AttributeTrans_DropDown.value = 1;
            basic._TransType_DropDown.value = 2;
            Player.Type("_ByteNumber1_InputFRow/_ByteNumber1_InputFBox/_ByteNumber1_InputF", "0", basic);
            Player.Type("_ByteNumber2_InputFRow/_ByteNumber2_InputFBox/_ByteNumber2_InputF", "3", basic);
            basic._AddDecodeDataItem.onClick.Invoke();
            var row = basic._DecodeDataRoot.GetComponentInChildren<DecodeDataItemUI>();
            Player.Type("_Code_InputF", "1", row);
            Player.Type("_Notes_InputF", "运行", row);
            var confirm = page._ConfirmBtnText.GetComponentInParent<Button>();
            var cancel = page._CancelBtnText.GetComponentInParent<Button>();
            confirm.onClick.Invoke();
            Assert.False(page._EditorState);
            var first = types[0]._BasicConfiguration[0];
            Assert.Equal(("速度", "按位分解", "0", "3"), (first._AttributeType, first._TransMode, first._BitLevels[0]._StartPos, first._BitLevels[0]._EndPos));
            Assert.Equal(("1", "运行"), (first._BitLevels[0]._DecodeData.Single()._Code, first._BitLevels[0]._DecodeData.Single()._Info));

            // an edit that is cancelled leaves the confirmed values
            confirm.onClick.Invoke();
            basic._TransType_DropDown.value = 1;
            Player.Type("_Notes_InputFRow/_Notes_InputFBox/_Notes_InputF", "改过", basic);
            cancel.onClick.Invoke();
            first = types[0]._BasicConfiguration[0];
            Assert.Equal(("按位分解", ""), (first._TransMode, first._Notes));

            // a custom attribute counts on from the type's number
            confirm.onClick.Invoke();
            page._CustomConfigControl._AddNewAttributeToggleBtn.onClick.Invoke();
            confirm.onClick.Invoke();
            Assert.Equal("自定义属性0", types[0]._CustomConfiguration.Single()._AttributeName);
            Assert.Equal(1u, types[0]._CustomNum);

            // outside editing, cancel removes the type; the data source tab comes back
            cancel.onClick.Invoke();
            Assert.Empty(types);
            DataPanel.Click("_SwitchDataSourcePanelControl/_DataSourceToggle");
            Assert.True(Player.Find<Transform>("_SwitchDataSourcePanelControl/_DataSourceObj").gameObject.activeSelf);
            Assert.False(page.gameObject.activeSelf);
        }
    }
}
