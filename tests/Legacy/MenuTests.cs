/*
 * Drives the legacy menu behind its login through FrontEnd's helpers, pressing and typing as a
 * user would. It checks both the rows and cards on screen and DataSave's catalogue in memory. The
 * first test builds projects and scenes, renames, deletes and picks a scene, then restarts on the
 * same data folder to read them back. The second test deletes an interface and reads the saved
 * JSON.
 */
using System.Linq;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Legacy
{
    /// <summary>The legacy menu behind its login: projects and their scenes added, renamed, chosen and deleted, kept over a restart.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Text of the first TMP_Text under one field of a project row. For example, Row(1, "ID")
        /// is the second row's ID.
        /// </summary>
        static string Row(int slot, string field) => Find($"{Projects}/group/Row{slot}/Content/{field}").GetComponentInChildren<TMP_Text>().text;

        [Fact]
        public void ProjectsAndScenesAreAddedRenamedAndDeletedAndReadBackAfterARestart()
        {
            BehindLogin();
            var list = Find<UI_ProjectManagement>(Projects);
            Assert.True(list.gameObject.activeInHierarchy);
            foreach (var name in new[] { "一号库", "二号库" })
            {
                Press(Projects + "/createProject");
                Type(Projects + "/inpoProjectName", name);
                Press(Projects + "/createConfirm");
            }
            // IDs are four digits and follow creation order, so the second project gets 0002.
            Assert.Equal(("0001", "一号库", "0002"), (Row(0, "ID"), Row(0, "Name"), Row(1, "ID")));
            // Row slots past the last project stay in the group but are hidden.
            Assert.False(list.group.GetChild(2).gameObject.activeSelf);

            // Set to on rather than flipped by Press, which would turn it off if it were already
            // on.
            Find<Toggle>(Projects + "/group/Row1/Content/Buttons/EditorToggle").isOn = true;   // the second project's scenes
            EngineHost.Step();
            var scenes = Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface");
            Assert.True(scenes.gameObject.activeSelf);
            Assert.Equal("二号库管理系统", scenes.projectNowName.text);
            Press("ScenarioManagementInterface/editorProjectName");                                        // rename the project
            Type("ScenarioManagementInterface/changeProjectName", "南京库");
            // Type leaves the field and so ends the edit; that is what commits the new name to
            // DataSave.
            Assert.Equal("南京库", DataSave.projectName);

            var sceneList = Find<UI_ScenarioManagementInt>(Scenes);
            foreach (var name in new[] { "入库", "出库", "盘点" })
            {
                Press(Scenes + "/create");
                Type(Scenes + "/inpoSceneName", name);
                Press(Scenes + "/createConfirm");
            }
            // The card joins the renamed project's name with the scene's, so the rename reached
            // the scene list.
            Assert.Equal("南京库 场景：出库", sceneList.group.GetChild(1).Find("Name").GetComponentInChildren<TMP_Text>().text);
            // The file name pairs the project ID 0002 with the second scene's.
            Assert.True(System.IO.File.Exists(GlobalData._ScenePath + "0002_0002"));
            Press(Scenes + "/group/Card0/Buttons/Preview");                                                  // its delete, after asking
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            // Only the first card's scene is gone; the other two keep their order.
            Assert.Equal(new[] { "出库", "盘点" }, DataSave.projectManagementInterfaceDatas[1].scenes.Select(s => s.Name));
            Assert.False(sceneList.group.GetChild(2).gameObject.activeSelf);
            Press(Scenes + "/group/Card0/Buttons/Apply");                                                    // the deleted one was in use: use the other

            Press("ScenarioManagementInterface/returnButton");
            Press(Projects + "/group/Row1/Content/ApplicationScenario/Toggle");                            // its scene picker, opened the first time
            EngineHost.Run(2);
            Assert.True(Find(Projects + "/SelectWindow").gameObject.activeSelf, "the scene picker shut itself");
            Press(Projects + "/SelectWindow/Options/Option(Clone)/Choice/Button");                          // the other scene
            // The row, the project's use information and the closed picker must all agree on the
            // scene chosen.
            Assert.Equal(("盘点", "盘点", false), (Row(1, "ApplicationScenario"), DataSave.projectManagementInterfaceDatas[1].UseInformation.useScene.Name, Find(Projects + "/SelectWindow").gameObject.activeSelf));
            Find<Toggle>(Projects + "/group/Row0/Content/Buttons/DeleteToggle").isOn = true;               // delete the first project
            Press(Projects + "/deleteConfirm");
            // The remaining project keeps ID 0002; a delete renumbers nothing.
            Assert.Equal(("0002", "南京库"), (Row(0, "ID"), Row(0, "Name")));
            NoExceptions();

            // The restart reuses the same data folder, so this catalogue is whatever the first run
            // saved.
            BehindLogin(restart: true);                                                                     // a new run reads the catalogue back
            Assert.Equal(("0002", "南京库", "盘点"), (Row(0, "ID"), Row(0, "Name"), Row(0, "ApplicationScenario")));
            Assert.False(Find<UI_ProjectManagement>(Projects).group.GetChild(1).gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void AnInterfaceOfAProjectWithNoSceneIsDeleted()
        {
            NewProject();
            Find<UI_ScenarioManagementInterface>("ScenarioManagementInterface").allToggle[1].isOn = true;   // the interfaces, before any scene is made
            Press(Interfaces + "/create");
            Type(Interfaces + "/inpoInterfaceName", "大屏");
            Press(Interfaces + "/createConfirm");
            Press(Interfaces + "/group/Card0/Buttons/Preview");                                              // its delete, after asking
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            Assert.Empty(DataSave.projectManagementInterfaceDatas[0].interfaces);
            Assert.False(Find(Interfaces + "/group/Card0").gameObject.activeSelf);
            // The deletion is on disk at once: the catalogue read straight from the menu's JSON
            // file has no interface either.
            var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectManagementInterfaceData[]>(System.IO.File.ReadAllText(LoadDataToDataSave.defaultPath + "PrjectManage.json"));
            Assert.Empty(saved[0].interfaces);
            NoExceptions();
        }
    }
}
