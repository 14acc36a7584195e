/*
 * Places models in the editor with ModelLibraryTests.Place, selects them with a simulated click,
 * and checks the right window's property views against the ECS components read through
 * Coordinator.Instance. Values typed with Player.Type go into the view's input fields. Each test
 * then reads the component back to see the stored value, its clamped value or the rebuilt size.
 * Which view shows depends on the kind of model, and clicking the empty floor clears the
 * selection.
 */
using System.Linq;
using ECS;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 7: the editor's property area shows the selected model's rows and takes typed values: a conveyor's
    /// (and a colour picked in its colour picker; cleared when nothing is selected), a shelf's grid, depth and pallets, a brick
    /// lane's counts (a cleared one keeps its path), a stacker crane's rail pair, a four-way shuttle shelf's goods rate.</summary>
    public class PropertyAreaTests
    {
        /// <summary>
        /// Prefix of every property view's path; a view name and a row name are appended to it.
        /// </summary>
        const string Area = "RightWindow/DevInfoView/";

        // the pointer moved there, then pressed and let go (the scene finds what is under the pointer in its physics steps)
        static void Click(Vector3 pointer)
        {
            Input.mousePosition = pointer;
            // Three frames pass before the press, so the pointer's new position is in place when
            // the button goes down.
            EngineHost.Run(3);
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            // The release step leaves the button up, so the next Click starts a fresh press.
            EngineHost.Step();
        }

        /// <summary>
        /// Collects the text of every input field under a Vector3Item row in hierarchy order; for
        /// SizeItem that is x, y, z.
        /// </summary>
        static string[] Row(string view, string row) =>
            Player.Find<Vector3Item>(Area + view + "/" + row).GetComponentsInChildren<TMP_InputField>().Select(f => f.text).ToArray();

        [Fact]
        public void ASelectedConveyorShowsItsRowsTakesTypedValuesAndAPickedColour()
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            var belt = ModelLibraryTests.Place(8, pointer);
            Click(pointer);                                                            // selects it

            var view = Player.Find<PropertyView>(Area + "PropertyView");
            Assert.True(view.gameObject.activeInHierarchy);
            Assert.Equal("模型类型: 仓储设备类-直线输送线", Player.Find<TMP_Text>(Area + "PropertyView/TypeItem/Text").text);
            Assert.Equal("直线输送线", Player.Find<TMP_InputField>(Area + "PropertyView/NameItem/InputField").text);
            var transform = Coordinator.Instance.GetComponent<TransformComponent>(belt);
            var size = transform.Size.Value;
            // The fields hold each size component's plain ToString text, so they are compared as
            // strings.
            Assert.Equal(new[] { size.x, size.y, size.z }.Select(v => v.ToString()), Row("PropertyView", "SizeItem"));

            Player.Type(Area + "PropertyView/SizeItem/XItem/InputField (TMP)", "300");
            // Typing into the X field changes only x; y and z keep their placed values.
            Assert.Equal(new Vector3Int(300, size.y, size.z), transform.Size.Value);
            Player.Type(Area + "PropertyView/NameItem/InputField", "一号线");
            Assert.Equal("一号线", belt.modelName.Value);

            Player.Press(Area + "PropertyView/ColorProperty/MainColorPickerTrigger/mOpenColorPickBtn");
            var picker = Player.UI.UiRoot.GetComponentInChildren<ColorPickerView>();
            var alpha = picker.transform.Find("A/Slider").GetComponent<UnityEngine.UI.Slider>();
            Assert.Equal(1f, alpha.value);                                             // opened at the model's colour
            alpha.value = 0.5f;
            // The picked alpha is written to the first part colour of the model's appearance,
            // compared to three decimals.
            Assert.Equal(0.5f, Coordinator.Instance.GetComponent<AppearanceComponent>(belt)._PartsColors[0].a, 3);
            Assert.False(picker.gameObject.activeSelf);                                // a picked colour closes it
            Assert.Equal(0.5f, Player.Find<UnityEngine.UI.Image>(Area + "PropertyView/ColorProperty/MainColorPickerTrigger/TargetColorImg").color.a, 3);

            Click(new Vector3(40, 560));                                               // the empty floor: nothing selected
            // Once nothing is selected, the type line keeps its label but shows no type, and every
            // size field is empty.
            Assert.Equal("模型类型: ", Player.Find<TMP_Text>(Area + "PropertyView/TypeItem/Text").text);
            Assert.All(Row("PropertyView", "SizeItem"), Assert.Empty);
        }

        [Fact]
        public void ASelectedShelfShowsItsGridRowsTakesATypedLevelCountAndOffersItsPallets()
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            var shelf = ModelLibraryTests.Place(35, pointer);
            Click(pointer);

            const string View = Area + "PropertyView-StackerShelf/";
            Assert.True(Player.Find<PropertyView>(Area + "PropertyView-StackerShelf").gameObject.activeInHierarchy);
            Assert.False(Player.Find<PropertyView>(Area + "PropertyView").gameObject.activeSelf);
            var grid = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(shelf);
            // The fields map to the grid out of axis order: length reads z, width x and height y;
            // the level and row counts follow.
            Assert.Equal(new[] { grid.gridSize.Value.z, grid.gridSize.Value.x, grid.gridSize.Value.y, grid.levelNumber.Value, grid.rowsNumber.Value },
                new[] { "CargoLenth", "CargoWidth", "CargoHeight", "CargoLayer", "CargoRow" }.Select(row => int.Parse(Player.Find<TMP_InputField>(View + row).text)));
            var size = Coordinator.Instance.GetComponent<TransformComponent>(shelf).Size.Value;
            // The shelf length label shows the transform's z size, not the cell length.
            Assert.Equal(size.z.ToString(), Player.Find<TMP_Text>(View + "mShelfLengthText").text);
            Player.Type(View + "CargoWidth", "130");                                   // its cells' width typed first: two cells and
            Assert.Equal(410, Coordinator.Instance.GetComponent<TransformComponent>(shelf).Size.Value.x);   // the aisle kept 0.2 m wider
            // The 130 typed shows as a beam scale of 1.3, a hundredth of the typed value.
            Assert.Equal(1.3f, shelf.ModelTrans.Find("横杆根节点").GetChild(0).localScale.x, 2);             // its beams a cell wide

            var levels = grid.levelNumber.Value;
            Player.Type(View + "CargoLayer", (levels + 1).ToString());
            // The shelf is rebuilt over several frames, so five frames run before its size is
            // checked.
            EngineHost.Run(5);
            Assert.Equal(levels + 1, grid.levelNumber.Value);
            Assert.True(Coordinator.Instance.GetComponent<TransformComponent>(shelf).Size.Value.y > size.y);   // rebuilt a level higher

            var pillars = shelf.ModelTrans.Find("立柱根节点");                             // its type chosen: double-deep, twice the pillars
            int single = pillars.childCount;
            var type = Player.Find<TMP_Dropdown>(View + "mHJType");
            // Dropdown option 1 is the double-deep type; option 0 is the single-deep type restored
            // by undo below.
            type.value = 1;
            Assert.Equal(("双伸", 2 * single), (grid.shelvesType.Value, pillars.childCount));
            Tests.Ecs.EditingJobTests.Tool("ShangYiBu");                               // undone from the tool bar
            Assert.Equal(("单伸", single, "单伸"), (grid.shelvesType.Value, pillars.childCount, type.options[type.value].text));
            Tests.Ecs.EditingJobTests.Tool("XiaYiBu");                                 // and redone
            Assert.Equal(("双伸", 2 * single, "双伸"), (grid.shelvesType.Value, pillars.childCount, type.options[type.value].text));

            var pallets = Player.Find<Transform>(View + "mChosePalletTypeView").GetComponentsInChildren<PalletCellChild>().Select(p => p.GetComponentInChildren<TMP_Text>().text);
            Assert.NotEmpty(pallets);
            // Each pallet offered must belong to exactly one model button category, and that
            // category must be the one asserted here; Single throws if a name matches none or
            // several.
            Assert.All(pallets, name => Assert.Equal("物料基础类", AnalysisModeEX.modelButtonData.Single(c => c.Value.Any(m => m.modelName == name)).Key));
        }

        [Theory]
        [InlineData("CargoRow")]
        [InlineData("CargoColumn")]
        public void ABrickLanesCountClearedAndConfirmedKeepsItsPathAndItsCount(string field)
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            var lane = ModelLibraryTests.Place(63, pointer);
            var grid = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(lane);
            Tests.Motion.MotionPage.Open();                                            // a path of the lane, made on the path page
            var path = Tests.Motion.MotionPage.Add("P1");
            Tests.Motion.MotionPage.Click(lane);
            // The first pallet type is chosen before saving, so the path is stored with it.
            Player.Find<Transform>(Tests.Motion.MotionPage.Conveyor + "chosePalletTypeView").GetComponentsInChildren<PalletCellChild>()[0].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            Player.Press(Tests.Motion.MotionPage.Conveyor + "editorBtnParent/SaveBtn");
            // Back in editor mode, the click below selects the lane instead of acting on the path
            // page.
            Player.Find<UnityEngine.UI.Toggle>("TitleBar/Modes/EditorTog").isOn = true;
            Click(pointer);

            // The saved path is registered with the motion system before the count is cleared.
            Assert.Contains(path, Coordinator.Instance.GetSystem<MotionSimulationSystem>()._MotionInfos);
            var counts = (grid.rowsNumber.Value, grid.aisleNumber.Value);
            Player.Type(Area + "PropertyView-平库货架/" + field, "");                     // the count cleared, the tip confirmed:
            Tests.Motion.MotionPage.Confirm();                                         // no count to store, so the path stays
            // Both counts are compared together, so clearing either field must change neither.
            Assert.Equal(counts, (grid.rowsNumber.Value, grid.aisleNumber.Value));
            Assert.Contains(path, Coordinator.Instance.GetSystem<MotionSimulationSystem>()._MotionInfos);
        }

        [Fact]
        public void AShelfsAisleWidthTakesATypedValueWhenSelectedAgain()
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            var grid = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(ModelLibraryTests.Place(35, pointer));
            Click(pointer);
            // A selection after a clear must still bind the aisle width field to this shelf.
            Click(new Vector3(40, 560));                                               // nothing selected: the view cleared
            Click(pointer);
            // Adding 20 makes the typed width differ from the current one, so a stored value
            // proves the write.
            var width = grid.aisleWidth.Value + 20;
            Player.Type(Area + "PropertyView-StackerShelf/mXDJJJInput", width.ToString());
            Assert.Equal(width, grid.aisleWidth.Value);
        }

        [Fact]
        public void AStackerCranesRailTogglesShowAndHideItsTopRailAndReadItBackWhenSelectedAgain()
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            // Holds the component's property object itself, so each assert below reads its current
            // value.
            var track = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(ModelLibraryTests.Place(1, pointer))._EnableTopTrack;
            Click(pointer);

            const string View = Area + "PropertyView_Stacker/";
            var show = Player.Find<UnityEngine.UI.Toggle>(View + "ShowRailTog");
            var hide = Player.Find<UnityEngine.UI.Toggle>(View + "HideRailTog");
            hide.isOn = true;
            Assert.False(track.Value);
            Assert.False(show.isOn);                                                   // one of the pair on
            show.isOn = true;
            Assert.True(track.Value);
            hide.isOn = true;
            Click(new Vector3(40, 560));
            Click(pointer);                                                            // selected again: the pair reads the rail hidden
            Assert.Equal((false, true, false), (show.isOn, hide.isOn, track.Value));
        }

        [Fact]
        public void AParentChildCarShelfsAisleCellTakesTypedColumnCounts()
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            var shelf = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(ModelLibraryTests.Place(66, pointer));
            Click(pointer);

            // The first aisle's cell is a clone of its own view type; later aisles use the other
            // cell view.
            const string Cell = Area + "PropertyView-子母车库/mScroller/Container/mFirstParentChildShuttleCellView(Clone)/";
            // The new shelf's first aisle starts with 1 column on the left and 7 on the right.
            Assert.Equal(new[] { "1", "7" }, new[] { "mLeftPaiInputField", "mRightPaiInputField" }.Select(f => Player.Find<TMP_InputField>(Cell + f).text));
            Player.Type(Cell + "mLeftPaiInputField", "2");
            Player.Type(Cell + "mRightPaiInputField", "5");
            // colsGridNumber lists the first cell's left and right counts in that order.
            Assert.Equal(new[] { 2, 5 }, shelf.colsGridNumber);
            Player.Type(Area + "PropertyView-子母车库/CargoAisle", "2");                  // a second aisle: its cell, of the other kind
            Player.Type(Area + "PropertyView-子母车库/mScroller/Container/mParentChildShuttleCellView(Clone)/mRightPaiInputField", "6");
            // The second aisle's cell has only a right count, so it adds one entry to the list.
            Assert.Equal(new[] { 2, 5, 6 }, shelf.colsGridNumber);
        }

        [Fact]
        public void AFourWayShuttleShelfsGoodsRateTakesATypedRateUpToHalf()
        {
            Player.OpenEditor();
            var pointer = new Vector3(400, 300);
            var shelf = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(ModelLibraryTests.Place(34, pointer));
            Click(pointer);

            const string Rate = Area + "PropertyView-四向车库/mGoodCreateInputField";
            Player.Type(Rate, "30");
            Assert.Equal(30, shelf.goodsRetentionRate.Value);
            // The slider follows the typed rate.
            Assert.Equal(30f, Player.Find<UnityEngine.UI.Slider>(Area + "PropertyView-四向车库/mGoodCreateSlider").value);
            Player.Type(Rate, "80");
            // A rate above 50 is stored as 50.
            Assert.Equal(50, shelf.goodsRetentionRate.Value);
        }
    }
}
