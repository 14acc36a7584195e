using EditorMode.UI.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.LegacyScene;

namespace Tests.Legacy
{
    /// <summary>Job 7: the main view and the two small views swap cameras, slide away, and aim at a target.</summary>
    public class CameraTests
    {
        class Views
        {
            public ViewWinTool Tool;
            public Camera Top, Left, Model;
        }

        /// <summary>The camera rig and the view windows as the scene has them; OnInit as the model editor's panel calls it.</summary>
        static Views Open()
        {
            Fresh();
            Host();
            Singleton<ECS.Coordinator>.Instance.Initialized();                             // GameGizmos.Start does these
            Singleton<ECS.Coordinator>.Instance.RegisterSystem<ECS.InteractionsSystem>();
            var rig = new GameObject("CameraControl").transform;
            Camera Cam(string name, Vector3 pos, Vector3 euler, bool ortho)
            {
                var camera = new GameObject(name).AddComponent<Camera>();
                camera.transform.SetParent(rig);
                camera.transform.SetPositionAndRotation(pos, Quaternion.Euler(euler));
                camera.orthographic = ortho;
                camera.orthographicSize = 10;
                return camera;
            }
            var views = new Views
            {
                Top = Cam("Ortho_Camera", new Vector3(0, 50, 0), new Vector3(90, 0, 0), true),
                Left = Cam("Ortho_Camera_Left", new Vector3(-50, 0, 0), new Vector3(0, 90, 0), true),
                Model = Cam("Main Camera", new Vector3(0, 10, -28), new Vector3(20, 0, 0), false),
            };
            Cam("Camera", Vector3.zero, Vector3.zero, true);
            var gizmos = new GameObject("SceneGizmos").transform;
            foreach (var axis in new[] { "Quad X", "Quad Y", "Quad Z" }) new GameObject(axis).transform.SetParent(gizmos);
            new GameObject("Floor");
            foreach (var grid in new[] { "Floor_Or_XZ", "Floor_Or_YZ" })
                new GameObject(grid).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));

            var tool = views.Tool = Node<ViewWinTool>(null, "ViewWin");
            RawImage Window(string name)
            {
                var frame = Node<RectTransform>(tool.transform, name);
                Node<TextMeshProUGUI>(frame, "Caption");
                var image = Node<RawImage>(frame, "Image");
                image.rectTransform.sizeDelta = new Vector2(240, 135);
                return image;
            }
            tool.Set("smallScreenImg", Window("Small1"));
            tool.Set("smallScreenImg2", Window("Small2"));
            tool.Set("fullScreenImg", Window("Full"));
            Node<Image>(Node<Button>(tool.transform, "Slide").transform, "Icon");
            tool.Set("ctrlBtnParent", new GameObject("Buttons"));
            tool.sceneGizmos_RImg = Node<RawImage>(tool.transform, "Gizmos");
            tool.Aim_MainCamera = Node<Button>(tool.transform, "AimMain");
            tool.Aim_AllCamera = Node<Button>(tool.transform, "AimAll");
            tool._axisFrons = new Transform[3];
            tool.OnInit();
            return views;
        }

        static int Caption(RawImage window) =>
            window.transform.parent.GetComponentInChildren<LanguageItem>().Get<int>("ID");

        static RawImage Image(ViewWinTool tool, string name) =>
            tool.Get<RawImage>(name);

        [Fact]
        public void TheViewsSwapSlideAndAimTheMainCamera()
        {
            var views = Open();
            var tool = views.Tool;
            var full = Image(tool, "fullScreenImg");
            var small1 = Image(tool, "smallScreenImg");
            var small2 = Image(tool, "smallScreenImg2");
            Assert.Same(views.Model, GameGizmos.Instance.MainCamera);
            Assert.Same(full.texture, views.Model.targetTexture);
            Assert.Equal((Screen.width, Screen.height), (full.texture.width, full.texture.height));
            Assert.Same(small1.texture, views.Top.targetTexture);
            Assert.Equal((Screen.width / 8, Screen.height / 8), (small1.texture.width, small1.texture.height));
            Assert.False(views.Top.enabled);                                                 // the small views render by hand

            Pointer(small1.gameObject, EventTriggerType.PointerDown);                          // the top view goes large
            Assert.Same(views.Top, GameGizmos.Instance.MainCamera);
            Assert.Same(full.texture, views.Top.targetTexture);
            Assert.Same(small1.texture, views.Model.targetTexture);
            Assert.True(views.Top.enabled);
            Assert.False(views.Model.enabled);
            Assert.Equal((1008, 1009), (Caption(small1), Caption(small2)));                   // perspective, left
            Pointer(small1.gameObject, EventTriggerType.PointerDown);                          // clicked again: back to perspective
            Assert.Same(views.Model, GameGizmos.Instance.MainCamera);
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, 2);
            Assert.Same(views.Left, GameGizmos.Instance.MainCamera);
            Assert.Same(small2.texture, views.Model.targetTexture);
            Assert.Equal((1053, 1008), (Caption(small1), Caption(small2)));                   // top, perspective
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, 0);

            var start = small1.rectTransform.anchoredPosition;
            tool.transform.GetChild(3).GetComponent<Button>().onClick.Invoke();               // slide the small views out
            Until(() => false, 30);
            Assert.Equal(start + Vector2.right * 250, small1.rectTransform.anchoredPosition);  // width + 10
            Assert.Equal(180f, tool.transform.GetChild(3).GetChild(0).localEulerAngles.z, 3);

            tool.Event_AutoMoveAllCameraToZero();                                             // nothing selected: aims at the origin
            var before = views.Model.transform.position;
            EngineHost.Run(2);
            var step = views.Model.transform.position;
            Assert.True((step - before).magnitude > 0 && (step - before).magnitude < before.magnitude);
            Until(() => views.Model.transform.position == Vector3.zero, 300);
            Assert.Equal(Vector3.zero, views.Model.transform.position);
            Assert.Equal(0f, tool.Call_GetTheMaxWidthOfSelectedEntitys(Vector3.zero));
            NoErrors("不存在id", "为获取到正确数据");                                             // the captions' texts are not in the language tables yet
        }

        [Fact]
        public void AnAimCoversATenthOfTheWayEachStepAndSnapsInTheLastUnit()
        {
            Fresh();
            var camera = new GameObject("Ortho").AddComponent<Camera>();
            camera.transform.SetPositionAndRotation(new Vector3(0, 50, 0), Quaternion.Euler(90, 0, 0));
            var mover = new Move_OrthographicCamera();
            mover.OnInitializedMove(camera.transform, null);
            mover.ResetTheCamera(camera);
            mover.SetTheTargetPos(new Vector3(10, 0, 0), true);                          // above the target, at the same height
            Assert.True(mover.IsAndUpdateTheCameraAimToTarget());
            DragMoveTests.AssertNear(new Vector3(1, 50, 0), camera.transform.position);
            int steps = 1;
            while (mover.IsAndUpdateTheCameraAimToTarget()) steps++;
            Assert.Equal(22, steps);                                                      // 10 * 0.9^22 < 1: the 23rd step snaps
            DragMoveTests.AssertNear(new Vector3(10, 50, 0), camera.transform.position);
        }
    }
}
