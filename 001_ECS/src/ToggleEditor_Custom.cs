/*
 * Extends the custom toggle with edit and remove buttons. The edit button opens a shared
 * EditorPageMask at the button's position with the current label, and renames the toggle when the
 * mask reports a save. The remove button passes the toggle's index and on state to a registered
 * callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//附带删除和编辑按钮的toggle
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(EventTrigger))]
public class ToggleEditor_Custom : Toggle_Custom
{
    public Button _editorBtn;
    public Button _RemoveBtn;
    EditorPageMask _maskPage;
    Del_Event Event_RemoveCallBack;
    public void BindTheEditorPageMask(EditorPageMask t_maskPage, Del_Event t_removeEvent)
    {
        this._maskPage = t_maskPage;
        this.Event_RemoveCallBack = t_removeEvent;
    }
    /// <summary>
    /// 进入编辑状态时隐藏编辑按钮
    /// </summary>
    public void Call_EnterTheEditorState(bool t_IsEditor)
    {
        // True shows both buttons, and false hides them.
        this._editorBtn.gameObject.SetActive(t_IsEditor);
        this._RemoveBtn.gameObject.SetActive(t_IsEditor);
    }
    private void Event_MaskCallBack(string name, bool IsSave)
    {
        if(IsSave)
        {
            _text.text = name;
        }
    }

    public void Event_ClickTheEditorBtn()
    {
        this._maskPage.ResetTheMask(this._text.text, this._editorBtn.transform.position, Event_MaskCallBack);
    }
    public void Event_ClickTheRemoveBtn()
    {
        // Without a bound callback, removal does nothing.
        if(this.Event_RemoveCallBack != null)
        {
            this.Event_RemoveCallBack(this._btnIndex, this._isOn);
        }
    }
}
