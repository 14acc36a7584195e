using MainInterfaceUI;
using Tests.Legacy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Screens
{
    /// <summary>The legacy menu's windows: its login's refusals, its exit, and the interface preview's way back.</summary>
    public class NavigationTests
    {
        static bool Open(string window) => Find(window).gameObject.activeSelf;

        [Fact]
        public void TheMenuStartsAtItsLoginWhichRefusesOtherAccounts()
        {
            FrontEnd.Start(global::Start.FrontEnds.Menu);
            var login = Find<UI_LoginInterface>("LoginInterface");
            Assert.True(login.gameObject.activeSelf);
            Assert.False(UI_Control.ins.title.activeSelf);                              // the login hides the title bar
            Assert.False(Open("ProjectManagementInterface"));
            var message = login.errorPop.GetComponentInChildren<TMP_Text>(true);
            login.loginButton.onClick.Invoke();                                        // nothing typed
            Assert.Equal("用户名或密码不能为空!", message.text);
            login.useName.text = "guest";
            login.loginButton.onClick.Invoke();                                        // no password
            Assert.Equal("用户名或密码不能为空!", message.text);
            login.password.text = "guest";
            login.loginButton.onClick.Invoke();                                        // another account
            Assert.Equal("用户名或密码不正确！", message.text);
            Assert.True(login.errorPop.activeSelf && Open("LoginInterface"));
            Assert.Null(DataSave.useName);
            NoExceptions();
        }

        [Fact]
        public void ExitAsksFirstThenQuits()
        {
            FrontEnd.Start(global::Start.FrontEnds.Menu);
            Find<Button>("LoginInterface/Exit").onClick.Invoke();
            Assert.False(EngineHost.QuitRequested);
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void AnInterfacesPreviewComesBackToItsWindow()
        {
            BehindLogin();
            var list = Find<UI_ProjectManagement>("ProjectManagementInterface/rightInterface/ProjectManagement");
            list.createProject.onClick.Invoke();
            list.inpoProjectName.text = "一号库";
            list.createConfirm.onClick.Invoke();
            list.group.GetChild(0).Find("Content/Buttons/EditorToggle").GetComponent<Toggle>().isOn = true;
            EngineHost.Step();
            var scenes = Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface");
            var sceneList = Find<UI_ScenarioManagementInt>("ScenarioManagementInterface/rightInterface/ScenarioManagement");
            sceneList.create.onClick.Invoke();
            sceneList.createConfirm.onClick.Invoke();                                   // a scene named after its ID, in use
            scenes.allToggle[1].isOn = true;
            var interfaces = Find<UI_InterfaceManagementInt>("ScenarioManagementInterface/rightInterface/InterfaceManagement");
            interfaces.create.onClick.Invoke();
            interfaces.createConfirm.onClick.Invoke();
            interfaces.group.GetChild(0).Find("Buttons/Editor").GetComponent<Button>().onClick.Invoke();
            EngineHost.Step();
            Assert.True(Open("FunctionSelectionInterface"));
            Find<UI_FunctionSelectionInterfaceControl>("FunctionSelectionInterface").preview.onClick.Invoke();   // its preview: the scene in use

            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TitlePanel>() != null && Object.FindObjectOfType<LoadPanel>() == null));
            Object.FindObjectOfType<TitlePanel>().transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(2);
            Assert.True(Open("FunctionSelectionInterface"));
            Assert.False(Open("ProjectManagementInterface"));
            NoExceptions();
        }
    }
}
