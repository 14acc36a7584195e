/*
 * Edits a PLCPath connection record: brand and CPU dropdowns filled from the web API, an IPInput
 * for address and port, acquisition mode, interval and unit, and an enabled toggle. The brand list
 * is fetched once and cached in _plcBrands, while CPU lists are fetched per brand on demand and
 * cached in _plcCpus by brand index. Selecting a brand goes through plcType.onValueChanged into
 * Event_PlcBrandIsChange, which fills the CPU dropdown from the cache or a fetch. Save checks for
 * placeholders, writes the form into pLCData and raises PLCPathView's create or save event, with
 * isCreate choosing which.
 */
using System.Collections.Generic;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PLCPathEditor : MonoBehaviour,IController
{
    #region 私有定义
    /// <summary>
    /// Rows returned by GetTheListDataFromWeb; PLCBrandID keys the CPU query and ProtocolName
    /// labels each brand option.
    /// </summary>
    private class PlcBrand
    {
        public string PLCBrandID;
        public string ProtocolName;
        public string Remark;
    }

    /// <summary>
    /// CPU rows for one brand; CpuName labels each CPU option.
    /// </summary>
    private class PlcCpu
    {
        public string CpuTypeID;
        public string PLCBrandID;
        public string CpuName;
        public string CpuValue;
        public string Remark;
    }


    #endregion
    #region 私有变量
    [SerializeField] private TMP_Dropdown plcType;
    [SerializeField] private TMP_Dropdown cpuType;
    [SerializeField] private TMP_Dropdown AcquisitionMode;
    [SerializeField] private IPInput iPInput;
    [SerializeField] private TMP_InputField port;
    [SerializeField] private TMP_InputField explain;
    [SerializeField] private TMP_InputField AcquisitionInterval;
    [SerializeField] private TMP_Dropdown AcquisitionUnit;
    [SerializeField] private Toggle use;
    [SerializeField] private Toggle unUse;
    private PLCPath pLCData;
    private List<PlcBrand> _plcBrands = null;
    /// <summary>
    /// One slot per brand, in the same order as _plcBrands and the plcType options; a null slot
    /// means that brand's CPUs are not fetched yet.
    /// </summary>
    private List<PlcCpu>[] _plcCpus = null;
    private bool isCreate;
    #endregion
    #region 公开方法
    /// <summary>
    /// Fills the form from the PLC; its stored brand and CPU are selected by text once their
    /// lists have come from the server.
    /// </summary>
    public void OpenEditor(PLCPath plc)
    {
        // pLCData and isCreate are set before InitializedTheDropDown because brand and CPU
        // selection read them. On a first open the brand fetch is awaited, so the lines after it
        // run before the dropdowns are filled.
        pLCData = plc;
        isCreate = false;
        InitializedTheDropDown();
        explain.text = plc.DeviceDescription;
        port.text = plc.Port;
        iPInput.SetData(plc.IP);
        if (plc.state == 1)
        {
            use.isOn = true;
        }
        else
        {
            unUse.isOn = true;
        }

        AcquisitionInterval.text = plc.AcquisitionInterval;
        AcquisitionMode.value = plc.AcquisitionMode;
        AcquisitionUnit.value = plc.AcquisitionUnit;

    }

    public void OpenNew()
    {
        // Text fields start at the placeholder, which IsAnOptionIsEmpty treats as missing; the use
        // and unUse toggles keep their previous state.
        pLCData = new PLCPath();
        explain.text = "请输入...";
        port.text = "请输入...";
        AcquisitionInterval.text = "请输入...";
        iPInput.Open();
        AcquisitionMode.value = 0;
        plcType.value = 0;
        cpuType.value = 0;
        AcquisitionUnit.value = 0;
        // Set before InitializedTheDropDown so the first brand and CPU are selected instead of the
        // ones stored in pLCData.
        isCreate = true;
        InitializedTheDropDown();
    }

    public void Save()
    {

        if (IsAnOptionIsEmpty())
        {
            // Shows localized text 20036; in edit mode its second callback refills the form and
            // reloads the dropdowns, so the stored brand and CPU are selected again.
            this.SendMsgTipCom(() => { },
                GetArchitecture().GetSystem<MultiLanguageSystem>().GeTextData(20036).Content,
                () =>
                {
                    if (isCreate)
                    {
                        // Resets to the placeholder OpenNew uses, which the empty check recognises.
                        explain.text = "请输入...";
                        port.text = "请输入...";
                        AcquisitionInterval.text = "请输入...";
                        iPInput.Open();
                        AcquisitionMode.value = 0;
                        plcType.value = 0;
                        cpuType.value = 0;
                        AcquisitionUnit.value = 0;
                    }
                    else
                    {

                        InitializedTheDropDown();
                        explain.text = pLCData.DeviceDescription;
                        port.text = pLCData.Port;
                        AcquisitionInterval.text = pLCData.AcquisitionInterval;
                        AcquisitionMode.value = pLCData.AcquisitionMode;
                        AcquisitionUnit.value = pLCData.AcquisitionUnit;
                        iPInput.SetData(pLCData.IP);
                        if (pLCData.state == 1)
                        {
                            this.use.isOn = true;
                        }
                        else
                        {
                            unUse.isOn = true;
                        }
                    }

                });
            return;
        }

        // Brand and CPU are stored as caption text, which OpenEditor matches back to an option;
        // mode and unit are stored as option indices, which PLCPathShow maps to labels.
        pLCData.CPU = cpuType.captionText.text;
        pLCData.PLCType = plcType.captionText.text;
        pLCData.AcquisitionMode = AcquisitionMode.value;
        pLCData.AcquisitionInterval = AcquisitionInterval.text;
        pLCData.AcquisitionUnit = AcquisitionUnit.value;
        int use = 0;
        if (this.use.isOn)
        {
            use = 1;
        }

        pLCData.state = use;
        // GetIP cannot reach its empty-field message here, since IsAnOptionIsEmpty has already
        // required all five parts.
        pLCData.IP = iPInput.GetIP();
        pLCData.Port = port.text;
        pLCData.DeviceDescription = explain.text;
        if (isCreate)
        {
            PLCPathView.CreateEvent.Invoke(pLCData);
            // After a create the editor stays on the same object in edit mode, so another Save
            // raises SaveDataSourceEvent.
            isCreate = false;
        }
        else
        {
            PLCPathView.SaveDataSourceEvent.Invoke(pLCData);
        }
    }

    public void Cancel()
    {
        if (isCreate)
        {
            isCreate = false;
            PLCPathView.CancelCreateEvent.Invoke();
        }
        else
        {
            // The form has not been copied into pLCData since the last Save, so re-sending it
            // discards the unsaved edits.
            PLCPathView.SaveDataSourceEvent.Invoke(pLCData);
        }
    }
    #endregion
    #region 数据获取
    /// <summary>
    /// 初始化下拉列表
    /// </summary>
    private async void InitializedTheDropDown()  
    { 
         
        // With no brand list cached, the fetch is awaited and its callback selects the brand; once
        // the list is cached, selection happens at once.
        if (_plcBrands == null)
        {
            CallBack_ReceivePlcBrandData(await NetMgr.WebApi.GetTheListDataFromWeb<PlcBrand>("ProtocolName", "",
                                                                        "CONTAINS", "SystemProject",
                                                                        "GetSysPlcBrandListAsync", false)); 
        }
        else
        {
            SelectTheBrandOfThePlc();
        }
    }

    /// <summary>
    /// 选中所编辑PLC的品牌（新建时为第一个），并载入该品牌的CPU
    /// </summary>
    private void SelectTheBrandOfThePlc()
    {
        // SetValueWithoutNotify plus an explicit Invoke makes the CPU load run even when the index
        // is unchanged, since assigning an unchanged value raises no event, and not twice when it
        // does change.
        plcType.SetValueWithoutNotify(isCreate ? 0 : CreateCollection.IsDropDownContainsTheText(plcType, pLCData.PLCType));
        plcType.onValueChanged.Invoke(plcType.value);
    }

    /// <summary>
    /// plcType对应的值需要使用cpu
    /// </summary>
    /// <param name="t_index"></param>
    private async void Event_PlcBrandIsChange(int t_index) 
    {
        // t_index is a brand index and needs _plcCpus and _plcBrands, which exist because this
        // listener is added only in CallBack_ReceivePlcBrandData.
        if(_plcCpus[t_index]== null)
        {
            CallBack_ReceivePlcCpuData(t_index, await NetMgr.WebApi.GetTheListDataFromWeb<PlcCpu>("PLCBrandID",
                                                      _plcBrands[t_index].PLCBrandID, "=", "SystemProject",
                                                      "GetSysPlcCpuListAsync", false));
        }
        else
        {
            // Cached brand: fills CPUs at once and selects the edited PLC's CPU (else the first),
            // or blanks the caption when the brand has none.
            SetTheDropDownOptions_cpu(cpuType, _plcCpus[t_index]);
            if (cpuType.options.Count == 0)
            {
                cpuType.captionText.text = "";
            }
            else
            {
                cpuType.value = isCreate ? 0 : CreateCollection.IsDropDownContainsTheText(cpuType, pLCData.CPU);
                cpuType.captionText.text = cpuType.options[cpuType.value].text;
            }
        }
    }

    private void CallBack_ReceivePlcBrandData(List<PlcBrand> t_datas)
    {
        SetTheDropDownOptions_PLCBrand(plcType, t_datas);
        _plcBrands = t_datas;
        // Runs once per brand fetch; because the cache is kept afterwards, that happens only on
        // the first InitializedTheDropDown.
        plcType.onValueChanged.AddListener(Event_PlcBrandIsChange);
        if (_plcCpus == null)
        {
            // The cache is sized from the first brand list, and selecting the brand loads CPUs for
            // the initially shown brand.
            _plcCpus = new List<PlcCpu>[_plcBrands.Count];
            SelectTheBrandOfThePlc();
        }

    }

    private void CallBack_ReceivePlcCpuData(int t_index, List<PlcCpu> t_datas)
    {
        // Stored under the brand they were asked for, and shown only if it is still the selected
        // one (the selection may have changed during the fetch).
        _plcCpus[t_index] = t_datas;
        // For example, if brand 2 is asked for and the user picks cached brand 1 before the reply,
        // brand 2's CPUs are cached here but not shown.
        if (t_index != plcType.value)
        {
            return;
        }
        SetTheDropDownOptions_cpu(cpuType, t_datas);
        if(t_datas.Count==0)
        {
            cpuType.captionText.text = "";
        }
        else
        {
            cpuType.value = isCreate ? 0 : CreateCollection.IsDropDownContainsTheText(cpuType, pLCData.CPU);
        }
        
    }


    private void SetTheDropDownOptions_PLCBrand(TMP_Dropdown t_dropDown, List<PlcBrand> t_datas)
    {
        int index = 0;
        // Reuses existing OptionData entries. With 5 options and 3 brands, indices 4 and 3 are
        // removed and 0 to 2 renamed; with 2 options and 4 brands, 0 and 1 are renamed and 2 and 3
        // added. An empty list removes every option.
        if (t_datas.Count < t_dropDown.options.Count)
        {
            index = t_dropDown.options.Count - 1;
            for (; index >= t_datas.Count; index--)
            {
                t_dropDown.options.RemoveAt(index);
            }
            index = 0;
            for (; index < t_datas.Count; index++)
            {
                t_dropDown.options[index].text = t_datas[index].ProtocolName;
            }
        }
        else
        {
            index = 0;
            for (; index < t_dropDown.options.Count; index++)
            {
                t_dropDown.options[index].text = t_datas[index].ProtocolName;
            }
             index = t_dropDown.options.Count;
            for (; index < t_datas.Count; index++)
            {
                t_dropDown.options.Add(new TMP_Dropdown.OptionData(t_datas[index].ProtocolName));
            }
        }
        // Updates the caption to the renamed option at the current value.
        t_dropDown.RefreshShownValue();
    }

    private void SetTheDropDownOptions_cpu(TMP_Dropdown t_dropDown, List<PlcCpu> t_datas)
    {
        // Same reuse of options as SetTheDropDownOptions_PLCBrand, labelled by CpuName.
        int index = 0;
        if (t_datas.Count < t_dropDown.options.Count)
        {
            index = t_dropDown.options.Count - 1;
            for (; index >= t_datas.Count; index--)
            {
                t_dropDown.options.RemoveAt(index);
            }
           
            index = 0;
            for (; index < t_datas.Count; index++)
            {
                t_dropDown.options[index].text = t_datas[index].CpuName;
            }
        }
        else
        {
            index = 0;
            for (; index < t_dropDown.options.Count; index++)
            {
                t_dropDown.options[index].text = t_datas[index].CpuName;
            }
            index = t_dropDown.options.Count;
            for (; index < t_datas.Count; index++)
            {
                t_dropDown.options.Add(new TMP_Dropdown.OptionData(t_datas[index].CpuName));
            }
        }
        t_dropDown.RefreshShownValue();
    }

    private bool IsAnOptionIsEmpty()
    {
        // Only the exact placeholder counts as missing for these three fields; the IP parts count
        // as missing when empty.
        if (explain.text == "请输入..." ||
           port.text=="请输入..."||
           AcquisitionInterval.text == "请输入...")
        {
            return true;
        }
        else
        {
            return iPInput.IsAnOptionIsEmpty();
        }
    }

    #endregion

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
