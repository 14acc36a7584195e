using System.Collections.Generic;
using System.IO;
using ECS;
using UnityEngine;

namespace Tests.Motion
{
    /// <summary>
    /// The scene as GameGizmos.Start leaves it for the motion jobs: tables, pools, the ECS systems in
    /// their order, the states; the frames drive the states as GameGizmos.Update does. Models come
    /// from the asset table, with the parts their code looks up.
    /// </summary>
    static class MotionWorld
    {
        /// <summary>Does GameGizmos' per-frame part (its Start would also open the login panel).</summary>
        class Driver : MonoBehaviour
        {
            void Update() => Singleton<StatesManager>.Instance.OnUpdateState();
            void FixedUpdate() => Singleton<StatesManager>.Instance.OnFixedUpdateState();
        }

        public static readonly List<string> Logs = new List<string>();

        public static void Boot()
        {
            EngineHost.Reset();
            Logs.Clear();
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "motion-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Application.persistentDataPath);
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            // the hotkeys the states read each frame, registered as GameEntry does
            Tests.Framework.Fresh.HotKeyDefaults();
            if (UIArch.Interface.GetModel<EditorMode.HotKeyManager>() == null) UIArch.Interface.RegisterModel(new EditorMode.HotKeyManager());
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            var gizmos = new GameObject("GameGizmos").AddComponent<GameGizmos>();
            gizmos.enabled = false;
            gizmos.MainCamera = camera;
            gizmos.GraphicTool = new GameObject("GraphicTool").AddComponent<EditorMode.Model.Environment.GraphicTool>();
            gizmos.GraphicTool._DrawGizmos = gizmos.GraphicTool.gameObject.AddComponent<DrawGraphic>();
            gizmos.GraphicTool._DrawGizmos.InitializedGraphic();
            gizmos.TransformGizmos = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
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
            new GameObject("Driver").AddComponent<Driver>();
            // the arrow quad on interfaces, the numbered path-point marker
            EngineHost.Prefab("Model/面片").AddComponent<MeshRenderer>();
            var marker = EngineHost.Prefab("Model/路径点标注");
            new GameObject("Number").AddComponent<TMPro.TextMeshPro>().transform.SetParent(marker.transform, false);
        }

        static void OnLog(string text, string stack, LogType type) => Logs.Add(text);

        public static MotionSimulationSystem Paths => Coordinator.Instance.GetSystem<MotionSimulationSystem>();

        /// <summary>
        /// The model of table row <paramref name="tableID"/> in the asset table: a box in the main colour
        /// with an empty "接口" child (the interfaces) and the named <paramref name="parts"/> (a/b/c for nested ones).
        /// </summary>
        public static GameObject Model(string tableID, params string[] parts)
        {
            var name = ModelName(tableID);
            if (!EngineHost.Assets.TryGetValue(name, out var asset))
            {
                var created = EngineHost.Prefab(name);
                created.AddComponent<BoxCollider>();
                created.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "主色" };
                new GameObject("接口").transform.SetParent(created.transform, false);
                asset = created;
            }
            var model = (GameObject)asset;
            foreach (var part in parts) Tests.Framework.Prefabs.Child(model.transform, part);
            return model;
        }

        /// <summary>
        /// An entity of table row <paramref name="tableID"/>; its model's "接口" child gets
        /// <paramref name="interfaces"/> (local position, facing) the first time, as the adsorption table reads them.
        /// </summary>
        public static Entity Place(string tableID, Vector3 pos, float yaw, params (Vector3 at, Vector3 facing)[] interfaces)
        {
            var root = Model(tableID).transform.Find("接口");
            for (int i = root.childCount; i < interfaces.Length; i++)
            {
                var point = new GameObject(i.ToString()).transform;
                point.SetParent(root, false);
                point.localPosition = interfaces[i].at;
                point.localRotation = Quaternion.LookRotation(interfaces[i].facing);
            }
            var entity = Coordinator.Instance.CreateAndInitializedEntity(Vector3.zero, GlobalData.MaxEntity, tableID, ModelName(tableID));
            Trans(entity).SetTheModelsPos(pos);
            Trans(entity).EulerAngles.Value = new Vector3Int(0, Mathf.RoundToInt(yaw), 0);
            return entity;
        }

        /// <summary>A straight conveyor: input interface at the back, output at the front (2 m long).</summary>
        public static Entity Conveyor(Vector3 pos, float yaw = 0, string tableID = "8") =>
            Place(tableID, pos, yaw, (new Vector3(0, 0, -1), Vector3.back), (new Vector3(0, 0, 1), Vector3.forward));

        /// <summary>Links output interface <paramref name="fromInterface"/> of a to input <paramref name="toInterface"/> of b, as a snap does.</summary>
        public static void Link(Entity a, int fromInterface, Entity b, int toInterface)
        {
            var ads = Coordinator.Instance.GetSystem<AdsorptionSystem>();
            ads.entitys[a.ID]._InterfaceLinkedID[fromInterface] = b.ID;
            ads.entitys[b.ID]._InterfaceLinkedID[toInterface] = a.ID;
        }

        /// <summary>A path made as its view makes one: created, devices clicked in order, saved.</summary>
        public static MotionSimulationSystem.MotionPathInfo MakePath(string name, MotionSimulationSystem.E_PathType type, params Entity[] devices)
        {
            var path = Paths.CreateTheNewMotion(type, name);
            Paths.EditorTheMotionPath(name);
            foreach (var device in devices) Paths.Call_ClickTheEntity(Trans(device));
            Paths.ExitTheEditorStateOfMotionPath(true);
            return path;
        }

        public static TransformComponent Trans(Entity e) => Coordinator.Instance.GetComponent<TransformComponent>(e);

        public static string ModelName(string tableID) =>
            Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Rows.Find(tableID)["NAME"].ToString();

        public static string Text(int id) => UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(id).Content;
    }
}
