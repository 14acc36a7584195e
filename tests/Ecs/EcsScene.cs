using System.IO;
using ECS;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Ecs
{
    /// <summary>
    /// The start's part for the editing jobs: a fresh scene with the first scene's camera (above the floor,
    /// looking down), event system and GameGizmos holding the scene's transform gizmo; the prefabs its Start
    /// opens; then frames until GameGizmos.Start has read the tables and set up the pools, the six systems,
    /// the states and the history. The frames then drive the states through GameGizmos.Update.
    /// </summary>
    static class EcsScene
    {
        public static Camera Camera;
        public static GameGizmos Gizmos;

        public static InteractionsSystem Interactions => Coordinator.Instance.GetSystem<InteractionsSystem>();
        public static AdsorptionSystem Adsorption => Coordinator.Instance.GetSystem<AdsorptionSystem>();
        public static DeformationSystem Deformation => Coordinator.Instance.GetSystem<DeformationSystem>();
        public static AppearanceSystem Appearance => Coordinator.Instance.GetSystem<AppearanceSystem>();
        public static StatesManager States => Singleton<StatesManager>.Instance;

        public static void Start()
        {
            EngineHost.Reset();
            GlobalData._OperationPath = Path.Combine(Path.GetTempPath(), "ecs-" + Path.GetRandomFileName()) + "/";
            GlobalConfig.GetPlayMode = PlayMode.Editor;
            FirstScenePrefabs();

            Camera = new GameObject("Main Camera").AddComponent<Camera>();
            Camera.tag = "MainCamera";
            Camera.transform.position = new Vector3(0, 20, 0);
            Camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var floor = new GameObject("Floor") { layer = LayerMask.NameToLayer("Floor") };
            floor.AddComponent<BoxCollider>().size = new Vector3(200, 0.01f, 200);

            var root = new GameObject("GameGizmos");
            root.SetActive(false);
            Gizmos = root.AddComponent<GameGizmos>();
            Gizmos.TransformGizmos = TransformGizmo();
            root.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => Gizmos.GraphicTool != null), "GameGizmos.Start did not reach its states");
            EngineHost.Step();
        }

        /// <summary>A persistent data folder of its own; the hotkeys GameEntry registers; Resources UIRoot (with the drawing tool GameGizmos asks for and the message box), LoginPanel, the arrow quad.</summary>
        static void FirstScenePrefabs()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ecs-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Application.persistentDataPath);
            Tests.Framework.Fresh.HotKeyDefaults();
            var hotkeys = UIArch.Interface.GetModel<EditorMode.HotKeyManager>();
            if (hotkeys == null) UIArch.Interface.RegisterModel(new EditorMode.HotKeyManager());
            else hotkeys.Init();
            var uiRoot = EngineHost.Prefab("UIRoot");
            uiRoot.AddComponent<Canvas>();
            var tool = new GameObject("GraphicTool");
            tool.transform.SetParent(uiRoot.transform, false);
            Tests.Framework.Prefabs.Fill(tool.AddComponent<EditorMode.Model.Environment.GraphicTool>());
            var box = new GameObject("MsgBoxWindow");
            box.transform.SetParent(uiRoot.transform, false);
            Tests.Framework.Prefabs.Fill(box.AddComponent<MsgBoxWindow>());
            Tests.Framework.Prefabs.Make<LoginPanel>("LoginPanel");
            UIArch.Interface.GetSystem<UISystem>().PanelStack.Clear();
            // Resources "Model/面片": the arrow quad laid on a model with a move direction
            EngineHost.Prefab("Model/面片").AddComponent<MeshRenderer>();
        }

        /// <summary>The scene's transform gizmo: under child 0 the move axis along +z, under child 1 the ring about the vertical (Axis layer), child 2 the scale axes.</summary>
        static TransformGizmos TransformGizmo()
        {
            var gizmo = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
            var axes = new GameObject("Axes");
            axes.transform.SetParent(gizmo.transform, false);
            axes.SetActive(false);                               // shown while something is selected
            var z = new GameObject("Z") { layer = LayerMask.NameToLayer("Axis") };
            z.transform.SetParent(axes.transform, false);
            z.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 3);
            z.AddComponent<AxisItem>();
            var rotate = new GameObject("RotateAxes");                 // child 1: the ring about the vertical
            rotate.transform.SetParent(gizmo.transform, false);
            rotate.SetActive(false);
            var ring = new GameObject("Y") { layer = LayerMask.NameToLayer("Axis") };
            ring.transform.SetParent(rotate.transform, false);
            ring.AddComponent<BoxCollider>().size = new Vector3(5, 0.1f, 5);
            ring.AddComponent<RotateAxisItem>();
            var scale = new GameObject("ScaleAxes");                   // child 2, shown for imported models only
            scale.transform.SetParent(gizmo.transform, false);
            scale.SetActive(false);
            return gizmo;
        }

        /// <summary>Where the mouse is over a world position.</summary>
        public static Vector3 Screen(Vector3 world) => Camera.WorldToScreenPoint(world);

        /// <summary>One frame with the mouse at <paramref name="world"/> and the left button as given.</summary>
        public static void Mouse(Vector3 world, bool down)
        {
            Input.mousePosition = Screen(world);
            Input.SetMouseButton(0, down);
            EngineHost.Step();
        }

        /// <summary>
        /// A model of the catalogue in the asset table, under its model.csv NAME: a box in the main colour with
        /// "接口" holding <paramref name="interfaces"/> (local position, facing) and the named parts (a/b for nested).
        /// </summary>
        public static GameObject Model(string name, (Vector3 at, Vector3 facing)[] interfaces, params string[] parts)
        {
            var model = EngineHost.Prefab(name);
            model.AddComponent<BoxCollider>();
            model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "主色" };
            var ports = new GameObject("接口");
            ports.transform.SetParent(model.transform, false);
            for (int i = 0; i < interfaces.Length; i++)
            {
                var point = new GameObject(i.ToString());
                point.transform.SetParent(ports.transform, false);
                point.transform.localPosition = interfaces[i].at;
                point.transform.localRotation = Quaternion.LookRotation(interfaces[i].facing);
            }
            foreach (var part in parts) Tests.Framework.Prefabs.Child(model.transform, part);
            return model;
        }

        /// <summary>The straight conveyor (table row 8, 1 × 0.7 × 2 m): its input at the back, its output at the front.</summary>
        public static GameObject Conveyor() =>
            Model("直线输送线", new[] { (new Vector3(0, 0, -1), Vector3.back), (new Vector3(0, 0, 1), Vector3.forward) });

        public static Entity Place(string tableID, string name, Vector3 pos)
        {
            var entity = Coordinator.Instance.CreateAndInitializedEntity(pos, GlobalData.MaxEntity, tableID, name);
            Trans(entity).SetTheModelsPos(pos);
            return entity;
        }

        public static TransformComponent Trans(Entity e) => Coordinator.Instance.GetComponent<TransformComponent>(e);
    }
}
