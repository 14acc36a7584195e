/*
 * One attribute row with a numbered label, an editable name and a remove button. A manager
 * initialises it, fills it with a zero-based index and text, and can renumber it. Removing calls
 * back with the row's index, then moves the row to the end of its parent and hides it.
 */
using RenderHeads.Media.AVProMovieCapture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PLCAttributeItemChild : MonoBehaviour
{
    public TextMeshProUGUI _ID;
    public TMP_InputField _InputField;
    public Button _RemoveBtn;

    public bool t_isOn;
    private int _btnIndex;
    private DecodeDataItemUI.Del_RemoveEvent _removeEvent;

    public void OnInitializedItem()
    {
        if (_ID == null)
        {
            _ID = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        }
        if (_InputField == null)
        {
            _InputField = transform.GetChild(1).GetComponent<TMP_InputField>();
        }
        if (_RemoveBtn == null)
        {
            _RemoveBtn = transform.GetChild(2).GetComponent<Button>();
        }

        // Removing the handler before adding it keeps repeated initialisation from attaching it
        // twice.
        _RemoveBtn.onClick.RemoveListener(Evemt_RemoveClick);
        _RemoveBtn.onClick.AddListener(Evemt_RemoveClick);
        SetTheItemState(true);
    }

    /// <summary>
    /// 重置该项属性组件
    /// </summary>
    /// <param name="t_index">从0开始</param>
    /// <param name="t_infos"></param>
    /// <param name="t_fontSize"></param>
    public void ResetTheAttributeItem(int t_index, string t_infos, int t_fontSize, DecodeDataItemUI.Del_RemoveEvent t_removeEvent)
    {
        _btnIndex = t_index;
        SetTheItemState(true);

        // The label is one-based and two digits wide: index 0 shows 01 and index 11 shows 12.
        _ID.text = (_btnIndex + 1).ToString("D2");
        _ID.fontSize = t_fontSize;
        _InputField.text = t_infos;
        _InputField.pointSize = t_fontSize;
        _removeEvent = t_removeEvent;
    }
    /// <summary>
    /// 重新设置按键下标
    /// </summary>
    /// <param name="t_index">下标</param>
    public void ResetTheBtnIndex(int t_index)
    {
        _btnIndex = t_index;
        // Like ResetTheAttributeItem the index is zero-based and the label is shifted by one.
        _ID.text = (_btnIndex + 1).ToString("D2");
    }

    /// <summary>
    /// 设置组件的显示状态
    /// </summary>
    /// <param name="t_state">true：显示，false:隐藏</param>
    public void SetTheItemState(bool t_state)
    {
        // t_isOn mirrors the last state set here, so setting an unchanged state does no work.
        if(t_isOn == t_state)
        { 
            return;
        }

        t_isOn = t_state;
        this.gameObject.SetActive(t_isOn);
    }
    /// <summary>
    /// 获取到属性名
    /// </summary>
    public string GetTheAttributeName()
    {
        return _InputField.text;
    }

    private void Evemt_RemoveClick()
    {
        // 调用界面管理模块的方法
        _removeEvent(_btnIndex);
        // Moving the row to the last sibling keeps hidden rows after the visible ones under the
        // parent.
        transform.SetAsLastSibling();
        this.SetTheItemState(false);
    }

}
