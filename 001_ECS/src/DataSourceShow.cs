/*
 * Fills text fields from a DataSource and forwards an edit request to DataSourceView's static
 * EditorEvent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 数据源显示
/// </summary>
public class DataSourceShow : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI dataName;

    [SerializeField]
    private TextMeshProUGUI dataType;
    
    [SerializeField]
    private TextMeshProUGUI Explain;

    [SerializeField]
    private TextMeshProUGUI state;

    public void SetData(DataSource dataSource)
    {
        dataName.text = dataSource.DataName;
        dataType.text = dataSource.DataType;
        // The label and the value are wrapped in TextMeshPro rich-text color tags.
        Explain.text = "<color=#00A43D>说明:</color>" + $"<color=#2A2A2A>{dataSource.Explain}</color>";
        // Any state other than Close is shown as enabled.
        state.text = dataSource.state == (int)DataStatus.Close ? "未启用" : "启用";
    }

    public void Editor()
    {
        // The ?. skips the call when nothing is subscribed.
        DataSourceView.EditorEvent?.Invoke();
    }

    public void Delete()
    {
        
    }
}
