/*
 * A popup the editor uses when adding items: it holds a name input and two buttons. ResetTheMask
 * fills in the name, moves the buttons, stores the callback and shows the popup. Either button
 * passes the current input text to that callback, with true for the first button and false for the
 * second, and then hides the popup. OnInitialized fills any unassigned reference from the child
 * order and hides the object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用于编辑器，新增项时的界面
/// </summary>
public class EditorPageMask : MonoBehaviour
{
    public GameObject _mask;
    public Transform _btnRoot;

    public Button _Button1;
    public Button _Button2;

    public TMP_InputField _InputField;

    public delegate void Del_BtnClick(string t_name, bool t_isConfirm);
    private Del_BtnClick Event_ClickCallBack;

    /// <summary>
    /// 2022.10.20修改使用图片 之前传入的是精灵颜色
    /// </summary>
    public void OnInitialized(Sprite t_btn1S, Sprite t_btn2S)
    {
        if (_mask == null)
        {
            _mask = gameObject;
        }

        if (_btnRoot == null)
        {
            // Expected layout: the button root is child 0, and under it the buttons are children 0
            // and 1 and the input field is child 2.
            _btnRoot = transform.GetChild(0);
        }

        if (_Button1 == null)
        {
            _Button1 = _btnRoot.GetChild(0).GetComponent<Button>();
            // Click listeners are attached only in these lookup branches.
            _Button1.onClick.AddListener(Event_ClickBtn1);

        }

        if (_Button2 == null)
        {
            _Button2 = _btnRoot.GetChild(1).GetComponent<Button>();
            _Button2.onClick.AddListener(Event_ClickBtn2);
        }

        if (_InputField == null)
        {
            _InputField = _btnRoot.GetChild(2).GetComponent<TMP_InputField>();
        }

        gameObject.SetActive(false);
    }

    public void ResetTheMask(string t_name, Vector3 t_btnRootPos, Del_BtnClick t_callBack)
    {
        // 2022.10.20使用直接构造的文本
        _InputField.text = t_name;

        // Sets the world position, so the buttons appear at the point the caller passes in.
        _btnRoot.position = t_btnRootPos;

        // Each call replaces the callback, so only the latest caller is told of a click.
        Event_ClickCallBack = t_callBack;
        gameObject.SetActive(true);
    }

    public void Event_ClickBtn1()
    {
        if (Event_ClickCallBack != null)
        {
            Event_ClickCallBack(_InputField.text, true);
        }
        gameObject.SetActive(false);
    }

    public void Event_ClickBtn2()
    {
        if (Event_ClickCallBack != null)
        {
            Event_ClickCallBack(_InputField.text, false);
        }
        gameObject.SetActive(false);
    }
}
