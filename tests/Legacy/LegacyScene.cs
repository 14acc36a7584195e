using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tests.Legacy
{
    /// <summary>
    /// What tests/Net/Monitor/MonitorTests still builds by hand (its devices should come from the preview scene,
    /// start/Scenes/PreviewScene): a conveyor prefab of module Scence1, GameEntry, the main camera.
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

    }
}
