/*
 * Keeps the list of equipment types and their attribute configurations. Each type is an
 * St_AttributeParameter in _attributeParameters, paired by index with a toggle in
 * _equipmentToggles, and _currSelectedItemIndex points into both lists or is -1. Clicking a toggle
 * selects its type and passes its basic and custom lists to the two configuration controls. The
 * confirm button switches edit mode, and cancel either leaves edit mode or, outside it, deletes
 * the selected type. Choosing a PLC type rebuilds the basic list from localised default names and
 * clears the custom list. Because the records are structs, each change edits a copy that is then
 * written back at the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyvoZo;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// 装备属性配置管理：
/// 此脚本使用频率较大的是Call前缀或Cal前缀也就是对脚本中某类功能而管理的函数，以及脚本内部的函数为了减少误操作，抽象简化调用语句、整合流程
/// 单词可能拼错是为了区分系统方法，防止出错，部分未使用的函数会保留，备查
/// </summary>
public class EquipPropertiesMgr : MonoBehaviour, IController
{
    #region 参数定义：
    public class Sys_PlcPointValtrans
    {
        /// <summary>
        /// 转换ID
        /// </summary>
        public string TransID { get; set; }
        /// <summary>
        /// PLC属性ID
        /// </summary>
        public string PLCAttrID { get; set; }
        /// <summary>
        /// 属性ID
        /// </summary>
        public string AttrID { get; set; }
        /// <summary>
        /// 位上下限类型0有上下限 1 上区间 2 下区间
        /// </summary>
        public int BitType { get; set; }
        /// <summary>
        /// 转换类型0整个转换 2 位解析
        /// </summary>
        public int TransType { get; set; }
        /// <summary>
        /// 位的起始位置
        /// </summary>
        public int StartBit { get; set; }
        /// <summary>
        /// 位的结束位置
        /// </summary>
        public int EndBit { get; set; }
        /// <summary>
        /// 位值如1
        /// </summary>
        public string BitValue { get; set; }
        /// <summary>
        /// 解释描述
        /// </summary>
        public string Bittext { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 编码数据项
    /// </summary>
    public class DecodeData
    {
        public string _Code;
        public string _Info;
        public string _ServerID; // 属性值转换表ID
    }

    /// <summary>
    /// 位高低数据项分级：
    /// </summary>
    public class BitLevelInfo
    {
        /// <summary>
        /// Both bounds are kept as strings, not numbers.
        /// </summary>
        public string _StartPos; // 起始值
        public string _EndPos; // 结束值

        /// <summary>
        /// 相对应的数据项区间
        /// </summary>
        public List<DecodeData> _DecodeData;
    }

    /// <summary>
    /// 属性项
    /// </summary>
    public struct St_AttributeItem
    {
        /// <summary>
        /// Basic items get their position as ID; custom items get the counter kept in _CustomNum.
        /// </summary>
        public uint _ID;
        public string _AttributeName;
        public int _DataType;
        public string _AttritubeValue;
        public string _AttributeType;
        public string _TransMode;
        public List<DecodeData> _WholeDataInfos;
        public List<BitLevelInfo> _BitLevels;
        public string _Notes;
    }

    /// <summary>
    /// 装备属性配置数据
    /// </summary>
    public struct St_AttributeParameter
    {
        public string _EquipName;
        public string _PLCEquipType;
        public List<St_AttributeItem> _BasicConfiguration;
        /// <summary>
        /// Next ID for custom attributes; it is read and written only through the two
        /// Call_...CustomConfigsNumOfSelected methods.
        /// </summary>
        public uint _CustomNum;
        public List<St_AttributeItem> _CustomConfiguration;
    }
    #endregion

    public PLCAttributeModelView _PlcAttributeModelView;
    public TMP_Dropdown _ModelType_DropDown;
    public TMP_Dropdown _PLCEquipType_DropDown;

    public BasicConfigControl _BasicConfigControl;
    public CustomConfigControl _CustomConfigControl;

    [SerializeField]
    private AdapScrollViewMgr _adapScrollViewMgr;
    public Transform _EquipTypeRoot;
    public Button _AddTheNewEquipType;

    public TextMeshProUGUI _ConfirmBtnText;
    public TextMeshProUGUI _CancelBtnText;

    public Transform _ButtonItemInstance;

    /// <summary>
    /// While true, selecting or adding equipment types is blocked with a message tip.
    /// </summary>
    public bool _EditorState;

    private int _equipTypeFontSize;

    /// <summary>
    /// Localised default names for the basic attributes; its five entries set how many basic items
    /// ResetTheBasicAttributeParameter keeps.
    /// </summary>
    private List<string> _gundaoji_Atts;

    private List<St_AttributeParameter> _attributeParameters;
    private List<Toggle_Custom> _equipmentToggles;

    /// <summary>
    /// -1 means nothing is selected; otherwise it indexes both _attributeParameters and
    /// _equipmentToggles.
    /// </summary>
    private int _currSelectedItemIndex;

    /// <summary>
    /// Set just before code changes the PLC dropdown itself, so that the onValueChanged it raises
    /// is ignored once instead of being treated as a user choice.
    /// </summary>
    private bool _isIgnoreChange;

    private void Start()
    {
        Call_OnInitializedThisPage();

        Call_OnEnterThisPage();
    }

    /// <summary>
    /// 0定义属性名
    /// 1主关节角速度
    /// 2报警角速度
    /// 3主关节角速度倍率
    /// 4报警角速度倍率
    /// 5总线卡类型
    /// 6年月日时分秒
    /// 7提前预警时间
    /// 8特殊装备的总线指定频繁
    /// </summary>
    public void Call_OnInitializedThisPage()
    {
        _equipTypeFontSize = 18;

        _attributeParameters = new List<St_AttributeParameter>(4);

        _equipmentToggles = new List<Toggle_Custom>(4);
        _currSelectedItemIndex = -1;

        _EditorState = false;

        _isIgnoreChange = false;

        _gundaoji_Atts = new List<string>()
        {
            Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20134).Content,
            Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20135).Content,
            Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20136).Content,
            Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20137).Content,
            Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20138).Content
        };

        _ModelType_DropDown.onValueChanged.AddListener(Event_ChangeModelType);
        _PLCEquipType_DropDown.onValueChanged.AddListener(Event_ChangePLCEquipType);
        // Both dropdown panels stay hidden until a type is added or edit mode is entered.
        _ModelType_DropDown.transform.parent.gameObject.SetActive(false);
        _PLCEquipType_DropDown.transform.parent.gameObject.SetActive(false);

        // Both controls get this manager and the initial edit state, which is false here.
        _BasicConfigControl.Call_OnInitializedThisPage(this, _EditorState);
        _CustomConfigControl.Call_OnInitializedThisPage(this, _EditorState);
    }

    public void Call_OnEnterThisPage()
    {
        // Start中OK Awake中更新会出错
        UpdateThePLCEquipType_DropDown();
    }

    public void Call_OnExitThisPage()
    {
    }

    public Toggle_Custom Call_GetTheToggle(Transform t_parent)
    {
        return Call_GenerateTheToggle(t_parent);
    }
    private Toggle_Custom Call_GenerateTheToggle(Transform t_parent)
    {
        // The pool is keyed by the template's name.
        var t_obj = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_ButtonItemInstance.name, _ButtonItemInstance, t_parent);

        var t_toggleBtn = t_obj.GetComponent<Toggle_Custom>();
        t_toggleBtn.OnInitialized();

        return t_toggleBtn;
    }

    private void UpdateTheModelTypeDropDown()
    {
    }

    /// <summary>
    /// 2022.11.11:新增：
    /// 获取自定义配置数量：
    /// </summary>
    /// <returns></returns>
    public uint Call_GetTheCustomConfigsNumOfSelected()
    {
        // Needs a selection: with an index of -1 the list indexer throws
        // ArgumentOutOfRangeException.
        return _attributeParameters[_currSelectedItemIndex]._CustomNum;
    }
    public void Call_SetTheCustomConfigsNumOfSelected(uint t_num)
    {
        // The record is a struct, so the copy is changed and then stored back, or the new count
        // would be lost.
        var t_AP = _attributeParameters[_currSelectedItemIndex];
        t_AP._CustomNum = t_num;
        _attributeParameters[_currSelectedItemIndex] = t_AP;
    }

    private void SetThePLCEquipType_DropDown(string t_PLCEquipType)
    {
        // Searches from the last option down to 1; when no text matches, the loop ends at 0, so
        // option 0 is the fallback.
        int t_index = _PLCEquipType_DropDown.options.Count - 1;

        for (; t_index > 0; t_index--)
        {
            if (_PLCEquipType_DropDown.options[t_index].text == t_PLCEquipType)
            {
                break;
            }
        }

        // The flag is set only when the value really changes, because assigning the same value
        // raises no onValueChanged, and a flag left set would swallow the next real user change.
        if (_PLCEquipType_DropDown.value != t_index)
        {
            _isIgnoreChange = true;
        }

        _PLCEquipType_DropDown.value = t_index;
    }

    // 用于从服务器更新后：
    private void UpdateThePLCEquipType_DropDown()
    {
        // With no data source the current options are kept as they are.
        if (_PlcAttributeModelView == null || _PlcAttributeModelView.currentPLCModeDataList == null)
        {
            return;
        }

        int t_index = 0;
        // Option 0 is reserved, and options 1..n mirror the data list; e.g. 5 options and 2
        // entries remove options 4 and 3, leaving 3 options.
        if (_PlcAttributeModelView.currentPLCModeDataList.Count < _PLCEquipType_DropDown.options.Count - 1)
        {
            // 从json中减少时
            t_index = _PLCEquipType_DropDown.options.Count - 1;
            for (; t_index > _PlcAttributeModelView.currentPLCModeDataList.Count; t_index--)
            {
                _PLCEquipType_DropDown.options.RemoveAt(t_index);
            }
        }

        // 更新数量：
        t_index = 0;
        // Existing options from 1 on are renamed from the data entry one position lower.
        for (; t_index < _PLCEquipType_DropDown.options.Count - 1; t_index++)
        {
            _PLCEquipType_DropDown.options[t_index + 1].text = _PlcAttributeModelView.currentPLCModeDataList[t_index]._EquipmentName;
        }

        // 在json中增加时
        t_index = _PLCEquipType_DropDown.options.Count;
        // Appends options for entries that have none yet; e.g. 3 options and 4 entries add options
        // 3 and 4 from entries 2 and 3.
        for (; t_index < _PlcAttributeModelView.currentPLCModeDataList.Count + 1; t_index++)
        {
            _PLCEquipType_DropDown.options.Add(new TMPro.TMP_Dropdown.OptionData(_PlcAttributeModelView.currentPLCModeDataList[t_index - 1]._EquipmentName));
        }
    }

    #region 2022.10.18 装备类型的新增与移除
    /// <summary>
    /// Returning false refuses the switch while editing, after a message tip.
    /// </summary>
    private bool Event_EquipAttributeClick(int t_btnIndex, bool t_isOn)
    {
        if (_EditorState)
        {
            MsgTipExtends.SendMsgTipCom(this, 20039);
            return false;
        }

        // 2022.12.29:原项取消关闭
        if (_currSelectedItemIndex == -1)
        {
            _ConfirmBtnText.transform.parent.gameObject.SetActive(true);
            _CancelBtnText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            // 取消原项的点击状态
            _equipmentToggles[_currSelectedItemIndex].ResetTheTogglePressState(false);
        }

        // 2022.12.29:修改在舞台上直接上次编辑的项
        // 从舞台上获取名称：
        _currSelectedItemIndex = t_btnIndex;
        // The dropdown is set to the type's PLC type with its change event ignored, so selecting a
        // type does not rebuild its configuration.
        SetThePLCEquipType_DropDown(_attributeParameters[_currSelectedItemIndex]._PLCEquipType);
        // Dropdown value minus one is the PLC type's index in the data list; option 0 gives -1.
        _BasicConfigControl.Call_ResetTheConfiguration(_attributeParameters[_currSelectedItemIndex]._BasicConfiguration, _PLCEquipType_DropDown.value - 1);
        _CustomConfigControl.Call_ResetTheConfiguration(_attributeParameters[_currSelectedItemIndex]._CustomConfiguration, _PLCEquipType_DropDown.value - 1);

        return true;
    }

    /// <summary>
    /// 按键添加新装备配置
    /// </summary>
    public void Event_ClickAddNewEquipmentType()
    {
        // Adding is refused while editing, after a message tip.
        if (_EditorState)
        {
            MsgTipExtends.SendMsgTipCom(this, 20040);
            return;
        }

        // 新建图元可能还需要新建一个图元框架
        var t_newParameter = new St_AttributeParameter()
        {
            _EquipName = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(5023).Content,
            _PLCEquipType = "无",
            _CustomNum = 0,
            _BasicConfiguration = new List<St_AttributeItem>(6),
            _CustomConfiguration = new List<St_AttributeItem>(1),
        };

        // 创建一个新的装备选项：
        // 取消原项的点击状态
        if (_currSelectedItemIndex == -1)
        {
            _ConfirmBtnText.transform.parent.gameObject.SetActive(true);
            _CancelBtnText.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            _equipmentToggles[_currSelectedItemIndex].ResetTheTogglePressState(false);
        }

        // 初始化的类型为无：
        _currSelectedItemIndex = _equipmentToggles.Count;
        var t_Type = Call_GetTheToggle(_EquipTypeRoot);
        // The scroll view grows by one here and is shrunk by one from the end in
        // Event_ClickCancelBtn.
        _adapScrollViewMgr.Call_AddTheNewItem();

        t_Type.ResetTheToggleTextParameter(t_newParameter._EquipName, _equipTypeFontSize);
        // The click index is the count before the Add below, which equals the new toggle's list
        // index.
        t_Type.ResetTheToggleClickEvent(_equipmentToggles.Count, Event_EquipAttributeClick);

        _attributeParameters.Add(t_newParameter);
        _equipmentToggles.Add(t_Type);
        _currSelectedItemIndex = _equipmentToggles.Count - 1;
        _equipmentToggles[_currSelectedItemIndex].ResetTheTogglePressState(true);

        _ModelType_DropDown.transform.parent.gameObject.SetActive(true);
        _PLCEquipType_DropDown.transform.parent.gameObject.SetActive(true);

        // The dropdown is forced to option 0 without its event, and ChangePLCEquipType(0) then
        // clears both configurations and refreshes the controls directly.
        if (_PLCEquipType_DropDown.value != 0)
        {
            _isIgnoreChange = true;
        }
        _PLCEquipType_DropDown.value = 0;
        ChangePLCEquipType(0);
    }
    #endregion

    /// <summary>
    /// 按键进入装备属性配置的编辑状态
    /// 按键结束装备属性配置的编辑状态
    /// </summary>
    public void Event_ClickConfirmBtn()
    {
        // Leaving edit mode passes true to both controls' save and then turns their editors off;
        // entering only turns the editors on.
        if (_EditorState)
        {
            // 当前是编辑器状态，点击确认按钮需要保存当前编辑状态下的参数
            _ConfirmBtnText.text = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(4000).Content;
            _CancelBtnText.text = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(1017).Content;

            _BasicConfigControl.Call_SavedTheAttributeParameter(true);
            _CustomConfigControl.Call_SavedTheAttributeParameter(true);

            _BasicConfigControl.Call_EnterTheEditor(false);
            _CustomConfigControl.Call_EnterTheEditor(false);

            _ModelType_DropDown.transform.parent.gameObject.SetActive(false);
            _PLCEquipType_DropDown.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // 当前不是编辑器状态，需要进入编辑器状态，此时不保存参数
            _ConfirmBtnText.text = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(1042).Content;
            _CancelBtnText.text = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(1115).Content;

            _BasicConfigControl.Call_EnterTheEditor(true);
            _CustomConfigControl.Call_EnterTheEditor(true);

            _ModelType_DropDown.transform.parent.gameObject.SetActive(true);
            _PLCEquipType_DropDown.transform.parent.gameObject.SetActive(true);
        }

        // The flag flips after either branch, so each click alternates between the two modes.
        _EditorState = !_EditorState;
    }

    /// <summary>
    /// 保存新添加的装备图形属性配置
    /// 取消这次添加，并删除编辑器
    /// </summary>
    public void Event_ClickCancelBtn()
    {
        // In edit mode cancel passes false to the controls' save and leaves edit mode; outside
        // edit mode it deletes the selected type.
        if (_EditorState)
        {
            // 当前是编辑器状态，点击取消按钮需要关闭编辑器状态，但不保存参数
            _ConfirmBtnText.text = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(4000).Content;
            _CancelBtnText.text = Architecture<UIArch>.Interface.GetSystem<MultiLanguageSystem>().GeTextData(1017).Content;

            _BasicConfigControl.Call_SavedTheAttributeParameter(false);
            _CustomConfigControl.Call_SavedTheAttributeParameter(false);

            _BasicConfigControl.Call_EnterTheEditor(false);
            _CustomConfigControl.Call_EnterTheEditor(false);

            _EditorState = false;

            _ModelType_DropDown.transform.parent.gameObject.SetActive(false);
            _PLCEquipType_DropDown.transform.parent.gameObject.SetActive(false);

            return;
        }

        // 当前不是编辑器状态，需要关闭编辑器状态，保存参数
        _BasicConfigControl.Call_ClearAllTheAttributeParameter();
        _CustomConfigControl.Call_ClearAllTheAttributeParameter();

        _equipmentToggles[_currSelectedItemIndex].Call_CancelTheSelectedState();
        Singleton<PoolsManager>.Instance.PushObj(_equipmentToggles[_currSelectedItemIndex].transform);

        // The scroll view is shrunk by one from the end, matching the one added in
        // Event_ClickAddNewEquipmentType.
        _adapScrollViewMgr.Call_RemoveTheLastItem();

        _equipmentToggles.RemoveAt(_currSelectedItemIndex);
        _attributeParameters.RemoveAt(_currSelectedItemIndex);

        // Later toggles are rebound to their shifted indices; e.g. removing 1 of 4 makes toggles 2
        // and 3 report 1 and 2.
        for (int t_i = _currSelectedItemIndex; t_i < _equipmentToggles.Count; t_i++)
        {
            _equipmentToggles[t_i].ResetTheToggleClickEvent(t_i, Event_EquipAttributeClick);
        }

        _currSelectedItemIndex = -1;

        _ConfirmBtnText.transform.parent.gameObject.SetActive(false);
        _CancelBtnText.transform.parent.gameObject.SetActive(false);

        _ModelType_DropDown.transform.parent.gameObject.SetActive(false);
        _PLCEquipType_DropDown.transform.parent.gameObject.SetActive(false);

    }

    #region 变更界面上装备类型、对应PLC类型函数的回调
    /// <summary>
    /// 修改装备名
    /// </summary>
    /// <param name="t_index"></param>
    private void Event_ChangeModelType(int t_index)
    {
        // Renames the selected type from the model dropdown and writes the struct copy back.
        var t_attParameter = _attributeParameters[_currSelectedItemIndex];
        t_attParameter._EquipName = _ModelType_DropDown.options[t_index].text;

        _equipmentToggles[_currSelectedItemIndex].ResetTheToggleTextParameter(t_attParameter._EquipName, _equipTypeFontSize);
        _attributeParameters[_currSelectedItemIndex] = t_attParameter;
    }

    private void Event_ChangePLCEquipType(int t_index)
    {
        // Swallows the single event raised by a change made in code.
        if (_isIgnoreChange)
        {
            _isIgnoreChange = false;
            return;
        }

        // 切换PLC类型
        ChangePLCEquipType(t_index);
        // A user change of PLC type outside edit mode enters edit mode through
        // Event_ClickConfirmBtn, because the configuration has just been rebuilt.
        if (_EditorState)
        {
            return;
        }

        Event_ClickConfirmBtn();
    }

    // 2022.12.26修改从这里切出PLC类型：
    private void ChangePLCEquipType(int t_index)
    {
        // Needs a selection; the edited copy is stored back at the end.
        var t_attParameter = _attributeParameters[_currSelectedItemIndex];
        t_attParameter._PLCEquipType = _PLCEquipType_DropDown.options[t_index].text;

        // 如果选择空：
        if (t_index == 0)
        {
            if (t_attParameter._BasicConfiguration.Count > 0)
            {
                t_attParameter._BasicConfiguration.Clear();
            }
        }
        else
        {
            t_attParameter = ResetTheBasicAttributeParameter(t_attParameter, t_attParameter._PLCEquipType);
        }

        // The custom list is cleared on every PLC type change.
        if (t_attParameter._CustomConfiguration.Count > 0)
        {
            t_attParameter._CustomConfiguration.Clear();
        }

        // t_index - 1 turns the option into a data-list index, so option 0 gives -1.
        _BasicConfigControl.Call_ResetTheConfiguration(t_attParameter._BasicConfiguration, t_index - 1);
        _CustomConfigControl.Call_ResetTheConfiguration(t_attParameter._CustomConfiguration, t_index - 1);
        _attributeParameters[_currSelectedItemIndex] = t_attParameter;
    }
    #endregion

    /// <summary>
    /// ok
    /// 初始化项的序列值与默认值 2025.02.18修改范围只到5
    /// </summary>
    /// <param name="t_AP"></param>
    /// <param name="t_plcType"></param>
    /// <returns></returns>
    private St_AttributeParameter ResetTheBasicAttributeParameter(St_AttributeParameter t_AP, string t_plcType)
    {
        int t_index = 0;

        // Makes the basic list exactly as long as _gundaoji_Atts: extra items are removed from the
        // end, the rest are reset to defaults, and missing ones are appended.
        if (t_AP._BasicConfiguration.Count > _gundaoji_Atts.Count)
        {
            // E.g. 7 items and 5 names: items 6 and 5 are removed, then items 4 down to 0 are
            // reset.
            t_index = t_AP._BasicConfiguration.Count - 1;
            for (; t_index >= _gundaoji_Atts.Count; t_index--)
            {
                // The inner lists are cleared before each item is dropped.
                t_AP._BasicConfiguration[t_index]._BitLevels.Clear();
                t_AP._BasicConfiguration[t_index]._WholeDataInfos.Clear();

                t_AP._BasicConfiguration.RemoveAt(t_index);
            }

            for (; t_index >= 0; t_index--)
            {
                var t_item = t_AP._BasicConfiguration[t_index];
                t_item._Notes = "";
                t_item._AttributeName = _gundaoji_Atts[t_index];
                t_item._AttributeType = "无";
                t_item._AttritubeValue = "";
                t_item._BitLevels.Clear();
                // Each reset item keeps one empty bit level, the same as newly built items.
                t_item._BitLevels.Add(new BitLevelInfo() { _DecodeData = new List<DecodeData>(2) });
                t_item._DataType = 0;
                t_item._TransMode = "无";
                t_item._WholeDataInfos.Clear();

                // The inner lists are references and are cleared in place, but the scalar fields
                // only persist through this write-back; reset items keep their IDs.
                t_AP._BasicConfiguration[t_index] = t_item;
            }
        }
        else
        {
            t_index = 0;
            for (; t_index < t_AP._BasicConfiguration.Count; t_index++)
            {
                var t_item = t_AP._BasicConfiguration[t_index];
                t_item._Notes = "";
                t_item._AttributeName = _gundaoji_Atts[t_index];
                t_item._AttributeType = "无";
                t_item._AttritubeValue = "";
                t_item._BitLevels.Clear();
                t_item._BitLevels.Add(new BitLevelInfo() { _DecodeData = new List<DecodeData>(2) });
                t_item._DataType = 0;
                t_item._TransMode = "无";
                t_item._WholeDataInfos.Clear();

                t_AP._BasicConfiguration[t_index] = t_item;
            }

            // E.g. 2 existing items: items 0 and 1 are reset, then items 2 to 4 are added with IDs
            // 2 to 4.
            t_index = t_AP._BasicConfiguration.Count;
            for (; t_index < _gundaoji_Atts.Count; t_index++)
            {
                var t_item = new St_AttributeItem()
                {
                    _AttributeName = _gundaoji_Atts[t_index],
                    _ID = (uint)t_index,
                    _BitLevels = new List<BitLevelInfo>(2),
                    _WholeDataInfos = new List<DecodeData>(2),
                };

                // 2022.11.06:末位空值是不能删的
                t_item._BitLevels.Add(new BitLevelInfo() { _DecodeData = new List<DecodeData>(2) });

                t_AP._BasicConfiguration.Add(t_item);
            }
        }

        return t_AP;
    }

    public IArchitecture GetArchitecture()
    {
        // Connects this controller to the UI architecture.
        return UIArch.Interface;
    }
}
