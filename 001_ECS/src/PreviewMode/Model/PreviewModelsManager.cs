/*
 * Brings up the preview scene when LoadDevice is called and then runs the camera motion on each
 * physics step. Until LoadDevice runs, FixedUpdate calls an empty method. LoadDevice sets up
 * shared services, initializes the model, equipment and goods managers and the motion manager,
 * reads the saved scene from a binary file, enters each of them, and finally switches FixedUpdate
 * over to the motion manager.
 */
using System;
using UnityEngine;

namespace PreviewMode.Model
{
    public class PreviewModelsManager : MonoBehaviour
    {
        /// <summary>
        /// Start stores this scene's component in the backing field.
        /// </summary>
        public static PreviewModelsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PreviewModelsManager();
                }
                return _instance;
            }
        }
        private static PreviewModelsManager _instance;


        [Header("软件模块")]
        //模型管理器
        public ModelManager _ModelManager;
        public EquipmentManager _EquipmentManager;
        public GoodsManager _GoodsManager;
        //工具管理器
        public EditorMode.Model.Environment.GraphicTool _GraphicTool;

        //相机运动管理器
        private PreviewMotionManager _previewMotionManager;

        [Header("拖动轴")]
        //拖轴工具
        public TransformGizmos _TransformGizmos;

        /// <summary>
        /// The callback for each physics step is swapped rather than checked on every step.
        /// </summary>
        private Action _updateFunc;

        //初始化相关组件
        private void Start()
        {
            _instance = this;
            // Start runs before the first FixedUpdate, so the callback is never empty when it is
            // called.
            _updateFunc = Update_Null;
        }

        private void FixedUpdate()
        {
            _updateFunc();
        }

        private void Update_Null() { }

        /// <summary>
        /// 加载设置相关信息
        /// </summary>
        public void LoadDevice()
        {
            // What GameGizmos.Start sets going in the ECS editor, whose start this scene's GameGizmos keeps off: the
            // tables, the pools, the camera the tools measure with, the drawing tool that reads the factory back.
            Singleton<CsvReader>.Instance.OnFirstInitialized();
            Singleton<PoolsManager>.Instance.Initlaztion();
            GameGizmos.Instance.MainCamera = Camera.main;
            _GraphicTool.OnInitializedUI();
            _previewMotionManager = new PreviewMotionManager();
            
            // The managers are initialized after the shared services because GoodsManager reads
            // the CSV tables and EquipmentManager sets up ModelInterfaceManager at this point.
            _ModelManager.OnInitialized(_TransformGizmos);
            _EquipmentManager.OnInitialized(_TransformGizmos);
            _GoodsManager.OnInitialized(_TransformGizmos);
            _previewMotionManager.OnInitialized(this);

            // Saved data is read once the managers have their lists and before any of them enters.
            LoaderTheHistoricalData();    //预览模式下读取保存信息


            _ModelManager.OnEnter();
            _EquipmentManager.OnEnter();
            _GoodsManager.OnEnter();
            _previewMotionManager.OnEnter();

            // This is set last, so motion updates begin only after everything has loaded.
            _updateFunc = _previewMotionManager.OnFixedUpdate;
        }

        /// <summary>
        /// 读取历史数据
        /// </summary>
        private void LoaderTheHistoricalData()
        {
            // The saved scene is read into the model manager, the equipment manager, the graphic
            // tool and the motion manager.
            Singleton<BinaryFileManager>.Instance.ReaderScenesDataByBin(_ModelManager, _EquipmentManager, _GraphicTool, _previewMotionManager);
        }
    }
}
