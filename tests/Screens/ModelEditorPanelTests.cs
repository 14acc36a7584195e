using System.Collections.Generic;
using System.Linq;
using ECS;
using EditorMode.UI.Tools;
using MainInterfaceUI;
using Tests.Framework;
using Tests.Motion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 4: the model editor's main panel opens on a scene and its buttons reach save, play all, stop all, camera views, modes and settings.</summary>
    public class ModelEditorPanelTests
    {

        static T Node<T>(Transform parent, string name) where T : Component
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(parent, false);
            return typeof(T) == typeof(RectTransform) ? node.GetComponent<T>() : node.AddComponent<T>();
        }

        /// <summary>The editor scene's camera rig and its three view windows (the panel's ViewWinTool).</summary>
        static ViewWinTool Views()
        {
            var rig = new GameObject("CameraControl").transform;
            foreach (var (name, ortho) in new[] { ("Ortho_Camera", true), ("Ortho_Camera_Left", true), ("Main Camera", false), ("Camera", true) })
            {
                var camera = new GameObject(name).AddComponent<Camera>();
                camera.transform.SetParent(rig, false);
                camera.orthographic = ortho;
            }
            var gizmos = new GameObject("SceneGizmos").transform;
            foreach (var axis in new[] { "Quad X", "Quad Y", "Quad Z" }) new GameObject(axis).transform.SetParent(gizmos);
            new GameObject("Floor");
            foreach (var grid in new[] { "Floor_Or_XZ", "Floor_Or_YZ" })
                new GameObject(grid).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var tool = new GameObject("ViewWin", typeof(RectTransform)).AddComponent<ViewWinTool>();
            foreach (var window in new[] { "smallScreenImg", "smallScreenImg2", "fullScreenImg" })
            {
                var frame = Node<RectTransform>(tool.transform, window);
                Node<TextMeshProUGUI>(frame, "Caption");
                tool.Set(window, Node<RawImage>(frame, "Image"));
            }
            Node<Image>(Node<Button>(tool.transform, "Slide").transform, "Icon");
            tool.Set("ctrlBtnParent", new GameObject("Buttons"));
            tool.sceneGizmos_RImg = Node<RawImage>(tool.transform, "Gizmos");
            tool.Aim_MainCamera = Node<Button>(tool.transform, "AimMain");
            tool.Aim_AllCamera = Node<Button>(tool.transform, "AimAll");
            tool._axisFrons = new Transform[3];
            return tool;
        }

        /// <summary>The panel's prefab: its own widgets, the title buttons, the mode toggles, the guide; the scene's views, tools and menu.</summary>
        static void MakePanel()
        {
            var (menu, tools) = RightClickMenuTests.MakeMenu();
            var prefab = EngineHost.Prefab("UIModelInterfacePanel");
            prefab.AddComponent<RectTransform>();
            var panel = prefab.AddComponent<UIModelInterfacePanel>();
            panel.Set("viewWinTool", Views());
            panel.Set("toggleGroupControl", tools);
            panel.Set("uiRightClickPopUpWindow", menu);
            foreach (var side in new[] { "mLeftWindowParent", "mRightWindowParent" })
                panel.Set(side, Node<RectTransform>(prefab.transform, side));
            foreach (var button in new[] { "mLeftClickChouBtn", "mRightClickChouBtn" })
            {
                var chouTi = Node<Button>(prefab.transform, button).gameObject.AddComponent<ChouTiBtnClick>();
                Prefabs.Fill(chouTi);
                panel.Set(button, chouTi);
            }
            var guide = Node<UI.Panels.UIModelInterfacePanel.GuideController>(prefab.transform, "mGuideController");
            guide.Set("mGuideSteps", new List<GameObject> { Node<RectTransform>(guide.transform, "Step1").gameObject, Node<RectTransform>(guide.transform, "Step2").gameObject });
            guide.gameObject.SetActive(false);
            panel.Set("mGuideController", guide);

            var title = Node<TitleBtnGroup>(prefab.transform, "titleBtnGroup");
            Prefabs.Fill(title);
            title.Set("editorBtnList", new List<GameObject> { Node<Button>(title.transform, "SaveBtn").gameObject });
            var play = Node<Button>(title.transform, "PlayPathBtn");
            Node<RectTransform>(play.transform, "Normal");
            Node<RectTransform>(play.transform, "Select").gameObject.SetActive(false);
            title.Set("pathEditorBtnList", new List<GameObject> { play.gameObject, Node<Toggle>(title.transform, "AddCamera").gameObject });
            Prefabs.Fill(title.ColorPickerTrigger);
            panel.Set("titleBtnGroup", title);

            Node<Toggle>(prefab.transform, "EditorTog");
            Node<Toggle>(prefab.transform, "SimPathEditorTog");
            Node<UICameraChangeView>(prefab.transform, "CameraViews");
            Node<UIOpoitionOperationView>(prefab.transform, "Options");
            Prefabs.Fill(panel);
            Prefabs.Make<SettingPanel>("SettingPanel");
        }

        static T In<T>(Component panel, string name) where T : Component => panel.transform.Find(name).GetComponent<T>();

        [Fact]
        public void ThePanelOpensOnANewSceneAndItsButtonsReachModesPlaybackCamerasSaveAndSettings()
        {
            MotionWorld.Boot();
            Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "screens-" + System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.DeleteAll();
            Singleton<OperationHistoryMgr>.Instance.Initialized();
            GameGizmos.Instance.MainCamera.gameObject.AddComponent<CameraAni>();    // the free camera's recorder sits on the main camera
            foreach (var handle in new[] { "Move", "Rotate", "Scale" })                 // the gizmo's handle sets, which the move state shows
                new GameObject(handle).transform.SetParent(GameGizmos.Instance.TransformGizmos.transform, false);
            GlobalConfig.SceneName.Value = "";
            GlobalData.isChanged = false;
            GlobalConfig.GetPlayMode = PlayMode.Editor;
            MakePanel();
            var ui = UIArch.Interface.GetSystem<UISystem>();
            ui.PanelStack.Clear();
            ui.mUIPanel?.Clear();                                                   // panels of earlier scenes are gone
            ui.OpenSystem().Wait();
            var save = Prefabs.Place(Prefabs.Make<SaveSceneWindow>("SaveSceneWindow"));

            ui.PushPanel<UIModelInterfacePanel>().Wait();                          // as the scene list opens a new scene
            var panel = ui.GetPanel<UIModelInterfacePanel>();
            EngineHost.Step();
            Assert.StartsWith("未命名", GlobalConfig.SceneName.Value);              // a new scene gets a name
            Assert.Equal(GlobalConfig.SceneName.Value, In<TextMeshProUGUI>(panel, "targetSceneNameText").text);
            EngineHost.Run(40);                                                    // the first-run guide after half a second
            Assert.True(In<Transform>(panel, "mGuideController").gameObject.activeSelf);
            Assert.True(PlayerPrefs.HasKey("saner zhiHua guide key"));

            var title = panel.GetComponentInChildren<TitleBtnGroup>(true);
            title.OnClickSaveBtn();                                                // save opens the save window
            Assert.Equal(1, save.GetComponentInChildren<CanvasGroup>(true).alpha);

            In<Toggle>(panel, "SimPathEditorTog").isOn = true;                     // path editing
            Assert.Equal(PlayMode.AnimatorEditor, GlobalConfig.GetPlayMode);
            Assert.True(In<Transform>(panel, "pathInfoView").gameObject.activeSelf);
            Assert.False(In<Transform>(panel, "devInfoView").gameObject.activeSelf);
            Assert.True(title.transform.Find("PlayPathBtn").gameObject.activeSelf);
            Assert.False(title.transform.Find("SaveBtn").gameObject.activeSelf);

            var paths = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
            var play = title.transform.Find("PlayPathBtn").GetComponent<Button>();
            title.OnClickPlayAllPathBtn(play);                                     // play all
            Assert.True(paths.IsPlayAllThePath);
            Assert.True(play.transform.Find("Select").gameObject.activeSelf);
            title.OnClickPlayAllPathBtn(play);                                     // stop all
            Assert.False(paths.IsPlayAllThePath);

            title.OnClickExitPathEditorBtn();                                      // back to scene editing
            Assert.Equal(PlayMode.Editor, GlobalConfig.GetPlayMode);
            Assert.True(In<Toggle>(panel, "EditorTog").isOn);
            Assert.True(In<Transform>(panel, "devInfoView").gameObject.activeSelf);

            var face = new GameObject("面片");                                     // a placed model's direction plane
            face.transform.SetParent(MotionWorld.Conveyor(Vector3.zero).ModelTrans, false);
            title.OnClickActivePlaneTog(false);                                    // the planes toggle
            Assert.False(face.activeSelf);
            title.OnClickActivePlaneTog(true);
            Assert.True(face.activeSelf);

            var switched = new List<object>();
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.RequestSwitchCamera, switched.Add);
            In<UICameraChangeView>(panel, "CameraViews").OnBtnClick(1);             // the top view
            Assert.Equal(1, (int)switched.Last());

            In<UIOpoitionOperationView>(panel, "Options").OnClickSettingBtn();    // settings above the panel
            Assert.Same(ui.GetPanel<SettingPanel>(), ui.PanelStack.Last());
            ui.PopTopPanel();

            title.OnClickBackBtn();                                                // nothing changed: straight back
            Assert.DoesNotContain(panel, ui.PanelStack);
            Assert.False(panel.gameObject.activeSelf);
        }
    }
}
