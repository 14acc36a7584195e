using System.Buffers.Binary;
using System.IO;
using ECS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 4: the model editor's panel opens on a new scene with its camera views, and its title bar saves, switches modes, plays and stops all paths, shows the version notes and goes back.</summary>
    public class ModelEditorPanelTests
    {
        static bool Shown(string path) => Player.Find<Transform>(path).gameObject.activeSelf;

        [Fact]
        public void TheEditorOpensOnANewSceneWithItsCameraViewsAndGoesBack()
        {
            Player.OpenEditor();
            Assert.StartsWith("未命名", Player.Find<TMP_Text>("TitleBar/SceneName").text);
            Assert.True(Player.Find<Toggle>("ToolBar/XuanZe").isOn);                     // the tool bar's first tool: selection
            Assert.True(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_BoxSelected));
            var rig = GameObject.Find("CameraControl").transform;
            foreach (var (button, camera) in new[] { ("TopViewBtn", "Ortho_Camera"), ("LeftViewBtn", "Ortho_Camera_Left"), ("FreeViewBtn", "Main Camera") })
            {
                Player.Press("TitleBar/CameraViews/" + button);                         // the view shown large
                var shown = rig.Find(camera).GetComponent<Camera>();
                Assert.Same(shown, GameGizmos.Instance.MainCamera);
                Assert.Same(shown.targetTexture, Player.Find<RawImage>("ViewWin/FullScreen").texture);
            }

            EngineHost.Run(40);                                                         // the first-run guide after half a second
            Assert.True(Shown("Guide"));
            Player.Press("Guide/Step1");
            Player.Press("Guide/Step2");
            Assert.False(Shown("Guide"));

            var panel = Player.Top;
            Player.Press("TitleBar/BackBtn");                                           // nothing changed: straight back to the scene manager
            Assert.IsType<ProjectMgrPanel>(Player.Top);
            Assert.False(panel.gameObject.activeSelf);
        }

        [Fact]
        public void TheTitleBarSavesTheSceneAndInPathEditingPlaysAndStopsAllPaths()
        {
            Player.OpenEditor();
            Player.Press("TitleBar/SaveBtn");
            var save = Object.FindObjectOfType<SaveSceneWindow>();
            Assert.Equal(1, save.GetComponent<CanvasGroup>().alpha);
            save.transform.Find("newTog").GetComponent<Toggle>().isOn = true;           // saved under a new name
            Player.Type("nameInput", "一号库", save);
            save.transform.Find("confirmBtn").GetComponent<Button>().onClick.Invoke();
            Assert.True(File.Exists(Path.Combine(GlobalConfig.CurrentProject.ProjectPath, "一号库.zh")));
            var thumbnail = File.ReadAllBytes(Path.Combine(GlobalConfig.CurrentProject.ProjectPath, "一号库.png"));   // taken by the main camera,
            Assert.Equal((448, 264), (BinaryPrimitives.ReadInt32BigEndian(thumbnail[16..]), BinaryPrimitives.ReadInt32BigEndian(thumbnail[20..])));
            Assert.Same(Player.Find<RawImage>("ViewWin/FullScreen").texture, GameGizmos.Instance.MainCamera.targetTexture);   // which shows in its view again
            Assert.Equal(0, save.GetComponent<CanvasGroup>().alpha);

            Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn = true;         // path editing: the path buttons in place of save
            Assert.Equal(PlayMode.AnimatorEditor, GlobalConfig.GetPlayMode);
            Assert.False(Shown("TitleBar/SaveBtn"));
            var paths = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
            Player.Press("TitleBar/PlayPathBtn");                                       // play all
            Assert.True(paths.IsPlayAllThePath);
            Assert.True(Shown("TitleBar/PlayPathBtn/Select"));
            Player.Press("TitleBar/PlayPathBtn");                                       // stop all
            Assert.False(paths.IsPlayAllThePath);

            Player.Find<Toggle>("TitleBar/AddCamera").isOn = true;                      // the free camera's recorder opens and closes on stop
            Player.Press("TitleBar/AddCamera/AddCameraMenu/FreeCameraBtn");
            var free = Player.UI.UiRoot.transform.Find("FreeCameraView").gameObject;
            Assert.True(free.activeSelf);
            free.transform.Find("StopBtn").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(40);
            Assert.False(free.activeSelf);

            Player.Press("TitleBar/ExitPathBtn");                                       // back to scene editing
            Assert.Equal(PlayMode.Editor, GlobalConfig.GetPlayMode);
            Assert.True(Player.Find<Toggle>("TitleBar/Modes/EditorTog").isOn);
            Assert.True(Shown("TitleBar/SaveBtn"));
        }

        [Fact]
        public void TheHelpMenuShowsTheVersionNotesUntilClosed()
        {
            Player.OpenEditor();
            Player.Find<Toggle>("TitleBar/LeftBtnGroup/HelpTog").isOn = true;
            Player.Press("TitleBar/LeftBtnGroup/HelpMenu/VersionBtn");
            var notes = Player.UI.UiRoot.GetComponentInChildren<VersionMsg>();
            Assert.StartsWith("版本号：", Player.Find<TMP_Text>("Text", notes).text);
            Player.Press("CloseBtn", notes);
            Assert.False(notes.gameObject.activeSelf);
        }

        [Fact]
        public void AMenuLeftOpenIsShutOnComingBackFromPathEditing()
        {
            Player.OpenEditor();
            Player.Find<Toggle>("TitleBar/LeftBtnGroup/FileTog").isOn = true;           // the file menu open
            Assert.True(Shown("TitleBar/LeftBtnGroup/FileMenu"));
            Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn = true;         // path editing hides the left group,
            Player.Find<Toggle>("TitleBar/Modes/EditorTog").isOn = true;                // which shows again with the menu shut
            Assert.False(Player.Find<Toggle>("TitleBar/LeftBtnGroup/FileTog").isOn);
            Assert.False(Shown("TitleBar/LeftBtnGroup/FileMenu"));
        }

        [Fact]
        public void TheImportPopUpSlidesInForTheChosenFileAndOutAgain()
        {
            Player.OpenEditor();
            // the file menu's import opens it once the (Windows) file dialog has given a file, as UIFileOperationView.SelectFBXFile does
            var pop = Player.UI.PushPopWindow<ImportFbxPop>("ImportFbxPop").Result;
            pop.OnEnter();
            pop.Init(Path.Combine(Application.persistentDataPath, "chair.fbx"));
            var slide = (RectTransform)pop.transform.Find("Panel");
            EngineHost.Run(40);
            Assert.Equal(Vector2.zero, slide.anchoredPosition);
            pop.transform.Find("CloseBtn").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(40);
            Assert.Equal(new Vector2(0, -1080), slide.anchoredPosition);
        }
    }
}
