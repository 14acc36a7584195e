/*
 * Manages the top toolbar's tools, found as components under the bar's second child and stored in
 * an array indexed by each tool's type. Camera control is the default tool: it is entered whenever
 * the bar becomes active. Frame updates reach only active tools, and per-frame updates are skipped
 * while the pointer is over UI. Clicking a tool first exits the active tools it excludes. The bar
 * also forwards selection-count changes to every tool and handles leaving the editor, with an
 * optional save.
 */
using System;
using EditorMode.UI.TopTools;
using MainInterfaceUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace EditorMode.UI
{
    /// <summary>
    /// 顶部工具栏
    /// </summary>
    public class TopToolBarControl : BaseToolBarControl
    {
        //二级菜单工具
        private BaseUITopTool[] _topTools;

        //默认情况下工具栏未开启
        private bool _isControlActive;


        #region  生命周期
        public override void OnInitializedUI(UIManager t)
        {
            base.OnInitializedUI(t);
            // The manager is assigned here too, so the tool setup below and the event handlers can
            // use _UIManager.
            _UIManager = t;
            //初始化菜单工具
            InitializedTools();
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.TheSelectedEntityNumIsChanged, Event_SelectdChanged);
            //工具栏的激活状态
            _isControlActive = true;
            // The flag is set to true first, so this call sees a change and actually makes every
            // tool non-interactable.
            Call_SetTheControlActive(false);
        }

        /// <summary>
        /// 菜单激活的第一个，重置成员
        /// </summary>
        public override void OnEnterUI()
        {
            // When the bar was inactive, this call already enters camera control. The loop below
            // enters it again, so it is entered even when the bar was already active.
            base.OnEnterUI();
            Call_SetTheControlActive(true);
            foreach (var tool in _topTools)
            {
                //系统自动开启该工具
                if (tool._ToolType == TopToolType.ToolCamraControl)
                {
                    tool.OnEnterUI();
                    break;
                }
            }
        }

        public override void OnUpdateUI()
        {
            // While the pointer is over a UI element, no tool gets a frame update, so clicks on
            // panels do not reach the scene tools.
            if (EventSystem.current.IsPointerOverGameObject()) return;
            foreach (var tool in _topTools)
            {
                if (tool._IsActive) tool.OnUpdateUI();
            }
        }

        public override void OnFixedUpdateUI()
        {
            foreach (var tool in _topTools)
            {
                if (tool._IsActive) tool.OnFixedUpdateUI();
            }
        }

        public override void OnExitUI()
        {
            base.OnExitUI();
            // Only tools that are currently active get OnExitUI. The bar is then made
            // non-interactable.
            foreach (var tool in _topTools)
            {
                if (tool._IsActive) tool.OnExitUI();
            }
            Call_SetTheControlActive(false);
        }
        #endregion

        #region Init
        /// <summary>
        /// 添加工具到成员中
        /// </summary>
        private void InitializedTools()
        {
            //获取到下属物体
            Transform t_child = transform.GetChild(1);
            //存储工具的临时数组
            System.Collections.Generic.List<BaseUITopTool> t_tempTools =
                new System.Collections.Generic.List<BaseUITopTool>(t_child.childCount);
            //获取工具并进行初始化
            for (int i = 0; i < t_child.childCount; i++)
            {
                // Children without a BaseUITopTool component are skipped.
                var tool = t_child.GetChild(i).GetComponent<BaseUITopTool>();
                //存在工具对象时，进行初始化
                if (tool != null)
                {
                    t_tempTools.Add(tool);
                    tool.OnInitializedUI(this);
                }
            }
            //初始化工具数组
            _topTools = new BaseUITopTool[t_tempTools.Count];
            //按下标顺序重新装配
            for (int i = 0; i < t_tempTools.Count; i++)
            {
                // Each tool lands at the index of its _ToolType. The types must be distinct values
                // from 0 to count minus 1; for example, three tools need types 0, 1 and 2, or the
                // store goes out of range or overwrites a slot.
                _topTools[(int)t_tempTools[i]._ToolType] = t_tempTools[i];
            }
            //销毁资源
            t_tempTools.Clear();
        }

        #endregion

        #region Event
        /// <summary>
        /// 当工具已经激活时，关闭与其相排斥的工具
        /// </summary>
        public void ProcessTheRepelTool(BaseUITopTool targetTool)
        {
            // This reads _topTools by each excluded type. Only the excluded tools that are
            // currently active are exited.
            foreach (var type in targetTool._RepelToolType)
            {
                BaseUITopTool t_tool = _topTools[(int)type];
                //如果工具开启，通知关闭
                if (t_tool._IsActive)
                {
                    t_tool.OnExitUI();
                }
            }
        }
        /// <summary>
        /// 设置工具栏的激活状态
        /// </summary>
        /// <param name="t_active"></param>
        public void Call_SetTheControlActive(bool t_active)
        {
            //设置值变化时，才重新刷新状态
            if (_isControlActive != t_active)
            {
                // Re-applying the same state changes nothing, and camera control is not entered
                // again.
                _isControlActive = t_active;
                foreach (var tool in _topTools)
                {
                    tool.Call_SetTheToolsInteractable(t_active);
                }
                //如果当前工具栏可用，开启默认摄像机控制
                if (_isControlActive)
                {
                    foreach (var tool in _topTools)
                    {
                        //系统自动开启该工具
                        if (tool._ToolType == TopToolType.ToolCamraControl)
                        {
                            tool.OnEnterUI();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 选中的模型发生变化，通知工具
        /// </summary>
        /// <param name="t_obj"></param>
        private void Event_SelectdChanged(object t_obj)
        {
            // While the bar is inactive, the new count is dropped and not forwarded to the tools.
            if (_isControlActive)
            {
                int t_num = (int)t_obj;
                foreach (var tool in _topTools)
                {
                    tool.Call_OnSelectdChanged(t_num);
                }
            }

        }

        #region 返回上个页面
        /// <summary>
        /// 返回登入界面
        /// </summary>
        public void Event_ReturnTheLastPage()
        {
            // Confirming saves the scene and then leaves. The other choice leaves without saving.
            UI_PopWindowsControl.ins.DoubleSelectionWindow("是否保存场景后再退出", delegate
            {
                Event_SaveTheSceneModels();
                ReturnTheLastPage();
            }, () => ReturnTheLastPage(), PopType.custom);
        }

        /// <summary>
        /// 返回上个页面
        /// </summary>
        public void ReturnTheLastPage()
        {
            //模拟清除对象
            Singleton<EventManager>
                    .Instance
                    .TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
            // A selection count of 0 is broadcast first, while listeners are still registered, so
            // selection-dependent UI resets before the UI, model and equipment data are cleared.
            _UIManager.OnClearData();
            _UIManager._GameMainMgr._ModelManager.Call_ClearAllModels();
            _UIManager._GameMainMgr._EquipmentManager.Call_ClearAllModels();
            // Every event listener is dropped before scene 0 is loaded asynchronously, so handlers
            // from this editor are not kept on the event manager after leaving.
            Singleton<EventManager>.Instance.RemoveAllListeners();
            GC.Collect();
            //加载登录场景
            SceneManager.LoadSceneAsync(0);
        }
        #endregion
        /// <summary>
        /// 保存场景文件
        /// </summary>
        public void Event_SaveTheSceneModels()
        {
            // The whole main manager is handed to the binary file manager to be written.
            Singleton<BinaryFileManager>.Instance.SaveScenesDataToBin(_UIManager._GameMainMgr);
        }
        #endregion

        /// <summary>
        /// 工具栏被点击
        /// </summary>
        /// <param name="eventTool">触发点击的工具</param>
        public void Event_OnToolBtnClick(BaseUITopTool eventTool)
        {
            // Excluded tools are exited before the clicked tool enters, so it never runs alongside
            // them.
            ProcessTheRepelTool(eventTool);
            eventTool.OnEnterUI();
        }
    }
}
