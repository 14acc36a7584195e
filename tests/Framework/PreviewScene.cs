using SyvoZo;
using UnityEngine;

namespace Tests.Framework
{
    /// <summary>The preview scene: the main camera, the input hub, the device map holding the given devices, and the camera rig looking at the first from 20 m.</summary>
    static class PreviewScene
    {
        public static (CameraMgr rig, InputMgr input, Camera camera) Make(params (string name, Vector3 at)[] devices)
        {
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            var hub = EngineHost.Prefab("InputMgr").AddComponent<InputMgr>();
            hub.mMouse.onClick = new MouseCoder.MouseClickEvent();                 // as the scene serializes them
            hub.mMouse.onScroll = new MouseCoder.MouseScrollEvent();
            var input = Prefabs.Place(hub);
            var equipment = new GameObject("Equipments").AddComponent<PreviewMode.Model.EquipmentManager>();
            equipment.OnInitialized(null);
            var models = new GameObject("Models").AddComponent<PreviewMode.Model.ModelManager>();
            models.OnInitialized(null);
            foreach (var (name, at) in devices)
            {
                var root = new GameObject(name);
                root.transform.position = at;
                var data = root.AddComponent<EquipmentData>();
                data._Name = name;
                data._DefaultSize = Vector3.one;
                data._InterfaceObjs = new Transform[0];
                var device = new BaseEquipment { _EquipmentMotion = new BaseEquipmentMotion() };
                device.Initialized(equipment, root, data);
                equipment._Equipments.Add(device);
            }
            var mode = new GameObject("GameMode").AddComponent<GameMode>();
            mode.Set("_EquipmentManager", equipment);
            mode.Set("_ModelManager", models);
            mode.FixedMap();
            var rig = new GameObject("CameraMgr").AddComponent<CameraMgr>();
            rig.mInput = input;
            rig.Set("_DefaultTarget", equipment._Equipments[0].selfObj.transform);
            rig.Set("_DefaultDistance", 20f);
            return (rig, input, camera);
        }
    }
}
