/*
 * One row of decode-data editing with an index label, a code and a note. In edit mode it shows
 * input fields and a remove button, and otherwise it shows plain texts. The owner calls
 * OnInitialized, then ResetValueOfTheItem, and calls ResetIndexOfTheItem after rows before it are
 * removed, so the index the remove button reports keeps matching the row's place in the list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 解码数据配置：
/// </summary>
public class DecodeDataItemUI : MonoBehaviour
{
    public TextMeshProUGUI _ID_Text;

    public TMP_InputField _Code_InputF;
    public TextMeshProUGUI _Code_Text;

    public TMP_InputField _Notes_InputF;
    public TextMeshProUGUI _Notes_Text;

    public Button _RemoveBtn;

    private int _itemIndex;

    public delegate void Del_RemoveEvent(int t_btnIndex);
    private Del_RemoveEvent Event_Remove;

    public void OnInitialized()
    {
        Event_Remove = null;

        // Clearing first means repeated initialisation leaves a single listener.
        _RemoveBtn.onClick.RemoveAllListeners();
        _RemoveBtn.onClick.AddListener(Event_RemoveTheItem);
    }

    public void ResetValueOfTheItem(int t_index, string t_codeV, string t_notesV, Del_RemoveEvent t_callBack)
    {
        _itemIndex = t_index;
        // The label is one-based with two digits: index 0 shows "01" and index 9 shows "10".
        _ID_Text.text = (t_index + 1).ToString("D2");

        _Code_InputF.text = t_codeV;
        _Code_Text.text = t_codeV;
        _Notes_InputF.text = t_notesV;
        _Notes_Text.text = t_notesV;

        Event_Remove = t_callBack;
    }

    /// <summary>
    /// Only the stored index changes; the visible label keeps its old number.
    /// </summary>
    public void ResetIndexOfTheItem(int t_index)
    {
        _itemIndex = t_index;
    }

    /// <summary>
    /// 获取编辑器状态
    /// </summary>
    /// <param name="t_IsEditor"></param>
    public void EnterTheEditor(bool t_IsEditor)
    {
        _Code_InputF.gameObject.SetActive(t_IsEditor);
        _Notes_InputF.gameObject.SetActive(t_IsEditor);

        _Code_Text.gameObject.SetActive(!t_IsEditor);
        _Notes_Text.gameObject.SetActive(!t_IsEditor);

        _RemoveBtn.gameObject.SetActive(t_IsEditor);
    }

    private void Event_RemoveTheItem()
    {
        // A row whose callback was cleared in OnInitialized and never set does nothing when its
        // remove button is clicked.
        if (Event_Remove != null)
        {
            Event_Remove(_itemIndex);
        }
    }

    // 在保存子项的信息时使用：
    public void Call_GetTheInputValue(ref string t_codeV, ref string t_notesV)
    {
        t_codeV = _Code_InputF.text;
        t_notesV = _Notes_InputF.text;

        // The read-only texts get the edited values, so they match once edit mode is left.
        _Code_Text.text = t_codeV;
        _Notes_Text.text = t_notesV;
    }

}
