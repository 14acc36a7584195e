/*
 * Drives the left toolbar's three-level menu: fixed top-level buttons each open one second-level
 * tool, and that tool fills the second-level panel with pooled text buttons. Initialization builds
 * the three tools, binds the top-level buttons and hides the second-level panel. A top-level click
 * exits the running tool, enters the chosen one and shows the panel. While a tool runs, the
 * per-frame and fixed-step calls are forwarded to it. The pool of text buttons is shared by all
 * tools and stays valid only while its first _enableBtnTextNum entries are the visible ones.
 */
using System.Collections.Generic;
using EditorMode.Model;
using EditorMode.UI.LeftTools;
using EditorMode.UI.Resource;
using UnityEngine;

namespace EditorMode.UI
{
    /// <summary>
    /// 左侧工具栏
    /// </summary>
    public class LeftToolsControl : BaseToolBarControl
    {
        //变形控制器
        public TransformGizmos _TransformGizmos;

        //==================分级菜单===================
        //One Level Menu 一级菜单
        private Transform _oneLevelMenuobj;

        //Two Level Menu 二级菜单
        private Transform _twoLevelMenuObj;

        //Three Level Menu 三级菜单
        private Transform _threeLevelMenuObj;

        // 一级菜单的名称
        private string[] _oneLevelMenuNames;
        //当前运行的一级菜单
        private UIItem_SidePopText _oneLevelRunningUI;
        //当前运行的二级菜单
        private UIItem_ImageText _twoLevelRunningUI;
        //一级菜单按键
        public UIItem_SidePopText[] _oneLevelUIItem;
        //一级菜单的 Sprite
        public Sprite[] _oneLevelSprite;
        //二级菜单所属的工具
        private BaseSecondLevelTool[] _secondeLevelMenuTools;
        //当前二级菜单所属工具箱
        private BaseSecondLevelTool _currRunningSecondTools;

        //二级菜单按键（Text简化版本）
        private List<UIItem_ImageText> _uiBtnTextItems;
        //二级菜单按键存在个数（Text简化版本）
        private int _enableBtnTextNum;

        public override void OnInitializedUI(UIManager t)
        {
            base.OnInitializedUI(t);

            // The menus are found by child position, so the hierarchy order must stay: child 2 is
            // the top level, child 1 the second level and child 0 the third level.
            _oneLevelMenuobj = transform.GetChild(2);
            _twoLevelMenuObj = transform.GetChild(1);
            _threeLevelMenuObj = transform.GetChild(0);

            _uiBtnTextItems = new List<UIItem_ImageText>();
            _enableBtnTextNum = 0;

            OnInitializedOneLevelMenu();
            if (_twoLevelMenuObj.gameObject.activeSelf)
            {
                _twoLevelMenuObj.gameObject.SetActive(false);
            }

        }

        public override void OnUpdateUI()
        {
            base.OnUpdateUI();
            if (_currRunningSecondTools != null)
            {
                _currRunningSecondTools.OnUpdateUI();
            }
        }

        public override void OnFixedUpdateUI()
        {
            base.OnFixedUpdateUI();
            if (_currRunningSecondTools != null)
            {
                _currRunningSecondTools.OnFixedUpdateUI();
            }
        }

        /// <summary>
        /// 初始化一级菜单
        /// </summary>
        private void OnInitializedOneLevelMenu()
        {
            //生成一级菜单按键
            _oneLevelMenuNames = new string[] { "模型", "运动规划", "数据" };

            //三级菜单中下标顺寻 “模型、运动规划、数据” 对应二级菜单
            _secondeLevelMenuTools = new BaseSecondLevelTool[3];

            //模型
            _secondeLevelMenuTools[0] = new ModelPage_SecondLevelTool();
            // Each tool gets this control and its own child under the third-level node, in the
            // same order as the names: 0, 1 and 2.
            _secondeLevelMenuTools[0].OnInitializedUI(this, _threeLevelMenuObj.GetChild(0));
            //运动规划
            MotionPage_SecondLevelTool motionPageSecondLevelTool = new MotionPage_SecondLevelTool();
            // The motion tool is also stored on the main manager, so code outside this toolbar can
            // reach that same instance.
            _UIManager._GameMainMgr._MotionPage = motionPageSecondLevelTool;
            _secondeLevelMenuTools[1] = motionPageSecondLevelTool;
            _secondeLevelMenuTools[1].OnInitializedUI(this, _threeLevelMenuObj.GetChild(1));
            //数据
            _secondeLevelMenuTools[2] = new DataPage_SecondLevelTool();
            _secondeLevelMenuTools[2].OnInitializedUI(this, _threeLevelMenuObj.GetChild(2));

            //生成一级菜单选项
            GenerateOneLevelMenuBtn();
            //初始化二级菜单
            OnInitializedTwoLevelMenu();
        }

        /// <summary>
        /// 生成一级菜单按钮
        /// </summary>
        private void GenerateOneLevelMenuBtn()
        {
            for (int i = 0; i < _oneLevelMenuNames.Length; i++)
            {
                UIItem_SidePopText t_item = _oneLevelUIItem[i];
                t_item.OnInitializedUI();
                // Each button takes two sprites in a row: button i uses sprites 2i and 2i+1. With
                // three names, _oneLevelSprite needs at least six entries and _oneLevelUIItem at
                // least three.
                t_item.ResetTheUI(_oneLevelMenuNames[i], _oneLevelSprite[i * 2], _oneLevelSprite[i * 2 + 1]);
                t_item.ResetBtnIndex(i, Vector2.zero);
                t_item.ResetBindUIEvent(Event_OneLevelMenuClick);
            }
        }

        /// <summary>
        /// 一级菜单按键被点击
        /// </summary>
        /// <param name="t_btnIndex"></param>
        private void Event_OneLevelMenuClick(int t_btnIndex)
        {
            //退出上一次运行的工具
            if (_currRunningSecondTools != null)
            {
                // Clicking the button that is already running also lands here, so that tool exits
                // and then enters again.
                _currRunningSecondTools.OnExitUI();
            }

            //选中的底层按钮
            _oneLevelRunningUI = _oneLevelUIItem[t_btnIndex];

            //得到对应的二级菜单
            _currRunningSecondTools = _secondeLevelMenuTools[t_btnIndex];
            // The tool gets the clicked index and its top-level button, so it can fill the
            // second-level panel for this page.
            _currRunningSecondTools.OnEnterUI(t_btnIndex, _oneLevelRunningUI);

            //当前二级菜单未激活，激活菜单
            if (!_twoLevelMenuObj.gameObject.activeSelf)
            {
                // The second-level panel stays hidden from initialization until the first
                // top-level click.
                _twoLevelMenuObj.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 初始化二级菜单
        /// </summary>
        private void OnInitializedTwoLevelMenu()
        {
        }

        #region AddUI
        /// <summary>
        /// 生成二级菜单
        /// </summary>
        /// <param name="t_twoLevelMenuName"></param>
        public void Call_GenerateTwoLevelMenuBtn(string[] t_twoLevelMenuName)
        {
            // Every second-level button is set to 70 by 30.
            Vector2 t_anchorSize = new Vector2(70, 30);

            for (int i = 0; i < t_twoLevelMenuName.Length; i++)
            {
                // Buttons come from the shared pool and are appended after any that are already
                // visible. A call does not clear earlier buttons.
                UIItem_ImageText t_item = GetTheOneButtonTextItem(_twoLevelMenuObj);
                t_item.ResetRectSize(t_anchorSize);
                t_item.ResetTheTextAnchorPos(UIItem_ImageText.AnchorsType.LeftTop);
                t_item.ResetText(t_twoLevelMenuName[i]);
                // The index is the position in this call's name array, not the position in the
                // pool. It is the value passed back to Event_TwoLevelMenuClick.
                t_item.ResetBtnIndex(i);
                t_item.ResetBindClickEvent(Event_TwoLevelMenuClick);
            }
        }

        /// <summary>
        /// 删除最后一个按钮（用于隐藏生长）
        /// </summary>
        /// <param name="t_btnNum"></param>
        public void Call_RemoveTheLastBtnTextItems(int t_btnNum)
        {
            // This hides the last t_btnNum visible buttons from the end of the pool. For example,
            // with 5 visible and t_btnNum 2, it hides pool entries 4 and 3 and leaves 3 visible.
            // t_btnNum must not exceed the visible count.
            for (int i = 0; i < t_btnNum; i++)
            {
                _uiBtnTextItems[_enableBtnTextNum - i - 1].gameObject.SetActive(false);
            }
            _enableBtnTextNum -= t_btnNum;
        }

        #endregion

        #region Event
        /// <summary>
        /// 二级菜单按钮点击
        /// </summary>
        /// <param name="t_btnIndex"></param>
        public void Event_TwoLevelMenuClick(int t_btnIndex)
        {
            // Clicks go to whichever tool is running. This relies on a top-level click having set
            // _currRunningSecondTools.
            _currRunningSecondTools.Call_OnClickTwoLevelMenuBtn(t_btnIndex);
        }
        #endregion

        #region GetObj
        public UIItem_ImageText Call_GetTwoLevelMenuBtnText(int t_btnindex)
        {
            // This reads the pool by raw position. It matches a button's own index only when its
            // batch was generated starting from an empty pool.
            return _uiBtnTextItems[t_btnindex];
        }
        #endregion

        #region Private
        public UIItem_ImageText GetTheOneButtonTextItem(Transform t_parent)
        {
            //获取按钮对象
            UIItem_ImageText t_item;
            //复用按钮

            if (_enableBtnTextNum < _uiBtnTextItems.Count)
            {
                // This reuses the first hidden pooled button. Because hiding always works from the
                // end, this is the slot right after the visible ones.
                t_item = _uiBtnTextItems[_enableBtnTextNum];
                t_item.gameObject.SetActive(true);
            }
            else//加载按钮
            {
                // The pool is exhausted, so a new button is loaded and kept for later reuse.
                t_item = ResourcesLoadTheUI("UI/LeftToolBar/UI_Image_Text");
                _uiBtnTextItems.Add(t_item);
            }
            // The parent is set on every call, because a reused button may have been placed under
            // a different parent before.
            t_item.transform.SetParent(t_parent);
            _enableBtnTextNum++;
            return t_item;
        }
        private UIItem_ImageText ResourcesLoadTheUI(string t_path)
        {
            // The UIItem_ImageText component is added to the loaded object and initialized before
            // anything else uses it.
            UIItem_ImageText t_item = Singleton<ResourcesLoader>
                                  .Instance
                                  .ResourcesLoadObj<GameObject>(t_path)
                                  .AddComponent<UIItem_ImageText>();
            t_item.OnInitializedUI();
            return t_item;
        }
        #endregion 

    }
}
