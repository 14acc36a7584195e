using System.Linq;
using ECS;
using MainInterfaceUI;
using Tests.Motion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 3: the left model palette builds a body of buttons per classification; pressing one enters the create state.</summary>
    public class ModelPaletteTests
    {
        static GameObject ToggleWithLabel(string key)
        {
            var prefab = EngineHost.Prefab(key);
            prefab.AddComponent<Toggle>();
            new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(prefab.transform, false);
            return prefab;
        }

        /// <summary>The straight conveyor's art: a body in the main colour and two interfaces.</summary>
        internal static void ConveyorArt()
        {
            var model = EngineHost.Prefab("直线输送线");
            model.AddComponent<BoxCollider>();
            var part = new GameObject("Body");
            part.transform.SetParent(model.transform, false);
            part.AddComponent<MeshFilter>();
            part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "主色" };
            var ports = new GameObject("接口").transform;
            ports.SetParent(model.transform, false);
            new GameObject("0").transform.SetParent(ports, false);
            new GameObject("1").transform.SetParent(ports, false);
        }

        internal static UI_ModelSelection MakePalette()
        {
            var palette = new GameObject("ModelSelection", typeof(RectTransform)).AddComponent<UI_ModelSelection>();
            palette.group = new GameObject("Group", typeof(RectTransform));
            palette.group.transform.SetParent(palette.transform, false);
            palette.gameObject.AddComponent<VerticalLayoutGroup>().enabled = false;
            palette.typePF = ToggleWithLabel("TypeTitle");
            palette.buttonGroupPF = EngineHost.Prefab("TypeBody");
            palette.buttonPF = ToggleWithLabel("ModelButton");
            new GameObject("Icon").AddComponent<Image>().transform.SetParent(palette.buttonPF.transform, false);
            return palette;
        }

        [Fact]
        public void ThePaletteGroupsModelsByClassificationAndAPressedModelIsCreatedUntilRelease()
        {
            MotionWorld.Boot();
            var palette = MakePalette();
            palette.OpenWindow();

            AnalysisModeEX.UpdateModeButtonData();
            var group = palette.group.transform;
            foreach (var kind in AnalysisModeEX.modelButtonData)
            {
                Assert.Equal(kind.Key, group.Find(kind.Key + "_T").GetComponentInChildren<TMP_Text>().text);
                var body = group.Find(kind.Key + "_P");
                Assert.True(body.gameObject.activeSelf);                               // categories start open
                Assert.Equal(kind.Value.Select(m => m.ID.ToString()), Enumerable.Range(0, body.childCount).Select(i => body.GetChild(i).name));
            }
            group.Find("输送设备_T").GetComponent<Toggle>().isOn = false;                // a title folds its body
            Assert.False(group.Find("输送设备_P").gameObject.activeSelf);
            group.Find("输送设备_T").GetComponent<Toggle>().isOn = true;

            ConveyorArt();

            var belt = group.Find("输送设备_P/8");
            Assert.Equal("直线输送线", belt.GetComponentInChildren<TMP_Text>().text);
            var entities = Coordinator.Instance.GetSystem<InteractionsSystem>().Entities.Count;
            Input.SetMouseButton(0, true);
            belt.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData(EventSystem.current));
            Assert.True(belt.GetComponent<Toggle>().isOn);
            Assert.True(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
            Assert.Equal(entities + 1, Coordinator.Instance.GetSystem<InteractionsSystem>().Entities.Count);
            EngineHost.Step();

            Input.SetMouseButton(0, false);                                            // releasing the mouse ends the placement
            EngineHost.Step();
            Assert.False(belt.GetComponent<Toggle>().isOn);
            Assert.False(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
        }
    }
}

namespace Tests.Screens
{
    /// <summary>Job 3: the model library's tree (categories, sub-classes, rows of three) with the custom models.</summary>
    public class ModelLibraryTreeTests
    {

        /// <summary>The library's prefab: a tall scroller, a header cell and a row of three model cells.</summary>
        static UIModelSelectScrollView MakeLibrary()
        {
            var prefab = EngineHost.Prefab("ModelLibrary");
            prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 5000);           // tall enough to show every cell
            var view = prefab.AddComponent<UIModelSelectScrollView>();
            view.Scroller = prefab.AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();

            var head = new GameObject("Head", typeof(RectTransform)).AddComponent<UIModelSelectHeadView>();
            head.transform.SetParent(prefab.transform, false);
            Tests.Framework.Prefabs.Fill(head);
            head.gameObject.SetActive(false);
            view.Set("mHeaderView", head);

            var item = new GameObject("Item", typeof(RectTransform)).AddComponent<UIModelSelectCellView>();
            item.transform.SetParent(prefab.transform, false);
            item.rowCellViews = Enumerable.Range(0, 3).Select(i =>
            {
                var cell = new GameObject("Cell" + i, typeof(RectTransform));
                cell.transform.SetParent(item.transform, false);
                cell.AddComponent<Button>();
                var row = cell.AddComponent<UIModelSelectRowCellView>();
                Tests.Framework.Prefabs.Fill(row);
                row.Set("content", row.container.transform);
                return row;
            }).ToArray();
            item.gameObject.SetActive(false);
            view.Set("mItemView", item);
            return Object.Instantiate(view);
        }

        class Sender : SyvoZo.IController
        {
            public SyvoZo.IArchitecture GetArchitecture() => UIArch.Interface;
        }

        static string[] Shown(UIModelSelectScrollView view) => view.Scroller.GetComponentsInChildren<UIModelSelectHeadView>()
            .Select(h => h.TargetTypeModel.SubClass ?? h.TargetTypeModel.RootName).ToArray();

        [Fact]
        public void TheLibraryFoldsCategoriesAndListsTheCustomModels()
        {
            MotionWorld.Boot();
            var models = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "models-" + System.IO.Path.GetRandomFileName()) + "/";
            var shipped = GlobalData._CustomModelsPath;
            GlobalData._CustomModelsPath = models;
            try
            {
                FBXModelSystem.isInit = false;
                FBXModelSystem.OnInit();
                Assert.True(FBXModelSystem.AddModel(new ModelButtonData { modelName = "椅子", modePath = "chair.fbx", subClass = "未分组" }, out var file, out _));
                System.IO.File.WriteAllText(models + file, "");
                FBXModelSystem.isInit = false;

                var view = MakeLibrary();
                EngineHost.Step();
                SyvoZo.CanSendCommandExtension.SendCommand(new Sender(), new ComsAPI.ReloadModelSelectScrollViewCom());          // the custom models changed
                var roots = AnalysisModeEX.modelButtonData.Keys.ToArray();
                Assert.Equal("自定义模型库", roots.Last());
                Assert.Equal(roots, Shown(view));                                               // folded: the categories only

                var custom = view.Scroller.GetComponentsInChildren<UIModelSelectHeadView>().Last();
                Assert.Equal("自定义模型库", custom.transform.Find("mNameText").GetComponent<TMPro.TMP_Text>().text);   // by its language ID
                custom.OnSelected();                                                            // unfold the custom library
                Assert.Equal(roots.Concat(new[] { "未分组" }), Shown(view));
                Assert.Equal("未分组", view.Scroller.GetComponentsInChildren<UIModelSelectHeadView>().Last().transform.Find("mNameText").GetComponent<TMPro.TMP_Text>().text);
                var chair = view.Scroller.GetComponentsInChildren<UIModelSelectRowCellView>().Single(r => r.container.activeSelf);
                Assert.Equal("椅子", chair.TargetModel.modelName);
                custom.OnSelected();                                                            // and fold it again
                Assert.Equal(roots, Shown(view));

                var conveyors = view.Scroller.GetComponentsInChildren<UIModelSelectHeadView>().Single(h => h.TargetTypeModel.RootName == "输送设备");
                conveyors.OnSelected();
                var belt = view.Scroller.GetComponentsInChildren<UIModelSelectRowCellView>().First(r => r.container.activeSelf && r.TargetModel.ID == 8);
                ModelPaletteTests.ConveyorArt();
                belt.OnSelected();                                                              // choosing a model enters the create state
                Assert.True(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
                Input.SetMouseButton(0, true);
                EngineHost.Run(20);
                Input.SetMouseButton(0, false);                                                 // released after the 0.2 s guard: placed
                EngineHost.Step();
                Assert.False(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
            }
            finally
            {
                GlobalData._CustomModelsPath = shipped;
                FBXModelSystem.isInit = false;
            }
        }
    }
}
