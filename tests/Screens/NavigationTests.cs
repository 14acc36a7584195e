using System.Collections.Generic;
using MainInterfaceUI;
using Tests.Framework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 1: the main menu's windows, found by name, one open at a time, the return route, the inner login's refusals.</summary>
    public class NavigationTests
    {
        /// <summary>A child page of a tabbed window; it records its openings.</summary>
        public class Page : UI_ChildWindow
        {
            public int Opened, Closed;
            protected override void WhenOpenedWindow() => Opened++;
            protected override void WhenClosedWindow() => Closed++;
        }

        /// <summary>The interface-preview return screen, a plain window here.</summary>
        public class Functions : UI_Window
        {
            protected override void WhenOpenedWindow() { }
            protected override void WhenClosedWindow() { }
        }

        static T Window<T>(Transform root, string name) where T : Component
        {
            var window = new GameObject(name, typeof(RectTransform)).AddComponent<T>();
            window.transform.SetParent(root, false);
            window.gameObject.SetActive(false);
            return window;
        }

        /// <summary>The main menu's scene part: a root with UI_Control, the title bar with its buttons, and the windows by name.</summary>
        internal static UI_Control MakeMenu()
        {
            DataSave.projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData> { new ProjectManagementInterfaceData { ID = "0001", Name = "仓库" } };
            DataSave.projectIndex = 0;
            var root = new GameObject("MainMenu", typeof(RectTransform));
            root.SetActive(false);
            var control = root.AddComponent<UI_Control>();
            var titlePrefab = Prefabs.Make<UIAppSettingBtns>("Title");
            foreach (var name in new[] { "Minimize", "FullScreen", "Exit" })
                new GameObject(name).AddComponent<Button>().transform.SetParent(titlePrefab.buttonsGroup.transform, false);
            var title = Prefabs.Place(titlePrefab);
            title.name = "Title";
            title.transform.SetParent(root.transform, false);
            control.title = title.gameObject;

            var login = Window<UI_LoginInterface>(root.transform, "LoginInterface");
            Prefabs.Fill(login);
            new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(login.errorPop.transform, false);

            var projects = Window<UI_ProjectManagementInterface>(root.transform, "ProjectManagementInterface");
            Prefabs.Fill(projects);
            projects.allToggle = new List<Toggle>();
            projects.childUI = new List<UI_ChildWindow>();
            var group = projects.grop.AddComponent<ToggleGroup>();
            for (var i = 0; i < 2; i++)
            {
                var toggle = new GameObject("Tab" + i).AddComponent<Toggle>();
                toggle.transform.SetParent(projects.grop.transform, false);
                toggle.group = group;
                new GameObject("Page" + i).AddComponent<Page>().transform.SetParent(projects.rightInterface.transform, false);
            }

            var scenes = Window<UI_ScenarioManagementInterface>(root.transform, "ScenarioManagementInterface");
            Prefabs.Fill(scenes);
            scenes.allToggle = new List<Toggle>();
            scenes.childUI = new List<UI_ChildWindow>();
            Window<Functions>(root.transform, "FunctionSelectionInterface");
            root.SetActive(true);
            return control;
        }

        static bool Open(UI_Control control, string name) => control.transform.Find(name).gameObject.activeSelf;

        [Fact]
        public void TheMenuOpensOneWindowByNameAndItsLoginRefusesOtherAccounts()
        {
            EngineHost.Reset();
            DataSave.isReturn = null;
            var control = MakeMenu();
            EngineHost.Step();                                                  // no return route: the login window
            Assert.Same(control, UI_Control.ins);
            Assert.True(Open(control, "LoginInterface"));
            Assert.False(control.title.activeSelf);                            // the login hides the title bar
            Assert.False(Open(control, "ProjectManagementInterface"));

            var login = control.GetComponentInChildren<UI_LoginInterface>();
            var message = login.errorPop.GetComponentInChildren<TMP_Text>(true);
            login.loginButton.onClick.Invoke();                                // nothing typed
            Assert.True(login.errorPop.activeSelf);
            Assert.Equal("用户名或密码不能为空!", message.text);
            login.useName.text = "guest";
            login.loginButton.onClick.Invoke();                                // no password
            Assert.Equal("用户名或密码不能为空!", message.text);
            login.password.text = "guest";
            login.loginButton.onClick.Invoke();                                // another account
            Assert.Equal("用户名或密码不正确！", message.text);
            Assert.True(Open(control, "LoginInterface"));
            Assert.Null(DataSave.useName);

            control.OpenWindow("ProjectManagementInterface");                  // where a login would lead
            Assert.False(Open(control, "LoginInterface"));
            Assert.True(Open(control, "ProjectManagementInterface"));
            Assert.True(control.title.activeSelf);
            var pages = control.transform.Find("ProjectManagementInterface").GetComponentsInChildren<Page>(true);
            Assert.True(pages[0].gameObject.activeSelf);                       // the first tab's page
            Assert.False(pages[1].gameObject.activeSelf);
            control.transform.Find("ProjectManagementInterface/grop/Tab1").GetComponent<Toggle>().isOn = true;
            Assert.True(pages[1].gameObject.activeSelf);
            Assert.False(pages[0].gameObject.activeSelf);

            control.OpenWindow("NoSuchWindow");                                 // an unknown name changes nothing
            Assert.True(Open(control, "ProjectManagementInterface"));
        }

        [Theory]
        [InlineData("EditorScene", "ScenarioManagementInterface", "")]
        [InlineData("ProjectPreview", "ProjectManagementInterface", "")]
        [InlineData("InterfacePreview", "FunctionSelectionInterface", "InterfacePreview")]
        public void AReturnFromAnotherSceneOpensItsWindow(string route, string window, string left)
        {
            EngineHost.Reset();
            DataSave.isReturn = route;
            var control = MakeMenu();
            EngineHost.Step();
            Assert.True(Open(control, window));
            Assert.False(Open(control, "LoginInterface"));
            Assert.Equal(left, DataSave.isReturn);
        }

        [Fact]
        public void ExitAsksFirstThenQuits()
        {
            EngineHost.Reset();
            DataSave.isReturn = null;
            var control = MakeMenu();
            var popUps = new GameObject("PopWindows").AddComponent<UI_PopWindowsControl>();
            var window = Prefabs.Place(Prefabs.Make<UI_DoubleSelectionWindow>("DoubleSelectionWindow"));
            window.transform.SetParent(popUps.transform, false);
            new GameObject("Confirm").AddComponent<Button>().transform.SetParent(window.buttonGroup.transform, false);
            new GameObject("Cancel").AddComponent<Button>().transform.SetParent(window.buttonGroup.transform, false);
            popUps.doubleSelectionWindow = window;
            EngineHost.Step();

            control.ExitProject();
            Assert.False(EngineHost.QuitRequested);
            window.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
