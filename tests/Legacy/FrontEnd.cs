using System.Collections.Generic;
using System.IO;
using System.Linq;
using MainInterfaceUI;
using UnityEngine;
using Xunit;

namespace Tests.Legacy
{
    /// <summary>
    /// A legacy front end as its user starts it (start/Scenes/FrontEnds: "menu" or "login"): a new player with its data
    /// folder (the scene files, the menu's catalogue, PlayerPrefs), the front end's scene 0; a restart keeps the folder.
    /// Behind the menu's login: what UI_LoginInterface.Login does on success. A test sets only input from there.
    /// </summary>
    static class FrontEnd
    {
        public const string Projects = "ProjectManagementInterface/rightInterface/ProjectManagement";
        public const string Scenes = "ScenarioManagementInterface/rightInterface/ScenarioManagement";
        public const string Interfaces = "ScenarioManagementInterface/rightInterface/InterfaceManagement";
        public static readonly List<string> Errors = new List<string>();
        static string s_Data;

        static FrontEnd()
        {
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type == LogType.Exception) Errors.Add(text + "\n" + stack);
            };
            EngineHost.Resetting += () =>                                              // a new player: the menu's and the scenes' settings at their first values
            {
                (DataSave.isReturn, DataSave.useName, DataSave.projectIndex, DataSave.projectManagementInterfaceDatas) = (null, null, 0, new List<ProjectManagementInterfaceData>());
                GlobalConfig.SceneName.Value = "";
                typeof(GlobalConfig).GetField("currentMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, PlayMode.Editor);
                AssetLoader.Instance.base2Assets.Remove("Scence1");                  // the module is loaded again
            };
        }

        public static void Start(string frontEnd, bool restart = false)
        {
            EngineHost.Reset();
            Errors.Clear();
            if (!restart) s_Data = Path.Combine(Path.GetTempPath(), "legacy-" + Path.GetRandomFileName());
            Application.persistentDataPath = s_Data;
            LoadDataToDataSave.defaultPath = s_Data + "/UIData/";
            GlobalData._ScenePath = s_Data + "/Scenes/";
            Directory.CreateDirectory(LoadDataToDataSave.defaultPath);
            global::Start.FrontEnds.Start(frontEnd);
            EngineHost.Step();
        }

        /// <summary>The menu, its login typed into and refused (an account the code does not check for), then what a
        /// successful login does with the typed user: the user's save path (set to a folder of the player's), the project window.</summary>
        public static UI_Control BehindLogin(bool restart = false)
        {
            Start(global::Start.FrontEnds.Menu, restart);
            var login = Find<UI_LoginInterface>("LoginInterface");
            Type("LoginInterface/useName", "admin");
            Type("LoginInterface/password", "guest");
            Press("LoginInterface/loginButton");
            Assert.Equal("用户名或密码不正确！", login.errorPop.GetComponentInChildren<TMPro.TMP_Text>().text);
            DataSave.useName = login.useName.text;
            UISystem.Instance.SetUserName(login.useName.text, login.password.text);
            Directory.CreateDirectory(LoadDataToDataSave.defaultPath + DataSave.useName);     // the user's save folder (the export path page's setting) in the player's folder
            LoadDataToDataSave.SaveSavePath(s_Data + "/文件存储/");
            DataSave.savePath = LoadDataToDataSave.LoadSavePath(DataSave.useName);
            UI_Control.ins.OpenWindow("ProjectManagementInterface");
            EngineHost.Step();
            return UI_Control.ins;
        }

        /// <summary>Behind the login: a new project, its window of scenes and interfaces opened.</summary>
        public static void NewProject()
        {
            BehindLogin();
            Press(Projects + "/createProject");
            Type(Projects + "/inpoProjectName", "一号库");
            Press(Projects + "/createConfirm");
            Find<UnityEngine.UI.Toggle>(Projects + "/group/Row0/Content/Buttons/EditorToggle").isOn = true;
            EngineHost.Step();
        }

        /// <summary>Behind the login: a new project, a new scene in it, that scene opened in the editor (menu scene 2).</summary>
        public static EditorMode.GameMainMgr OpenEditor()
        {
            NewProject();
            Press(Scenes + "/create");
            Type(Scenes + "/inpoSceneName", "入库");
            Press(Scenes + "/createConfirm");
            Press(Scenes + "/group/Card0/Buttons/Editor");
            EngineHost.Run(2);
            return Object.FindObjectOfType<EditorMode.GameMainMgr>();
        }

        /// <summary>
        /// Behind the login: a scene made in the editor (two conveyors snapped end to end, a path from the first), saved on
        /// the way back (with what place puts in it); an interface published; the project previewed (menu scene 1), up to its main page.
        /// </summary>
        public static GameMode Preview(System.Action<EditorMode.GameMainMgr> place = null)
        {
            var main = OpenEditor();
            var (first, _) = EditorTests.TwoPieces(main, new Vector3(0, 0, 2.5f));
            place?.Invoke(main);
            EditorTests.NewPath(main, first);
            main._UIManager._TopToolBarControl.transform.Find("Title/Return").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineHost.Run(2);
            Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface").allToggle[1].isOn = true;   // the interfaces: publish one
            Press(Interfaces + "/create");
            Type(Interfaces + "/inpoInterfaceName", "大屏");
            Press(Interfaces + "/createConfirm");
            Press(Interfaces + "/group/Card0/Buttons/Editor");
            EngineHost.Step();
            Press("FunctionSelectionInterface/selectScene");                                             // its scene, from the picker
            Press("FunctionSelectionInterface/SelectWindow/Options/Option/Choice/Button");
            Assert.Equal("入库", Find<TMPro.TMP_Text>("FunctionSelectionInterface/selectScene/Text").text);
            Find<UnityEngine.UI.Toggle>("FunctionSelectionInterface/release").isOn = true;
            Press("FunctionSelectionInterface/confirmRelease");
            Press("FunctionSelectionInterface/returnButton");
            EngineHost.Step();
            Press("ScenarioManagementInterface/returnButton");
            EngineHost.Step();
            Find<UnityEngine.UI.Toggle>(Projects + "/group/Row0/Content/Buttons/PreviewToggle").isOn = true;
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<LoadPanel>() == null && Object.FindObjectOfType<MainPanel>() != null), "the preview did not come up to its main page");
            EngineHost.Step();                                                                         // the page's parts have started
            return GameMode.Instance;
        }

        /// <summary>A device of the preview clicked twice at its near end (the path's goods pass over its middle).</summary>
        public static Transform Pick(GameMode mode, string uid)
        {
            var device = mode.GetDevice(uid).mBaseModel.selfObj.transform;
            Input.mousePosition = Camera.main.WorldToScreenPoint(device.position + new Vector3(0, 0.25f, -0.9f));
            EngineHost.Step();
            foreach (var _ in new[] { 1, 2 })
            {
                Input.SetMouseButton(0, true);
                EngineHost.Step();
                Input.SetMouseButton(0, false);
                EngineHost.Run(5);
            }
            return device;
        }

        /// <summary>A pointer event on an object, as the event system sends it to the object's EventTrigger.</summary>
        public static void Pointer(GameObject target, UnityEngine.EventSystems.EventTriggerType type)
        {
            var trigger = target.GetComponent<UnityEngine.EventSystems.EventTrigger>();
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            switch (type)
            {
                case UnityEngine.EventSystems.EventTriggerType.PointerClick: trigger.OnPointerClick(data); break;
                case UnityEngine.EventSystems.EventTriggerType.PointerDown: trigger.OnPointerDown(data); break;
                case UnityEngine.EventSystems.EventTriggerType.BeginDrag: trigger.OnBeginDrag(data); break;
                case UnityEngine.EventSystems.EventTriggerType.Drag: trigger.OnDrag(data); break;
                case UnityEngine.EventSystems.EventTriggerType.EndDrag: trigger.OnEndDrag(data); break;
            }
        }

        public static Transform Find(string path) => UI_Control.ins.transform.Find(path);

        public static T Find<T>(string path) where T : Component => Find(path).GetComponent<T>();

        /// <summary>Presses the menu's button (or switches its toggle) at the path; a user presses only one that is up and not greyed out.</summary>
        public static void Press(string path)
        {
            var widget = Find<UnityEngine.UI.Selectable>(path);
            Assert.True(widget.gameObject.activeInHierarchy && widget.interactable, path + " cannot be pressed");
            if (widget is UnityEngine.UI.Toggle toggle) toggle.isOn = !toggle.isOn; else ((UnityEngine.UI.Button)widget).onClick.Invoke();
        }

        /// <summary>Types into the menu's input field at the path (it takes focus), then leaves it, ending the edit.</summary>
        public static void Type(string path, string text) => Player.Type(path, text, UI_Control.ins);

        /// <summary>No exception was logged.</summary>
        public static void NoExceptions() => Assert.True(Errors.Count == 0, string.Join("\n", Errors));
    }
}
