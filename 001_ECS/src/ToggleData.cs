using static StatesManager;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Data for one menu toggle or button and the editor state it switches to.
/// </summary>
public class ToggleData : MonoBehaviour
{
    public int groupIndex;//组号
    public string groupKey;//这是toggle数据组
    /// <summary>
    /// Toggle绑定到的物体
    /// </summary>
    public string thisToggle;
    /// <summary>
    /// Toggle组件
    /// </summary>
    public Toggle thisToggleToggle;
    /// <summary>
    /// 按钮名字
    /// </summary>
    public string buttonName;
    /// <summary>
    /// 按钮文字
    /// </summary>
    public string buttonText;
    /// <summary>
    /// Button组件
    /// </summary>
    public Button thisButtonButton;
    public TMP_Text text;

    /// <summary>
    /// 高亮操作的Image
    /// </summary>
    public List<Image> clickImage;
    /// <summary>
    /// 是否是按钮
    /// </summary>
    public bool isButton;
    /// <summary>
    /// 想点击时需要修改为目标状态
    /// </summary>
    public E_StateType inState;
    /// <summary>
    /// 是否现在就处于目标状态
    /// </summary>
    public bool isInState=true;
    /// <summary>
    /// 是否可以点击已经打开的UI关闭他
    /// </summary>
    public bool isCanClickClose= true;

    /// <summary>
    /// 关闭当前开启的，打开到此时是否返回状态
    /// </summary>
    public bool isReturnState= true;

    /// <summary>
    /// 当当前处于此状态时允许被开启的封口
    /// </summary>
    public List<int> onlyAllowToOpen = new List<int>();
    /// <summary>
    /// 点击之后执行的动作，写函数生成
    /// </summary>
    public Action action;

    /// <summary>
    /// -1 is the default for both.
    /// </summary>
    public int max=-1;
    public int min = -1;

}
