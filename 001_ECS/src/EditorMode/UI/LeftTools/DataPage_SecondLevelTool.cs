/*
 * Second-level menu for the data page. On initialize it supplies four menu names that the base
 * turns into buttons on enter. It hides the top toolbar's controls while active and shows them
 * again on exit. It forwards update and fixed-update ticks to the current tool when one is set.
 */
using System.Collections.Generic;
using EditorMode.UI.LeftTools;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using UniRx;

namespace EditorMode.UI.LeftTools
{
    /// <summary>
    /// 数据界面二级菜单，管理数据的UI显示
    /// </summary>
    public class DataPage_SecondLevelTool : BaseSecondLevelTool
    {
        /// <summary>
        /// 二级工具栏列表
        /// </summary>
        protected List<SecondLevel_Motion.BaseCreateMotion_ThreeLeftTool> _twoLevelMenu_Tools;


        /// <summary>
        /// 设置数据界面的二级菜单按钮组。
        /// </summary>
        public override void OnInitializedUI(LeftToolsControl t, Transform t_ThreeMenuTrans)
        {
            base.OnInitializedUI(t, t_ThreeMenuTrans);

            // Set after base initialization and needed before OnEnterUI, which generates one
            // button per name.
            _btnName_SecondeLevel = new string[]
            {
                "数据源", "数据配置", "数据项", "数据转义"
            };
        }

        public override void OnEnterUI(int t_btnIndex, Resource.UIItem_Base t_selfBindBtnItem)
        {
            base.OnEnterUI(t_btnIndex, t_selfBindBtnItem);

            // Runs after the base has built the buttons; OnExitUI reverses it.
            _GameMainManager._UIManager._TopToolBarControl.Call_SetTheControlActive(false);
        }


        public override void OnUpdateUI()
        {
            base.OnUpdateUI();

            if (_currLeftSecondTool != null)
            {
                _currLeftSecondTool.OnUpdateUI();
            }
        }

        public override void OnFixedUpdateUI()
        {
            base.OnFixedUpdateUI();

            if (_currLeftSecondTool != null)
            {
                _currLeftSecondTool.OnFixedUpdateUI();
            }
        }

        public override void OnExitUI()
        {
            base.OnExitUI();

            _GameMainManager._UIManager._TopToolBarControl.Call_SetTheControlActive(true);

            // Announces a selected-entity count of zero after leaving the page.
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
        }

        /// <summary>
        /// 事件接口，当二级菜单中的按键被点击时调用
        /// </summary>
        public override void Call_OnClickTwoLevelMenuBtn(int t_index)
        {
            // Only logs the clicked button's name, and only when the index is below the name
            // count.
            if (_btnName_SecondeLevel.Length > t_index)
            {
                SepLog.Log(LogCategory.Normal, _btnName_SecondeLevel[t_index]);
            }
        }

    }
}
