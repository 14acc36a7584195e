using System;
using System.Collections.Generic;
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
        /// persistent data folder of its own, holding the projects, scenes and custom models.</summary>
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
            Application.persistentDataPath = data;
            Directory.CreateDirectory(data);
            GlobalData._ProjectPath = Path.Combine(data, "Project") + "/";
            GlobalData._ScenePath = Path.Combine(data, "Scenes") + "/";
            GlobalData._CustomModelsPath = Path.Combine(data, "CustomModels") + "/";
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

        /// <summary>The widget at the path under the top panel (or under the given part of it).</summary>
        public static T Find<T>(string path, Component under = null) where T : Component
        {
            var root = (under ?? Top).transform;
            var found = root.Find(path);
            Assert.True(found != null, $"{root.name} has no {path}");
            return found.GetComponent<T>();
        }

        /// <summary>Presses the button at the path.</summary>
        public static void Press(string path, Component under = null) => Find<Button>(path, under).onClick.Invoke();

        /// <summary>Clicks the object at the path (a click on something that is not a button).</summary>
        public static void Click(string path, Component under = null) =>
            ExecuteEvents.Execute<IPointerClickHandler>(Find<Transform>(path, under).gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerClick((PointerEventData)e));

        /// <summary>Types into the input field at the path, then leaves it, ending the edit.</summary>
        public static void Type(string path, string text, Component under = null)
        {
            var field = Find<TMP_InputField>(path, under);
            EventSystem.current.SetSelectedGameObject(field.gameObject);
            Assert.True(field.isFocused, $"{path} took no focus");
            field.text = text;
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>The tips shown from its making on (the notification logs each as "[style] text").</summary>
    sealed class Tips : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        public Tips() => Application.logMessageReceivedThreaded += OnLog;
        void OnLog(string text, string _, LogType __) { if (text.StartsWith("[") && !text.StartsWith("[start]")) lock (Seen) Seen.Add(text); }
        public void Dispose() => Application.logMessageReceivedThreaded -= OnLog;
        public void WaitFor(string tip) => Assert.True(EngineHost.RunUntil(() => { lock (Seen) return Seen.Exists(t => t.StartsWith(tip)); }), "no tip " + tip);
    }
}
