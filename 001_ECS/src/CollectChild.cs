/*
 * Displays one CollectData record as a row of text fields and turns its edit and delete buttons
 * into calls to CollectView's static EditorEvent and DeleteDataEvent, passing the record last
 * given to SetData. The listeners are attached in Start, so the buttons do nothing until Start has
 * run.
 */
using TMPro;
using UnityEngine;
using SyvoZo;

public class CollectChild : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI number;//序号
    [SerializeField] TextMeshProUGUI sheBeiLeiXin;//设备类型
    [SerializeField] TextMeshProUGUI ID;//库表ID
    [SerializeField] TextMeshProUGUI shuXinName;//属性名称
    [SerializeField] TextMeshProUGUI ShuXinCode;//属性编码 对应设备自带的数据bn
    [SerializeField] TextMeshProUGUI ShuXinSort;//属性排序
    [SerializeField] TextMeshProUGUI yuanShiShuJuLeiXin;//原始数据类型
    [SerializeField] TextMeshProUGUI muBiaoShuJuLeiXin;//目标数据类型
    [SerializeField] TextMeshProUGUI shuJuDuQuWeiZhi;//数据读取位置
    [SerializeField] TextMeshProUGUI duQuShuLiang;//读取数量
    CollectData currentData;
    UnityEngine.UI.Button Editor_Btn;
    UnityEngine.UI.Button Delete_Btn;
    void Start()
    {
        // Buttons are found by child name. A missing child or a missing Button component leaves
        // that action unwired, and no error is raised.
        var editor = transform.Find("Editor");
        if (editor != null)
        {
            Editor_Btn = editor.GetComponent<UnityEngine.UI.Button>();
            if (Editor_Btn != null)
            {
                Editor_Btn.onClick.AddListener(Editor);
            }
        }
        var deleteObj = transform.Find("Delete");
        if (deleteObj != null)
        {
            Delete_Btn = deleteObj.GetComponent<UnityEngine.UI.Button>();
            if (Delete_Btn != null)
            {
                Delete_Btn.onClick.AddListener(Delete);
            }
        }
    }
    public void SetData(CollectData collectData)
    {
        // A null record only hides the row, and currentData keeps the previous record.
        if (collectData == null)
        {
            this.Hide();
            return;
        }
        currentData = collectData;
        number.Set_Tooltip(collectData.serialNumber);
        sheBeiLeiXin.Set_Tooltip(collectData.DeviceType);
        ID.Set_Tooltip(collectData.ID);
        shuXinName.Set_Tooltip(collectData.AttributeName);
        ShuXinCode.Set_Tooltip(collectData.AttributeCode);
        ShuXinSort.Set_Tooltip(collectData.AttributeSort);
        yuanShiShuJuLeiXin.Set_Tooltip(collectData.OriginalDataType);
        muBiaoShuJuLeiXin.Set_Tooltip(collectData.TargetDataType);
        shuJuDuQuWeiZhi.Set_Tooltip(collectData.DataPath);
        duQuShuLiang.Set_Tooltip(collectData.ReadQuantity);
    }

    public void Editor()
    {
        // Because of the ?., a click does nothing when no CollectView handler is subscribed.
        CollectView.EditorEvent?.Invoke(currentData);
    }
    public void Delete()
    {
        CollectView.DeleteDataEvent?.Invoke(currentData);
        // Cleared after the event fires, so a later Editor click on this row passes null unless
        // SetData is called again.
        currentData = null;
    }
}
