using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program as its user starts it: a new player, the first scene as the start builds it (its objects, the
    /// build's prefabs and models), frames until the login panel is up; behind the login, what a successful login
    /// runs; from the project manager into the editor. A test sets only input from there: presses, typed text.
    /// </summary>
    static class Player
    {
        public static UISystem UI => UIArch.Interface.GetSystem<UISystem>();
        public static BasePanel Top => UI.PanelStack.LastOrDefault();

        /// <summary>A new user's first start: the first scene up to the login panel, its version check answered; a
        /// persistent data folder of its own, holding the projects and scenes.</summary>
        public static void Start()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-" + Path.GetRandomFileName());
            Restart();
        }

        /// <summary>The same user starts the program again: what the last run kept (settings, projects) is there.</summary>
        public static void Restart()
        {
            var data = Application.persistentDataPath;
            EngineHost.Reset();
            // what a process makes once: the UI system with its panel stack, the launch module's assets and open bundles
            typeof(UISystem).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            foreach (var asset in AssetLoader.Instance.base2Assets.Values.SelectMany(assets => assets.Values))
                foreach (var bundle in asset.dependencies.Append(asset.bundleRef)) bundle.bundle?.Unload(true);
            AssetLoader.Instance.base2Assets.Clear();
            Application.persistentDataPath = data;
            Directory.CreateDirectory(data);
            GlobalData._ProjectPath = Path.Combine(data, "Project") + "/";
            GlobalData._ScenePath = Path.Combine(data, "Scenes") + "/";
            bool answered = false;                                       // the version check logs the server's answer
            Application.LogCallback onLog = (text, _, _) => answered |= text.Contains("Versioncode");
            Application.logMessageReceivedThreaded += onLog;
            try
            {
                foreach (var root in global::Start.FirstScene.Load()) root.SetActive(true);
                Assert.True(EngineHost.RunUntil(() => Top is LoginPanel && answered), "the first scene did not come up to the login panel's version check");
            }
            finally { Application.logMessageReceivedThreaded -= onLog; }
            EngineHost.Step();                                           // the panel's parts have started
        }

        /// <summary>The first scene, then what a successful login runs (LoginucceedCommand): the project manager.</summary>
        public static void BehindLogin()
        {
            Start();
            UIArch.Interface.SendCommand(new LoginucceedCommand());
            Assert.True(EngineHost.RunUntil(() => Top is ProjectMgrPanel), "the project manager did not open behind the login");
        }

        /// <summary>Behind the login, a new project, its scene manager, a new scene: the editor panel.</summary>
        public static void OpenEditor(string project = "仓库A")
        {
            BehindLogin();
            Press("AddProjectBtn");
            Type("NewProjectAddWindow/NameInput", project);
            Press("NewProjectAddWindow/SaveBtn");
            Press("Scroller/Container/ProjectItemCellView(Clone)/SceneMgrBtn");
            Press("SceneMgrPanel/NewSceneBtn");
            Assert.True(EngineHost.RunUntil(() => Top is UIModelInterfacePanel), "the scene manager's new scene did not open the editor");
            EngineHost.Step();                                           // the new scene is made after the push
        }

        /// <summary>The widget at the path under the top panel.</summary>
        public static T Find<T>(string path) where T : Component
        {
            var found = Top.transform.Find(path);
            Assert.True(found != null, $"{Top.name} has no {path}");
            return found.GetComponent<T>();
        }

        /// <summary>Presses the button at the path under the top panel.</summary>
        public static void Press(string path) => Find<Button>(path).onClick.Invoke();

        /// <summary>Types into the input field at the path under the top panel, then leaves it, ending the edit.</summary>
        public static void Type(string path, string text)
        {
            var field = Find<TMP_InputField>(path);
            EventSystem.current.SetSelectedGameObject(field.gameObject);
            Assert.True(field.isFocused, $"{path} took no focus");
            field.text = text;
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
