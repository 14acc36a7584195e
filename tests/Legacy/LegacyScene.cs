using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tests.Legacy
{
    /// <summary>
    /// The legacy editor's parts as its prefabs and scene make them: prefabs of module Scence1 put in
    /// the module's catalogue and the asset table, the scene's named objects, and GameEntry, whose
    /// Awake joins the assembly the managers create the model classes from.
    /// </summary>
    static class LegacyScene
    {
        /// <summary>Errors and exceptions the scene logged since Fresh.</summary>
        public static readonly List<string> Errors = new List<string>();

        static LegacyScene()
        {
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception) Errors.Add(text + "\n" + stack);
            };
        }

        /// <summary>
        /// A new scene, with module Scence1 as a download of it leaves it under the persistent data path:
        /// the shipped catalogue and bundles, and a bundle "models" for the prefabs a test adds.
        /// </summary>
        public static void Fresh()
        {
            EngineHost.Reset();
            Errors.Clear();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "legacy-" + Path.GetRandomFileName());
            var module = Path.Combine(Application.persistentDataPath, "Scence1");
            Directory.CreateDirectory(module);
            foreach (var file in Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "Scence1")))
                File.Copy(file, Path.Combine(module, Path.GetFileName(file)));
            File.WriteAllBytes(Path.Combine(module, "models"), new byte[0]);
            AssetLoader.Instance.base2Assets.Remove("Scence1");
            Tests.Framework.Fresh.HotKeyDefaults();                   // Resources "热键配置", which GameEntry's hotkeys read
            new GameObject("GameEntry").AddComponent<GameEntry>();
            new GameObject("PoolRoot");
            Singleton<PoolsManager>.Instance.Initlaztion();        // GameGizmos.Start does these
            Singleton<CsvReader>.Instance.OnFirstInitialized();
        }

        /// <summary>The scene's event system and main camera (ortho, looking down), as GameGizmos holds it.</summary>
        public static Camera Host()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 10;
            camera.transform.SetPositionAndRotation(new Vector3(0, 50, 0), Quaternion.Euler(90, 0, 0));
            var gizmos = new GameObject("GameGizmos").AddComponent<GameGizmos>();       // its Start (the ECS editor) is not these scenes'
            gizmos.enabled = false;
            gizmos.MainCamera = camera;
            return camera;
        }

        /// <summary>A prefab of module Scence1 in its bundle "models", added to the module's catalogue.</summary>
        public static GameObject Prefab(string name)
        {
            var assets = AssetLoader.Instance.base2Assets["Scence1"];
            var bundle = assets.Values.Select(a => a.bundleRef).FirstOrDefault(b => b.bundleInfo.bundle_name == "models")
                         ?? new BundleRef(new BundleInfo { bundle_name = "models", assetLst = new List<string>() });
            bundle.bundleInfo.assetLst.Add(name);
            assets[name] = new AssetRef(new AssetInfo { asset_path = name, bundle_name = "models", dependenciesLst = new List<string>() })
                { bundleRef = bundle };
            return EngineHost.Prefab(name);
        }

        /// <summary>An equipment prefab: its EquipmentData and one child per interface (local position, yaw).</summary>
        public static EquipmentData Equipment(string name, string className, string motionClassName, Vector3 size,
            Vector3Int editDir, params (Vector3 pos, float yaw)[] interfaces)
        {
            var data = Prefab(name).AddComponent<EquipmentData>();
            data._Name = name;
            data._ClassName = className;
            data._MotionClassName = motionClassName;
            data._DefaultSize = size;
            data._EditDirOfSize = editDir;
            data._Colliders = new Collider[] { data.gameObject.AddComponent<BoxCollider>() };
            data._InterfaceObjs = interfaces.Select((f, i) =>
            {
                var t = new GameObject("接口" + i).transform;
                t.SetParent(data.transform, false);
                t.localPosition = f.pos;
                t.localRotation = Quaternion.Euler(0, f.yaw, 0);
                return t;
            }).ToArray();
            return data;
        }

        /// <summary>A straight conveyor piece of the given length along z, one interface at each end.</summary>
        public static EquipmentData Conveyor(string name, float length = 2) =>
            Equipment(name, "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(1, 0.5f, length), new Vector3Int(0, 0, 1),
                (new Vector3(0, 0, length / 2), 0), (new Vector3(0, 0, -length / 2), 180));

        /// <summary>A model or goods prefab with its ModelData.</summary>
        public static ModelData Model(string name, string className, Vector3 size)
        {
            var data = Prefab(name).AddComponent<ModelData>();
            data._Name = name;
            data._ClassName = className;
            data._DefaultSize = size;
            data._Colliders = new Collider[] { data.gameObject.AddComponent<BoxCollider>() };
            return data;
        }

        public static T Node<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return typeof(T) == typeof(RectTransform) || typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
        }

        /// <summary>A pointer event on an object, as the event system sends it to the object's EventTrigger.</summary>
        public static void Pointer(GameObject target, EventTriggerType type)
        {
            var trigger = target.GetComponent<EventTrigger>();
            var data = new PointerEventData(EventSystem.current);
            switch (type)
            {
                case EventTriggerType.PointerClick: trigger.OnPointerClick(data); break;
                case EventTriggerType.PointerDown: trigger.OnPointerDown(data); break;
                case EventTriggerType.PointerEnter: trigger.OnPointerEnter(data); break;
                case EventTriggerType.PointerExit: trigger.OnPointerExit(data); break;
                case EventTriggerType.BeginDrag: trigger.OnBeginDrag(data); break;
                case EventTriggerType.Drag: trigger.OnDrag(data); break;
                case EventTriggerType.EndDrag: trigger.OnEndDrag(data); break;
            }
        }

        /// <summary>Runs frames until done holds (false if it never does within max frames).</summary>
        public static bool Until(Func<bool> done, int max = 3000)
        {
            for (int i = 0; i < max; i++)
            {
                if (done()) return true;
                EngineHost.Step();
            }
            return done();
        }

        /// <summary>Nothing logged an error, but for the lines that start with one of known.</summary>
        public static void NoErrors(params string[] known)
        {
            var errors = Errors.Where(e => !known.Any(e.StartsWith)).ToList();
            Xunit.Assert.True(errors.Count == 0, string.Join("\n", errors));
        }
    }
}
