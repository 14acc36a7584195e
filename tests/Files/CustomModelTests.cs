using System.IO;
using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Files
{
    /// <summary>Job 6: a model file imported from the editor into the custom models (FBXModel.csv), listed by the model library
    /// and placed from it over the floor; the models grouped from the groups pop-up and their settings, the groups
    /// reordered, renamed and deleted, a model deleted.</summary>
    public class CustomModelTests
    {
        /// <summary>The file menu's "import model": the file chosen in the system's dialog (a Windows call, as written), then the pop-up.</summary>
        internal static void Import(string file, string name)
        {
            file = Path.Combine(Application.persistentDataPath, file);
            File.WriteAllText(file, name);
            var pop = Player.UI.PushPopWindow<ImportFbxPop>("ImportFbxPop").Result;
            pop.OnEnter();
            pop.Init(file);
            Player.Type("modelName", name, pop);
            Player.Press("ConfirmBtn", pop);
        }

        static UIModelSelectScrollView Library => Player.Find<UIModelSelectScrollView>("LeftWindow/ModelLibrary");

        /// <summary>The library's model buttons that show a model (a row's unused ones are blank).</summary>
        static UIModelSelectRowCellView[] Models => Library.GetComponentsInChildren<UIModelSelectRowCellView>().Where(r => r.container.activeSelf).ToArray();

        /// <summary>The library's custom header opened: each group's header with the names of the models under it ("group: model model").</summary>
        static string[] CustomModels()
        {
            Library.GetComponentsInChildren<UIModelSelectHeadView>().Single(h => h.TargetTypeModel.RootName == "自定义模型库").GetComponent<Button>().onClick.Invoke();
            EngineHost.Step();
            var rows = Models;
            return Library.GetComponentsInChildren<UIModelSelectHeadView>().Where(h => h.TargetTypeModel.SubClass != null && h.TargetTypeModel.RootName == "自定义模型库")
                .Select(h => h.TargetTypeModel.SubClass + ": " + string.Join(" ", rows.Where(r => r.TargetModel.subClass == h.TargetTypeModel.SubClass).Select(r => r.TargetModel.modelName))).ToArray();
        }

        /// <summary>The file menu's groups pop-up.</summary>
        static GroupView Groups()
        {
            Player.Find<Toggle>("TitleBar/LeftBtnGroup/FileTog").isOn = true;
            Player.Press("TitleBar/LeftBtnGroup/FileMenu/ModelGroupsBtn");
            return Player.UI.UiRoot.GetComponentInChildren<GroupView>();
        }

        /// <summary>The groups pop-up's rows in order.</summary>
        static GroupChild[] Rows(GroupView groups)
        {
            EngineHost.Step();                                                   // the last rows are gone
            return groups.transform.Find("Content").GetComponentsInChildren<GroupChild>();
        }

        static string[] Names(GroupView groups) => Rows(groups).Select(r => Player.Find<TMP_InputField>("nameInput", r).text).ToArray();

        /// <summary>The model's settings, opened from its row in the library.</summary>
        static FbxSettingView Settings(string model)
        {
            CustomModels();
            Player.Press("mCanSetting", Models.Single(r => r.TargetModel.modelName == model));
            return Player.UI.UiRoot.GetComponentInChildren<FbxSettingView>();
        }

        /// <summary>A new group added from the groups pop-up, the model moved into it from its settings.</summary>
        static void NewGroupOf(string model)
        {
            var groups = Groups();
            Player.Press("AddBtn", groups);
            Player.Press("ConfirmBtn", groups);
            var settings = Settings(model);
            var chosen = Player.Find<TMP_Dropdown>("groupChose", settings);
            chosen.value = chosen.options.FindIndex(o => o.text == "新建分组");
            Player.Press("ConfirmBtn", settings);
        }

        static void Answer(string button) => Player.Press("MsgBoxWindow/" + button, Player.UI.UiRoot.transform);

        [Fact]
        public void AnImportedModelIsListedByTheLibraryAndPlacedOverTheFloor()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            Assert.True(File.Exists(GlobalData._CustomModelsPath + "chair.fbx"));
            Assert.Contains("椅子", File.ReadAllText(GlobalData._CustomModelsPath + "FBXModel.csv"));

            // the library's new header opened; the model's row pressed and dragged out over the floor, released there
            var heads = Library.GetComponentsInChildren<UIModelSelectHeadView>();
            Assert.All(heads, h => Assert.Equal(h.TargetTypeModel.RootName, h.Get<TextMeshProUGUI>("mNameText").text));   // each class by its name
            Assert.Equal(new[] { "未分组: 椅子" }, CustomModels());
            var row = Models.Single(r => r.TargetModel.modelName == "椅子");
            EventSystem.current.pointerOverGameObject = row.gameObject;
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute<IPointerDownHandler>(row.gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerDown((PointerEventData)e));
            EngineHost.Step();
            EventSystem.current.pointerOverGameObject = null;
            Input.mousePosition = GameGizmos.Instance.MainCamera.WorldToScreenPoint(new Vector3(3, 0, 2));
            EngineHost.Run(30);
            Input.SetMouseButton(0, false);
            EngineHost.Run(3);

            var placed = Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values.Single();
            Assert.Equal(("1000", "chair.fbx"), (placed.Owner.ModelTableID, placed.Owner.ModelTrans.name));
            Assert.Equal(new Vector3Int(300, 50, 200), placed.Position.Value);                      // half a metre over the floor
            Assert.Equal(Vector3.one * 0.001f, placed.Owner.ModelTrans.localScale);                // imported in millimetres
            Assert.True(placed.Owner.ModelTrans.gameObject.activeInHierarchy);
            const string scale = "RightWindow/DevInfoView/PropertyView_FBXMODEL/ScaleItem/XItem/InputField (TMP)";
            Assert.Equal("100", Player.Find<TMP_InputField>(scale).text);                              // its scale row in per cent
            Player.Type(scale, "150");
            Assert.Equal(0.0015f, placed.Owner.ModelTrans.localScale.x, 6);                         // 1.5 times its table scale
        }

        [Fact]
        public void AModelMovedIntoANewGroupIsListedUnderItsHeader()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            Import("desk.fbx", "桌子");
            NewGroupOf("椅子");
            Assert.Equal(new[] { "新建分组: 椅子", "未分组: 桌子" }, CustomModels());
        }

        [Fact]
        public void GroupsAreReorderedInThePopUpOnlyOnceConfirmed()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            var groups = Groups();
            Player.Press("AddBtn", groups);
            Player.Press("AddBtn", groups);
            Player.Press("down", Rows(groups)[0]);
            Assert.Equal(new[] { "新建分组_1", "新建分组" }, Names(groups));
            Player.Press("CloseBtn", groups);                                    // not confirmed: the order stays
            Groups();
            Assert.Equal(new[] { "新建分组", "新建分组_1" }, Names(groups));
            Player.Press("down", Rows(groups)[0]);
            Player.Press("ConfirmBtn", groups);
            Groups();
            Assert.Equal(new[] { "新建分组_1", "新建分组" }, Names(groups));
        }

        [Fact]
        public void AGroupRenamedInItsRowKeepsItsModels()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            NewGroupOf("椅子");
            var groups = Groups();
            Player.Type("nameInput", "办公", Rows(groups).Single());
            Player.Press("ConfirmBtn", groups);
            Assert.Equal(new[] { "办公: 椅子" }, CustomModels());
        }

        [Fact]
        public void AGroupIsDeletedWithItsModelsAndTheirFilesOnceTheUserConfirms()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            Import("desk.fbx", "桌子");
            NewGroupOf("椅子");
            var groups = Groups();
            Player.Press("delete", Rows(groups).Single());
            Answer("cancelBtn");
            Assert.Single(Rows(groups));
            Player.Press("delete", Rows(groups).Single());
            Answer("confirmBtn");
            Assert.Empty(Rows(groups));
            Assert.False(File.Exists(GlobalData._CustomModelsPath + "chair.fbx"));
            Assert.Equal(new[] { "未分组: 桌子" }, CustomModels());
        }

        [Fact]
        public void AModelIsDeletedFromItsSettingsOnceTheUserConfirms()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            Import("desk.fbx", "桌子");
            Player.Press("DeleteBtn", Settings("椅子"));
            Answer("confirmBtn");
            Assert.Equal(new[] { "未分组: 桌子" }, CustomModels());
            Assert.DoesNotContain("椅子", File.ReadAllText(GlobalData._CustomModelsPath + "FBXModel.csv"));
        }

        [Fact]
        public void AGroupAddedAfterAModelIsDeletedLeavesTheOtherModelsOverARestart()
        {
            Player.OpenEditor();
            Import("chair.fbx", "椅子");
            Import("desk.fbx", "桌子");
            Player.Press("DeleteBtn", Settings("椅子"));
            Answer("confirmBtn");
            var groups = Groups();
            Player.Press("AddBtn", groups);
            Player.Press("ConfirmBtn", groups);

            Player.Restart();                                                    // the next start, into a new scene of the project
            UIArch.Interface.SendCommand(new LoginucceedCommand());
            Assert.True(EngineHost.RunUntil(() => Player.Top is ProjectMgrPanel));
            Player.Press("Scroller/Container/ProjectItemCellView(Clone)/SceneMgrBtn");
            Player.Press("SceneMgrPanel/NewSceneBtn");
            Assert.True(EngineHost.RunUntil(() => Player.Top is UIModelInterfacePanel));
            EngineHost.Step();
            Assert.Equal(new[] { "未分组: 桌子" }, CustomModels());
        }
    }
}
