/*
 * Starts the editor scene and drives it from frame to frame. Start runs in a fixed order: it sets
 * up the shared singletons and the drawing tool, builds the DragMoveManager and links every
 * manager to the others, loads the saved scene, and only then enters each manager. Update and
 * FixedUpdate only forward to the UI manager.
 */
using EditorMode.Model;
using EditorMode.UI;
using EditorMode.UI.LeftTools;
using SyvoZo;
using UnityEngine;
using System;
using UniRx;

namespace EditorMode
{
    public class GameMainMgr : MonoBehaviour
    {
        [Header("各模块")]
        public UIManager _UIManager;
        public ModelManager _ModelManager;
        public EquipmentManager _EquipmentManager;
        public GoodsManager _GoodsManager;
        public DragMoveManager _DragMoveManager;

        [Header("拖动轴")]
        public TransformGizmos _TransformGizmos;

        public  MotionPage_SecondLevelTool _MotionPage;

        void Start()
        {
            // What GameGizmos.Start sets going in the ECS editor, whose start this scene's GameGizmos keeps off: the
            // tables, the pools, the camera the tools draw and drop with, the drawing tool.
            Singleton<CsvReader>.Instance.OnFirstInitialized();
            Singleton<PoolsManager>.Instance.Initlaztion();
            GameGizmos.Instance.MainCamera = Camera.main;
            _UIManager._GraphicTool.OnInitializedUI();
            // The DragMoveManager is built in code, so any value set in the inspector is replaced.
            // It is passed to the model and equipment managers before its own OnInitialized runs,
            // so they hold it before its gizmo bindings exist.
            _DragMoveManager = new DragMoveManager();
            
            _UIManager.OnInitializedUI(this);
            _ModelManager.OnInitialized(_UIManager, _DragMoveManager, _TransformGizmos);
            _EquipmentManager.OnInitialized(_DragMoveManager, _TransformGizmos);
            _GoodsManager.OnInitialized(_TransformGizmos);
            _DragMoveManager.OnInitialized(_TransformGizmos, _EquipmentManager, _ModelManager);

            // Loading sits between initializing and entering, so the managers already know each
            // other when saved data is read.
            LoaderTheHistoricalData();

            _UIManager.OnEnterUI();
            _ModelManager.OnEnter();
            _EquipmentManager.OnEnter();
            _GoodsManager.OnEnter();
        }

        void Update()
        {
            _UIManager.OnUpdateUI();
        }

        private void FixedUpdate()
        {
            _UIManager.OnFixedUpdateUI();
        }
        void LoaderTheHistoricalData()
        {
            // Menu update mode 2 is kept on only while loading, and mode 1 is restored afterwards.
            _UIManager.Call_SwitchMenuUpdateMode(2);
            // When no scene name is set, nothing is read; the scene gets a name from the local
            // time in year-month-day-hour-minute form.
            if (GlobalConfig.SceneName.Value.Length == 0)
            {
                DateTime t_time = DateTime.Now.ToLocalTime();
                GlobalConfig.SceneName.Value = t_time.ToString("yyyy-MM-dd-HH-mm");
            }
            else if (Singleton<BinaryFileManager>.Instance.ReaderScenesDataByBin(_ModelManager, _EquipmentManager, _UIManager._GraphicTool, _MotionPage._twoLevelMenu_Tools[0]))
            {
                // The selection is reset only when the binary reader returns true.
                _EquipmentManager.ResetTheSelectedModels();
            }
            _UIManager.Call_SwitchMenuUpdateMode(1);
            // Loading ends by reporting zero selected entities and asking for the free camera.
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, (int)CameraPosEnum.Free);
        }
    }
}
