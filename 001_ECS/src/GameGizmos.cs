/*
 * Scene entry component that starts the editor. Awake publishes the static instance and requests
 * 60 frames per second. Start initializes shared services and registers the ECS systems, opens the
 * UI on the login panel, then initializes states, history and camera video. Each Update and
 * FixedUpdate forwards to the state manager's per-frame hooks.
 */
using ECS;
using EditorMode.Model.Environment;
using SyvoZo;
using System;
using UnityEngine;

public class GameGizmos : MonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    private static GameGizmos _instance;
    public static GameGizmos Instance => _instance;
    /// <summary>
    /// 操作实体的工具
    /// </summary>
    public TransformGizmos TransformGizmos;
    /// <summary>
    /// 画面质量
    /// </summary>
    public GraphicTool GraphicTool;

    /// <summary>
    /// 当前正在使用的相机
    /// </summary>
    private Camera mainCamera;
    /// <summary>
    /// Assigning through this property notifies TheCameraFinishesSwitching listeners; Start writes
    /// the backing field directly, so the initial Camera.main assignment sends no event.
    /// </summary>
    public Camera MainCamera
    {
        set 
        { 
            mainCamera = value;
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheCameraFinishesSwitching, null);
        }
        get { return mainCamera; }
    }


    void Awake()
    {
        _instance = this;
        Application.targetFrameRate = 60;
    }
    async void Start()
    {
        mainCamera = Camera.main;
        Singleton<CsvReader>.Instance.OnFirstInitialized();
        Singleton<PoolsManager>.Instance.Initlaztion();

        Coordinator.Instance.Initialized();
        Coordinator.Instance.RegisterSystem<InteractionsSystem>();
        Coordinator.Instance.RegisterSystem<AdsorptionSystem>();
        Coordinator.Instance.RegisterSystem<MotionSimulationSystem>();
        Coordinator.Instance.RegisterSystem<AnimatorSystem>();
        Coordinator.Instance.RegisterSystem<DeformationSystem>();
        Coordinator.Instance.RegisterSystem<AppearanceSystem>();


        // Everything below runs only after the awaited UI calls complete; if they finish
        // asynchronously, Update and FixedUpdate can reach StatesManager before its OnInitialized
        // call.
        await UIArch.Open(null);
        await UIArch.Interface.GetSystem<UISystem>().PushPanel<LoginPanel>();

        GraphicTool = await UIArch.Interface.SendQuery(new QueryAPI.QueryGraphicTool());
        GraphicTool.OnInitializedUI();

        Singleton<StatesManager>.Instance.OnInitialized();
        Singleton<OperationHistoryMgr>.Instance.Initialized();


        CameraVideo.CameraVideoSystem.OnInit();
    }

    // Update is called once per frame
    void Update()
    {
        Singleton<StatesManager>.Instance.OnUpdateState();

    }

    private void FixedUpdate()
    {
        Singleton<StatesManager>.Instance.OnFixedUpdateState();

    }
}
