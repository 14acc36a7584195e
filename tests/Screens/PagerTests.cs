/*
 * Checks the pagers of the legacy project list and of the scene and interface lists, and the
 * pager's page arithmetic. Labels reads a pager's strip as text such as "1 2 3 4 5 ... 10", and Id
 * and Card read a row or card by its slot. The list tests log in or create a project, make entries
 * through the UI, and compare the strip, the first row's ID and the card names. The arithmetic
 * test uses a bare UI_PageControl on a new GameObject.
 */
using System.IO;
using System.Linq;
using MainInterfaceUI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Screens
{
    /// <summary>The legacy menu's project list: ten rows a page under a pager of seven numbers; a row's picker sets the scene it uses.</summary>
    public class PagerTests
    {
        const string Projects = "ProjectManagementInterface/rightInterface/ProjectManagement";

        /// <summary>
        /// GetComponentsInChildren skips inactive toggles by default, so hidden page buttons never
        /// appear in the strip; labels follow hierarchy order.
        /// </summary>
        static string Labels(UI_PageControl pager) => string.Join(" ",
            pager.pageGroup.GetComponentsInChildren<Toggle>().Select(t => t.GetComponentInChildren<TMP_Text>().text));

        /// <summary>
        /// Slot 0 is the top row shown on the current page.
        /// </summary>
        static string Id(UI_ProjectManagement list, int slot) => list.group.GetChild(slot).Find("Content/ID").GetComponentInChildren<TMP_Text>().text;

        [Fact]
        public void AHundredProjectsSlideThePagesAndTheJumpAndNextButtonsTurnThem()
        {
            BehindLogin();
            var list = Find<UI_ProjectManagement>(Projects);
            // Both keys are held for one step so the chord is seen in a single frame, then
            // released and stepped so it is not seen again.
            Input.SetKey(KeyCode.LeftControl, true);                                   // Ctrl+P: a hundred test projects
            Input.SetKey(KeyCode.P, true);
            EngineHost.Step();
            Input.SetKey(KeyCode.P, false);
            Input.SetKey(KeyCode.LeftControl, false);
            EngineHost.Step();
            // A hundred projects at ten a page make 10 pages; the strip shows the last seven
            // numbers, 4 to 10, and the page starts at item 90, whose ID is 0091.
            Assert.Equal("4 5 6 7 8 9 10", Labels(list.uipage));                       // on the last page
            Assert.Equal("0091", Id(list, 0));

            // Both the field's text and its end-edit event are set, as typing would, before the
            // jump button is pressed.
            list.uipage.jumpPage.text = "3";
            list.uipage.jumpPage.onEndEdit.Invoke("3");
            list.uipage.jumpButton.onClick.Invoke();
            Assert.Equal("1 2 3 4 5 ... 10", Labels(list.uipage));
            // Page 3 starts at item 20 (see GetFirstItem(3, 10) below), and IDs are item index
            // plus one, so it reads 0021.
            Assert.Equal("0021", Id(list, 0));
            list.uipage.pageGroup.Find("Next").GetComponent<Button>().onClick.Invoke();
            // Next moves from page 3 to page 4, whose first item is 30, so its ID is 0031.
            Assert.Equal("0031", Id(list, 0));
            Assert.Contains("100", list.uipage.TotalEntries.text);
            NoExceptions();
        }

        [Fact]
        public void ARowsScenePickerSetsTheSceneInUseAndSavesIt()
        {
            BehindLogin();
            var list = Find<UI_ProjectManagement>(Projects);
            list.createProject.onClick.Invoke();
            list.createConfirm.onClick.Invoke();
            // The row's editor toggle opens the new project's scene management, where both scenes
            // are made.
            list.group.GetChild(0).Find("Content/Buttons/EditorToggle").GetComponent<Toggle>().isOn = true;   // two scenes in it
            EngineHost.Step();
            var scenes = Find<UI_ScenarioManagementInt>("ScenarioManagementInterface/rightInterface/ScenarioManagement");
            foreach (var name in new[] { "入库", "出库" })
            {
                scenes.create.onClick.Invoke();
                scenes.inpoSceneName.text = name;
                scenes.createConfirm.onClick.Invoke();
            }
            // Returning to the project list lets its first row show the project's scenes before
            // the picker is read.
            Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface").returnButton.onClick.Invoke();
            EngineHost.Step();

            var picker = list.group.GetChild(0).Find("Content/ApplicationScenario");
            // Before anything is picked, the picker shows the first scene made.
            Assert.Equal("入库", picker.GetComponentInChildren<TMP_Text>().text);
            picker.GetComponentInChildren<Toggle>().isOn = true;
            Assert.True(list.uiSelect.gameObject.activeSelf);
            // Option 1 is the second scene made, so choosing it should switch the picker from the
            // first scene to the second.
            list.uiSelect.group.GetChild(1).Find("Choice").GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Equal("出库", picker.GetComponentInChildren<TMP_Text>().text);
            // The choice must reach the saved JSON file as well as the label; saved[0] is the only
            // project created.
            var saved = JsonConvert.DeserializeObject<ProjectManagementInterfaceData[]>(File.ReadAllText(LoadDataToDataSave.defaultPath + "PrjectManage.json"));
            Assert.Equal("出库", saved[0].UseInformation.useScene.Name);
            NoExceptions();
        }

        /// <summary>
        /// Returns null for a hidden card, so the empty slots on a short page compare equal to
        /// null.
        /// </summary>
        static string Card(Transform list, int slot) => list.Find("group/Card" + slot).gameObject.activeSelf ? list.Find($"group/Card{slot}/Name").GetComponentInChildren<TMP_Text>().text : null;

        /// <summary>Seven entries made in the scene list (tab 0) or the interface list (tab 1) of a new project, six cards a page:
        /// the pager takes the seventh's page at once, and deleting it alone on that page brings back the six on the first.</summary>
        [Theory]
        [InlineData(0, Scenes, "inpoSceneName")]
        [InlineData(1, Interfaces, "inpoInterfaceName")]
        public void AnEntryMadeOnANewPageIsReachedAndDeletingItTurnsBack(int tab, string path, string nameField)
        {
            NewProject();
            // Tab 0 shows the scene list and tab 1 the interface list, matching the path and name
            // field given with it.
            Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface").allToggle[tab].isOn = true;
            var list = Find(path);
            var pager = list.Find("Pager").GetComponent<UI_PageControl>();
            for (int i = 1; i <= 7; i++)
            {
                Press(path + "/create");
                Type(path + "/" + nameField, "库区" + i);
                Press(path + "/createConfirm");
            }
            // Seven entries at six a page make two pages.
            Assert.Equal("1 2", Labels(pager));
            // Matching ">7<" rather than "7" keeps a total such as 17 or 70 from passing.
            Assert.Contains(">7<", pager.TotalEntries.text);
            Press(path + "/Pager/Pages/Next");
            // Page 2 holds only the seventh entry, so card 0 shows it and card 1 is hidden.
            Assert.Equal(("一号库 场景：库区7", null), (Card(list, 0), Card(list, 1)));

            Press(path + "/group/Card0/Buttons/Preview");                              // its delete, after asking
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            // Once that page is empty the pager drops to one page and shows the first one again,
            // with its six cards.
            Assert.Equal("1", Labels(pager));
            Assert.Equal(("一号库 场景：库区1", "一号库 场景：库区6"), (Card(list, 0), Card(list, 5)));
            NoExceptions();
        }

        [Fact]
        public void PageArithmeticGivesCeilingPagesAndFirstItems()
        {
            var pager = new GameObject("Pager").AddComponent<UI_PageControl>();
            // 25 items at 10 a page need a partly filled third page; 20 fill exactly 2, with no
            // empty third page.
            Assert.Equal(3, pager.CalculatePageNumbers(25, 10));
            Assert.Equal(2, pager.CalculatePageNumbers(20, 10));
            Assert.Equal(20, pager.GetFirstItem(3, 10));
            // Page 3 starts at item 20, and page 0 gives item 0 rather than a negative index.
            Assert.Equal(0, pager.GetFirstItem(0, 10));
            // The ID is the page's first item plus the slot: 20 + 4 = 24.
            Assert.Equal(24, pager.GetProjectID(3, 10, 4));
        }
    }
}
