using System.Linq;
using EditorMode;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Legacy
{
    /// <summary>The editor's login scene: its list of scene files and its new tile, each opening the editor.</summary>
    public class LoginSceneTests
    {
        static Transform Tiles() => Object.FindObjectOfType<EditorMode.UI.LoginScene.ProjectManager>().transform.GetChild(2);

        [Fact]
        public void ANewSceneIsMadeInTheEditorSavedListedAndOpenedAgain()
        {
            FrontEnd.Start(global::Start.FrontEnds.Login);
            var pages = Tiles().parent.Find("UIContent").gameObject;
            Assert.False(pages.activeSelf);
            foreach (var tab in new[] { "UI", "Scenes", "UI", "Scenes" })                       // the tabs, clicked in turn, each shows its page
            {
                var toggle = Tiles().parent.Find("Tabs/" + tab).GetComponent<Toggle>();
                toggle.isOn = !toggle.isOn;
                Assert.Equal(tab == "UI", pages.activeSelf && !Tiles().gameObject.activeSelf);
            }
            Assert.Equal(new[] { "新建" }, Tiles().GetComponentsInChildren<TMP_Text>().Select(t => t.text));
            Tiles().GetChild(0).GetComponent<Button>().onClick.Invoke();                     // 新建: the editor on a scene named after the time
            EngineHost.Run(2);
            var main = Object.FindObjectOfType<GameMainMgr>();
            Assert.Matches(@"^\d{4}-\d{2}-\d{2}-\d{2}-\d{2}$", GlobalConfig.SceneName.Value);
            EditorTests.TwoPieces(main, new Vector3(0, 0, 2.5f));
            var bar = main._UIManager._TopToolBarControl.transform;
            bar.Find("Title/Save").GetComponent<Button>().onClick.Invoke();
            bar.Find("Title/Return").GetComponent<Button>().onClick.Invoke();
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Cancel").GetComponent<Button>().onClick.Invoke();   // leave, saved already
            EngineHost.Run(2);

            var name = GlobalConfig.SceneName.Value;                                          // back at the list: the saved scene, then 新建
            Assert.Equal(new[] { name, "新建" }, Tiles().GetComponentsInChildren<TMP_Text>().Select(t => t.text).OrderBy(t => t == "新建"));
            Tiles().GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<TMP_Text>().text == name).onClick.Invoke();
            EngineHost.Run(2);
            Assert.Equal(2, Object.FindObjectOfType<GameMainMgr>()._EquipmentManager._Equipments.Count);
            NoExceptions();
        }
    }
}
