/*
 * Drives a Unity panel that shows and edits a list of equipment attribute items. Each item is
 * either a fixed value or a timed value, and a timed value is decoded as a whole or split into bit
 * ranges, each holding code/info rows. Call_OnInitializedThisPage must run first, because it wires
 * the listeners and creates the working lists. Call_ResetTheConfiguration then binds a caller's
 * list, mirrors it into a backup list by _ID and builds one toggle per item. Selection, type
 * switches and bit-level paging all read and write that backup. Call_SavedTheAttributeParameter
 * either copies the backup back into the bound list or discards it by recopying from that list.
 */
using System.Collections.Generic;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// _currSelectedItemIndex addresses _configuration, _configuration_BackUp and _attributeItems
/// alike. Call_ResetTheConfiguration sizes all three to the same count, and every index-based
/// access relies on that.
/// </summary>
public class BasicConfigControl : MonoBehaviour, IController
{
    public PLCAttributeModelView _PlcAttributeModelView;
    public Transform _AttributeRoot;
    public Transform _DecodeDataRoot;
    public GameObject _ParameterContentObj;
    public Transform _DecodeDataItemInstance;
    public Button _AddDecodeDataItem;

    [Header("UI引用")]
    public TMP_Dropdown _AttributeTrans_DropDown;
    public TextMeshProUGUI _AttributeTrans_Text;
    public TMP_Dropdown _TransType_DropDown;
    public TextMeshProUGUI _TransType_Text;
    public TMP_InputField _ByteNumber1_InputF; 
    public TextMeshProUGUI _ByteNumber1_Text;
    public TMP_InputField _ByteNumber2_InputF;
    public TextMeshProUGUI _ByteNumber2_Text;
    public TMP_InputField _Notes_InputF;
    public TextMeshProUGUI _Notes_Text;
    public Image _FixedType_Off, _FixedType_On;
    public TextMeshProUGUI _FixedType_Text;
    /// <summary>
    /// Captured from the scene's starting look in Call_OnInitializedThisPage, so the initial state
    /// of the two fixed-type images defines what "selected" looks like.
    /// </summary>
    TextMeshProUGUI _fixedType_On_Text, _fixedType_Off_Text;
    Sprite _fixedType_On_Sp, _fixedType_Off_Sp;
    Color _selectedColor, _defaultFontColor;
    public TMP_InputField _Attritube_InputF;
    public TextMeshProUGUI _Attritube_Text;
    public Button _LastLevelBtn, _NextLevelBtn,
        _AddBitLevelBtn, _RemoveTheBitLevelBtn;
    public ToggleGroup_Custom _ToggleGroup;

    /// <summary>
    /// Global index of the first bit level on the visible page. It is always a multiple of 10,
    /// because each page holds 10 toggles.
    /// </summary>
    protected int _currLevelPageStartIndex;
    /// <summary>
    /// Global index of the selected bit level, or -1 when none is selected. A value of -1 stops
    /// Event_BitLevelClick from saving the UI into a stale entry.
    /// </summary>
    protected int _currSelectedBitLevelIndex;
    [SerializeField]
    protected List<Toggle_Custom> _bitLevels;
    [SerializeField]
    AdapScrollViewMgr _adapScrollViewMgr;
    /// <summary>
    /// Origin from which UpdateTheBitLevelBtnPos lays the bit-level buttons out horizontally.
    /// </summary>
    Vector2 _bitLevelStartPos;

    protected EquipPropertiesMgr _equipPropertiesMgr;
    protected Vector2 _posOffset_Attribute, _itemSize_Attribute;
    protected int _itemFontSize;
    /// <summary>
    /// The caller's list, bound by reference. It is changed only when SaveAllTheAttributeParameter
    /// copies the backup into it.
    /// </summary>
    protected List<EquipPropertiesMgr.St_AttributeItem> _configuration;
    /// <summary>
    /// Working copy that all edits go into until they are saved or discarded.
    /// </summary>
    protected List<EquipPropertiesMgr.St_AttributeItem> _configuration_BackUp;
    protected List<Toggle_Custom> _attributeItems;
    protected List<DecodeDataItemUI> _decodeDataItems;
    /// <summary>
    /// Index of the selected attribute item, or -1 when nothing is selected.
    /// </summary>
    protected int _currSelectedItemIndex;

    #region UI界面
    /// <summary>
    /// Must run before any other call, since it creates _attributeItems, _decodeDataItems and
    /// _configuration_BackUp, which the other methods index.
    /// </summary>
    public virtual void Call_OnInitializedThisPage(EquipPropertiesMgr t_mgr,bool t_editorState)
    {
        _LastLevelBtn.onClick.AddListener(Event_ToLastBitLevelPage);
        _NextLevelBtn.onClick.AddListener(Event_ToNextBitLevelPage);
        _AddBitLevelBtn.onClick.AddListener(Event_CreateNewBitLevel);
        _RemoveTheBitLevelBtn.onClick.AddListener(Event_RemoveTheBitLevel);

        // The sprites are crossed on purpose: the Off image's starting sprite is the selected
        // look. Event_ChangeTheFixedType(0) therefore restores the scene's starting appearance,
        // and index 1 swaps it.
        _fixedType_On_Sp = _FixedType_Off.sprite;
        _fixedType_Off_Sp = _FixedType_On.sprite;
        _fixedType_Off_Text = _FixedType_Off.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        _fixedType_On_Text = _FixedType_On.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        _selectedColor = _fixedType_Off_Text.color;
        _defaultFontColor = _fixedType_On_Text.color;
        // The extra argument is the index handed back to Event_ChangeTheFixedType: 0 for the timed
        // image, 1 for the fixed image.
        Singleton<EventManager>.Instance.AddEventTriggerForObj(_FixedType_Off.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, Event_ChangeTheFixedType, 0);
        Singleton<EventManager>.Instance.AddEventTriggerForObj(_FixedType_On.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, Event_ChangeTheFixedType, 1);


        _TransType_DropDown.onValueChanged.AddListener(Event_ChangeValueOfTheTransType);

        //将内层的toggle_Custom初始化好
        if(_bitLevels ==null)
        {
            // With no serialized list, the toggles are collected from the ToggleGroup's children
            // in sibling order. That order becomes the page slot order.
            _bitLevels = new List<Toggle_Custom>(_ToggleGroup.transform.childCount);
            for(int i = 0;i<_ToggleGroup.transform.childCount;i++)
            {
                Toggle_Custom temp_item =_ToggleGroup.transform.GetChild(i).GetComponent<Toggle_Custom>();
                temp_item.OnInitialized();
                // Labels are 1-based and two digits wide, so slot 0 reads "01" and slot 9 reads
                // "10". They stay page-local while the click index becomes global on later pages.
                temp_item.ResetTheToggleTextParameter((i + 1).ToString("D2"), 18);
                temp_item.ResetTheToggleClickEvent(i, Event_BitLevelClick);
                temp_item._ToggleGroup = _ToggleGroup;
                _bitLevels.Add(temp_item);
            }
        }
        else
        {
            for (int i = 0; i < _bitLevels.Count; i++) 
            {
                Toggle_Custom temp_item = _bitLevels[i];
                temp_item.OnInitialized();
                temp_item.ResetTheToggleTextParameter((i + 1).ToString("D2"), 18);
                temp_item.ResetTheToggleClickEvent(i, Event_BitLevelClick);
                temp_item._ToggleGroup = _ToggleGroup;
            }
        }
        
        _equipPropertiesMgr = t_mgr;
        // Attribute toggles are 332x50. The offset starts half an item down, so
        // SetThePosAndSizeOfAllTheAttributeItem places the first toggle centre at y = 25 - 50 =
        // -25.
        _itemSize_Attribute = new Vector2(332, 50);
        _posOffset_Attribute = new Vector2(167, _itemSize_Attribute.y * 0.5f);
        _itemFontSize = 18;
        _attributeItems = new List<Toggle_Custom>(4);
        _decodeDataItems = new List<DecodeDataItemUI>(2);

        _configuration_BackUp = new List<EquipPropertiesMgr.St_AttributeItem>(2);
        _AddDecodeDataItem.onClick.AddListener(Event_AddTheDecodeItem);
        _AddDecodeDataItem.gameObject.SetActive(false);
        _ParameterContentObj.SetActive(false);
    }

    /// <summary>
    /// The order of steps matters. Toggles are sized to the item count before they are positioned,
    /// because positioning reads _configuration[i] for each toggle. The backup is filled before the
    /// first item is clicked, because the click handlers read the backup.
    /// </summary>
    public virtual void Call_ResetTheConfiguration(List<EquipPropertiesMgr.St_AttributeItem> t_Configuration,int t_plcEquipTypeIndex)
    {
        _currLevelPageStartIndex = 0;
        _currSelectedItemIndex = -1;
        // The bit-level index is reset to 0 rather than -1, so Event_AttributeClick cancels slot
        // 0's selected state on the first click.
        _currSelectedBitLevelIndex = 0;
        _configuration = t_Configuration; 
        UpdateTheAttributeItemToNeedNum(_configuration.Count);
        SetThePosAndSizeOfAllTheAttributeItem();
        UpdateThePLCAttributeName_DropDown(t_plcEquipTypeIndex);
        // The parameter order is (target, source), so here the backup is rebuilt from the bound
        // list.
        CopyBackUpDataToSourceData(_configuration_BackUp, _configuration);
        if(_attributeItems.Count>0)
        _attributeItems[0].Event_Click(null);

        //主体显示更新
        if (_AddDecodeDataItem.gameObject.activeSelf!= _equipPropertiesMgr._EditorState)
            _AddDecodeDataItem.gameObject.SetActive(_equipPropertiesMgr._EditorState);
    }

    /// <summary>
    /// Swaps each editable input with its read-only text. The add-decode-row button appears only
    /// when editing with an item selected.
    /// </summary>
    public virtual void Call_EnterTheEditor(bool t_IsEditor)
    {
        _Attritube_InputF.gameObject.SetActive(t_IsEditor);
        _Attritube_Text.gameObject.SetActive(!t_IsEditor);
        _FixedType_Off.gameObject.SetActive(t_IsEditor);
        _FixedType_On.gameObject.SetActive(t_IsEditor);
        _FixedType_Text.gameObject.SetActive(!t_IsEditor);

        _AttributeTrans_DropDown.gameObject.SetActive(t_IsEditor);
        _AttributeTrans_Text.gameObject.SetActive(!t_IsEditor);
        _TransType_DropDown.gameObject.SetActive(t_IsEditor);
        _TransType_Text.gameObject.SetActive(!t_IsEditor);

        _ByteNumber1_InputF.gameObject.SetActive(t_IsEditor);
        _ByteNumber1_Text.gameObject.SetActive(!t_IsEditor);
        _ByteNumber2_InputF.gameObject.SetActive(t_IsEditor);
        _ByteNumber2_Text.gameObject.SetActive(!t_IsEditor);
        _Notes_InputF.gameObject.SetActive(t_IsEditor);
        _Notes_Text.gameObject.SetActive(!t_IsEditor);

        if (_currSelectedItemIndex != -1&&t_IsEditor)
            _AddDecodeDataItem.gameObject.SetActive(t_IsEditor);
        else
            _AddDecodeDataItem.gameObject.SetActive(false);
        _AddBitLevelBtn.gameObject.SetActive(t_IsEditor);
        _RemoveTheBitLevelBtn.gameObject.SetActive(t_IsEditor);

        for (int i = 0; i < _decodeDataItems.Count; i++)
            _decodeDataItems[i].EnterTheEditor(t_IsEditor);
    }

    /// <summary>
    /// Saving commits the backup into the bound list. Cancelling first redisplays the selected item
    /// from the bound list, then overwrites the backup from the bound list, which drops every
    /// unsaved change.
    /// </summary>
    public virtual void Call_SavedTheAttributeParameter(bool t_isSave)
    {
        if(t_isSave)
        {
            SaveAllTheAttributeParameter();
        }
        else
        {
            //如果当前有选中则要重新设置背包中的这个属性
            if (_currSelectedItemIndex != -1)
            {
                EquipPropertiesMgr.St_AttributeItem item = _configuration[_currSelectedItemIndex];
                SetTheAttributeValue(item);
            }
            CopyBackUpDataToSourceData(_configuration_BackUp, _configuration);
        }
    }

    /// <summary>
    /// Event_ChangeTheFixedType(0) runs before the index is cleared, because it reads
    /// _configuration_BackUp at _currSelectedItemIndex. The pooled decode rows and attribute
    /// toggles are then released.
    /// </summary>
    public void Call_ClearAllTheAttributeParameter()
    {
        _Attritube_InputF.text = _Attritube_Text.text = "";
        _FixedType_Text.text = "";
        _AttributeTrans_DropDown.value = 0;
        _AttributeTrans_Text.text = "";
        _TransType_DropDown.value = 0;
        _TransType_Text.text = "";
        _ByteNumber1_InputF.text = "";
        _ByteNumber1_Text.text = "";
        _ByteNumber2_InputF.text = "";
        _ByteNumber2_Text.text = "";
        _Notes_InputF.text = "";
        _Notes_Text.text = "";
        _ParameterContentObj.SetActive(false);
        if (_currSelectedItemIndex != -1)
        {
            Event_ChangeTheFixedType(0);
            _attributeItems[_currSelectedItemIndex].Call_CancelTheSelectedState();
        }
        _currSelectedItemIndex = -1;
        _AddDecodeDataItem.gameObject.SetActive(false);
        UpdateTheDecodeDataItemToNeedNum(0);
        UpdateTheAttributeItemToNeedNum(0);
    }
    #endregion

    #region 数据保存
    /// <summary>
    /// The visible UI is written into the backup first, so edits to the selected item that have not
    /// been clicked away are included in the commit.
    /// </summary>
    protected virtual void SaveAllTheAttributeParameter()
    {
        if (_currSelectedItemIndex > -1)
        {
            EquipPropertiesMgr.St_AttributeItem item = _configuration_BackUp[_currSelectedItemIndex];
            _configuration_BackUp[_currSelectedItemIndex] = SaveUiDataToAttributeItem(item, _currSelectedItemIndex);
        }
        CopyBackUpDataToSourceData(_configuration, _configuration_BackUp);
    }

    /// <summary>
    /// 将UI中的数据存储到Parameter的临时变量中
    /// </summary>
    /// <param name="t_tempAttr"></param>
    /// <param name="t_selectedItemIndex"></param>
    /// <returns></returns>
    protected virtual EquipPropertiesMgr.St_AttributeItem SaveUiDataToAttributeItem(EquipPropertiesMgr.St_AttributeItem t_tempAttr, int t_selectedItemIndex)
    {
        t_tempAttr._DataType = _FixedType_Text.text == "按时获取" ? 0 : 1;
        t_tempAttr._AttributeName = _attributeItems[t_selectedItemIndex].GetNameOfTheToggle();

        string temp_value = _AttributeTrans_DropDown.captionText.text;
        _AttributeTrans_Text.text = temp_value;
        t_tempAttr._AttributeType = temp_value;

        temp_value = _Notes_InputF.text;
        _Notes_Text.text = temp_value;
        t_tempAttr._Notes = temp_value;

        temp_value = _Attritube_InputF.text;
        _Attritube_Text.text = temp_value;
        t_tempAttr._AttritubeValue = temp_value;

        temp_value = _TransType_DropDown.captionText.text;
        _TransType_Text.text = temp_value;
        t_tempAttr._TransMode = temp_value;
        switch (temp_value)
        {
            // Whole mode keeps the decode rows and collapses the bit levels to one blank entry.
            // Bit-split mode stores the visible page into the selected bit level, which needs
            // _currSelectedBitLevelIndex to be valid, and empties the whole-data list.
            case "整体":
                SaveTheUIDecodeDataToDecodeData(ref t_tempAttr._WholeDataInfos);
                t_tempAttr._BitLevels = ResetTheBitLevel(t_tempAttr._BitLevels);
                break;
            case "按位分解":
                t_tempAttr._BitLevels[_currSelectedBitLevelIndex] = SaveTheUIBitLevelInfoToBackUpData(t_tempAttr._BitLevels[_currSelectedBitLevelIndex]);
                t_tempAttr._WholeDataInfos.Clear();
                break;
            default:
                //默认情况下
                t_tempAttr._WholeDataInfos.Clear();
                t_tempAttr._BitLevels = ResetTheBitLevel(t_tempAttr._BitLevels);
                break;
        }
        return t_tempAttr;
    }
    
    /// <summary>
    /// 重置为只保留一个空的按位信息
    /// </summary>
    /// <param name="t_bitInfos"></param>
    /// <returns></returns>
    List<EquipPropertiesMgr.BitLevelInfo> ResetTheBitLevel(List<EquipPropertiesMgr.BitLevelInfo> t_bitInfos)
    {
        if (t_bitInfos == null)
        {
            t_bitInfos = new List<EquipPropertiesMgr.BitLevelInfo>(1);
            t_bitInfos.Add(new EquipPropertiesMgr.BitLevelInfo()
            {
                _DecodeData = new List<EquipPropertiesMgr.DecodeData>(2),
            });
        }
        else
        {
            for (int i = t_bitInfos.Count - 1; i > 0; i--)
                t_bitInfos.RemoveAt(i);
            t_bitInfos[0]._StartPos = t_bitInfos[0]._EndPos = "";
            t_bitInfos[0]._DecodeData.Clear();
        }
        return t_bitInfos;
    }

    protected EquipPropertiesMgr.BitLevelInfo SaveTheUIBitLevelInfoToBackUpData(EquipPropertiesMgr.BitLevelInfo t_bitInfo)
    {
        t_bitInfo._StartPos = _ByteNumber1_InputF.text;
        t_bitInfo._EndPos = _ByteNumber2_InputF.text;
        SaveTheUIDecodeDataToDecodeData(ref t_bitInfo._DecodeData);
        return t_bitInfo;
    }

    /// <summary>
    /// Makes the stored list match the UI rows in length and content, changing the existing list in
    /// place. With 3 stored and 1 row, entries 2 and 1 are removed and entry 0 is overwritten. With
    /// 1 stored and 3 rows, entry 0 is overwritten and 2 entries are appended.
    /// </summary>
    protected void SaveTheUIDecodeDataToDecodeData(ref List<EquipPropertiesMgr.DecodeData> t_DecodeData)
    {
        int i = 0;
        if (t_DecodeData.Count > _decodeDataItems.Count)
        {
            i = t_DecodeData.Count - 1;
            for (; i >= _decodeDataItems.Count; i--)
                t_DecodeData.RemoveAt(i);

            i = 0;
            for (; i < _decodeDataItems.Count; i++)
            {
                t_DecodeData[i]._Code = _decodeDataItems[i]._Code_InputF.text;
                t_DecodeData[i]._Info = _decodeDataItems[i]._Notes_InputF.text;
            }
            return;
        }

        for (i = 0; i < t_DecodeData.Count; i++)
        {
            t_DecodeData[i]._Code = _decodeDataItems[i]._Code_InputF.text;
            t_DecodeData[i]._Info = _decodeDataItems[i]._Notes_InputF.text;
        }

        for (; i < _decodeDataItems.Count; i++)
        {
            t_DecodeData.Add(new EquipPropertiesMgr.DecodeData()
            {
                _Code = _decodeDataItems[i]._Code_InputF.text,
                _Info = _decodeDataItems[i]._Notes_InputF.text,
            });
        }
    }
    /// <summary>
    /// 使得参数1和参数2拥有相同的属性
    /// </summary>
    /// <param name="t_source"></param>
    /// <param name="t_target"></param>
    protected virtual void CopyBackUpDataToSourceData(List<EquipPropertiesMgr.St_AttributeItem> t_target, List<EquipPropertiesMgr.St_AttributeItem> t_source)
    {
        var temp_Save = new EquipPropertiesMgr.St_AttributeItem();
        int i = 0;
        int j = 0;
        //此处,用于删除t_target中与t_source没有相同属性的部分
        for (i = t_target.Count - 1; i >= 0; i--)
        {
            for (j = 0; j < t_source.Count; j++)
            {
                if (t_target[i]._ID == t_source[j]._ID)
                {
                    t_target[i] = CopySourceAttributeDataToTargetData(t_target[i], t_source[j]);
                    break;
                }
            }

            if (j == t_source.Count)
            {
                t_target.RemoveAt(i);
            }
        }
        //此处,用于添加t_source中有而t_target中没有的属性
        for (i = 0; i < t_source.Count; i++)
        {
            for (j = 0; j < t_target.Count; j++)
            {
                if (t_target[j]._ID == t_source[i]._ID)
                {
                    break;
                }
            }
            if (j == t_target.Count)
            {
                var temp_st = new EquipPropertiesMgr.St_AttributeItem();
                temp_st = CopySourceAttributeDataToTargetData(temp_st, t_source[i]);
                t_target.Add(temp_st);
            }
        }
        // Gives every item at least one bit level with its own decode list. ResetTheBitLevel and
        // the paging code index entry 0 without checking.
        for (i = 0; i < t_target.Count; i++)
        {
            temp_Save = t_target[i];
            if (temp_Save._BitLevels == null)
            {
                var t_BitInfo = new EquipPropertiesMgr.BitLevelInfo();
                t_BitInfo._DecodeData = new List<EquipPropertiesMgr.DecodeData>(1);
                temp_Save._BitLevels = new List<EquipPropertiesMgr.BitLevelInfo>(1);
                temp_Save._BitLevels.Add(t_BitInfo);
                t_target[i] = temp_Save;
            }
            else if (temp_Save._BitLevels.Count == 0)
            {
                var t_BitInfo = new EquipPropertiesMgr.BitLevelInfo();
                t_BitInfo._DecodeData = new List<EquipPropertiesMgr.DecodeData>(1);
                temp_Save._BitLevels.Add(t_BitInfo);
                t_target[i] = temp_Save;
            }
        }
    }

    /// <summary>
    /// Scalar fields are always copied. The lists are copied only when _DataType is 0 (timed), so a
    /// fixed-value source leaves the target's lists untouched. The result is returned so callers
    /// can store it back into their list slot.
    /// </summary>
    protected EquipPropertiesMgr.St_AttributeItem CopySourceAttributeDataToTargetData(EquipPropertiesMgr.St_AttributeItem t_target, EquipPropertiesMgr.St_AttributeItem t_source)
    {
        t_target._ID = t_source._ID;
        t_target._DataType = t_source._DataType;
        t_target._AttritubeValue = t_source._AttritubeValue;
        t_target._AttributeName = t_source._AttributeName;
        t_target._AttributeType = t_source._AttributeType;
        t_target._TransMode = t_source._TransMode;
        t_target._Notes = t_source._Notes;
        if (t_source._DataType == 0)
        {
            switch (t_source._TransMode)
            {
                // The trans mode chooses which list carries the data. The other list is emptied or
                // reset, so only one decoding style is stored per item.
                case "整体":
                    if (t_target._WholeDataInfos == null)
                        t_target._WholeDataInfos = new List<EquipPropertiesMgr.DecodeData>(1);
                    CopyDecodeDataListToOther(t_target._WholeDataInfos , t_source._WholeDataInfos);
                    t_target._BitLevels = ResetTheBitLevel(t_target._BitLevels);
                    break;
                case "按位分解":
                    if (t_target._BitLevels == null)
                        t_target._BitLevels = new List<EquipPropertiesMgr.BitLevelInfo>(1);
                    CopyBitLevelDataToOther(t_source._BitLevels, t_target._BitLevels);
                    if (t_target._WholeDataInfos == null)
                        t_target._WholeDataInfos = new List<EquipPropertiesMgr.DecodeData>(1);
                    else
                        t_target._WholeDataInfos.Clear();
                    break;
                default:
                    //默认情况下
                    if (t_target._WholeDataInfos == null)
                        t_target._WholeDataInfos = new List<EquipPropertiesMgr.DecodeData>(1);
                    else
                        t_target._WholeDataInfos.Clear();
                    t_target._BitLevels = ResetTheBitLevel(t_target._BitLevels);
                    break;

            }
        }
        return t_target;
    }

    /// <summary>
    /// The parameter order is (source, target), the reverse of CopyDecodeDataListToOther. The
    /// overlapping entries are updated in place, and extra source entries are appended with new
    /// decode lists. When the source is shorter, the surplus target entries are cleared and removed
    /// from the end.
    /// </summary>
    protected void CopyBitLevelDataToOther(List<EquipPropertiesMgr.BitLevelInfo> t_source, List<EquipPropertiesMgr.BitLevelInfo> t_target)
    {
        int i = 0;
        // A null source empties a non-null target.
        if (t_source == null)
        {
            if (t_target == null)
                t_target = new List<EquipPropertiesMgr.BitLevelInfo>(0);
            else
                t_target.Clear();
            return;
        }
        else
        {
            if (t_target == null)
                t_target = new List<EquipPropertiesMgr.BitLevelInfo>(t_source.Count);
        }

        if (t_target.Count<(t_source.Count))
        {
            EquipPropertiesMgr.BitLevelInfo temp_ST = new EquipPropertiesMgr.BitLevelInfo();
            for (i = 0; i < t_target.Count; i++)
            {
                temp_ST = t_target[i];
                temp_ST._StartPos = t_source[i]._StartPos;
                temp_ST._EndPos = t_source[i]._EndPos;
                CopyDecodeDataListToOther(temp_ST._DecodeData, t_source[i]._DecodeData);
                t_target[i] = temp_ST;
            }

            i = t_target.Count;
            for (; i < t_source.Count; i++)
            {
                EquipPropertiesMgr.BitLevelInfo t_info = new EquipPropertiesMgr.BitLevelInfo()
                {
                    _StartPos = t_source[i]._StartPos,
                    _EndPos = t_source[i]._EndPos,
                    _DecodeData = new List<EquipPropertiesMgr.DecodeData>(t_source[i]._DecodeData.Count)
                };
                CopyDecodeDataListToOther(t_info._DecodeData, t_source[i]._DecodeData);
                t_target.Add(t_info);
            }
        }
        else
        {
            EquipPropertiesMgr.BitLevelInfo temp_ST = new EquipPropertiesMgr.BitLevelInfo();
            for (i = 0; i < t_source.Count; i++)
            {
                temp_ST = t_target[i];
                temp_ST._StartPos = t_source[i]._StartPos;
                temp_ST._EndPos = t_source[i]._EndPos;
                CopyDecodeDataListToOther(temp_ST._DecodeData, t_source[i]._DecodeData);
                t_target[i] = temp_ST;
            }
            for (i = t_target.Count - 1; i >= t_source.Count; i--)
            {
                t_target[i]._DecodeData.Clear();
                t_target.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The parameter order is (target, source). The overlap copies code, info and _ServerID into
    /// the existing objects. Further source entries are appended as new objects with code and info
    /// set, and a longer target is trimmed from the end.
    /// </summary>
    protected void CopyDecodeDataListToOther(List<EquipPropertiesMgr.DecodeData> t_target, List<EquipPropertiesMgr.DecodeData> t_source)
    {
        int i = 0;

        if (t_source == null)
        {
            if (t_target == null)
                t_target = new List<EquipPropertiesMgr.DecodeData>(0);
            else
                t_target.Clear();
            return;
        }
        else
        {
            if (t_target == null)
                t_target = new List<EquipPropertiesMgr.DecodeData>(t_source.Count);
        }

        if (t_target.Count<(t_source.Count))
        {
            for (i = 0; i < t_target.Count; i++)
            {
                t_target[i]._Code = t_source[i]._Code;
                t_target[i]._Info = t_source[i]._Info;
                t_target[i]._ServerID = t_source[i]._ServerID;
            }

            i = t_target.Count;
            for (; i < t_source.Count; i++)
            {
                EquipPropertiesMgr.DecodeData data = new EquipPropertiesMgr.DecodeData()
                {
                    _Code = t_source[i]._Code,
                    _Info = t_source[i]._Info,
                };
                t_target.Add(data);
            }
        }
        else
        {
            for (i = 0; i < t_source.Count; i++)
            {
                t_target[i]._Code = t_source[i]._Code;
                t_target[i]._Info = t_source[i]._Info;
                t_target[i]._ServerID = t_source[i]._ServerID;
            }
            for (i = t_target.Count - 1; i >= t_source.Count; i--)
            {
                t_target.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// New toggles come from _equipPropertiesMgr and surplus ones go back to the pool from the end.
    /// The parameter area is hidden when the count reaches zero and shown otherwise.
    /// </summary>
    protected virtual void UpdateTheAttributeItemToNeedNum(int t_needNum)
    {
        if (_attributeItems.Count < t_needNum)
        {
            for (int i = t_needNum - _attributeItems.Count; i > 0; i--)
            {
                var temp_item = _equipPropertiesMgr.Call_GetTheToggle(_AttributeRoot);
                _attributeItems.Add(temp_item);
            }
        }
        else
        {
            for (int i = _attributeItems.Count - 1; i > t_needNum - 1; i--)
            {
                var temp_item = _attributeItems[i];
                Singleton<PoolsManager>.Instance.PushObj(temp_item.transform);
                _attributeItems.RemoveAt(i);
            }
        }
        if (t_needNum == 0)
        {
            ResetActiveOfTheContentRoot(false);
        }
        else
        {
            ResetActiveOfTheContentRoot(true);
        }
    }

    /// <summary>
    /// Stacks the toggles downwards in steps of 50, at y = -25, -75, -125 and so on. Each toggle is
    /// rebound to its item index and name, and its pressed state is cleared.
    /// </summary>
    protected virtual void SetThePosAndSizeOfAllTheAttributeItem()
    {
        Vector2 t_posOffset = _posOffset_Attribute;
        for (int i = 0; i < _attributeItems.Count; i++)
        {
            var temp_info = _configuration[i];
            var toggle_Custom = _attributeItems[i];
            t_posOffset.y -= _itemSize_Attribute.y;
            toggle_Custom.ResetTheToggleTransform(t_posOffset, _itemSize_Attribute);
            toggle_Custom.ResetTheTogglePressState(false);
            toggle_Custom.ResetTheToggleTextParameter(temp_info._AttributeName, _itemFontSize);
            toggle_Custom.ResetTheToggleClickEvent(i, Event_AttributeClick);
        }
    }

    /// <summary>
    /// Pushes one item into every control. The fixed-type switch runs first, because it rebuilds
    /// the trans-type layout that the later fields belong to.
    /// </summary>
    protected void SetTheAttributeValue(EquipPropertiesMgr.St_AttributeItem t_Attribute)
    {
        Event_ChangeTheFixedType(t_Attribute._DataType);
        _Attritube_Text.text = _Attritube_InputF.text = t_Attribute._AttritubeValue;
        // Searches the options from last to first. When no option text matches, i ends at -1.
        int i = _AttributeTrans_DropDown.options.Count - 1;
        for (; i > -1; i--)
        {
            if (_AttributeTrans_DropDown.options[i].text == t_Attribute._AttributeType)
                break;
        }
        _AttributeTrans_DropDown.value = i;
        _AttributeTrans_Text.text = t_Attribute._AttributeType;
        _Notes_Text.text = _Notes_InputF.text = t_Attribute._Notes;
        // Setting a dropdown value raises onValueChanged when the value changes, so this can also
        // run Event_ChangeValueOfTheTransType.
        _TransType_DropDown.value = GetTheTransTypeDropDownIndex(t_Attribute._TransMode);
        _TransType_Text.text = t_Attribute._TransMode;
    }

    /// <summary>
    /// The search stops before option 0, so a mode with no match, null included, maps to index 0,
    /// which the trans-type switch treats as the default branch.
    /// </summary>
    int GetTheTransTypeDropDownIndex(string t_type)
    {
        int i = _TransType_DropDown.options.Count - 1;
        for (; i > 0; i--)
        {
            if (_TransType_DropDown.options[i].text == t_type)
                break;
        }
        return i;
    }

    /// <summary>
    /// Returns the index of the first option whose text matches, or 0 when none match.
    /// </summary>
    int IsDropDownContainsTheText(TMP_Dropdown t_dropD, string t_text)
    {
        for (int i = 0; i < t_dropD.options.Count; i++)
        {
            if (t_dropD.options[i].text == t_text)
                return i;
        }
        return 0;
    }
    /// <summary>
    /// Returns early when the content object already has the wanted state, so the decode-row root's
    /// parent is toggled only together with a real change.
    /// </summary>
    protected void ResetActiveOfTheContentRoot(bool t_state)
    {
        if (_ParameterContentObj.activeSelf == t_state)
        { return; }
        _ParameterContentObj.SetActive(t_state);
        _DecodeDataRoot.parent.gameObject.SetActive(t_state);
    }

    /// <summary>
    /// Option 0 stays as a fixed first entry, and options 1..N mirror the equipment's attribute
    /// names. With 4 options and 2 names, option 3 is removed and options 1–2 are renamed. With 4
    /// options and 5 names, options 1–3 are renamed and 2 are added. A negative index leaves the
    /// list unchanged.
    /// </summary>
    private void UpdateThePLCAttributeName_DropDown(int t_EquipIndex)
    {
        if (t_EquipIndex < 0)
            return;
        int i = 0;
        PLCAttributeModeData currEquipData = _PlcAttributeModelView.currentPLCModeDataList[t_EquipIndex];
        if (currEquipData._AttributeItems.Count < (_AttributeTrans_DropDown.options.Count - 1))//目标数量小于现有数量
        {
            i = _AttributeTrans_DropDown.options.Count - 1;
            for (; i > currEquipData._AttributeItems.Count; i--)
                _AttributeTrans_DropDown.options.RemoveAt(i);

            i = 0;
            for (; i < currEquipData._AttributeItems.Count; i++)
                _AttributeTrans_DropDown.options[i + 1].text = currEquipData._AttributeItems[i];
        }
        else
        {
            i = 0;
            for (; i < _AttributeTrans_DropDown.options.Count - 1; i++)
                _AttributeTrans_DropDown.options[i + 1].text = currEquipData._AttributeItems[i];

            for (; i < currEquipData._AttributeItems.Count; i++)
                _AttributeTrans_DropDown.options.Add(new TMP_Dropdown.OptionData() { text = currEquipData._AttributeItems[i] });
        }
    }   
    /// <summary>
    /// Takes a row from the pool, keyed by the template's name and parented under t_parent, and
    /// initializes it before use.
    /// </summary>
    private DecodeDataItemUI Call_GenerateTheDecodeDataItemUI(Transform t_parent)
    {
             DecodeDataItemUI item = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_DecodeDataItemInstance.name, _DecodeDataItemInstance, t_parent).GetComponent<DecodeDataItemUI>();
            item.OnInitialized();
         return item;
    }

    /// <summary>
    /// Keeps _adapScrollViewMgr in step with the rows: one add notice for each row created and one
    /// remove-last notice for each row released from the end.
    /// </summary>
    protected void UpdateTheDecodeDataItemToNeedNum(int t_needNum)
    {
        if (_decodeDataItems.Count < t_needNum)
        {
            for (int i = t_needNum - _decodeDataItems.Count; i > 0; i--)
            {
                DecodeDataItemUI item = Call_GenerateTheDecodeDataItemUI(_DecodeDataRoot);
                _decodeDataItems.Add(item);
                _adapScrollViewMgr.Call_AddTheNewItem();
            }
        }
        else
        {
            for (int i = _decodeDataItems.Count - 1; i > t_needNum - 1; i--)
            {
                DecodeDataItemUI item = _decodeDataItems[i];
                Singleton<PoolsManager>.Instance.PushObj(item.transform);
                _decodeDataItems.RemoveAt(i);
                _adapScrollViewMgr.Call_RemoveTheLastItem();
            }
        }
    }

    /// <summary>
    /// Resets the bit-level bar for a newly shown item. Slots from Count up to 9 are hidden,
    /// stopping at the first slot already hidden, and Next appears only when there are 10 or more
    /// levels. Slot 0 is then selected, and Remove is hidden when only one level remains.
    /// </summary>
    protected void ResetTheBitLevelBtn(List<EquipPropertiesMgr.BitLevelInfo> t_tempBits)
    {
        _LastLevelBtn.gameObject.SetActive(false);
        if (t_tempBits.Count < 10)
        {
            for (int i = t_tempBits.Count; i < 10; i++)
            {
                if (!_bitLevels[i].gameObject.activeSelf)
                    break;
                _bitLevels[i].gameObject.SetActive(false);
            }
            _NextLevelBtn.gameObject.SetActive(false);
        }
        else
        {
            _NextLevelBtn.gameObject.SetActive(true);
        }
        if (t_tempBits.Count > 0)
        {
            _bitLevels[0].Event_Click(null);
        }
        if (_configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count == 1)
            _RemoveTheBitLevelBtn.gameObject.SetActive(false);
        UpdateTheBitLevelBtnPos();
    }

    /// <summary>
    /// Places the visible buttons left to right, 46 units apart: Last if shown, the active slots up
    /// to the first inactive one, Next if shown, and Add at the end. For example, with only 3 slots
    /// visible, Add lands at start + 138.
    /// </summary>
    protected void  UpdateTheBitLevelBtnPos()
    {
        Vector2 temp_pos = _bitLevelStartPos;
        if (_LastLevelBtn.gameObject.activeSelf)
        {
            _LastLevelBtn.image.rectTransform.anchoredPosition = temp_pos;
            temp_pos.x = temp_pos.x + 46;
        }
        for(int i=0; i<_bitLevels.Count; i++)
        {
            if(!_bitLevels[i].gameObject.activeSelf)
                break;
            _bitLevels[i]._image.rectTransform.anchoredPosition = temp_pos;
            temp_pos.x = temp_pos.x + 46;
        }
        if (_NextLevelBtn.gameObject.activeSelf)
        {
            _NextLevelBtn.image.rectTransform.anchoredPosition = temp_pos;
            temp_pos.x = temp_pos.x + 46;
        }
        _AddBitLevelBtn.image.rectTransform.anchoredPosition = temp_pos;
    }
    #endregion

    #region 事件绑定

    /// <summary>
    /// In editor mode the UI of the previously selected item is saved into the backup before
    /// switching. The bit-level index is reset to -1 so that the next bit-level click does not
    /// write this item's UI into the new item's levels.
    /// </summary>
    protected virtual bool  Event_AttributeClick(int t_btnIndex, bool t_isOn)
    {
        if (_equipPropertiesMgr._EditorState && _currSelectedItemIndex != -1)
        {
            var item = _configuration_BackUp[_currSelectedItemIndex];
            item = SaveUiDataToAttributeItem(item, _currSelectedItemIndex);
            _configuration_BackUp[_currSelectedItemIndex] = item;
        }    
        if (_currSelectedItemIndex != -1)
            _attributeItems[_currSelectedItemIndex].ResetTheTogglePressState(false);
        else
            _ParameterContentObj.SetActive(true);
        _currSelectedItemIndex = t_btnIndex;
        var temp_StAttribute = _configuration_BackUp[_currSelectedItemIndex];
        if(_currSelectedBitLevelIndex!=-1 && _currSelectedBitLevelIndex >= _currLevelPageStartIndex && _currSelectedBitLevelIndex < _currLevelPageStartIndex + 10)
        {
            //同时要取消当前按位项的选中状态
            _bitLevels[_currSelectedBitLevelIndex - _currLevelPageStartIndex].Call_CancelTheSelectedState();
        }
        _currSelectedBitLevelIndex = -1;
        _currLevelPageStartIndex = 0;
        SetTheAttributeValue(temp_StAttribute);
        return true;
    }

    /// <summary>
    /// 属性类型，这个属性时固定类型还是POLL获取
    /// </summary>
    /// <param name="t_index"></param>
    protected void Event_ChangeTheFixedType(int t_index)
    {
        if (t_index == 0)//按时获取
        {
            _FixedType_Off.sprite = _fixedType_On_Sp;
            _FixedType_On.sprite =_fixedType_Off_Sp;
            _fixedType_Off_Text.color = _selectedColor;
            _fixedType_On_Text.color = _defaultFontColor;

            _AttributeTrans_DropDown.transform.parent.parent.gameObject.SetActive(true);
            _FixedType_Text.text = "按时获取";
            // The trans-type layout is rebuilt from the stored mode, so the decode rows always
            // belong to the selected item.
            Event_ChangeValueOfTheTransType(GetTheTransTypeDropDownIndex(_configuration_BackUp[_currSelectedItemIndex]._TransMode));
            _Attritube_InputF.transform.parent.parent.gameObject.SetActive(false);
            if((_equipPropertiesMgr._EditorState&& !_AddDecodeDataItem.gameObject.activeSelf))
            _AddDecodeDataItem.gameObject.SetActive(true);
        }
        else//固定值类型
        {
            _FixedType_Off.sprite = _fixedType_Off_Sp;
            _FixedType_On.sprite = _fixedType_On_Sp;
            _fixedType_Off_Text.color = _defaultFontColor;
            _fixedType_On_Text.color = _selectedColor;

            _AttributeTrans_DropDown.transform.parent.parent.gameObject.SetActive(false);
            _FixedType_Text.text = "定值";
            Event_ChangeValueOfTheTransType(GetTheTransTypeDropDownIndex(_configuration_BackUp[_currSelectedItemIndex]._TransMode));
            _Attritube_InputF.transform.parent.parent.gameObject.SetActive(true);
            UpdateTheDecodeDataItemToNeedNum(0);
            if (_AddDecodeDataItem.gameObject.activeSelf)
                _AddDecodeDataItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The index follows the trans-type dropdown options: 2 is bit-split, 1 is whole, and anything
    /// else shows no decode rows.
    /// </summary>
    protected void Event_ChangeValueOfTheTransType(int t_value)
    {
        var temp_tempAttr =  _configuration_BackUp[_currSelectedItemIndex];
        switch (t_value)
        {
            case 2:
                {
                    UpdateTheBitLevelIsOpenShow( true);
                    // The start index is set one page before the last page, so
                    // Event_ToNextBitLevelPage lands on the last page. With 23 levels, pageNum =
                    // 2, the start is 10, and the next page starts at 20. With 5 levels, the start
                    // is -10 and the next page starts at 0.
                    int temp_pageNum = (temp_tempAttr._BitLevels.Count - 1) / 10;
                    _currLevelPageStartIndex = (temp_pageNum-1) * 10;
                    Event_ToNextBitLevelPage();
                    ResetTheBitLevelBtn(temp_tempAttr._BitLevels);
                    // Visibility is then settled from the dropdown caption, so the bit-level area
                    // stays open only if the dropdown currently shows the bit-split mode.
                    UpdateTheBitLevelIsOpenShow(_TransType_DropDown.captionText.text);
                    if (_equipPropertiesMgr._EditorState && !_AddDecodeDataItem.gameObject.activeSelf)
                        _AddDecodeDataItem.gameObject.SetActive(true);
                    break;
                }
            case 1:
                {
                    UpdateTheBitLevelIsOpenShow(false);
                    // Shows one row per stored whole-data entry and binds each row to its index,
                    // its values and the remove callback.
                    UpdateTheDecodeDataItemToNeedNum(temp_tempAttr._WholeDataInfos.Count);
                    for (int j = 0; j < _decodeDataItems.Count; j++)
                    { 
                        _decodeDataItems[j].ResetValueOfTheItem(
                            j,
                            temp_tempAttr._WholeDataInfos[j]._Code,
                            temp_tempAttr._WholeDataInfos[j]._Info,
                            Event_RemoveTheDecodeItem);
                        _decodeDataItems[j].EnterTheEditor(_equipPropertiesMgr._EditorState);
                    }
                    if (_equipPropertiesMgr._EditorState && !_AddDecodeDataItem.gameObject.activeSelf)
                        _AddDecodeDataItem.gameObject.SetActive(true);
                    break;
                }
            default:
                {
                    UpdateTheBitLevelIsOpenShow(false);
                    UpdateTheDecodeDataItemToNeedNum(0);
                    if (_AddDecodeDataItem.gameObject.activeSelf)
                        _AddDecodeDataItem.gameObject.SetActive(false);
                    break;
                }
        }
    }

    /// <summary>
    /// 根据转换类型显示不同的UI界面
    /// </summary>
    /// <param name="t_transType"></param>
    private void UpdateTheBitLevelIsOpenShow(string t_transType)
    {
        if (t_transType != null && t_transType.Equals("按位分解"))
        {
            UpdateTheBitLevelIsOpenShow(true);
            return;
        }
        UpdateTheBitLevelIsOpenShow(false);
    }

    /// <summary>
    /// Returns early when the state is unchanged, so the notes row is moved only on a real change.
    /// When the area opens, the notes row sits 100 units below the bit-level root. When it closes,
    /// the notes row takes the root's place.
    /// </summary>
    private void UpdateTheBitLevelIsOpenShow(bool t_IsOpenBitLevel)
    {
        var temp_bitLevelRoot = _LastLevelBtn.transform.parent.parent as RectTransform;
        if (temp_bitLevelRoot.gameObject.activeSelf == t_IsOpenBitLevel)
            return;
        temp_bitLevelRoot.gameObject.SetActive(t_IsOpenBitLevel);
        Vector2 temp_pos = temp_bitLevelRoot.anchoredPosition;

        var temp_notes_Root = _Notes_InputF.transform.parent.parent as RectTransform;
        _ByteNumber1_InputF.transform.parent.parent.gameObject.SetActive(t_IsOpenBitLevel);

        if (t_IsOpenBitLevel)
        {
            temp_notes_Root.anchoredPosition = temp_pos - Vector2.up * 100;
        }
        else
        {
            temp_notes_Root.anchoredPosition = temp_pos;
        }
    }

    /// <summary>
    /// must_Num is the level count from the current page start. When it is under 10, the hidden
    /// slots are shown again from must_Num upward, because the previous page is always full.
    /// </summary>
    private void Event_ToLastBitLevelPage()
    {
        int must_Num = _configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count - _currLevelPageStartIndex;
        if (must_Num < 10)
        {
            for (int i = must_Num; i < _bitLevels.Count; i++)
            {
                var temp_gameObject = _bitLevels[i].gameObject;
                if (temp_gameObject.activeSelf)
                    break;
                temp_gameObject.SetActive(true);
            }
        }
        // The start is reduced before the click events are rebound, so each toggle takes the
        // index of the page being opened.
        _currLevelPageStartIndex -= 10;
        for (int i = 0;i< _bitLevels.Count;i++)
        {
            _bitLevels[i].ResetTheToggleClickEvent(_currLevelPageStartIndex + i, Event_BitLevelClick);
        }

        _NextLevelBtn.gameObject.SetActive(true);
        // Only the first page hides Last. Next is always shown, since a later page exists.
        if (_currLevelPageStartIndex == 0)
        {
            _LastLevelBtn.gameObject.SetActive(false);
        }
        UpdateTheBitLevelBtnPos();

        // The selected slot is pressed again only when its global index falls on the page just
        // opened. Otherwise every slot is cleared.
        if(_currSelectedBitLevelIndex>= _currLevelPageStartIndex && _currSelectedBitLevelIndex < _currLevelPageStartIndex+10)
        {
            _bitLevels[_currSelectedBitLevelIndex - _currLevelPageStartIndex].ResetTheTogglePressState(true);
        }
        else
        {
            foreach (var item in _bitLevels)
                item.Call_CancelTheSelectedState();
        }
        for (int i = 0;i < _bitLevels.Count;i++)
            _bitLevels[i].ResetTheToggleTextParameter((i + 1).ToString("D2"),18);
    }
    /// <summary>
    /// Advances one page. Next stays visible only when more than 10 levels remain. On a short last
    /// page, slots below must_Num are activated downward until an active one is found, and slots
    /// from must_Num upward are hidden until an inactive one is found. For example, 23 levels and a
    /// new start of 20 give 3 visible slots.
    /// </summary>
    private void Event_ToNextBitLevelPage()
    {
        _currLevelPageStartIndex += 10;
        int must_Num = _configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count - _currLevelPageStartIndex;
        int j = 0;
        _LastLevelBtn.gameObject.SetActive(_currLevelPageStartIndex > 0);
        _NextLevelBtn.gameObject.SetActive(must_Num > 10);
        if (must_Num < 10)
        {
            for (j = must_Num - 1; j >= 0; j--)
            {
                var temp_gameObject = _bitLevels[j].gameObject;
                if (temp_gameObject.activeSelf)
                    break;
                temp_gameObject.SetActive(true);
            }
            for (j = must_Num; j < _bitLevels.Count; j++)
            {
                var temp_gameObject = _bitLevels[j].gameObject;
                if (!temp_gameObject.activeSelf)
                    break;
                temp_gameObject.SetActive(false);
            }
        }
        // Click indices become global, so slot j reports _currLevelPageStartIndex + j.
        for (j = 0; j < _bitLevels.Count; j++)
        {
            _bitLevels[j].ResetTheToggleClickEvent(_currLevelPageStartIndex + j, Event_BitLevelClick);
        }

        UpdateTheBitLevelBtnPos();

        if (_currSelectedBitLevelIndex >= _currLevelPageStartIndex && _currSelectedBitLevelIndex < _currLevelPageStartIndex + 10)
        {
            _bitLevels[_currSelectedBitLevelIndex - _currLevelPageStartIndex].ResetTheTogglePressState(true);
        }
        else
        {
            foreach (var item in _bitLevels)
                item.Call_CancelTheSelectedState();
        }
        for (j = 0; j < _bitLevels.Count; j++)
            _bitLevels[j].ResetTheToggleTextParameter((j+1).ToString("D2"), 18);
    }
    /// <summary>
    /// The new level is appended, the view jumps to the last page, and the new level is selected by
    /// its slot on that page. With 11 levels, the start becomes 10 and slot 0 (global index 10) is
    /// clicked.
    /// </summary>
    private void Event_CreateNewBitLevel()
    {
        _configuration_BackUp[_currSelectedItemIndex]._BitLevels.Add(
            new EquipPropertiesMgr.BitLevelInfo()
            {
                _DecodeData = new List<EquipPropertiesMgr.DecodeData>(2),
            });
        int temp_pageNum = (_configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count - 1) / 10;
        _currLevelPageStartIndex = (temp_pageNum-1) * 10;
        Event_ToNextBitLevelPage();

        //然后选中新建的按位项
         temp_pageNum = _configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count-1 - _currLevelPageStartIndex;
        _bitLevels[temp_pageNum].Event_Click(null);

        // A count of 2 means a level was just added to a single one, so Remove becomes usable
        // again.
        if (_configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count == 2)
            _RemoveTheBitLevelBtn.gameObject.SetActive(true);
    }
    private void Event_RemoveTheBitLevel()
    {
        // temp_pageNum is the level count from the current page start. When a short page keeps
        // slots after this removal, its last visible slot is hidden. When the page held only one
        // level and it is not the first page, the view moves back a page.
        int temp_pageNum = _configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count - _currLevelPageStartIndex;
        if (temp_pageNum < 10 && (temp_pageNum > 1 || _currLevelPageStartIndex == 0))
        {
            _bitLevels[temp_pageNum-1].gameObject.SetActive(false);
            UpdateTheBitLevelBtnPos();
        }
        if (temp_pageNum == 1 && _currLevelPageStartIndex > 0)
        {
            Event_ToLastBitLevelPage();
            _NextLevelBtn.gameObject.SetActive(false);
            UpdateTheBitLevelBtnPos();
        }
        // The index is cleared before slot 0 is clicked, so Event_BitLevelClick does not save the
        // UI into an entry that has shifted after the removal.
        _configuration_BackUp[_currSelectedItemIndex]._BitLevels.RemoveAt(_currSelectedBitLevelIndex);
        _currSelectedBitLevelIndex = -1;
        _bitLevels[0].Event_Click(null);
        if (_configuration_BackUp[_currSelectedItemIndex]._BitLevels.Count == 1)
        _RemoveTheBitLevelBtn.gameObject.SetActive(false);
    }    

    /// <summary>
    /// Saves the UI into the previously selected level, using its global index, before loading the
    /// clicked level's decode rows and byte positions.
    /// </summary>
    private bool Event_BitLevelClick(int t_btnIndex,bool t_isOn)
    {
        if(_currSelectedBitLevelIndex!=-1)
        {
            var item = _configuration_BackUp[_currSelectedItemIndex]._BitLevels[_currSelectedBitLevelIndex];
            SaveTheUIBitLevelInfoToBackUpData(item);
        }
        _currSelectedBitLevelIndex = t_btnIndex;
        EquipPropertiesMgr.BitLevelInfo t_tempAttr = _configuration_BackUp[_currSelectedItemIndex]._BitLevels[_currSelectedBitLevelIndex];
        UpdateTheDecodeDataItemToNeedNum(t_tempAttr._DecodeData.Count);
        for (int j = 0; j < _decodeDataItems.Count; j++)
        {
            _decodeDataItems[j].ResetValueOfTheItem(
                j, 
                t_tempAttr._DecodeData[j]._Code,
                t_tempAttr._DecodeData[j]._Info, 
                Event_RemoveTheDecodeItem);
            _decodeDataItems[j].EnterTheEditor(_equipPropertiesMgr._EditorState);
        }

        _ByteNumber1_InputF.text = t_tempAttr._StartPos;
        _ByteNumber1_Text.text = t_tempAttr._StartPos;
        _ByteNumber2_InputF.text = t_tempAttr._EndPos;
        _ByteNumber2_Text.text = t_tempAttr._EndPos;
        return true;
    }

    /// <summary>
    /// Appends an empty, editable row at the end, with its index set to the current row count, and
    /// notifies the scroll view.
    /// </summary>
    protected virtual void Event_AddTheDecodeItem()
    {
       DecodeDataItemUI item = Call_GenerateTheDecodeDataItemUI(_DecodeDataRoot);
        item.ResetValueOfTheItem(_decodeDataItems.Count, "", "", Event_RemoveTheDecodeItem);
        item.EnterTheEditor(true);
        _decodeDataItems.Add(item);
        _adapScrollViewMgr.Call_AddTheNewItem();
    }

    /// <summary>
    /// Returns the row to the pool. Every later row is renumbered to its new position, so its
    /// remove callback still points at its own slot.
    /// </summary>
    protected virtual void Event_RemoveTheDecodeItem(int t_index)
    {
        var item = _decodeDataItems[t_index];
        Singleton<PoolsManager>.Instance.PushObj(item.transform);
        _decodeDataItems.RemoveAt(t_index);
        for (int i = t_index; i < _decodeDataItems.Count; i++)
        {
            _decodeDataItems[i].ResetIndexOfTheItem(i);
        }
    }
    #endregion

    /// <summary>
    /// Provides the IController architecture as the shared UIArch interface.
    /// </summary>
    public SyvoZo.IArchitecture GetArchitecture()
    {
        return SyvoZo.Architecture<UIArch>.Interface;
    }
}
