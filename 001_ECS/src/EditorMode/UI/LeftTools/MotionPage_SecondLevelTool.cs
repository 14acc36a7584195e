/*
 * Runs the motion-path tab of the left toolbar. Two button names are listed but only a conveyor
 * tool is built, and the second button (index 1) is refused with a warning before any list lookup.
 * Entering the tab hides the top toolbar; leaving it shows the toolbar again and announces a
 * selected-entity count of 0. Frame ticks, fixed-frame ticks, the create-path button and the
 * SwitchSelectedModel event are all forwarded to the open tool. Path list entries come from a
 * small pool: Call_GetTheUselessMotionUI reuses the most recently returned entry or loads a new
 * prefab under the content area, and Call_SetTheMotionUIToUseless hides an entry and returns it to
 * the pool.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using EditorMode.UI.LeftTools.SecondLevel_Motion;
using EditorMode.UI.LeftTools.SecondTools;
using EditorMode.UI.Resource;

namespace EditorMode.UI.LeftTools {
    public class MotionPage_SecondLevelTool : BaseSecondLevelTool {
        /// <summary>
        /// 运动路径生成UI的预制体路径
        /// </summary>
        protected string _pathUIPath = "UI/LeftToolBar/MotionUI/MotionPathUI";

        /// <summary>
        /// 缓存池（用完后可重复使用）
        /// </summary>
        private List<MotionPathUI> _uselessMotionUIs;

        /// <summary>
        /// 运功轨迹的二级菜单
        /// </summary>
        public List<BaseCreateMotion_ThreeLeftTool> _twoLevelMenu_Tools;

        public override void OnInitializedUI(LeftToolsControl t, Transform t_ThreeMenuTrans) {
            base.OnInitializedUI(t, t_ThreeMenuTrans);

            // The pool starts empty. The create-path button (child 1, then child 0, two levels
            // above the content area) and the SwitchSelectedModel listener are wired once here,
            // and both forward only while a tool is open.
            _uselessMotionUIs = new List<MotionPathUI>(2);

            //硬编码形式的UI菜单形式
            _btnName_SecondeLevel = new string[] {
                "输送线", "AGV"
            };

            //新增运动路径
            _ContentObj.parent.parent.GetChild(1).GetChild(0).GetComponent<Button>().onClick.AddListener(Event_OnClickCreateNewMotionPath);

            //选中的模型切换时的监听
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.SwitchSelectedModel, Event_OnClickSelectedTheMotionEquipment);

            //初始化运功规划自身的工具类
            {
                _twoLevelMenu_Tools = new List<BaseCreateMotion_ThreeLeftTool>(2);

                // Only index 0 exists, which is why Call_OnClickTwoLevelMenuBtn returns early for
                // index 1.
                _twoLevelMenu_Tools.Add(new CreateConveyingMotion_ThreeLeftTool());

                foreach(var t_tool in _twoLevelMenu_Tools) {
                    t_tool.OnInitializedUI(this);
                }
            }
        }

        public override void OnEnterUI(int t_btnIndex, UIItem_Base t_selfBindBtnItem) {
            base.OnEnterUI(t_btnIndex, t_selfBindBtnItem);

            // The top toolbar stays hidden while this tab is open; OnExitUI shows it again.
            _GameMainManager._UIManager._TopToolBarControl.Call_SetTheControlActive(false);
        }

        public override void OnUpdateUI() {
            base.OnUpdateUI();

            if(_currLeftSecondTool != null) {
                _currLeftSecondTool.OnUpdateUI();
            }
        }

        public override void OnFixedUpdateUI() {
            base.OnFixedUpdateUI();

            if(_currLeftSecondTool != null) {
                // Fixed ticks drive the open tool's equipment animations and goods spawning.
                _currLeftSecondTool.OnFixedUpdateUI();
            }
        }

        public override void OnExitUI() {
            base.OnExitUI();

            _GameMainManager._UIManager._TopToolBarControl.Call_SetTheControlActive(true);
            // Sends a selected-entity count of 0 as the tab closes.
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
        }

        public override void Call_OnClickTwoLevelMenuBtn(int t_index) {
            if(t_index == 1) {
                //AGV模块暂不开放
                SepLog.Log(LogCategory.Warning, "AGV运动规划，本次暂不开放");
                return;
            } else {
                if(_currLeftSecondTool != null) {
                    if(t_index == _secondeLevelBtnIndex) {
                        //当前已打开该菜单
                        return;
                    } else {
                        _currLeftSecondTool.OnExitUI();
                    }
                }

                _secondeLevelBtnIndex = t_index;
                _currLeftSecondTool = _twoLevelMenu_Tools[_secondeLevelBtnIndex];
                _currLeftSecondTool.OnEnterUI(_ToolBarControl.Call_GetTwoLevelMenuBtnText(_secondeLevelBtnIndex));

                //仅仅当前一级工具条切换了三级工具内的topicUI才调用，注意！
                if(!_selfTransform.gameObject.activeSelf) {
                    _selfTransform.gameObject.SetActive(true);
                }

                // The menu height is recomputed after the tool has entered and filled its content.
                ResetTheSecondLevelMenuSize();
            }
        }

        public MotionPathUI Call_GetTheUselessMotionUI() {
            // Pooled entries are taken from the end of the list, so the last one returned is the
            // first one reused.
            if(_uselessMotionUIs.Count > 0) {
                MotionPathUI t_ui = _uselessMotionUIs[_uselessMotionUIs.Count - 1];
                _uselessMotionUIs.RemoveAt(_uselessMotionUIs.Count - 1);
                t_ui.gameObject.SetActive(true);
                return t_ui;
            }


            GameObject t_obj = Singleton<ResourcesLoader>.Instance.ResourcesLoadObj<GameObject>(_pathUIPath);
            t_obj.transform.SetParent(_ContentObj);
            // A fresh entry gets a MotionPathUI component bound to the tool open now; reused
            // entries keep the binding made when they were first created.
            MotionPathUI t_UI_Script = t_obj.AddComponent<MotionPathUI>();
            t_UI_Script.OnInitializedTheUI(_twoLevelMenu_Tools[_secondeLevelBtnIndex]);
            return t_UI_Script;
        }

        public void Call_SetTheMotionUIToUseless(MotionPathUI t_pathUI) {
            // Returned entries are only hidden, not destroyed, and stay under the content area
            // until reused.
            t_pathUI.gameObject.SetActive(false);
            _uselessMotionUIs.Add(t_pathUI);
        }

        private void Event_OnClickSelectedTheMotionEquipment(object t_obj) {
            if(_currLeftSecondTool != null) {
                // Forwarded to the tool at the current button index, which
                // Call_OnClickTwoLevelMenuBtn also stored as _currLeftSecondTool.
                _twoLevelMenu_Tools[_secondeLevelBtnIndex].Event_OnClickSelectedTheMotionEquipment(t_obj);
            }
        }

        private void Event_OnClickCreateNewMotionPath() {
            if(_currLeftSecondTool != null) {
                _twoLevelMenu_Tools[_secondeLevelBtnIndex].Event_OnClickCreateNewMotionPath();
            }
        }
    }
}
