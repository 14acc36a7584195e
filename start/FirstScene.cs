// The start's part of the first scene and the build's assets: the scene's root objects the code evidently needs, and the
// prefabs and Resources assets it loads, made as blank placeholders (art is not shipped) that carry the classes and
// widgets their code looks up (the prefabs in start/Prefabs, the models in start/Models).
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
            // the hotkey defaults; Resources "UIRoot" with the drawing tool and the editor panel's pop-ups too; "Model/面片"; then the prefabs
            var uiRoot = Build.Resources();
            Build.Child<GraphicTool>(uiRoot, "GraphicTool");
            EditorPanelPrefabs.PopUps(uiRoot);
            EngineHost.Prefab("Model/面片").AddComponent<MeshRenderer>();
            LoginPrefabs.Add();
            ProjectPrefabs.Add();
            EditorPanelPrefabs.Add();
            EditorParts.Add();
            EditorPages.Add();
            ModelArt.Add();

            // the camera rig the editor's views show: the top and left views, the main camera, the axis gizmo's camera
            var cameras = Build.Root("CameraControl");
            Camera(cameras, "Ortho_Camera", new Vector3(0, 50, 0), new Vector3(90, 0, 0)).orthographic = true;
            Camera(cameras, "Ortho_Camera_Left", new Vector3(-50, 0, 0), new Vector3(0, 90, 0)).orthographic = true;
            var camera = Camera(cameras, "Main Camera", new Vector3(0, 20, 0), new Vector3(90, 0, 0)).gameObject;
            camera.tag = "MainCamera";
            // the camera's path player and its recorder, with the capture and camera picker it drives
            var cameraAni = camera.AddComponent<CameraAni>();
            Build.Set(cameraAni, "mCaptureFromCamera", camera.AddComponent<CaptureFromCamera>());
            Build.Set(cameraAni, "mCameraSelector", camera.AddComponent<CameraSelector>());
            Camera(cameras, "Camera", Vector3.zero, Vector3.zero);
            var axes = Build.Root("SceneGizmos");
            foreach (var axis in new[] { "Quad X", "Quad Y", "Quad Z" })
                new GameObject(axis).transform.SetParent(axes.transform, false);
            var events = Build.Root("EventSystem");
            events.AddComponent<EventSystem>();
            var floor = Build.Root("Floor");
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200, 0.01f, 200);
            // the grids the top and left views show, whose line width the views set
            foreach (var grid in new[] { "Floor_Or_XZ", "Floor_Or_YZ" })
                Build.Child<MeshRenderer>(floor, grid).sharedMaterial = new Material(Shader.Find("Standard"));
            var popUps = Build.Root("PopWindows").AddComponent<UI_PopWindowsControl>();
            popUps.doubleSelectionWindow = PopUp(popUps.transform);
            var gizmo = TransformGizmo();
            var entry = Build.Root("GameEntry");
            entry.AddComponent<GameEntry>();
            var gizmos = Build.Root("GameGizmos");
            gizmos.AddComponent<GameGizmos>().TransformGizmos = gizmo;
            return new[] { cameras, axes, events, floor, popUps.gameObject, gizmo.gameObject, entry, gizmos };
        }

        static Camera Camera(GameObject rig, string name, Vector3 position, Vector3 euler)
        {
            var camera = Build.Child<Camera>(rig, name);
            camera.transform.SetPositionAndRotation(position, Quaternion.Euler(euler));
            return camera;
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

        // the scene's transform gizmo: its handle sets, each shown by its state (child 0 move, 1 rotate, 2 scale): the move axes
        // out from the centre along x, y and z, the ring about the vertical, the scale handles at the axes' ends
        static TransformGizmos TransformGizmo()
        {
            var gizmo = Build.Root("TransformGizmos").AddComponent<TransformGizmos>();
            Transform move = Set(gizmo, "Move"), rotate = Set(gizmo, "Rotate"), scale = Set(gizmo, "Scale");
            foreach (var (name, axis) in new[] { ("X", Vector3.right), ("Y", Vector3.up), ("Z", Vector3.forward) })
            {
                Handle<AxisItem>(move, name, axis, axis * 0.5f, new Vector3(0.4f, 0.4f, 1));
                Handle<ScaleAxisItem>(scale, name, axis, axis, Vector3.one * 0.3f)._scaleDir = axis;
            }
            Handle<RotateAxisItem>(rotate, "Y", Vector3.forward, Vector3.zero, new Vector3(5, 0.1f, 5));
            return gizmo;
        }

        static Transform Set(TransformGizmos gizmo, string name)
        {
            var handles = new GameObject(name);
            handles.transform.SetParent(gizmo.transform, false);
            handles.SetActive(false);
            return handles.transform;
        }

        // a handle on the Axis layer that its items drag along (forward) or turn about (up)
        static T Handle<T>(Transform set, string name, Vector3 forward, Vector3 at, Vector3 size) where T : AxisItem
        {
            var handle = new GameObject(name) { layer = LayerMask.NameToLayer("Axis") };
            handle.transform.SetParent(set, false);
            handle.transform.SetLocalPositionAndRotation(at, Quaternion.FromToRotation(Vector3.forward, forward));
            handle.AddComponent<BoxCollider>().size = size;
            return handle.AddComponent<T>();
        }
    }
}
