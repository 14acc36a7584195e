using System.Linq;
using ECS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Ecs
{
    /// <summary>Job 3: models placed from the library in the editor are selected, moved, turned, resized, coloured,
    /// aligned, copied, frozen, hidden and shown (the tool bar, the right-click menu) and deleted, and each step undone and redone.</summary>
    public class EditingJobTests
    {
        const string Area = "RightWindow/DevInfoView";
        const int AllFiveBits = 0b11111; // Transform, Adsorption, Animator, a deformation component, Appearance

        static AppearanceSystem Appearance => Coordinator.Instance.GetSystem<AppearanceSystem>();
        static DeformationSystem Deformation => Coordinator.Instance.GetSystem<DeformationSystem>();

        /// <summary>A tool of the tool bar switched on (select, move, rotate, scale) or pressed (copy, delete, align, hide, show),
        /// enabled for the selection.</summary>
        internal static void Tool(string name)
        {
            var tool = Player.Find<Toggle>("ToolBar/" + name);
            Assert.True(tool.interactable, name + " is disabled");
            tool.isOn = true;
        }

        [Fact]
        public void CreatingAConveyorFromTheLibraryGivesTheTablesComponentsAndDeletingFreesIt()
        {
            Player.OpenEditor();
            var entity = Place("8", new Vector3(3, 0, 4));

            var trans = Trans(entity);
            Assert.Equal(new Vector3Int(300, 0, 400), trans.Position.Value);
            Assert.Equal(new Vector3(1f, 0.7f, 2f), trans.GetTheModelsSize());
            Assert.Equal(AllFiveBits, entity.Signature);
            Assert.True(Adsorption.IsContainsTheEntity(entity.ID) && Deformation.IsContainsTheEntity(entity.ID)
                && Appearance.IsContainsTheEntity(entity.ID) && Animator.IsContainsTheEntity(entity.ID));
            Assert.Equal(50, Coordinator.Instance.GetComponent<AnimatorComponent>(entity).Speeds[0]);
            Assert.True(Interactions.selectedEntities.ContainsKey(entity.ID));

            Tool("ShanChu");
            Assert.Empty(Interactions.Entities);
            Assert.False(Adsorption.IsContainsTheEntity(entity.ID) || Deformation.IsContainsTheEntity(entity.ID) || Appearance.IsContainsTheEntity(entity.ID));
            Assert.Null(Coordinator.Instance.GetComponent<TransformComponent>(entity));
        }

        [Fact]
        public void EveryModelOfTheLibraryIsPlacedResizedAndDeletedWithTheModelsCodeFindingItsParts()
        {
            Player.OpenEditor();
            var rows = MainInterfaceUI.AnalysisModeEX.modelButtonData.Values.SelectMany(m => m).Where(m => m.ID != 65).ToList();   // the camera: from the camera page
            NothingThrown(() =>
            {
                foreach (var row in rows)
                {
                    // each number field of its view that takes input, typed (+1) as the first edit of a model just placed
                    for (int field = 0, fields = 1; field < fields; field++)
                    {
                        var model = Place(row.ID.ToString(), Vector3.zero);
                        Assert.Equal(row.modelName, model.ModelTrans.name);
                        var inputs = Selected(model, row.modelName);
                        fields = inputs.Length;
                        if (fields > 0)
                        {
                            Player.Type("", (float.Parse(inputs[field].text) + 1).ToString(), inputs[field]);
                            Selected(model, row.modelName + " with " + inputs[field].transform.parent.name + " typed");
                        }
                        Tool("ShanChu");
                        Assert.Empty(Interactions.Entities);
                    }
                }
            }, errors: true);
        }

        /// <summary>A click on the floor beside the model, then one at the middle of what it shows (its meshes), selects it:
        /// the number fields of its property view that take input.</summary>
        static TMPro.TMP_InputField[] Selected(Entity model, string what)
        {
            var shown = model.ModelTrans.GetComponentsInChildren<Renderer>().Select(r => r.bounds).ToList();
            var bounds = shown.Aggregate((a, b) => { a.Encapsulate(b.min); a.Encapsulate(b.max); return a; });
            Click(new Vector3(bounds.min.x - 3, 0, bounds.min.z - 3));
            Assert.Empty(Interactions.selectedEntities);
            Click(bounds.center);
            Assert.True(Interactions.selectedEntities.ContainsKey(model.ID), what + " was not selected by a click at " + bounds.center);
            return Player.Find<DevInfoView>(Area).GetComponentsInChildren<PropertyView>().Single().GetComponentsInChildren<TMPro.TMP_InputField>()
                .Where(f => f.interactable && float.TryParse(f.text, out _)).ToArray();
        }

        [Fact]
        public void ClickCtrlClickSelectAllAndBoxSelectChangeTheSelectionItsLayerAndThePropertyEvents()
        {
            Player.OpenEditor();
            var a = Place("8", new Vector3(0, 0, 0));
            var b = Place("8", new Vector3(4, 0, 0));
            var c = Place("8", new Vector3(-4, 0, 8));
            var opened = new System.Collections.Generic.List<object>();
            int closed = 0;
            EventManager.Instance.Register(EventManager.EventEnum.OpenThePropertyUI, o => opened.Add(o));
            EventManager.Instance.Register(EventManager.EventEnum.CloseThePropertyUI, o => closed++);
            int outline = LayerMask.NameToLayer("Outline"), model = LayerMask.NameToLayer("Model");
            Tool("XuanZe");

            Click(Vector3.zero);
            Assert.Equal(new[] { a.ID }, Interactions.selectedEntities.Keys);
            Assert.Equal(outline, a.ModelTrans.gameObject.layer);
            Assert.Same(a, opened.Last());

            Input.SetKey(KeyCode.LeftControl, true);
            closed = 0;
            Click(new Vector3(4, 0, 0));
            Assert.Equal(new[] { a.ID, b.ID }, Interactions.selectedEntities.Keys.OrderBy(id => id));
            Assert.Equal(1, closed);
            Click(Vector3.zero);
            Assert.Equal(new[] { b.ID }, Interactions.selectedEntities.Keys);
            Assert.Equal(model, a.ModelTrans.gameObject.layer);
            Assert.Same(b, opened.Last());                        // the one left shows its properties

            Key(KeyCode.A);                                       // Ctrl+A, the shipped 文件_全选 hotkey
            Input.SetKey(KeyCode.LeftControl, false);
            Assert.Equal(3, Interactions.selectedEntities.Count);
            Assert.Equal(2, closed);                              // three selected: the view closes
            Assert.All(new[] { a, b, c }, e => Assert.Equal(outline, e.ModelTrans.gameObject.layer));

            Click(new Vector3(-2, 0, 3));                         // empty floor: nothing selected
            Assert.Empty(Interactions.selectedEntities);
            Mouse(new Vector3(-2, 0, 3), true);                   // a box from there to past a and b
            Mouse(new Vector3(0, 0, -1), true);
            Mouse(new Vector3(6, 0, -3), true);
            Mouse(new Vector3(6, 0, -3), false);
            Assert.Equal(new[] { a.ID, b.ID }, Interactions.selectedEntities.Keys.OrderBy(id => id));
            Assert.Equal(model, c.ModelTrans.gameObject.layer);
        }

        [Fact]
        public void DraggingOnTheMoveAxisSnapsAConveyorOntoTheNextAndTheRotateKeyTurnsOne()
        {
            Player.OpenEditor();
            var b = Place("8", new Vector3(0, 0, 4.5f));                 // its input at z = 3.5
            var a = Place("8", Vector3.zero);
            Tool("PingYi");
            Click(Vector3.zero);
            Assert.Equal(new[] { a.ID }, Interactions.selectedEntities.Keys);

            // grab the move axis beside the model and pull it 2.4 m along +z: the output (z 3.4) comes
            // within the snap reach of b's input and lands on it
            var grab = new Vector3(0, 0, 1.2f);
            Mouse(grab, false);
            Mouse(grab, false);
            Mouse(grab, true);
            for (float z = 1.3f; z <= 3.6f; z += 0.1f) Mouse(new Vector3(0, 0, z), true);
            Mouse(new Vector3(0, 0, 3.6f), false);

            Assert.Equal(new Vector3Int(0, 0, 250), Trans(a).Position.Value);
            Assert.Equal(b.ID, Links(a)[1]);
            Assert.Equal(a.ID, Links(b)[0]);

            var c = Place("8", new Vector3(8, 0, 0));                    // selected as placed: the rotate key turns it a quarter
            Key(KeyCode.R);
            Assert.Equal(new Vector3Int(0, 90, 0), Trans(c).EulerAngles.Value);
            Assert.Equal(new Vector3Int(800, 0, 0), Trans(c).Position.Value);
        }

        [Fact]
        public void TheRotateToolsRingTurnsAModelInNotchesOfTenDegrees()
        {
            Player.OpenEditor();
            var c = Place("8", new Vector3(10, 0, 0));                   // selected as placed
            Tool("XuanZhuan");
            Mouse(new Vector3(12, 0, 0), false);                          // the ring 2 m out, from +x round towards -z
            Mouse(new Vector3(12, 0, 0), false);
            Mouse(new Vector3(12, 0, 0), true);
            for (int deg = 12; deg <= 120; deg += 12)                    // the drag begins at 12°; each 12° step turns it one 10° notch
                Mouse(new Vector3(10, 0, 0) + Quaternion.Euler(0, deg, 0) * Vector3.right * 2, true);
            Mouse(new Vector3(10, 0, 0) + Quaternion.Euler(0, 120, 0) * Vector3.right * 2, false);
            Assert.Equal(new Vector3Int(0, 90, 0), Trans(c).EulerAngles.Value);
            Assert.Equal(new Vector3Int(1000, 0, 0), Trans(c).Position.Value);
        }

        [Fact]
        public void TheScaleToolsHandleStretchesAnImportedModelAlongItsAxis()
        {
            Player.OpenEditor();
            Tests.Files.CustomModelTests.Import("box.fbx", "箱子");             // the file menu's import: the file chosen, then its pop-up
            var box = Place("1000", Vector3.zero);                      // imported in millimetres, half a metre over the floor
            Tool("BianJi");                                              // shown for one imported model only
            EngineHost.Step();                                           // the handles follow the model

            // the x handle stands 1 gizmo unit (3.51 m at this camera) out; pulled 1 m further in 0.25 m steps: the first begins
            // the drag, each next scales x by 2^(t / (1 + n·t)), t = 0.002 × 12 px pulled × 48 px a metre of the axis = 1.15
            var grab = GameGizmos.Instance.TransformGizmos.transform.GetChild(2).GetChild(0).position;
            Mouse(grab, false);
            Mouse(grab, false);
            Mouse(grab, true);
            for (float x = 0.25f; x <= 1f; x += 0.25f) Mouse(grab + new Vector3(x, 0, 0), true);
            Mouse(grab + Vector3.right, false);

            var scale = Trans(box).Scale.Value;
            Assert.Equal((1f, 1f), (scale.y, scale.z));
            Assert.Equal(2.2067f, scale.x, 3);
            Assert.Equal(new Vector3(scale.x, 1, 1) * 0.001f, box.ModelTrans.localScale);
        }

        [Fact]
        public void ResizingThroughTheDeformationHandlersScalesStretchesAndRebuildsTheModels()
        {
            Player.OpenEditor();
            var pillar = Place("3", new Vector3(-4, 0, -4));                // selected as placed
            Player.Type(Area + "/PropertyView/SizeItem/YItem/InputField (TMP)", "200");
            Assert.Equal(new Vector3(1, 2, 1), pillar.ModelTrans.localScale);

            var line = Place("8", new Vector3(5, 0, 0));
            Player.Type(Area + "/PropertyView/SizeItem/ZItem/InputField (TMP)", "300");   // 2 m → 3 m long
            var ports = line.ModelTrans.Find("接口");
            Assert.Equal(new Vector3(0, 0, -1.5f), ports.GetChild(0).localPosition);
            Assert.Equal(new Vector3(0, 0, 1.5f), ports.GetChild(1).localPosition);
            Assert.Equal(18, line.ModelTrans.Find("滚筒").childCount); // one roller every 0.16 m
            Player.Type(Area + "/PropertyView/SizeItem/ZItem/InputField (TMP)", "10");    // shorter than a roller's pitch
            Player.Type(Area + "/PropertyView/SizeItem/ZItem/InputField (TMP)", "300");   // and long again: its rollers copied from the one kept
            Assert.Equal(18, line.ModelTrans.Find("滚筒").childCount);
            Assert.Equal(2f, line.ModelTrans.Find("左上竖梁").localScale.z, 3);

            // the stacker shelf (row 35): the parts its handler copies, and the stacker it adds per aisle
            var rack = Place("35", new Vector3(-3, 0, 5));
            Player.Type(Area + "/PropertyView-StackerShelf/CargoLayer", "5");
            Player.Type(Area + "/PropertyView-StackerShelf/CargoRow", "4");
            var stackers = rack.ModelTrans.Find("提升机根节点");
            Assert.Equal(new Vector3Int(380, 1025, 1040), Trans(rack).Size.Value);    // 5 levels of 1.9 m on 0.75 m legs, 4 rows of 2.6 m
            Assert.Equal(20, rack.ModelTrans.Find("立柱根节点").childCount);            // (rows + 1) × 4 pillars for the one aisle
            Assert.Equal(1, stackers.childCount);
            // the stacker's track runs the shelf's length plus its run-outs (10.73 m), from the 27 m of its model
            Assert.Equal(1 + (10.4f + 10.73f - 27f) / 26.67f, stackers.GetChild(0).Find("地轨").localScale.z, 3);
        }

        [Fact]
        public void TheMainColourAndAModelsColourGoIntoTheSceneFileAndComeBack()
        {
            Player.OpenEditor();
            Place("8", new Vector3(0, 0, 0));
            Place("8", new Vector3(3, 0, 0));
            var main = Pick("TitleBar/ColorPicker/", 200);                        // the main colour, a blue
            Click(Vector3.zero);
            var own = Pick(Area + "/PropertyView/ColorProperty/MainColorPickerTrigger/", 0);   // the first's own, a red of that shade

            Player.Press("TitleBar/SaveBtn");                                      // saved under the scene's name, then changed
            Player.Press("confirmBtn", Player.UI.UiRoot.GetComponentInChildren<SaveSceneWindow>());
            Pick("TitleBar/ColorPicker/", 100);
            Player.Find<Toggle>("TitleBar/LeftBtnGroup/FileTog").isOn = true;     // the file menu opens it, the change not saved
            Player.Press("TitleBar/LeftBtnGroup/FileMenu/OpenBtn");
            Crosstales.FB.FileBrowser.Answer = GlobalData._ProjectPath + "仓库A/" + Player.Find<TMPro.TMP_Text>("TitleBar/SceneName").text + ".zh";
            MsgBoxWindow.Instance.Get<Button>("cancelBtn").onClick.Invoke();

            Assert.Equal(main, Appearance.GetTheGlobalColorOfSystem().Value);
            Assert.Equal(new[] { own, main }, Interactions.Entities.Values.OrderBy(t => t.Position.Value.x).Select(t => PartColour(t.Owner)));
        }

        /// <summary>The colour picker opened from the trigger, its hue typed in degrees: the colour picked.</summary>
        static Color Pick(string trigger, int hue)
        {
            Player.Press(trigger + "mOpenColorPickBtn");
            Player.Type("H/InputField", hue.ToString(), Player.UI.UiRoot.GetComponentInChildren<ColorPickerView>());
            var picked = Player.Find<Image>(trigger + "TargetColorImg").color;
            Color.RGBToHSV(picked, out var h, out _, out _);
            Assert.Equal(hue / 360f, h, 2);
            return picked;
        }

        static Color PartColour(Entity e) => Coordinator.Instance.GetComponent<AppearanceComponent>(e)._PartsMats[0].GetColor("_AlbedoColor");

        [Fact]
        public void TheToolBarAlignsHidesAndShowsTheSelectionAndCopiesFreezesAndDeletesWithItsConfirm()
        {
            Player.OpenEditor();
            var a = Place("8", new Vector3(5, 0, 0));
            var b = Place("8", new Vector3(2, 0, 3));
            var c = Place("8", new Vector3(8, 0, 6));
            Trans(b).SetTheModelsPos(new Vector3(2, 1, 3));               // as the position field of the property area sets it
            Trans(c).SetTheModelsPos(new Vector3(8, 3, 6));
            var all = new[] { a, b, c };
            Assert.False(Player.Find<Toggle>("ToolBar/ZuoDuiQi").interactable);     // one model selected: aligning needs two
            SelectAll();

            Tool("YouDuiQi");
            Assert.All(all, e => Assert.Equal(800, Trans(e).Position.Value.x));
            Trans(b).SetTheModelsPos(new Vector3(3, 1, 3));
            Tool("ZuoDuiQi");
            Assert.All(all, e => Assert.Equal(300, Trans(e).Position.Value.x));
            Tool("ZhongXinDuiQi");                                          // heights: the middle of -0.35 … 3.35
            Assert.All(all, e => Assert.Equal(new Vector3Int(300, 150, Trans(e).Position.Value.z), Trans(e).Position.Value));

            Tool("FuZhi");
            Assert.Equal(6, Interactions.Entities.Count);
            Assert.Equal(3, Interactions.selectedEntities.Count);
            Assert.All(Interactions.selectedEntities.Values, t => Assert.Contains(all, e => Trans(e).Position.Value + new Vector3Int(100, 0, 100) == t.Position.Value));
            var copies = Interactions.selectedEntities.Values.Select(t => t.Owner).ToArray();

            Select(a);                                                     // the right-click menu locks the others, then unlocks all
            MenuItem("锁定其余");
            Assert.Equal(new[] { a }, Interactions.Entities.Values.Where(t => t.CanInteractions).Select(t => t.Owner));
            MenuItem("解锁");
            Select(b);
            Tool("YinCangXuanZhong");
            Assert.False(b.ModelTrans.gameObject.activeSelf);
            Select(c);
            Tool("YinCangQiTa");
            Assert.Equal(new[] { c }, Interactions.Entities.Values.Where(t => t.Owner.ModelTrans.gameObject.activeSelf).Select(t => t.Owner));
            Tool("JiHuoSuoYou");
            Assert.All(Interactions.Entities.Values, t => Assert.True(t.Owner.ModelTrans.gameObject.activeSelf && t.CanInteractions));
            MenuItem("锁定其余");                                          // c still selected
            Assert.Equal(new[] { c }, Interactions.Entities.Values.Where(t => t.CanInteractions).Select(t => t.Owner));
            MenuItem("解锁");

            // a model on a path asks first; the confirm takes it off the path and deletes it
            MakePath("P1", MotionSimulationSystem.E_PathType.输送线, copies[0]);
            Assert.True(Paths.Call_WhetherTheEntityIsInTheMotionPath(copies[0].ID));
            Player.Find<Toggle>("TitleBar/Modes/EditorTog").isOn = true;          // back to the title bar's edit mode
            Select(copies[0]);
            Tool("ShanChu");
            Assert.Equal(6, Interactions.Entities.Count);
            MsgBoxWindow.Instance.Get<Button>("confirmBtn").onClick.Invoke();
            Assert.Equal(5, Interactions.Entities.Count);
            Assert.DoesNotContain(copies[0].ID, Interactions.Entities.Keys);
            Assert.False(Paths.Call_WhetherTheEntityIsInTheMotionPath(copies[0].ID));
        }

        [Fact]
        public void TheToolBarsUndoAndRedoReplayAlignCopyDeleteFreezeAndHide()
        {
            Player.OpenEditor();
            var a = Place("8", new Vector3(5, 0, 0));
            var b = Place("8", new Vector3(2, 0, 3));
            SelectAll();
            Tool("ZuoDuiQi");
            Tool("FuZhi");
            Tool("ShanChu");                                             // the two copies, selected after copying
            Assert.Equal(2, Interactions.Entities.Count);

            Tool("ShangYiBu");                                           // the delete: the copies are back
            Assert.Equal(4, Interactions.Entities.Count);
            Tool("ShangYiBu");                                           // the copy
            Assert.Equal(2, Interactions.Entities.Count);
            Tool("ShangYiBu");                                           // the align
            Assert.Equal(500, Trans(a).Position.Value.x);
            Assert.Equal(200, Trans(b).Position.Value.x);

            Tool("XiaYiBu");                                             // align again
            Assert.Equal(200, Trans(a).Position.Value.x);
            Tool("XiaYiBu");                                             // copy again
            Assert.Equal(4, Interactions.Entities.Count);
            Tool("XiaYiBu");                                             // delete again
            Assert.Equal(2, Interactions.Entities.Count);

            Select(a);
            MenuItem("锁定");
            Tool("ShangYiBu");
            Assert.True(Trans(a).CanInteractions);
            Tool("XiaYiBu");
            Assert.False(Trans(a).CanInteractions);

            Select(b);
            Tool("YinCangQiTa");
            Tool("ShangYiBu");                                           // all shown and unlocked
            Assert.True(a.ModelTrans.gameObject.activeSelf && Trans(a).CanInteractions);
            Tool("XiaYiBu");                                             // the others hidden again, b still selected
            Assert.False(a.ModelTrans.gameObject.activeSelf || Trans(a).CanInteractions);
            Tool("YinCangXuanZhong");
            Tool("ShangYiBu");                                           // b shown, unlocked and selected again
            Assert.True(b.ModelTrans.gameObject.activeSelf && Trans(b).CanInteractions);
            Tool("XiaYiBu");                                             // hidden again
            Assert.False(b.ModelTrans.gameObject.activeSelf || Trans(b).CanInteractions);
        }

        [Fact]
        public void AStepUndoneFromAHistoryOfOneIsRedoneFromTheToolBar()
        {
            Player.OpenEditor();
            Place("8", new Vector3(5, 0, 0));                              // the history's only step
            Tool("ShangYiBu");
            Assert.Empty(Interactions.Entities);
            Tool("XiaYiBu");
            Assert.Single(Interactions.Entities);
            Tool("ShangYiBu");
            Assert.Empty(Interactions.Entities);
        }

        /// <summary>Ctrl+A, the shipped 文件_全选 hotkey.</summary>
        static void SelectAll()
        {
            Input.SetKey(KeyCode.LeftControl, true);
            Key(KeyCode.A);
            Input.SetKey(KeyCode.LeftControl, false);
        }

        /// <summary>The model alone selected: the empty floor clicked (nothing selected, the gizmo gone), then the middle of its top.</summary>
        static void Select(Entity e)
        {
            Click(Away);
            Click(e.ModelTrans.position + Vector3.up * 0.7f);
            Assert.Equal(new[] { e.ID }, Interactions.selectedEntities.Keys);
        }

        static readonly Vector3 Away = new Vector3(-2, 0, 3);          // empty floor in view

        /// <summary>The right-click menu opened over the empty floor, one of its items pressed.</summary>
        static void MenuItem(string text)
        {
            Input.mousePosition = Screen(Away);
            Input.SetMouseButton(1, true);
            EngineHost.Step();
            Input.SetMouseButton(1, false);
            EngineHost.Step();
            Player.Find<MainInterfaceUI.UI_RightClickPopUpWindow>("RightClickMenu").toggleGroup.GetComponentsInChildren<Button>()
                .Single(item => item.GetComponentInChildren<TMPro.TMP_Text>().text == text).onClick.Invoke();
        }
    }
}
