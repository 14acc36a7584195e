/*
 * Drives the legacy front end through its menu windows and checks which windows are showing and
 * what they say. Each test starts a fresh front end with FrontEnd.Start or NewProject. It then
 * presses controls found by their hierarchy paths through the static FrontEnd helpers and asserts
 * on EngineHost's state or the window components. Most tests end with NoExceptions, so an error
 * raised anywhere along the way also fails them.
 */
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
        /// <summary>
        /// Reads the window's own activeSelf flag, so a window counts as open even if one of its
        /// parents is hidden.
        /// </summary>
        static bool Open(string window) => Find(window).gameObject.activeSelf;

        [Fact]
        public void TheMenuStartsAtItsLoginWhichRefusesOtherAccounts()
        {
            FrontEnd.Start(global::Start.FrontEnds.Menu);
            var login = Find<UI_LoginInterface>("LoginInterface");
            Assert.True(login.gameObject.activeSelf);
            Assert.False(UI_Control.ins.title.activeSelf);                              // the login hides the title bar
            Assert.False(Open("ProjectManagementInterface"));
            // includeInactive is true because the error pop can still be hidden when the message
            // text is looked up, before the first refusal.
            var message = login.errorPop.GetComponentInChildren<TMP_Text>(true);
            Press("LoginInterface/loginButton");                                       // nothing typed
            Assert.Equal("用户名或密码不能为空!", message.text);
            Type("LoginInterface/useName", "guest");
            Press("LoginInterface/loginButton");                                       // no password
            Assert.Equal("用户名或密码不能为空!", message.text);
            Type("LoginInterface/password", "guest");
            Press("LoginInterface/loginButton");                                       // another account
            Assert.Equal("用户名或密码不正确！", message.text);
            Assert.True(login.errorPop.activeSelf && Open("LoginInterface"));
            // A refused login must leave DataSave.useName unset, so no account is treated as
            // logged in.
            Assert.Null(DataSave.useName);
            NoExceptions();
        }

        [Fact]
        public void ExitAsksFirstThenQuits()
        {
            FrontEnd.Start(global::Start.FrontEnds.Menu);
            Press("LoginInterface/Exit");
            // Pressing Exit only opens the confirmation; quitting must wait for the Confirm button
            // below.
            Assert.False(EngineHost.QuitRequested);
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void AnInterfacesPreviewComesBackToItsWindow()
        {
            NewProject();
            Press(Scenes + "/create");
            Type(Scenes + "/inpoSceneName", "入库");
            Press(Scenes + "/createConfirm");
            Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface").allToggle[1].isOn = true;
            Press(Interfaces + "/create");
            Type(Interfaces + "/inpoInterfaceName", "大屏");
            Press(Interfaces + "/createConfirm");
            Press(Interfaces + "/group/Card0/Buttons/Editor");
            // One engine step lets the editor button's window switch take effect before the
            // function selection window is checked.
            EngineHost.Step();
            Assert.True(Open("FunctionSelectionInterface"));
            Press("FunctionSelectionInterface/preview");                               // its preview: the scene in use

            // The preview loads over several frames, so the engine is run until its title panel
            // exists and its load panel is gone. The assert fails if RunUntil reports that this
            // never happened.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TitlePanel>() != null && Object.FindObjectOfType<LoadPanel>() == null));
            Object.FindObjectOfType<TitlePanel>().transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            // Two frames let the close return to the function selection window before visibility
            // is checked.
            EngineHost.Run(2);
            Assert.True(Open("FunctionSelectionInterface"));
            Assert.False(Open("ProjectManagementInterface"));
            NoExceptions();
        }
    }
}
