using System.IO;
using CameraVideo;
using RenderHeads.Media.AVProMovieCapture;
using Tests.Framework;
using Tests.Motion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Cameras
{
    /// <summary>
    /// The editor scene of the motion tests (as GameGizmos.Start leaves it), with the gizmo's handles, the main
    /// camera carrying CameraAni and its capture, and the camera paths read from a fresh ProjectDatas/CameraVideo/.
    /// </summary>
    static class CameraScene
    {
        public static string PathFolder => GlobalData._CameraVideoPath;

        public static CameraAni Boot()
        {
            MotionWorld.Boot();
            foreach (var handle in new[] { "Move", "Rotate", "Scale" })                       // the gizmo's three handle sets
                new GameObject(handle).transform.SetParent(GameGizmos.Instance.TransformGizmos.transform, false);
            GlobalData._CameraVideoPath = Path.Combine(Application.persistentDataPath, "ProjectDatas", "CameraVideo") + "/";
            Directory.CreateDirectory(PathFolder);

            var camera = GameGizmos.Instance.MainCamera.gameObject;
            var capture = camera.AddComponent<CaptureFromCamera>();
            capture.OutputFolderPath = Path.Combine(Application.persistentDataPath, "Captures");
            var ani = camera.AddComponent<CameraAni>();
            ani.Set("mCaptureFromCamera", capture);
            ani.Set("mCameraSelector", camera.AddComponent<CameraSelector>());
            Singleton<OperationHistoryMgr>.Instance.Initialized();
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

    }
}
