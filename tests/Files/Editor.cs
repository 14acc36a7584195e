using ECS;
using UnityEngine;

namespace Tests.Files
{
    static class Editor
    {
        /// <summary>The tables, pools and ECS systems, as GameGizmos.Start brings them up.</summary>
        public static void Start()
        {
            new GameObject("PoolRoot");
            var gizmos = new GameObject("GameGizmos").AddComponent<GameGizmos>();     // its own Start is this one
            gizmos.enabled = false;
            gizmos.MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
            Singleton<CsvReader>.Instance.OnFirstInitialized();
            Singleton<PoolsManager>.Instance.Initlaztion();
            Coordinator.Instance.Initialized();
            Coordinator.Instance.RegisterSystem<InteractionsSystem>();
            Coordinator.Instance.RegisterSystem<AdsorptionSystem>();
            Coordinator.Instance.RegisterSystem<MotionSimulationSystem>();
            Coordinator.Instance.RegisterSystem<AnimatorSystem>();
            Coordinator.Instance.RegisterSystem<DeformationSystem>();
            Coordinator.Instance.RegisterSystem<AppearanceSystem>();
            Singleton<OperationHistoryMgr>.Instance.Initialized();
        }
    }
}
