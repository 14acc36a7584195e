using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program as its user starts it: a new player, the first scene as the start builds it (its objects, the
    /// build's prefabs and models), frames until the login panel is up; behind the login, what a successful login
    /// runs. A test sets only input from there.
    /// </summary>
    static class Player
    {
        public static UISystem UI => UIArch.Interface.GetSystem<UISystem>();
        public static BasePanel Top => UI.PanelStack.LastOrDefault();

        /// <summary>The first scene, up to the login panel; a persistent data folder of its own.</summary>
        public static void Start()
        {
            EngineHost.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Application.persistentDataPath);
            PlayerPrefs.DeleteAll();
            foreach (var root in global::Start.FirstScene.Load()) root.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => Top is LoginPanel), "the first scene did not come up to the login panel");
        }

        /// <summary>The first scene, then what a successful login runs (LoginucceedCommand): the project manager.</summary>
        public static void BehindLogin()
        {
            Start();
            UIArch.Interface.SendCommand(new LoginucceedCommand());
            Assert.True(EngineHost.RunUntil(() => Top is ProjectMgrPanel), "the project manager did not open behind the login");
        }
    }
}
