// The start's part of the first scene and the build's assets: the scene's root objects the code evidently needs, and the
// prefabs and Resources assets it loads, made as blank placeholders (art is not shipped) that carry the classes and
// widgets their code looks up (the prefabs in start/Prefabs, the models in start/Models).
using System;
using System.IO;
using System.Reflection;
using EditorMode;
using EditorMode.Model.Environment;
using MainInterfaceUI;
using RenderHeads.Media.AVProMovieCapture;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    static class FirstScene
    {
        /// <summary>Puts the build's assets in the asset table and makes the scene's root objects, inactive, as a loading
        /// scene has them before the first Awake.</summary>
        public static GameObject[] Load()
        {
            // Resources "热键配置": the hotkey defaults, shipped as StreamingAssets/HotKeyMaps.json
            var hotkeys = ScriptableObject.CreateInstance<HotkeyMapAsset>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "HotKeyMaps.json")), hotkeys);
            EngineHost.Assets["热键配置"] = hotkeys;
            // Resources "UIRoot": the canvas with the drawing tool, the tips and the message box; "Model/面片"; then the prefabs
            var uiRoot = EngineHost.Prefab("UIRoot");
            uiRoot.AddComponent<Canvas>();
            Build.Child<GraphicTool>(uiRoot, "GraphicTool");
            Build.Child<SyvoZo.NotificatioManager>(uiRoot, "Notification");
            Build.Child<MsgBoxWindow>(uiRoot, "MsgBoxWindow");
            EngineHost.Prefab("Model/面片").AddComponent<MeshRenderer>();
            LoginPrefabs.Add();
            ProjectPrefabs.Add();
            EditorPanelPrefabs.Add();
            EditorParts.Add();
            EditorPages.Add();
            ModelArt.Add();

            var camera = Build.Root("Main Camera");
            camera.AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 20, 0);
            camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            // the camera's path player and its recorder, with the capture and camera picker it drives
            var cameraAni = camera.AddComponent<CameraAni>();
            Build.Set(cameraAni, "mCaptureFromCamera", camera.AddComponent<CaptureFromCamera>());
            Build.Set(cameraAni, "mCameraSelector", camera.AddComponent<CameraSelector>());
            var events = Build.Root("EventSystem");
            events.AddComponent<EventSystem>();
            var floor = Build.Root("Floor");
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200, 0.01f, 200);
            var popUps = Build.Root("PopWindows").AddComponent<UI_PopWindowsControl>();
            popUps.doubleSelectionWindow = PopUp(popUps.transform);
            var gizmo = TransformGizmo();
            var entry = Build.Root("GameEntry");
            entry.AddComponent<GameEntry>();
            var gizmos = Build.Root("GameGizmos");
            gizmos.AddComponent<GameGizmos>().TransformGizmos = gizmo;
            return new[] { camera, events, floor, popUps.gameObject, gizmo.gameObject, entry, gizmos };
        }

        // the shared pop-up SepLog writes to: its text goes to the log too, so the run shows what it says
        static UI_DoubleSelectionWindow PopUp(Transform parent)
        {
            var window = new GameObject("DoubleSelectionWindow");
            window.transform.SetParent(parent, false);
            var popUp = window.AddComponent<UI_DoubleSelectionWindow>();
            popUp.info = new GameObject("Info").AddComponent<LoggedText>();
            popUp.info.transform.SetParent(window.transform, false);
            EngineHost.FillWidgets(popUp);
            foreach (var name in new[] { "Confirm", "Cancel" })
                new GameObject(name, typeof(Button)).transform.SetParent(popUp.buttonGroup.transform, false);
            return popUp;
        }

        class LoggedText : TextMeshProUGUI
        {
            public override string text { get => base.text; set { base.text = value; Debug.Log($"[start] pop-up shows: {value}"); } }
        }

        // the scene's transform gizmo: under child 0 the move axis, children 1 and 2 the rotate and scale axes
        static TransformGizmos TransformGizmo()
        {
            var gizmo = Build.Root("TransformGizmos").AddComponent<TransformGizmos>();
            var axes = new GameObject("Axes");
            axes.transform.SetParent(gizmo.transform, false);
            axes.SetActive(false);
            var z = new GameObject("Z") { layer = LayerMask.NameToLayer("Axis") };
            z.transform.SetParent(axes.transform, false);
            z.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 3);
            z.AddComponent<AxisItem>();
            foreach (var name in new[] { "RotateAxes", "ScaleAxes" })
            {
                var more = new GameObject(name);
                more.transform.SetParent(gizmo.transform, false);
                more.SetActive(false);
            }
            return gizmo;
        }
    }
}
