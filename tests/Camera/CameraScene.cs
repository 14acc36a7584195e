using System.IO;
using System.Reflection;
using CameraVideo;
using ECS;
using EditorMode.Model.Environment;
using RenderHeads.Media.AVProMovieCapture;
using Tests.Files;
using Tests.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Cameras
{
    /// <summary>
    /// The editor scene as GameGizmos.Start leaves it (tables, pools, the ECS systems, the states, the camera
    /// paths read from a fresh ProjectDatas/CameraVideo/), with the main camera carrying CameraAni and its capture.
    /// The per-frame state updates of GameGizmos are not run: the camera jobs run on tweens and timers.
    /// </summary>
    static class CameraScene
    {
        public static string PathFolder => GlobalData._CameraVideoPath;

        public static CameraAni Boot()
        {
            EngineHost.Reset();
            Singleton<EventManager>.Instance.RemoveAllListeners();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "camera-" + Path.GetRandomFileName());
            GlobalData._CameraVideoPath = Path.Combine(Application.persistentDataPath, "ProjectDatas", "CameraVideo") + "/";
            Directory.CreateDirectory(PathFolder);
            GlobalConfig.SceneName.Value = "一号库";
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

            var camera = new GameObject("Main Camera").AddComponent<UnityEngine.Camera>();
            camera.tag = "MainCamera";
            var capture = camera.gameObject.AddComponent<CaptureFromCamera>();
            capture.OutputFolderPath = Path.Combine(Application.persistentDataPath, "Captures");
            var ani = camera.gameObject.AddComponent<CameraAni>();
            Set(ani, "mCaptureFromCamera", capture);
            Set(ani, "mCameraSelector", camera.gameObject.AddComponent<CameraSelector>());
            var gizmos = new GameObject("GameGizmos").AddComponent<GameGizmos>();
            gizmos.enabled = false;
            gizmos.MainCamera = camera;
            gizmos.TransformGizmos = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
            foreach (var handle in new[] { "Move", "Rotate", "Scale" })                       // the gizmo's three handle sets
                new GameObject(handle).transform.SetParent(gizmos.TransformGizmos.transform, false);
            gizmos.GraphicTool = new GameObject("GraphicTool", typeof(RectTransform)).AddComponent<GraphicTool>();
            gizmos.GraphicTool._DrawGizmos = new GameObject("DrawGizmos", typeof(RectTransform)).AddComponent<DrawGraphic>();
            gizmos.GraphicTool._DrawGizmos.InitializedGraphic();          // the box-selection outline is drawn there

            Singleton<CsvReader>.Instance.OnFirstInitialized();
            Singleton<PoolsManager>.Instance.Initlaztion();
            Coordinator.Instance.Initialized();
            Coordinator.Instance.RegisterSystem<InteractionsSystem>();
            Coordinator.Instance.RegisterSystem<AdsorptionSystem>();
            Coordinator.Instance.RegisterSystem<MotionSimulationSystem>();
            Coordinator.Instance.RegisterSystem<AnimatorSystem>();
            Coordinator.Instance.RegisterSystem<DeformationSystem>();
            Coordinator.Instance.RegisterSystem<AppearanceSystem>();
            Singleton<StatesManager>.Instance.OnInitialized();
            Singleton<OperationHistoryMgr>.Instance.Initialized();
            Set(typeof(CameraVideoSystem), "_interactionsSystem", null);     // a new scene: new systems, nothing chosen
            Set(typeof(CameraVideoSystem), "currentUid", null);
            CameraVideoSystem.OnInit();
            CameraVideoSystem.OnLoadProject();
            EngineHost.Step();
            return ani;
        }

        /// <summary>A view as its prefab holds it: its widgets set, inactive until the caller shows it.</summary>
        public static T Window<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var view = go.AddComponent<T>();
            Prefabs.Fill(view);
            return view;
        }

        /// <summary>The path editor with its position and rotation steppers.</summary>
        public static CameraVideoPropertyView PropertyView(CameraVideoPropertyView view)
        {
            Prefabs.Fill(view);
            foreach (var item in new[] { view.Get<Vector3Item>("mPosItem"), view.Get<Vector3Item>("mRotateItem") })
                foreach (var axis in new[] { "XItem", "YItem", "ZItem" })
                {
                    var node = new GameObject(axis).AddComponent<Vector3ItemNode>();
                    node.transform.SetParent(item.transform);
                    new GameObject("InputField (TMP)").AddComponent<TMP_InputField>().transform.SetParent(node.transform);
                }
            return view;
        }

        /// <summary>The confirm box of the message system; Confirm presses its confirm button.</summary>
        public static MsgBoxWindow MessageBox() => Prefabs.Place(Prefabs.Make<MsgBoxWindow>("MsgBox"));

        public static void Confirm(MsgBoxWindow box) => box.Get<Button>("confirmBtn").onClick.Invoke();

        public static void Set(object target, string field, object value)
        {
            var type = target as System.Type ?? target.GetType();
            type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target is System.Type ? null : target, value);
        }
    }
}
