using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plain data for one editor button: its name, on and off icons and click handler.
/// </summary>
public class EditorModelButtonData
{
    /// <summary>
    /// 按钮名字
    /// </summary>
    public string buttonName;
    /// <summary>
    /// 按钮图标开
    /// </summary>
    public Sprite buttonIconOn;
    /// <summary>
    /// 按钮图标关
    /// </summary>
    public Sprite buttonIconOff;
    /// <summary>
    /// 按钮点击事件
    /// </summary>
    public UnityAction clickAction;

}
