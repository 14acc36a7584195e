using System.Collections.Generic;
using System.IO;
using System.Linq;
using MainInterfaceUI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Tests.Screens;

namespace Tests.Files
{
    /// <summary>Job 4: the project catalogue of the main interface, paged ten rows a page, kept in PrjectManage.json.</summary>
    public class CatalogueTests
    {
        static GameObject Child(Transform parent, string name, params System.Type[] types)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>A catalogue row as the window's prefab lays it out: named text fields, the scene and interface pickers, the row's buttons.</summary>
        static void Row(Transform group, int i)
        {
            var row = Child(Child(group.transform, "Row" + i).transform, "Content").transform;
            foreach (var field in new[] { "ID", "Name", "CreationTime", "EditingTime" })
                Child(Child(row, field).transform, "Text", typeof(TextMeshProUGUI));
            foreach (var picker in new[] { "ApplicationScenario", "ApplicationInterface" })
            {
                var p = Child(row, picker).transform;
                Child(p, "Text", typeof(TextMeshProUGUI));
                Child(p, "Toggle", typeof(Toggle));
                Child(p, "SelectPos");
            }
            var buttons = Child(row, "Buttons").transform;
            foreach (var button in new[] { "DeleteToggle", "EditorToggle", "PreviewToggle" }) Child(buttons, button, typeof(Toggle));
        }

        static Toggle In(Transform group, int slot, string path) => group.GetChild(slot).GetChild(0).Find(path).GetComponentInChildren<Toggle>();

        [Fact]
        public void ProjectsArePagedUsedPreviewedCreatedAndDeletedThroughTheJsonFile()
        {
            EngineHost.Reset();
            var (defaultPath, scenePath) = (LoadDataToDataSave.defaultPath, GlobalData._ScenePath);
            var folder = Path.Combine(Path.GetTempPath(), "catalogue-" + Path.GetRandomFileName()) + "/";
            LoadDataToDataSave.defaultPath = folder;
            GlobalData._ScenePath = folder + "Scenes/";
            try
            {
                // twelve projects; the twelfth has two scenes and an interface in use
                var saved = Enumerable.Range(1, 12).Select(i => new ProjectManagementInterfaceData(i.ToString("0000"), "项目" + i, "2024/1/1")).ToList();
                var last = saved[11];
                last.scenes = new List<ScenarioManagementData> { new ScenarioManagementData("0001", "一号库"), new ScenarioManagementData("0002", "二号库") };
                last.interfaces = new List<InterfaceManagementData> { new InterfaceManagementData("0001", "大屏") };
                last.UseInformation = new UseSceneAndInterface { scenes = last.scenes, useScene = last.scenes[0], interfaces = last.interfaces, useInterface = last.interfaces[0] };
                Directory.CreateDirectory(GlobalData._ScenePath);
                LoadSaveJsonData.WriteJsonFromPath(JsonConvert.SerializeObject(saved), "PrjectManage", folder);
                List<ProjectManagementInterfaceData> Saved() =>
                    JsonConvert.DeserializeObject<List<ProjectManagementInterfaceData>>(LoadSaveJsonData.LoadJsonFromPath("PrjectManage", folder));

                var go = new GameObject("ProjectManagement", typeof(RectTransform));
                go.SetActive(false);
                var window = go.AddComponent<UI_ProjectManagement>();
                window.uipage = PagerTests.MakePager();
                window.group = Child(go.transform, "Group").transform;
                for (var i = 0; i < 10; i++) Row(window.group, i);
                window.uiSelect = Child(go.transform, "Select").AddComponent<UI_SelectWindow>();
                Child(Child(window.uiSelect.transform, "Title").transform, "Text", typeof(TextMeshProUGUI));
                window.uiSelect.group = Child(window.uiSelect.transform, "Options").transform;
                var option = Child(window.uiSelect.group, "Option").transform;
                Child(option, "Information", typeof(TextMeshProUGUI));
                Child(Child(option, "Choice").transform, "Button", typeof(Button));
                Child(option, "Selected");
                window.createProject = Child(go.transform, "Create", typeof(Button)).GetComponent<Button>();
                window.createConfirm = Child(go.transform, "CreateConfirm", typeof(Button)).GetComponent<Button>();
                window.deleteConfirm = Child(go.transform, "DeleteConfirm", typeof(Button)).GetComponent<Button>();
                window.createProjectWindows = Child(go.transform, "CreateWindow");
                window.deleteProjectWindows = Child(go.transform, "DeleteWindow");
                window.inpoProjectName = Child(go.transform, "Name", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
                go.SetActive(true);
                EngineHost.Step();                                         // Start wires the rows' buttons
                window.OpenWindow();

                string Id(int slot) => window.group.GetChild(slot).GetChild(0).Find("ID").GetComponentInChildren<TMP_Text>().text;
                Assert.Equal("0001", Id(0));
                window.uipage.onPageChange(2);                                    // page 2 holds projects 11 and 12
                Assert.Equal(new[] { "0011", "0012" }, new[] { Id(0), Id(1) });
                Assert.False(window.group.GetChild(2).gameObject.activeSelf);

                In(window.group, 1, "ApplicationScenario").isOn = true;           // use the twelfth's second scene
                Assert.Equal("一号库", window.group.GetChild(1).GetChild(0).Find("ApplicationScenario").GetComponentInChildren<TMP_Text>().text);
                window.uiSelect.group.GetChild(1).Find("Choice").GetComponentInChildren<Button>().onClick.Invoke();
                Assert.Equal("0002", Saved()[11].UseInformation.useScene.ID);

                File.WriteAllBytes(GlobalData._ScenePath + "0012_0002", new byte[0]);
                In(window.group, 1, "Buttons/PreviewToggle").isOn = true;         // preview opens the twelfth's scene in use
                Assert.Equal("0012_0002", GlobalConfig.SceneName.Value);
                Assert.Equal(11, DataSave.projectIndex);
                GlobalConfig.GetPlayMode = PlayMode.Editor;

                window.inpoProjectName.text = "新项目";                            // create: the next ID, on the last page
                window.createProject.onClick.Invoke();
                window.createConfirm.onClick.Invoke();
                Assert.Equal(new[] { "0013", "新项目" }, new[] { Saved()[12].ID, Saved()[12].Name });
                Assert.Equal("0013", Id(2));

                In(window.group, 0, "Buttons/DeleteToggle").isOn = true;          // delete the eleventh after confirming
                Assert.True(window.deleteProjectWindows.activeSelf);
                window.deleteConfirm.onClick.Invoke();
                Assert.Equal(new[] { "0010", "0012", "0013" }, Saved().Skip(9).Select(p => p.ID));
                Assert.Equal("0012", Id(0));

                LoadDataToDataSave.ins.LoadprojectManagementInterfaceDatas();     // read back as the next opening reads it
                Assert.Equal(12, DataSave.projectManagementInterfaceDatas.Count);
            }
            finally
            {
                (LoadDataToDataSave.defaultPath, GlobalData._ScenePath) = (defaultPath, scenePath);
                GlobalConfig.SceneName.Value = "";
            }
        }
    }
}
