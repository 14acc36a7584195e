/*
 * Backs a form for one collection point. Open loads an existing CollectData for editing and
 * CreateNew starts a blank one; later steps share IsEdit and currentData. The device dropdown is
 * rebuilt from the PLC model list in _PlcAttributeModelView, and picking a device rebuilds the
 * attribute-name dropdown from that device's items. Both dropdowns keep a placeholder at index 0,
 * so option i+1 stands for list entry i. Save checks the inputs, copies them into currentData and
 * raises the save or create event; Cancel closes, asking first when editing.
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreateCollection : MonoBehaviour, IController
{
    /// <summary>
    /// True after Open and false after CreateNew. It decides which event Save raises, how a failed
    /// save restores the form, and whether Cancel asks first.
    /// </summary>
    private bool IsEdit;
    public PLCAttributeModelView _PlcAttributeModelView;

    [SerializeField]
    private TMP_Dropdown deviceType;
    [SerializeField]
    private TMP_Dropdown attributeName;
    [SerializeField]
    private TMP_Dropdown originDataType;
    [SerializeField]
    private TMP_Dropdown targetDataType;
    [SerializeField]
    private TMP_InputField deviceID;
    [SerializeField]
    private TMP_Dropdown attributeSort;
    [SerializeField]
    private TMP_InputField attributeNumber;
    [SerializeField]
    private TMP_InputField dataPath;
    [SerializeField]
    private TMP_InputField readQuantity;

    /// <summary>
    /// Only Save writes to this record, and only after the inputs pass the check, so until then it
    /// holds the last loaded values.
    /// </summary>
    private CollectData currentData;
    public void Open(CollectData data)
    {
        IsEdit = true;
        currentData = data;

        SetTheDataToUI();
    }
    /// <summary>
    /// 将数据设置到ui面板上
    /// </summary>
    private void SetTheDataToUI()
    {
        UpdateThePLCModeAttritube();

        // The lookup returns 0 when the name is missing, which selects the placeholder; a name
        // found at i means device list entry i-1.
        int t_index = IsDropDownContainsTheText(deviceType, currentData.DeviceType);

        deviceType.value = t_index;

        // The attribute list is rebuilt for that device before the name is looked up; with no
        // device found, the attribute dropdown also falls back to 0.
        if (t_index != 0)
        {
            // 更新点属性名称
            UpdateThePLCAttributeName_DropDown(t_index - 1);
            t_index = IsDropDownContainsTheText(attributeName, currentData.AttributeName);
        }

        attributeName.value = t_index;

        // These four fields only get their caption text; the dropdowns' selected values are left
        // as they were.
        originDataType.captionText.text = currentData.OriginalDataType;
        targetDataType.captionText.text = currentData.TargetDataType;
        deviceID.text = currentData.ID;
        attributeSort.captionText.text = currentData.AttributeSort;
        attributeNumber.text = currentData.AttributeCode;
        dataPath.text = currentData.DataPath;
        readQuantity.text = currentData.ReadQuantity;
    }
    /// <summary>
    /// 下拉菜单中是否包含指定的文本
    /// </summary>
    /// <param name="t_dropD">下拉菜单</param>
    /// <param name="t_text">指定文本</param>
    /// <returns>true：包含，false：不包含</returns>
    private bool IsDropDownContainsTheText(TMP_Dropdown t_dropD, string t_text, ref int t_valueIndex)
    {
        for (int i = 0; i < t_dropD.options.Count; i++)
        {
            if (t_dropD.options[i].text == t_text)
            {
                t_valueIndex = i;
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// 下拉菜单中是否包含指定的文本
    /// </summary>
    /// <param name="t_dropD">下拉菜单</param>
    /// <param name="t_text">指定文本</param>
    /// <returns>下标</returns>
    public static int IsDropDownContainsTheText(TMP_Dropdown t_dropD, string t_text)
    {
        for (int i = 0; i < t_dropD.options.Count; i++)
        {
            if (t_dropD.options[i].text == t_text)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// 更新下拉栏的 PLC型号属性
    /// </summary>
    private void UpdateThePLCModeAttritube()
    {
        // With no model view or no model list, the device options stay as they are.
        if (_PlcAttributeModelView == null || _PlcAttributeModelView.currentPLCModeDataList == null)
        { 
            return;
        }

        // 更新PLC型号设备下拉选项
        UpdateThePLCEquipType_DropDown();
    }
    /// <summary>
    /// 更新PLC型号设备下拉选项
    /// </summary>
    private void UpdateThePLCEquipType_DropDown()
    {
        // Makes the device options a placeholder plus one option per model, in list order, by
        // reusing the existing options instead of clearing them. Option 0 is assumed to be the
        // placeholder.
        int t_index = 0;
        // Example: with 5 options and 2 models, the loop removes indexes 4 and 3, which leaves 3
        // options, and then renames options 1 and 2.
        if (_PlcAttributeModelView.currentPLCModeDataList.Count < deviceType.options.Count - 1)
        {
            t_index = deviceType.options.Count - 1;

            for (; t_index > _PlcAttributeModelView.currentPLCModeDataList.Count; t_index--)
            {
                deviceType.options.RemoveAt(t_index);
            }

            // 修改共同部分
            t_index = 0;
            for (; t_index < _PlcAttributeModelView.currentPLCModeDataList.Count; t_index++)
            {
                deviceType.options[t_index + 1].text = _PlcAttributeModelView.currentPLCModeDataList[t_index]._EquipmentName;
            }
        }
        else
        {
            // Example: with 2 options and 4 models, option 1 is renamed from model 0 and then
            // models 1 to 3 are added, giving 5 options.
            t_index = 0;

            for (; t_index < deviceType.options.Count - 1; t_index++)
            {
                deviceType.options[t_index + 1].text = _PlcAttributeModelView.currentPLCModeDataList[t_index]._EquipmentName;
            }

            t_index = deviceType.options.Count;

            // 修改添加部分
            for (; t_index < _PlcAttributeModelView.currentPLCModeDataList.Count + 1; t_index++)
            {
                deviceType.options.Add(new TMP_Dropdown.OptionData(_PlcAttributeModelView.currentPLCModeDataList[t_index - 1]._EquipmentName));
            }
        }
    }
    /// <summary>
    /// 更新PLC属性名称下拉选项
    /// </summary>
    /// <param name="t_EquipIndex">设备下标</param>
    private void UpdateThePLCAttributeName_DropDown(int t_EquipIndex)
    {
        // Uses the same scheme as the device list, for the attribute names of one model: option 0
        // stays, option i+1 shows item i, extra options are removed and missing ones are added.
        int t_index = 0;

        PLCAttributeModeData t_data = _PlcAttributeModelView.currentPLCModeDataList[t_EquipIndex];
        if (t_data._AttributeItems.Count < attributeName.options.Count - 1)
        {
            t_index = attributeName.options.Count - 1;

            for (; t_index > t_data._AttributeItems.Count; t_index--)
            {
                attributeName.options.RemoveAt(t_index);
            }

            // 修改共同部分
            t_index = 0;
            for (; t_index < t_data._AttributeItems.Count; t_index++)
            {
                attributeName.options[t_index + 1].text = t_data._AttributeItems[t_index];
            }
        }
        else
        {
            t_index = 0;

            for (; t_index < attributeName.options.Count - 1; t_index++)
            {
                attributeName.options[t_index + 1].text = t_data._AttributeItems[t_index];
            }

            // t_index carries on from the rename loop at options.Count - 1, so adding starts at
            // the first item that has no option yet.
            for (; t_index < t_data._AttributeItems.Count; t_index++)
            {
                attributeName.options.Add(new TMP_Dropdown.OptionData(t_data._AttributeItems[t_index]));
            }
        }
    }

    /// <summary>
    /// 创建新的采集点
    /// </summary>
    public void CreateNew()
    {
        IsEdit = false;
        // A fresh CollectData replaces the edited one, so a later Save raises the create event
        // with this new object.
        currentData = new CollectData();
        ClearTheUIData();
    }
    /// <summary>
    /// 清理UI
    /// </summary>
    private void ClearTheUIData()
    {
        deviceType.value = 0;
        attributeName.value = 0;
        originDataType.value = 0;
        targetDataType.value = 0;
        deviceID.text = "";
        attributeSort.value = 0;
        attributeNumber.text = "";
        dataPath.text = "";
        readQuantity.text = "";
        // The device options are rebuilt after the reset; the attribute options keep whatever list
        // the last device left.
        UpdateThePLCModeAttritube();
        attributeName.value = 0 ;

    }

    /// <summary>
    /// 保存数据
    /// </summary>
    public void Save()
    {
        // Only the four text inputs are checked, so both dropdowns may still sit on their
        // placeholders.
        if (IsAnOptionIsEmpty())
        {
            // 输入文本为空时无法保存
            this.SendMsgTipCom(() =>
            {  
                
            }, UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(20036).Content, () =>
            {
                // 恢复到之前的状态
                if (IsEdit)
                {
                    // currentData has not been changed at this point, so the form returns to the
                    // values last loaded.
                    SetTheDataToUI();
                }
                else
                {
                    ClearTheUIData();
                }
            });

            return;
        }

        // Dropdown choices are saved as their shown text, so a device left on the placeholder
        // stores the placeholder's text.
        currentData.DeviceType = deviceType.captionText.text;
        currentData.AttributeName = attributeName.captionText.text;
        // The chosen attribute's ID stands beside its name in the model; the placeholder leaves it empty.
        currentData.PLCAttrID = deviceType.value == 0 || attributeName.value == 0 ? null
            : _PlcAttributeModelView.currentPLCModeDataList[deviceType.value - 1]._AttributeItemsID[attributeName.value - 1];
        currentData.OriginalDataType = originDataType.captionText.text;
        currentData.TargetDataType = targetDataType.captionText.text;
        currentData.ID = deviceID.text;
        currentData.AttributeSort = attributeSort.captionText.text;
        currentData.AttributeCode = attributeNumber.text;
        currentData.DataPath = dataPath.text;
        currentData.ReadQuantity = readQuantity.text;


        // Editing raises SaveCollectDataEvent with the same object that Open received, and a new
        // entry raises CreateEvent; with no listener, nothing is raised.
        if (IsEdit)
        {
            CollectView.SaveCollectDataEvent?.Invoke(currentData);
        }
        else
        {
            CollectView.CreateEvent?.Invoke(currentData);
        }
    }
    /// <summary>
    /// 取消采集操作
    /// </summary>
    public void Cancel()
    {
        // 在编辑界面
        if (IsEdit)
        {
            // When editing, one choice saves the current inputs through Save; the other closes.
            this.SendMsgTipCom(() =>
            {
                // 保存数据
                Save();
            },20037, null, () =>
            {
                // 关闭编辑界面
                CollectView.CloseEvent?.Invoke();
            });
        }
        else
        {
            // A new entry closes without a prompt.
            CollectView.CloseEvent?.Invoke();
        }
    }

    /// <summary>
    /// 当PLC型号发生改变时，更新下拉菜单的内容
    /// </summary>
    public void Event_OnValueChange()
    {
        // The attribute choice is reset first because its options belong to the previous device; a
        // placeholder device leaves the old options in place.
        attributeName.value = 0;

        if(deviceType.value == 0)
        {
            return;
        }

        UpdateThePLCAttributeName_DropDown(deviceType.value - 1);
    }
    /// <summary>
    /// 输入的信息都已完整
    /// true:有一项信息为空;false:已完整
    /// </summary>
    /// <returns></returns>
    private bool IsAnOptionIsEmpty()
    {
        if (deviceID.text == "" ||
            attributeNumber.text == "" ||
            dataPath.text == "" ||
            readQuantity.text == "")
        {
            return true;
        }

        return false;
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }

}
