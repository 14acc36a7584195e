// The legacy menu's scene (build index 0 of the menu front end): UI_Control with the title bar and its windows by name
// (the login, the projects with the export path, the scenes with the interfaces, the interface display), each with the
// rows, pagers, pickers and dialogs its code finds by name or index; the shared pop-up; GameEntry, which loads module
// Scence1 for the editor and the preview.
using System.Collections.Generic;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Nodes;

namespace Start
{
    static class MenuScene
    {
        public static GameObject[] Load()
        {
            var canvas = Canvas();
            var title = Screen<UIAppSettingBtns>(canvas.transform, "Title");
            foreach (var name in new[] { "Minimize", "FullScreen", "Exit" }) Node<Button>(title.buttonsGroup.transform, name);

            var login = Screen<UI_LoginInterface>(canvas.transform, "LoginInterface");
            Node<TextMeshProUGUI>(login.errorPop.transform, "Text");
            var exit = Node<Button>(login.transform, "Exit");

            var projects = Tabs<UI_ProjectManagementInterface>(canvas.transform, "ProjectManagementInterface", "项目管理", "导出路径");
            projects.allToggle = new List<Toggle>();
            projects.childUI = new List<UI_ChildWindow>();
            ProjectList(projects.rightInterface.transform);
            Screen<UI_ExportPath>(projects.rightInterface.transform, "ExportPath");

            var scenes = Tabs<UI_ScenarioManagementInterface>(canvas.transform, "ScenarioManagementInterface", "场景管理", "界面管理");
            scenes.allToggle = new List<Toggle>();
            scenes.childUI = new List<UI_ChildWindow>();
            var sceneList = Add<UI_ScenarioManagementInt>(scenes.rightInterface.transform, "ScenarioManagement");
            (sceneList.uiPage, sceneList.uiSelect, sceneList.group) = (Pager(sceneList.transform), Select(sceneList.transform), Cards(sceneList.transform));
            EngineHost.FillWidgets(sceneList);
            var interfaceList = Add<UI_InterfaceManagementInt>(scenes.rightInterface.transform, "InterfaceManagement");
            (interfaceList.uiPage, interfaceList.uiSelect, interfaceList.group) = (Pager(interfaceList.transform), Select(interfaceList.transform), Cards(interfaceList.transform));
            EngineHost.FillWidgets(interfaceList);

            var functions = Add<UI_FunctionSelectionInterfaceControl>(canvas.transform, "FunctionSelectionInterface");
            functions.uiSelect = Select(functions.transform);
            functions.selectScene = Labelled<Toggle>(functions.transform, "selectScene");
            functions.uiSelect.ShowSliderInformation = functions.selectScene.gameObject;   // the scene picker marks and writes back the toggle's caption
            EngineHost.FillWidgets(functions);
            Screen<UI_InterfaceDisplayControl>(functions.transform, "InterfaceDisplay");
            foreach (var input in canvas.GetComponentsInChildren<TMP_InputField>(true)) Build.Text(input);   // each field shows its text, so it takes focus
            var control = canvas.AddComponent<UI_Control>();   // after the windows' scripts: its Start, which hides the windows, runs after theirs (the pickers hide themselves)
            control.title = title.gameObject;
            exit.onClick.AddPersistentListener(control.ExitProject);

            var entry = Build.Root("GameEntry");
            entry.AddComponent<GameEntry>();
            var roots = new List<GameObject>(Common(new Vector3(0, 10, -10), new Vector3(45, 0, 0))) { canvas, entry };
            return roots.ToArray();
        }

        /// <summary>A component on a new child, its widgets left for the caller to set before it fills the rest.</summary>
        static T Add<T>(Transform parent, string name) where T : Component => Node(parent, name).gameObject.AddComponent<T>();

        // a window of tabs: toggle i in grop opens child window i of rightInterface
        static T Tabs<T>(Transform parent, string name, params string[] tabs) where T : Component
        {
            var window = Screen<T>(parent, name);
            var grop = (GameObject)typeof(T).GetField("grop").GetValue(window);
            var group = grop.AddComponent<ToggleGroup>();
            foreach (var tab in tabs) Labelled<Toggle>(grop.transform, tab).group = group;
            grop.GetComponentInChildren<Toggle>(true).isOn = true;   // the first tab on, as a group that keeps one on starts
            return window;
        }

        // the project list: ten rows a page, each with its fields, its scene and interface pickers and its buttons
        static void ProjectList(Transform parent)
        {
            var list = Add<UI_ProjectManagement>(parent, "ProjectManagement");
            (list.uipage, list.uiSelect, list.group) = (Pager(list.transform), Select(list.transform), Node(list.transform, "group"));
            for (int i = 0; i < 10; i++)
            {
                var row = Node(list.group, $"Row{i}/Content");
                foreach (var field in new[] { "ID", "Name", "CreationTime", "EditingTime" }) Node<TextMeshProUGUI>(row, field + "/Text");
                foreach (var picker in new[] { "ApplicationScenario", "ApplicationInterface" })
                {
                    Node<TextMeshProUGUI>(row, picker + "/Text");
                    Node<Toggle>(row, picker + "/Toggle");
                    Node(row, picker + "/SelectPos");
                }
                foreach (var button in new[] { "DeleteToggle", "EditorToggle", "PreviewToggle" }) Node<Toggle>(row, "Buttons/" + button);
            }
            EngineHost.FillWidgets(list);
        }

        // the scene and interface lists: six cards a page, each with its name, its thumbnail and its three buttons
        static Transform Cards(Transform parent)
        {
            var group = Node(parent, "group");
            for (int i = 0; i < 6; i++)
            {
                var card = Node(group, "Card" + i);
                Node<TextMeshProUGUI>(card, "Name/Text");
                Node<RawImage>(card, "Image");
                foreach (var button in new[] { "Editor", "Preview", "Apply" }) Labelled<Button>(card, "Buttons/" + button);
            }
            return group;
        }

        // the pager: "Last", seven numbered toggles and "Next" in the page group, the jump field and button, the total
        static UI_PageControl Pager(Transform parent)
        {
            var pager = Add<UI_PageControl>(parent, "Pager");
            pager.pageGroup = Node(pager.transform, "Pages");
            var group = pager.pageGroup.gameObject.AddComponent<ToggleGroup>();
            Node<Button>(pager.pageGroup, "Last");
            for (int i = 1; i <= 7; i++) Labelled<Toggle>(pager.pageGroup, i.ToString()).group = group;
            Node<Button>(pager.pageGroup, "Next");
            pager.TotalEntries = Node<TextMeshProUGUI>(pager.transform, "Total/Box/Text");
            EngineHost.FillWidgets(pager);
            return pager;
        }

        // the picker of a project's scene or interface: its title and one option row, copied for each further option
        static UI_SelectWindow Select(Transform parent)
        {
            var select = Add<UI_SelectWindow>(parent, "SelectWindow");
            Node<TextMeshProUGUI>(select.transform, "Title/Text");
            select.group = Node(select.transform, "Options");
            var option = Node(select.group, "Option");
            Node<TextMeshProUGUI>(option, "Information");
            Node<Button>(option, "Choice/Button");
            Node(option, "Selected");
            select.option = option.gameObject;
            EngineHost.FillWidgets(select);
            return select;
        }
    }
}
