/*
 * Fills a read-only panel's texts from one PLCData through Set_Tooltip. Its Editor and Delete
 * buttons invoke PLCDataView's static events, which PLCDataView binds to OpenEditor and
 * RemoveData.
 */
using SyvoZo;
using TMPro;
using UnityEngine;

public class PLCDataShow : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI DataType;
    [SerializeField] TextMeshProUGUI Code;
    [SerializeField] TextMeshProUGUI Start;
    [SerializeField] TextMeshProUGUI End;
    [SerializeField] TextMeshProUGUI DeviceDescription;
    [SerializeField] TextMeshProUGUI IsContrl;

    public void SetData(PLCData pLCData)
    {
        this.Set_Tooltip(DataType, pLCData.DataType);
        this.Set_Tooltip(Code, pLCData.Code);
        this.Set_Tooltip(Start, pLCData.Start);
        this.Set_Tooltip(End, pLCData.End);
        this.Set_Tooltip(DeviceDescription, pLCData.DeviceDescription);
        // An IsContrl value of 0 reads as "否" (no); any other value reads as "是" (yes).
        this.Set_Tooltip(IsContrl, pLCData.IsContrl == 0 ? "否" : "是");
    }

    public void Editor()
    {
        PLCDataView.EditorEvent();
    }

    public void Delete()
    {
        PLCDataView.DeleteDataEvent();
    }
}
