using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Motion
{
    /// <summary>
    /// The motion page as its user reaches it: the editor on a new scene, devices picked from the model library and put
    /// down with the mouse, the title bar's path mode; presses, typed text and clicks on the devices from there.
    /// </summary>
    static class MotionPage
    {
        public const string List = "pathInfoView/SimulatedMoveView/";
        public const string Conveyor = "pathInfoView/pathInfoView/pathInfoView/";
        public const string Agv = "pathInfoView/pathInfoView/pathInfoModelAGV/";
        public const string Row = List + "Scroller/Container/SimulatedMoveCell(Clone)/";

        public static MotionSimulationSystem Paths => Coordinator.Instance.GetSystem<MotionSimulationSystem>();

        /// <summary>The model of table row id dragged from its library row (its class opened) and put down at x, z.</summary>
        public static Entity Place(int id, float x, float z)
        {
            var library = Player.Find<UIModelSelectScrollView>("LeftWindow/ModelLibrary");
            var row = library.GetComponentsInChildren<UIModelSelectRowCellView>().FirstOrDefault(r => r.TargetModel?.ID == id);
            if (row == null)
            {
                var type = MainInterfaceUI.AnalysisModeEX.modelButtonData.First(kind => kind.Value.Any(m => m.ID == id)).Key;
                library.GetComponentsInChildren<UIModelSelectHeadView>().First(h => h.TargetTypeModel.RootName == type).GetComponent<Button>().onClick.Invoke();
                EngineHost.Step();
                row = library.GetComponentsInChildren<UIModelSelectRowCellView>().First(r => r.TargetModel?.ID == id);
            }
            EventSystem.current.pointerOverGameObject = row.gameObject;
            Input.SetMouseButton(0, true);
            ExecuteEvents.Execute<IPointerDownHandler>(row.gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerDown((PointerEventData)e));
            EngineHost.Step();
            EventSystem.current.pointerOverGameObject = null;
            Input.mousePosition = GameGizmos.Instance.MainCamera.WorldToScreenPoint(new Vector3(x, 0, z));
            EngineHost.Run(30);
            Input.SetMouseButton(0, false);
            EngineHost.Run(3);
            return Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values.Single().Owner;
        }

        /// <summary>A click on the device in the scene.</summary>
        public static void Click(Entity device)
        {
            Input.mousePosition = GameGizmos.Instance.MainCamera.WorldToScreenPoint(device.ModelTrans.position);
            EngineHost.Step();
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            EngineHost.Step();
        }

        /// <summary>The path page opened by the title bar's path mode.</summary>
        public static void Open()
        {
            Player.Find<Toggle>("TitleBar/Modes/SimPathEditorTog").isOn = true;
            EngineHost.Step();
        }

        /// <summary>A new path named and of the kind chosen, from the list's add form: it opens for editing.</summary>
        public static MotionSimulationSystem.MotionPathInfo Add(string name, int kind = 0)
        {
            Player.Press(List + "AddBtn");
            Player.Type(List + "addSimPathView/nameInput", name);
            Player.Find<TMP_Dropdown>(List + "addSimPathView/goodsTypeDropdown").value = kind;
            Player.Press(List + "addSimPathView/SaveBtn");
            return Paths._MotionInfos.Last();
        }

        public static void Confirm() => Player.UI.UiRoot.transform.Find("MsgBoxWindow/confirmBtn").GetComponent<Button>().onClick.Invoke();

        /// <summary>A reset engine is a new process: the last player's launch module leaves no bundle open (a scene that drops
        /// the module from the loader without unloading it left the next player's GameEntry unable to load it, so no hotkeys
        /// were registered and the editor's frames threw before any model could be put down).</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => EngineHost.Resetting += () =>
        {
            foreach (var asset in AssetLoader.Instance.base2Assets.Values.SelectMany(assets => assets.Values))
                foreach (var bundle in asset.dependencies.Append(asset.bundleRef)) bundle.bundle?.Unload(true);
            AssetLoader.Instance.base2Assets.Clear();
        };
    }

    /// <summary>Job 5: motion paths made from the motion page, filled by clicking devices, set up, played, renamed and deleted.</summary>
    public class PathViewTests
    {
        [Fact]
        public void APathIsMadeFilledSetUpPlayedRenamedAndDeletedFromTheMotionPage()
        {
            Player.OpenEditor();
            var a = MotionPage.Place(8, 0, 0);
            var b = MotionPage.Place(8, 0, 2);
            MotionPage.Open();
            Assert.True(Player.Find<Transform>("pathInfoView").gameObject.activeInHierarchy);

            var path = MotionPage.Add("一号线");
            Assert.Equal(MotionSimulationSystem.E_PathType.输送线, path._PathType);
            Assert.True(path._Editor.Value);
            Assert.True(Player.Find<Transform>(MotionPage.Conveyor).gameObject.activeSelf);
            MotionPage.Click(a);
            MotionPage.Click(b);
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);

            // the goods: every 4 s, kept at the end, on a pallet picked in the chooser
            Player.Type(MotionPage.Conveyor + "RateRow/goodRateNode/InputField (TMP)", "4");
            Player.Find<Toggle>(MotionPage.Conveyor + "TogRow/noTog").isOn = true;
            Player.Find<Transform>(MotionPage.Conveyor + "chosePalletTypeView").GetComponentsInChildren<PalletCellChild>()
                .Single(p => p.GetComponentInChildren<TextMeshProUGUI>().text == "塑料托盘").GetComponent<Toggle>().isOn = true;
            Player.Press(MotionPage.Conveyor + "editorBtnParent/SaveBtn");
            Assert.False(path._Editor.Value);
            Assert.Equal((4, false, "塑料托盘"), (path._LoadingHZ, path._IsHideInEnd, path._GoodsName));
            Assert.Equal(MotionPage.Paths.GetTheGoodsDefaultSize("塑料托盘"), path._GoodsSize.Value);

            // played and stopped from its row, then with all paths from the title bar, where a row's stop is refused
            Assert.Equal("一号线", Player.Find<TextMeshProUGUI>(MotionPage.Row + "nameText").text);
            Player.Press(MotionPage.Row + "playBtn");
            Assert.True(path._Playing.Value);
            Assert.True(Player.Find<Transform>(MotionPage.Row + "stopBtn").gameObject.activeSelf);
            Player.Press(MotionPage.Row + "stopBtn");
            Assert.False(path._Playing.Value);
            Player.Press("TitleBar/PlayPathBtn");
            Assert.True(path._Playing.Value && MotionPage.Paths.IsPlayAllThePath);
            Player.Press(MotionPage.Row + "stopBtn");
            Assert.True(path._Playing.Value);
            Player.Press("TitleBar/PlayPathBtn");
            Assert.False(path._Playing.Value || MotionPage.Paths.IsPlayAllThePath);

            // renamed: chosen in the list, edited, the new name typed and saved
            Player.Press(MotionPage.Row.TrimEnd('/'));
            Assert.True(path._Selected.Value);
            Player.Press(MotionPage.Conveyor + "editorBtn");
            Player.Type(MotionPage.Conveyor + "NameRow/nameInputField", "二号线");
            Player.Press(MotionPage.Conveyor + "editorBtnParent/SaveBtn");
            Assert.Equal("二号线", path._PathName.Value);
            Assert.Equal("二号线", Player.Find<TextMeshProUGUI>(MotionPage.Row + "nameText").text);

            // deleted from its row, once confirmed; path mode left again
            Player.Press(MotionPage.Row + "DelBtn");
            MotionPage.Confirm();
            Assert.Empty(MotionPage.Paths._MotionInfos);
            Player.Press("TitleBar/ExitPathBtn");
            Assert.False(Player.Find<Transform>("pathInfoView").gameObject.activeInHierarchy);
        }
    }
}
