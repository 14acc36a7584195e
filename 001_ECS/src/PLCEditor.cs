/*
 * Edits one PLCData record either in create mode (OpenNew) or in edit mode (SetData), and the
 * IsCreate flag decides how Save, Cancel and the validation message restore the form. Save copies
 * the form into currentPLCData only after the four text fields are filled, then hands the record
 * to PLCDataView's create or save event. The data type is stored as the dropdown's caption text,
 * and the control flag as 1 or 0 from the Use toggle.
 */
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PLCEditor : MonoBehaviour,IController
{
    [SerializeField] private TMP_Dropdown DataType;
    [SerializeField] private TMP_InputField Code;
    [SerializeField] private TMP_InputField Start;
    [SerializeField] private TMP_InputField End;
    [SerializeField] private TMP_InputField DeviceDescription;
    [SerializeField] private Toggle Use;
    [SerializeField] private Toggle Unse;
    
    private PLCData currentPLCData;
    private bool IsCreate;
    public void SetData(PLCData pLCData)
    {
        IsCreate = false;
        currentPLCData = pLCData;
        // Selects the saved type's option, then writes its text into the caption, so the saved type
        // shows even if it is not among the dropdown options.
        DataType.value = CreateCollection.IsDropDownContainsTheText(DataType, pLCData.DataType);
        DataType.captionText.text = pLCData.DataType;
        Code.text = pLCData.Code;
        Start.text= pLCData.Start;
        End.text = pLCData.End;
        DeviceDescription.text = pLCData.DeviceDescription;
        // IsContrl 1 turns Use on and any other value turns Unse on; only the matching toggle is
        // set here.
        if (pLCData.IsContrl==1)
        {
            Use.isOn= true;
        }
        else
        {
            Unse.isOn= true;
        }
    }

    public void OpenNew()
    {
        IsCreate = true;
        currentPLCData = new PLCData();
        DataType.value = 0;
        Code.text= ""; 
        Start.text= ""; 
        End.text= "";  
        DeviceDescription.text = "";
        Use.isOn= true;
    }

    public void Save()
    {
        
        // DataType is not part of this check, so only the four text fields block a save.
        if (IsAnOptionIsEmpty())
        {
            // Shows localized text 20036; its second callback repeats the field settings of
            // OpenNew or SetData, blanking the form in create mode or reloading the stored record
            // in edit mode, without changing IsCreate.
            this.SendMsgTipCom(() => {}   
                ,GetArchitecture().GetSystem<MultiLanguageSystem>().GeTextData(20036).Content,()=>
                {
                    if (IsCreate)
                    {
                        DataType.value = 0;
                        Code.text = "";
                        Start.text = "";
                        End.text = "";
                        DeviceDescription.text = "";
                        Use.isOn = true;
                    }
                    else
                    {
                        DataType.value = CreateCollection.IsDropDownContainsTheText(DataType, currentPLCData.DataType);
                        DataType.captionText.text = currentPLCData.DataType;
                        Code.text = currentPLCData.Code;
                        Start.text = currentPLCData.Start;
                        End.text = currentPLCData.End;
                        DeviceDescription.text = currentPLCData.DeviceDescription;
                        if (currentPLCData.IsContrl == 1)
                        {
                            Use.isOn = true;
                        }
                        else
                        {
                            Unse.isOn = true;
                        }
                    }
                });
            return;
        }
        // The caption rather than the selected option is saved, so a type shown by SetData but
        // absent from the options survives an unchanged save.
        currentPLCData.DataType = DataType.captionText.text;
        currentPLCData.Code = Code.text;
        currentPLCData.Start = Start.text;
        currentPLCData.End = End.text;
        currentPLCData.DeviceDescription = DeviceDescription.text;
        if (Use.isOn)
        {
            currentPLCData.IsContrl = 1;
        }
        else
        {
            currentPLCData.IsContrl = 0;
        }
        if (!IsCreate)
        {
            PLCDataView.SaveDataSourceEvent.Invoke(currentPLCData);
        }
        else
        {
            PLCDataView.CreateEvent.Invoke(currentPLCData);
        }
    }
    

    /// <summary>
    /// Cancelling an edit re-sends currentPLCData, which holds no unsaved form edits because fields
    /// are copied into it only by Save; cancelling a create only closes the editor, and does
    /// nothing if CloseEditorEvent has no listener.
    /// </summary>
    public void Cancel()
    {
        if (IsCreate)
        {
            PLCDataView.CloseEditorEvent?.Invoke();
        }
        else
        {
            PLCDataView.SaveDataSourceEvent.Invoke(currentPLCData);
        }
    }
    private bool IsAnOptionIsEmpty()
    {
        if (Code.text==""||Start.text==""||End.text==""||DeviceDescription.text=="")
        {
            return true;
        }

        return false;
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
