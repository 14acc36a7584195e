/*
 * Factory layout tool that hands control to the shared graphic tool. Entering hides the page's
 * content panel and switches the UI manager's menu update mode to 2. Updates go only to the
 * graphic tool, and exiting undoes both changes before the base exit. It can also fill the
 * second-level content with square menu buttons.
 */
using EditorMode.Model.Environment;
using EditorMode.UI.Resource;
using UnityEngine;

namespace EditorMode.UI.LeftTools.SecondTools
{
    public class CreateFactory_ThreeLeftTool : CreateBaseModel_ThreeLeftTool
    {
        protected GraphicTool _graphicTool;
        protected int _currMenuBtnNum;

        public override void OnInitializedUI(ModelPage_SecondLevelTool t)
        {
            base.OnInitializedUI(t);
            _graphicTool = _secondLevelTool._ToolBarControl._UIManager._GraphicTool;
        }

        public override void OnEnterUI(UIItem_ImageText t_uiItem)
        {
            base.OnEnterUI(t_uiItem);
            // The object two levels above the content is what gets hidden; OnExitUI shows it
            // again.
            _modelPageControl._ContentObj.parent.parent.gameObject.SetActive(false);
            _secondLevelTool._ToolBarControl._UIManager.Call_SwitchMenuUpdateMode(2);
            _graphicTool.OnEnterUI();
        }

        public override void OnUpdateUI()
        {
            // Only the graphic tool is updated; the base update is not called.
            _graphicTool.OnUpdateUI();
        }

        public override void OnExitUI()
        {
            _graphicTool.OnExitUI();
            _modelPageControl._ContentObj.parent.parent.gameObject.SetActive(true);
            _secondLevelTool._ToolBarControl._UIManager.Call_SwitchMenuUpdateMode(1);
            base.OnExitUI();
        }

        // 生成并初始化右侧菜单栏
        protected void Call_GenerateTheMenuBtn(string[] t_theMenuBtnNames)
        {
            // 获得操作按钮的大小
            Vector2 btnSize = new Vector2(120, 120);
            // 按钮数量
            int i = 0;
            // Each button is sized 120 by 120, labelled at the bottom left and given its loop
            // index as button index. After the loop i equals the button count n, and _AllBtnsSize
            // = (-0.5 - n) * 120 - (n - 1) * 30, so 3 buttons give -420 - 60 = -480.
            for (; i < t_theMenuBtnNames.Length; i++)
            {
                // 获得操作按钮
                UIItem_ImageText t_btnText = _secondLevelTool._ToolBarControl.GetTheOneButtonTextItem(_secondLevelTool._ContentObj);
                // 重置操作按钮的大小
                t_btnText.ResetRectSize(btnSize);
                // 重置文本的描点
                t_btnText.ResetTheTextAnchorPos(UIItem_ImageText.AnchorsType.LeftBottom);
                // 重新设置文本
                t_btnText.ResetText(t_theMenuBtnNames[i]);
                // 重新设置按钮编号
                t_btnText.ResetBtnIndex(i);
            }
            // 计算所有按钮的总尺寸（含按钮间隔）
            _AllBtnsSize = (-0.5f - i) * 120 - (i - 1) * 30;
        }
        private void Event_ThreeLevelMenuOnClick(int t_btnIndex)
        {
            // 关闭顶部菜单栏
            _secondLevelTool._ToolBarControl._UIManager._TopToolBarControl.Call_SetTheControlActive(false);
        }
    }
}
