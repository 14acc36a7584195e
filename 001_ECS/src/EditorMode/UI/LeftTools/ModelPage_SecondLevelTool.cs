/*
 * Drives the model placement tab of the left toolbar. It names three second-level buttons and
 * builds one three-level tool per button, in the same order. Button clicks, per-frame updates and
 * dropdown choices are forwarded to whichever tool is open. A tool supplies its object type names
 * through Call_ResetTheOptionDataOfDropDown, which rewrites or hides the dropdown and then raises
 * the dropdown's change event for option 0. OnDropDown_ValueChange passes a new option index to
 * the open tool and resizes the menu. _currSelectedOptionIndex is set to -1 on entering the tab or
 * switching tool, so the first choice after that is not filtered out.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using TMPro;

using EditorMode.UI.LeftTools.SecondTools;
using EditorMode.UI.Resource;

namespace EditorMode.UI.LeftTools {
    /// <summary>
    /// 二级菜单-模型放置-的自动化工具UI，具体自动化工具的切换逻辑由 三级工具-【模型放置】内部实现，当前只负责管理 UI的切换逻辑
    /// </summary>
    public class ModelPage_SecondLevelTool : BaseSecondLevelTool {
        /// <summary>
        /// 三级菜单-【模型放置】的具体功能菜单列表
        /// </summary>
        protected List<CreateBaseModel_ThreeLeftTool> _twoLevelMenu_Tools;

        /// <summary>
        /// 三级菜单-【模型放置】内，物体类型的下拉菜单
        /// </summary>
        protected TMP_Dropdown _typeDropDown;

        //记录当前二级菜单内，已选中的物体类型选项的index
        private int _currSelectedOptionIndex;

        public override void OnInitializedUI(LeftToolsControl t, Transform t_ThreeMenuTrans) {
            base.OnInitializedUI(t, t_ThreeMenuTrans);
            // Child 1 of this menu holds the dropdown, and that same child is what
            // Call_ResetTheOptionDataOfDropDown shows and hides.
            _typeDropDown = _selfTransform.GetChild(1).GetChild(0).GetComponent<TMP_Dropdown>();
            _typeDropDown.onValueChanged.AddListener(OnDropDown_ValueChange);

            //硬编码形式的二级菜单按钮名称
            _btnName_SecondeLevel = new string[] {
                "建筑", "设备", "摄像头"
            };

            //将三级菜单的脚本继承类初始化
            _twoLevelMenu_Tools = new List<CreateBaseModel_ThreeLeftTool>(2);
            // The order must match _btnName_SecondeLevel, because the clicked button index is used
            // directly as the list index: button 0 is CreateFactory_ThreeLeftTool, 1 is
            // CreateEquipment_ThreeLeftTool and 2 is CreateModel_ThreeLeftTool.
            _twoLevelMenu_Tools.Add(new CreateFactory_ThreeLeftTool());
            _twoLevelMenu_Tools.Add(new CreateEquipment_ThreeLeftTool());
            _twoLevelMenu_Tools.Add(new CreateModel_ThreeLeftTool());

            foreach(var t_tool in _twoLevelMenu_Tools) {
                t_tool.OnInitializedUI(this);
            }
        }

        public override void OnEnterUI(int t_btnIndex, UIItem_Base t_selfBindBtnItem) {
            base.OnEnterUI(t_btnIndex, t_selfBindBtnItem);
            // -1 matches no option, so the next dropdown value, including the 0 raised after the
            // options are refilled, is passed on to the tool.
            _currSelectedOptionIndex = -1;
        }

        public override void OnUpdateUI() {
            base.OnUpdateUI();

            if(_currLeftSecondTool != null) {
                _currLeftSecondTool.OnUpdateUI();
            }
        }

        public override void Call_OnClickTwoLevelMenuBtn(int t_index) {
            if(_currLeftSecondTool != null) {
                // Clicking the button of the tool that is already open does nothing; a different
                // button first exits the old tool.
                if(t_index == _secondeLevelBtnIndex) {
                    //当前已打开该菜单
                    return;
                } else {
                    _currLeftSecondTool.OnExitUI();
                }
            }

            _secondeLevelBtnIndex = t_index;
            _currLeftSecondTool = _twoLevelMenu_Tools[_secondeLevelBtnIndex];
            // The new tool receives its button's UI item from the toolbar; the selection reset
            // that follows lets the tool's first dropdown refill reach it.
            _currLeftSecondTool.OnEnterUI(_ToolBarControl.Call_GetTwoLevelMenuBtnText(_secondeLevelBtnIndex));
            _currSelectedOptionIndex = -1;
        }

        public void Call_ResetTheOptionDataOfDropDown(string[] t_dropData) {
            if(t_dropData == null) {
                //没有传入数据，那么下拉菜单应该隐藏
                if(_selfTransform.GetChild(1).gameObject.activeSelf) {
                    _selfTransform.GetChild(1).gameObject.SetActive(false);
                }

                // Without data the tool is given -1 directly, bypassing OnDropDown_ValueChange, so
                // _currSelectedOptionIndex keeps its previous value.
                _twoLevelMenu_Tools[_secondeLevelBtnIndex].Call_SwitchIndexOfTheDropdown(-1);
                ResetTheSecondLevelMenuSize();
                return;
            } else {
                //传入了数据，那么下拉菜单应该显示

                if(!_selfTransform.GetChild(1).gameObject.activeSelf) {
                    _selfTransform.GetChild(1).gameObject.SetActive(true);
                }
            }

            // A non-null array needs at least one name, since its first entry is written into the
            // caption below.
            int fromDataCount = t_dropData.Length;
            int currDataCount = _typeDropDown.options.Count;

            int i = 0;
            //先替换已有部分，后续再追加
            if(currDataCount > fromDataCount) {
                // Shrinking rebuilds the whole option list; e.g. 5 current options and 3 new names
                // leave exactly 3 options.
                List<TMP_Dropdown.OptionData> t_options = new List<TMP_Dropdown.OptionData>(fromDataCount);
                for(i = 0; i < fromDataCount; i++) {
                    t_options.Add(new TMP_Dropdown.OptionData(t_dropData[i]));
                }

                //清除并重新添加
                _typeDropDown.ClearOptions();
                _typeDropDown.options = t_options;
            } else {
                //先替换掉部分数据
                for(; i < currDataCount; i++) {
                    // Otherwise existing OptionData objects are relabelled in place and only the
                    // surplus is appended; e.g. 2 current options and 4 new names rewrite 2 texts
                    // and add 2 options.
                    _typeDropDown.options[i].text = t_dropData[i];
                }

                if(currDataCount < fromDataCount) {
                    //再追加更多data
                    List<TMP_Dropdown.OptionData> t_options = new List<TMP_Dropdown.OptionData>(fromDataCount - currDataCount);
                    for(i = currDataCount; i < fromDataCount; i++) {
                        t_options.Add(new TMP_Dropdown.OptionData(t_dropData[i]));
                    }

                    _typeDropDown.AddOptions(t_options);
                }
            }

            //Dropdown菜单的Label固定为传入的数据的第一个
            _typeDropDown.captionText.text = t_dropData[0];

            // Raising the event calls OnDropDown_ValueChange(0), which selects the first type in
            // the open tool unless 0 is already the recorded selection.
            _typeDropDown.onValueChanged.Invoke(0);
        }

        /// <summary>
        /// 点击下拉菜单“物体类型选择”菜单后的回调函数
        /// </summary>
        /// <param name="t_optionIndex"></param>
        private void OnDropDown_ValueChange(int t_optionIndex) {
            // Repeated values are ignored, so re-raising the current index neither switches the
            // tool again nor resizes the menu.
            if(_currSelectedOptionIndex == t_optionIndex) {
                return;
            }

            _currSelectedOptionIndex = t_optionIndex;

            // The open tool is the one at the current button index, the same object
            // Call_OnClickTwoLevelMenuBtn stored as _currLeftSecondTool.
            _twoLevelMenu_Tools[_secondeLevelBtnIndex].Call_SwitchIndexOfTheDropdown(t_optionIndex);

            ResetTheSecondLevelMenuSize();
        }
    }
}
