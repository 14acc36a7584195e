/*
 * A clickable tab that tracks its own on state and shows it by swapping its sprite or image color,
 * and optionally its text color. OnInitialized must run first: it registers pointer enter, click
 * and exit handlers through EventManager and records the default look. Each click asks the
 * Del_Event callback whether to accept the new state. On acceptance the tab flips, and its
 * optional group switches off the sibling tabs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(EventTrigger))]
public class Toggle_Custom : MonoBehaviour
{
    [Header("点击切换图片？(true为切换图片，false为切换颜色)")]
    public bool _IsSwitchImg;
    [Header("按下时的图片")]
    public Sprite _PressImageSprite;//on时的sprite
    Sprite _defaultImageSprite;//默认sprite
    [Header("按下时的图片颜色")]
    public Color _PressImageColor;//on时的颜色
    Color _defaultImageColor;//默认颜色
    [Header("点击切换按钮文本颜色？(true为切换颜色)")]
    public bool _IsSwitchFontColor;
    public Image _image;
    public TextMeshProUGUI _text;
    [Header("按下时的字体颜色")]
    public Color _PressFontColor;//on时的点击颜色
    Color _defaultFontColor;//点击默认颜色
    [Header("鼠标经过时的颜色")]
    public Color _MouseEnterColor;//未on的状态下的鼠标进入颜色
    /// <summary>
    /// _CanClickConcel lets a click turn an on tab off; when it is false, clicks on an on tab are
    /// ignored.
    /// </summary>
    public bool _CanClickConcel;
    public bool _isOn;//switch状态
    public ToggleGroup_Custom _ToggleGroup;
    /// <summary>
    /// Protected so that subclasses can pass the index to their own callbacks.
    /// </summary>
    protected int _btnIndex;    // 按钮索引值
    Del_Event Event_CallBack;    // 按钮的点击事件
    bool _isInitialized;

    /// <summary>
    /// Runs only once, and later calls return at once. It also clears the click callback, so
    /// ResetTheToggleClickEvent must be called after it.
    /// </summary>
    public void OnInitialized()
    {
        if (this._isInitialized)
        {
            return;
        }
        this._isInitialized = true;
        this._isOn = false;
        this._image = transform.GetComponent<Image>();
        //为按钮绑定事件通知
        AddTheEventsToGameobj();
        //初始化按钮固定状态参数
        InitializedToggleParameter();
        this.Event_CallBack = null;
    }
    /// <summary>
    /// 刷新选项卡的数据状态
    /// </summary>
    public void ResetTheToggleTransform(Vector2 t_pos, Vector2 t_size)
    {
        this._image.rectTransform.anchoredPosition = t_pos;
        this._image.rectTransform.sizeDelta = t_size;
    }
    /// <summary>
    /// 刷新选项卡的数据状态
    /// </summary>
    public void ResetTheToggleTextParameter(string t_textContent, int t_fontSize)
    {
        if (this._text == null)
            return;
        this._text.text = t_textContent;
        this._text.fontSize = t_fontSize;
    }

    /// <summary>
    /// 刷新选项卡的数据状态
    /// </summary>
    public void ResetTheTogglePressState(bool t_targetState)
    {
        // Turning on uses either the press sprite or the press color. Turning off also always
        // restores the default color, which clears any hover color left by Event_MouseEnter.
        // Changing the text color needs _text to be assigned.
        this._isOn = t_targetState;
        if (_isOn == true)
        {
            // 切换图标
            if (_IsSwitchImg)
            {
                this._image.sprite = this._PressImageSprite;
            }
            else
            {
                _image.color = _PressImageColor;
            }
            // 切换文本颜色
            if (_IsSwitchFontColor)
            {
                _text.color = _PressFontColor;
            }
        }
        else
        {
            // 切换图标
            if (_IsSwitchImg)
            {
                this._image.sprite = this._defaultImageSprite;
            }
            this._image.color = _defaultImageColor;
            // 切换文本颜色
            if (_IsSwitchFontColor)
            {
                _text.color = _defaultFontColor;
            }
        }

    }
    /// <summary>
    /// 刷新选项卡的数据状态
    /// </summary>
    public void ResetTheToggleClickEvent(int t_index, Del_Event t_callBack)
    {
        this._btnIndex = t_index;
        this.Event_CallBack = t_callBack;
    }
    /// <summary>
    /// 获取选项卡名称
    /// </summary>
    public string GetNameOfTheToggle()
    {
        return this._text.text;
    }

    ///为脚本所在对象绑定指定事件
    protected virtual void AddTheEventsToGameobj()
    {
        Singleton<EventManager>.Instance.AddEventTriggerForObj(this.gameObject, EventTriggerType.PointerEnter, Event_MouseEnter);
        Singleton<EventManager>.Instance.AddEventTriggerForObj(this.gameObject, EventTriggerType.PointerClick, Event_Click);
        Singleton<EventManager>.Instance.AddEventTriggerForObj(this.gameObject, EventTriggerType.PointerExit, Event_MouseExit);
    }

    void InitializedToggleParameter()
    {
        // Defaults are read once from the current look, so any look applied later is replaced when
        // the tab turns off.
        if(_IsSwitchImg)
        {
            _defaultImageSprite = _image.sprite;
        }
        _defaultImageColor = _image.color;
        if (_text == null)
            return;
        if (_IsSwitchFontColor)
        {
            _defaultFontColor = _text.color;
        }
    }
    public void Event_Click(BaseEventData t_eventData)
    {
        if (!this._CanClickConcel && _isOn)
            return;
        if (Event_CallBack == null)
            return;
        // The callback receives the state the tab would move to. For example, clicking an off tab
        // passes true, and only a true return turns the tab on and makes the group switch off the
        // other tabs.
        if (Event_CallBack(this._btnIndex, !this._isOn))
        {
            //调用内部函数来切换状态
            this.ResetTheTogglePressState(!this._isOn);
            if (_ToggleGroup != null)
            {
                _ToggleGroup.Call_ToggleClick(this);
            }
        }       
    }
    public void Call_CancelTheSelectedState()
    {
       // Switches the tab off without calling the click callback, which is how the group turns off
       // sibling tabs.
       if(_isOn)
        {
            _image.color = _defaultImageColor;
            this.ResetTheTogglePressState(!this._isOn);
        }
    }
    private void Event_MouseEnter(BaseEventData eventData)
    {
        // Hover tinting applies only while the tab is off, so an on tab keeps its press look.
        if(_isOn)
        {
            return;
        }
        _image.color = _MouseEnterColor;
    }
    private void Event_MouseExit(BaseEventData eventData)
    {
        if (_isOn)
        {
            return;
        }
        _image.color = _defaultImageColor;
    }
    /// <summary>
    /// Returns whether the click is accepted.
    /// </summary>
    public delegate bool Del_Event(int t_btnIndex, bool t_isOn);
}
