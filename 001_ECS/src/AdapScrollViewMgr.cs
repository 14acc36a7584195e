/*
 * Lays out the children of a content rect as a vertical list of fixed-size items separated by a
 * padding, and scrolls that content from a Scrollbar. Each public call first resizes the content
 * to fit its children, never shorter than its parent, and sets the scrollbar handle size. It then
 * positions some or all children and re-applies the scrollbar value to move the content. The _vec2
 * field is scratch space reused by every method, so its value means nothing between calls. Setup
 * runs in Awake and is skipped when the scrollbar or content is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdapScrollViewMgr : MonoBehaviour
{
    public GameObject _InstanceObj;
    public Scrollbar _Scrollbar;

    [Header("注意内容框的锚点要为top-stretch")]
    public RectTransform _Content;//内容框
    public Vector2 _ItemSize;//每项的宽高

    /// <summary>
    /// Parent of _Content, whose height serves as the visible viewport height; it is set only
    /// during initialization.
    /// </summary>
    RectTransform _maskRectt;

    [SerializeField]
    float _padding;//上下两项的空填充值
    Vector2 _vec2;

    private void Awake() {
        Call_OnInitialized();
    }

    void Call_OnInitialized()//初始化方法
    {
        if (_Scrollbar == null || _Content == null)
        {
            return;
        }
        _Scrollbar.onValueChanged.AddListener(Event_OnValueChangeOfScrollbar);
        _maskRectt = _Content.parent as RectTransform;//获取容器框

        Call_UpdateTheAllItems();//更新所有的项目布局
    }

    void UpdateTheChildItemsTrans(int t_startIndex, int t_endIndex)
    {//更新子项目的布局
        if (t_endIndex > _Content.childCount)
        {
            t_endIndex = _Content.childCount;
        }

        _vec2.x = _ItemSize.x * 0.5f;
        _vec2.y = -_ItemSize.y * 0.5f;
        // Example: item height 100, padding 10, start index 2 gives y = -50 - 2*110 = -270, the
        // third slot measured down from the top.
        _vec2.y -= t_startIndex * (_ItemSize.y + _padding);
        for (; t_startIndex < t_endIndex; t_startIndex++)
        {
            RectTransform t_rect = _Content.GetChild(t_startIndex) as RectTransform;
            // Setting sizes from the Left and Top edges with zero inset anchors each item to the
            // content's top-left corner, so the anchoredPosition below is measured from that
            // corner.
            t_rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, _ItemSize.x);
            t_rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, _ItemSize.y);
            t_rect.anchoredPosition = _vec2;//改变子项的锚点位置,左上角为0,0
            _vec2.y -= (_ItemSize.y + _padding);
        }
    }

    void UpdateTheChildItemsPos(int t_startIndex, int t_endIndex)
    {//仅更新子项的位置
        if (t_endIndex > _Content.childCount)
        {
            t_endIndex = _Content.childCount;
        }

        _vec2.x = _ItemSize.x * 0.5f;
        _vec2.y = -_ItemSize.y * 0.5f;
        _vec2.y -= t_startIndex * (_ItemSize.y + _padding);
        for (; t_startIndex < t_endIndex; t_startIndex++)
        {
            RectTransform t_rect = _Content.GetChild(t_startIndex) as RectTransform;
            t_rect.anchoredPosition = _vec2;//改变子项的锚点位置,左上角为0,0
            _vec2.y -= (_ItemSize.y + _padding);
        }
    }

    void UpdateTheSizeOfContent()
    {
        // Example: 3 children of height 100 with padding 10 give 300 + 20 = 320. With no children
        // the result is -padding, which the next check raises to the parent height.
        _vec2.y = _Content.childCount * _ItemSize.y + (_Content.childCount - 1) * _padding;
        if (_vec2.y < _maskRectt.rect.height)
        {//当子项的总高度还未超出容器框的高度时进行如下操作
            _vec2.y = _maskRectt.rect.height;
        }
        _Content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _vec2.y);//设置内容框的高度
        UpdateTheScrollbarSize();
    }

    void UpdateTheScrollbarSize()
    {
        // When the content is not taller than its parent, the handle fills the whole track.
        _vec2.y = _Content.sizeDelta.y - _maskRectt.rect.height;
        if (_vec2.y < 0.001f)
        {//当子项的总高度还未超出容器框的高度时进行如下操作
            _Scrollbar.size = 1;
        }
        else
        {
            // Example: parent 200, content 400 gives a handle size of 0.5.
            _Scrollbar.size = _maskRectt.rect.height / _Content.sizeDelta.y;
        }
    }

    void Event_OnValueChangeOfScrollbar(float t_value)
    {
        _vec2.y = _Content.sizeDelta.y - _maskRectt.rect.height;
        // Maps the scrollbar value 0..1 onto an offset of 0..(content - parent). Example: content
        // 400, parent 200, value 0.5 gives 100 - 200 = -100.
        _vec2.y *= t_value;
        _vec2.y -= (_Content.sizeDelta.y * 0.5f);
        _vec2.x = _Content.anchoredPosition.x;
        _Content.anchoredPosition = _vec2;
    }

    //public method
    /// <summary>
    /// 设置两个列表项上下间的填充距离
    /// </summary>
    /// <param name="t_padding"></param>
    public void Call_SetThePadding(float t_padding)
    {
        _padding = t_padding;
        // Every item offset depends on the padding, so the whole list is laid out again.
        Call_UpdateTheAllItems();
    }

    /// <summary>
    /// 更新所有目录项的布局
    /// </summary>
    public void Call_UpdateTheAllItems()
    {
        UpdateTheSizeOfContent();
        UpdateTheChildItemsTrans(0, _Content.childCount);
        Event_OnValueChangeOfScrollbar(_Scrollbar.value);
    }

    /// <summary>
    /// 新添加一个目录项
    /// </summary>
    public void Call_AddTheNewItem()
    {
        GameObject t_item = Instantiate(_InstanceObj);
        t_item.transform.SetParent(_Content);
        UpdateTheSizeOfContent();

        // Only the new last child is sized and placed, because earlier children keep their slots.
        UpdateTheChildItemsTrans(_Content.childCount - 1, _Content.childCount);

        Event_OnValueChangeOfScrollbar(_Scrollbar.value);
    }

    /// <summary>
    /// 移除其中一个目录项
    /// </summary>
    public void Call_RemoveSameItem()
    {
        UpdateTheSizeOfContent();

        // Remaining children are re-stacked from index 0 so the removed item's gap closes; their
        // sizes are left unchanged.
        UpdateTheChildItemsPos(0, _Content.childCount);

        Event_OnValueChangeOfScrollbar(_Scrollbar.value);
    }

    /// <summary>
    /// 移除最后面的目录项
    /// </summary>
    public void Call_RemoveTheLastItem()
    {
        // Earlier items keep their slots when the last one goes, so only the height and scroll
        // position are refreshed.
        UpdateTheSizeOfContent();

        Event_OnValueChangeOfScrollbar(_Scrollbar.value);
    }
}
