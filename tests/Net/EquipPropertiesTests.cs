using System.Collections.Generic;
using System.Linq;
using SyvoZo;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Net
{
    /// <summary>Job 2: attributes per equipment type, their decode tables and bit ranges edited, confirmed and cancelled.</summary>
    public class EquipPropertiesTests
    {
        static List<EquipPropertiesMgr.St_AttributeParameter> Types(EquipPropertiesMgr page) =>
            page.Get<List<EquipPropertiesMgr.St_AttributeParameter>>("_attributeParameters");

        [Fact]
        public void AnEquipmentTypeGetsItsControllerAttributesAndDecodeTablesConfirmedOrCancelled()
        {
            using var scene = NetScene.Make();
            Singleton<PoolsManager>.Instance.Initlaztion();
            var plcTypes = Tests.Framework.Prefabs.Make<PLCAttributeModelView>("PLCAttributeModelView");   // only its list is read
            plcTypes.currentPLCModeDataList = new List<PLCAttributeModeData>
            {
                new PLCAttributeModeData { _EquipmentName = "辊道机PLC", _AttributeItems = new List<string> { "速度", "报警" }, _AttributeItemsID = new List<string> { "1", "2" } },
            };
            var page = EquipPage.Make(plcTypes);
            EngineHost.Step();
            Assert.Equal(new[] { "无", "辊道机PLC" }, page._PLCEquipType_DropDown.options.Select(o => o.text));

            // a new equipment type, then its controller type: the five standard attributes, editing on
            page.Event_ClickAddNewEquipmentType();
            page._PLCEquipType_DropDown.value = 1;
            Assert.True(page._EditorState);
            var basic = page._BasicConfigControl;
            var names = UIArch.Interface.GetSystem<MultiLanguageSystem>();
            Assert.Equal(Enumerable.Range(20134, 5).Select(id => names.GeTextData(id).Content), Types(page)[0]._BasicConfiguration.Select(a => a._AttributeName));
            Assert.Equal(new[] { "无", "速度", "报警" }, basic._AttributeTrans_DropDown.options.Select(o => o.text));

            // the first attribute read bit by bit: bits 0..3, one decode row, then confirmed
            basic._AttributeTrans_DropDown.value = 1;
            basic._TransType_DropDown.value = 2;
            basic._ByteNumber1_InputF.text = "0";
            basic._ByteNumber2_InputF.text = "3";
            basic._AddDecodeDataItem.onClick.Invoke();
            var row = basic._DecodeDataRoot.GetComponentInChildren<DecodeDataItemUI>();
            row._Code_InputF.text = "1";
            row._Notes_InputF.text = "运行";
            page.Event_ClickConfirmBtn();
            Assert.False(page._EditorState);
            var first = Types(page)[0]._BasicConfiguration[0];
            Assert.Equal(("速度", "按位分解", "0", "3"), (first._AttributeType, first._TransMode, first._BitLevels[0]._StartPos, first._BitLevels[0]._EndPos));
            Assert.Equal(("1", "运行"), (first._BitLevels[0]._DecodeData.Single()._Code, first._BitLevels[0]._DecodeData.Single()._Info));

            // an edit that is cancelled leaves the confirmed values
            page.Event_ClickConfirmBtn();
            basic._TransType_DropDown.value = 1;
            basic._Notes_InputF.text = "改过";
            page.Event_ClickCancelBtn();
            first = Types(page)[0]._BasicConfiguration[0];
            Assert.Equal(("按位分解", ""), (first._TransMode, first._Notes));

            // a custom attribute counts on from the type's number
            page.Event_ClickConfirmBtn();
            page._CustomConfigControl._AddNewAttributeToggleBtn.onClick.Invoke();
            page.Event_ClickConfirmBtn();
            Assert.Equal("自定义属性0", Types(page)[0]._CustomConfiguration.Single()._AttributeName);
            Assert.Equal(1u, Types(page)[0]._CustomNum);

            // outside editing, cancel removes the type
            page.Event_ClickCancelBtn();
            Assert.Empty(Types(page));
        }
    }
}
