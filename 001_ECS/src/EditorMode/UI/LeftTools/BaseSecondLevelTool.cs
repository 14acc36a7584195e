/*
 * Runs one second-level panel of the left toolbar. It finds its content, panel and scrollbar under
 * the given transform. On enter it asks LeftToolsControl to build one button per name in
 * _btnName_SecondeLevel, and on exit to remove that many. It lays the panel out from the button
 * height reported by the current BaseUILeftThreeTool. Heights follow a negative convention:
 * _AllBtnsSize and _secondeMenuSize are negative and are negated into sizeDelta heights.
 * OnInitializedUI must run before OnEnterUI, and _currLeftSecondTool must be set before
 * ResetTheSecondLevelMenuSize or a scrollbar event, since both read its _AllBtnsSize.
 */
using UnityEngine;
using BestHTTP.Decompression.Zlib;
using UnityEngine.UI;

namespace EditorMode.UI.LeftTools
{
    /// <summary>
    /// 左边工具栏二级菜单的基类
    /// </summary>
    public class BaseSecondLevelTool
    {
        public GameMainMgr _GameMainManager;

        /// <summary>
        /// 滚动面板
        /// </summary>
        public RectTransform _ContentObj;
        public RectTransform _selfTransform;
        protected Scrollbar _scrollbar;

        public LeftToolsControl _ToolBarControl;
        protected Resource.UIItem_Base _selfBindBtnItem;

        /// <summary>
        /// 二级菜单按钮的名字
        /// </summary>
        protected string[] _btnName_SecondeLevel;

        /// <summary>
        /// Largest panel height, stored as a negative number; a list taller than 580 (this plus 20)
        /// gets the fixed 600 panel and a scrollbar smaller than full size.
        /// </summary>
        private float _secondeMenuSize = -600.0f;

        /// <summary>
        /// 当前显示的二级工具栏索引
        /// </summary>
        protected int _secondeLevelBtnIndex;

        /// <summary>
        /// 当前使用的二级工具
        /// </summary>
        protected BaseUILeftThreeTool _currLeftSecondTool;

        /// <summary>
        /// 滚动面板的默认Y
        /// </summary>
        private float _contentDefaultPosY;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="t"></param>
        public virtual void OnInitializedUI(LeftToolsControl t, Transform t_ThreeMenuTrans)
        {
            _ToolBarControl = t;
            _GameMainManager = _ToolBarControl._UIManager._GameMainMgr;

            _selfTransform = t_ThreeMenuTrans as RectTransform;

            // Expects the scroll content at the first child of the first child and a Scrollbar on
            // the third child; a different hierarchy breaks both lookups.
            _ContentObj = _selfTransform.GetChild(0).GetChild(0) as RectTransform;

            _scrollbar = _selfTransform.GetChild(2).GetComponent<Scrollbar>();
            _scrollbar.onValueChanged.AddListener(Event_OnValueChangeOfScrollbar);

            // The panel starts hidden, and every exit hides it again.
            if (_selfTransform.gameObject.activeSelf == true)
            {
                _selfTransform.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// 每次进入前都会调用
        /// </summary>
        public virtual void OnEnterUI(int t_btnIndex, Resource.UIItem_Base t_selfBindBtnItem)
        {
            _selfBindBtnItem = t_selfBindBtnItem;

            _selfBindBtnItem.OnEnterUI();

            // Cleared so that the next exit calls OnExitUI only on a tool chosen during this
            // visit.
            _currLeftSecondTool = null;

            // Uses the names the subclass set in its initialize, so they must exist before the
            // first enter.
            _ToolBarControl.Call_GenerateTwoLevelMenuBtn(_btnName_SecondeLevel);
        }

        /// <summary>
        /// 每帧调用
        /// </summary>
        public virtual void OnUpdateUI()
        {

        }

        /// <summary>
        /// 每帧的最后进行调用
        /// </summary>
        public virtual void OnLateUpdateUI()
        {

        }

        /// <summary>
        /// 每次物理帧调用
        /// </summary>
        public virtual void OnFixedUpdateUI()
        {

        }

        /// <summary>
        /// 每次退出前都会调用
        /// </summary>
        public virtual void OnExitUI()
        {
            _selfBindBtnItem.Event_OnSwitchToOther();

            if (_currLeftSecondTool != null)
            {
                _currLeftSecondTool.OnExitUI();
            }

            // Removes exactly as many trailing button items as were generated on enter, so the
            // name array must not change in between.
            _ToolBarControl.Call_RemoveTheLastBtnTextItems(_btnName_SecondeLevel.Length);

            if (_selfTransform.gameObject.activeSelf == true)
            {
                _selfTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 事件接口，当二级菜单中的按键被点击时调用
        /// </summary>
        public virtual void Call_OnClickTwoLevelMenuBtn(int t_index)
        {

        }


        // 刷新二级菜单的大小
        public void ResetTheSecondLevelMenuSize()
        {
            Vector2 t_setVec2 = Vector2.zero;
            // Tall list, example: _AllBtnsSize -1160 is below -580, so the panel gets height 600
            // at y -300, the content gets height 1160 at default y -580, and the scrollbar size is
            // 580 / 1160 = 0.5.
            if (_currLeftSecondTool._AllBtnsSize < _secondeMenuSize + 20.0f)
            {
                t_setVec2 = new Vector2(100.0f, _secondeMenuSize * 0.5f);
                _selfTransform.anchoredPosition = t_setVec2;

                t_setVec2.x = 200.0f;
                t_setVec2.y = -_secondeMenuSize;
                _selfTransform.sizeDelta = t_setVec2;

                _ContentObj.sizeDelta = new Vector2(200.0f, -_currLeftSecondTool._AllBtnsSize);
                _contentDefaultPosY = _currLeftSecondTool._AllBtnsSize * 0.5f;
                _ContentObj.anchoredPosition = new Vector2(100.0f, _contentDefaultPosY);

                t_setVec2.x = -(_secondeMenuSize + 20.0f) / _ContentObj.sizeDelta.y;
                _scrollbar.size = t_setVec2.x;
            }
            else
            {
                // Short list: the height is the button height but at least 120, so a -50 list
                // still uses -120. With -300 the panel gets height 320 at y -160 and the content
                // 300 at y -150, and the scrollbar is full size because nothing scrolls.
                float t_minValue = -120.0f;
                if (_currLeftSecondTool._AllBtnsSize < t_minValue)
                {
                    t_minValue = _currLeftSecondTool._AllBtnsSize;
                }

                t_setVec2 = new Vector2(100.0f, (t_minValue - 20) * 0.5f);
                _selfTransform.anchoredPosition = t_setVec2;

                t_setVec2.x = 200.0f;
                t_setVec2.y = -t_minValue + 20.0f;
                _selfTransform.sizeDelta = t_setVec2;

                _ContentObj.sizeDelta = new Vector2(200.0f, -t_minValue);
                _contentDefaultPosY = t_minValue * 0.5f;
                _ContentObj.anchoredPosition = new Vector2(100.0f, _contentDefaultPosY);

                _scrollbar.size = 1.0f;
            }

            // Value 0 puts the content at _contentDefaultPosY, as the scroll handler below
            // computes.
            _scrollbar.value = 0.0f;
        }

        /// <summary>
        /// 事件，滑动值改变时触发
        /// </summary>
        /// <param name="t_value"></param>
        protected void Event_OnValueChangeOfScrollbar(float t_value)
        {
            Vector2 t_new = _ContentObj.anchoredPosition;

            // Moves the content linearly up from its default Y at value 0, by the list height
            // minus (panel height - 40). With list -1160 and panel 600 that span is 1160 - 560 =
            // 600, so value 0.5 adds 300.
            t_new.y = (-(_selfTransform.sizeDelta.y - 40.0f) - _currLeftSecondTool._AllBtnsSize) * t_value + _contentDefaultPosY;

            _ContentObj.anchoredPosition = t_new;
        }

    }
}
