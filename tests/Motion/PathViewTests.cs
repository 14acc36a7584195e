using System.Linq;
using ECS;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Motion.MotionWorld;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;
using Prefabs = Tests.Framework.Prefabs;

namespace Tests.Motion
{
    /// <summary>Job 5: the path list and the path property views drive the motion system.</summary>
    public class PathViewTests
    {
        class Sender : IController
        {
            public IArchitecture GetArchitecture() => UIArch.Interface;
        }

        /// <summary>A widget of type T under parent, its serialized fields filled as its prefab has them.</summary>
        static T Ui<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            var ui = go.AddComponent<T>();
            Prefabs.Fill(ui);
            return ui;
        }


        /// <summary>A label "NameText" beside the widget, as the property rows have.</summary>
        static void Label(Component widget) =>
            new GameObject("NameText").AddComponent<TextMeshProUGUI>().transform.SetParent(widget.transform.parent, false);

        static Vector3ItemNode Stepper(Vector3ItemNode node)
        {
            var input = new GameObject("InputField (TMP)").AddComponent<TMP_InputField>();
            input.transform.SetParent(node.transform, false);
            node.Set("_inputField", input);
            Label(node);
            return node;
        }

        /// <summary>The motion page as its prefab lays it out: the list, the add form and the two property views.</summary>
        static SimulatedMoveView Page()
        {
            MainInterfaceUI.AnalysisModeEX.UpdateModeButtonData();
            GameGizmos.Instance.MainCamera.gameObject.AddComponent<CameraAni>();      // the free camera, idle
            var root = new GameObject("SimulatedMoveView", typeof(RectTransform));
            root.SetActive(false);
            var view = root.AddComponent<SimulatedMoveView>();
            Prefabs.Fill(view);
            var cell = EngineHost.Prefab("SimulatedMoveCell").AddComponent<SimulatedMoveCellView>();
            Prefabs.Fill(cell);
            view.Set("cellViewPrefab", cell);
            var add = view.Get<AddSimPathView>("addSimPathView");
            Prefabs.Fill(add);
            add.Get<TMP_Dropdown>("goodsTypeDropdown").AddOptions(new System.Collections.Generic.List<string> { "输送线", "AGV" });

            var controller = view.Get<PathInfoViewController>("pathInfoView");
            Prefabs.Fill(controller);
            var info = Ui<PathInfoView>(controller.transform, "PathInfoView");
            var agvInfo = Ui<PathInfoView_AGV>(controller.transform, "PathInfoView_AGV");
            controller.Set("pathInfoView", info);
            controller.Set("pathInfoModelAGV", agvInfo);
            foreach (var page in new Component[] { info, agvInfo })
            {
                Label(page.Get<TMP_InputField>("nameInputField"));
                new GameObject("TogTitleText").AddComponent<TextMeshProUGUI>().transform.SetParent(page.transform, false);
            }
            new GameObject("NameText").AddComponent<TextMeshProUGUI>().transform.SetParent(info.Get<TMP_Dropdown>("goodTypeDropdown").transform, false);
            Stepper(info.Get<Vector3ItemNode>("speedNode"));
            Stepper(info.Get<Vector3ItemNode>("goodRateNode"));
            var pallets = info.Get<ChosePalletTypeView>("chosePalletTypeView");
            Prefabs.Fill(pallets);
            var sizes = pallets.Get<Vector3Item>("vector3Item");
            foreach (var axis in new[] { "XItem", "YItem", "ZItem" })
                Stepper(Ui<Vector3ItemNode>(sizes.transform, axis)).gameObject.SetActive(true);
            Prefabs.Fill(pallets.Get<PalletScrollController>("mPalletScrollController"));

            foreach (var t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(true);
            foreach (var page in new Component[] { info, agvInfo })
                page.Get<GameObject>("editorBtnParent").SetActive(false);          // save and cancel show while editing only
            view.OnEnter(true);
            return view;
        }

        static SimulatedMoveCellView Row(SimulatedMoveView view, int i) => (SimulatedMoveCellView)view.Scroller.GetCellViewAtDataIndex(i);

        [Fact]
        public void TheListAddsSelectsPlaysAndStopsPathsAndTheGoodsSettingsReachThePath()
        {
            Boot();
            var a = Conveyor(new Vector3(0, 0, 0));
            var b = Conveyor(new Vector3(0, 0, 2));
            Link(a, 1, b, 0);
            var view = Page();
            var add = view.Get<AddSimPathView>("addSimPathView");
            var controller = view.Get<PathInfoViewController>("pathInfoView");
            Prefabs.Fill(controller);
            var info = controller.Get<PathInfoView>("pathInfoView");

            view.OnClickAddNewPathBtn();                                       // the add form: name and kind
            add.Get<TMP_InputField>("nameInput").text = "一号线";
            add.SaveSku();
            var path = Assert.Single(Paths._MotionInfos);
            Assert.Equal(E_PathType.输送线, path._PathType);
            Assert.True(path._Editor.Value);                                  // a new path opens for editing
            Assert.Same(path, info.GetCurModel());
            Paths.Call_ClickTheEntity(Trans(a));
            Paths.Call_ClickTheEntity(Trans(b));

            info.Get<Vector3ItemNode>("goodRateNode").SetData("4");          // goods every 4 s
            info.Get<Toggle>("noTog").isOn = true;                          // goods stay at the end
            info.Get<ChosePalletTypeView>("chosePalletTypeView").Get<PalletScrollController>("mPalletScrollController")
                .SetChoseName("塑料托盘");                                     // a pallet picked in the chooser
            info.OnClickSaveBtn();
            Assert.False(path._Editor.Value);
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);
            Assert.Equal(4, path._LoadingHZ);
            Assert.False(path._IsHideInEnd);
            Assert.Equal("塑料托盘", path._GoodsName);
            Assert.Equal(Paths.GetTheGoodsDefaultSize("塑料托盘"), path._GoodsSize.Value);

            view.Scroller.ReloadData();
            var row = Row(view, 0);
            Assert.Equal("一号线", row.Get<TextMeshProUGUI>("nameText").text);
            row.OnPlayBtnClick();
            Assert.True(path._Playing.Value);
            Assert.True(row.Get<GameObject>("stopBtn").activeSelf);
            row.OnStopBtnClick();
            Assert.False(path._Playing.Value);

            var sender = new Sender();
            sender.SendCommand<ComsAPI.PlayAllPathCom>();                       // the title bar's play all
            Assert.True(path._Playing.Value);
            Assert.True(Paths.IsPlayAllThePath);
            row.OnStopBtnClick();                                              // a single stop is refused during play-all
            Assert.True(path._Playing.Value);
            sender.SendCommand<ComsAPI.StopAllPathPlayCom>();
            Assert.False(path._Playing.Value);
            Assert.False(Paths.IsPlayAllThePath);

            row.OnSelectBtnClick();
            Assert.True(path._Selected.Value);
            Assert.Same(path, controller.GetCurModel());
        }
    }
}
