using System.IO;
using System.Linq;
using ECS;
using UnityEngine;
using Xunit;
using static Tests.Ecs.EcsScene;

namespace Tests.Ecs
{
    public class EditingJobTests
    {
        const int AllFiveBits = 0b11111; // Transform, Adsorption, Animator, a deformation component, Appearance

        [Fact]
        public void CreatingAConveyorFromTheCatalogueGivesTheTablesComponentsAndDeletingFreesIt()
        {
            EcsScene.Start();
            Conveyor();
            Input.mousePosition = Screen(new Vector3(3, 0, 4));
            Assert.True(States.Call_EnterTheTargetState(StatesManager.E_StateType.State_CreateModel, "8", "直线输送线"));
            var entity = Interactions.Entities.Values.Single().Owner;
            Mouse(new Vector3(3, 0, 4), true);
            Mouse(new Vector3(3, 0, 4), false);
            States.Call_ExitTheTargetState(StatesManager.E_StateType.State_CreateModel);

            var trans = Trans(entity);
            Assert.Equal(new Vector3Int(300, 0, 400), trans.Position.Value);
            Assert.Equal(new Vector3(1f, 0.7f, 2f), trans.GetTheModelsSize());
            Assert.Equal(AllFiveBits, entity.Signature);
            Assert.True(Adsorption.IsContainsTheEntity(entity.ID) && Deformation.IsContainsTheEntity(entity.ID)
                && Appearance.IsContainsTheEntity(entity.ID) && Coordinator.Instance.GetSystem<AnimatorSystem>().IsContainsTheEntity(entity.ID));
            Assert.Equal(50, Coordinator.Instance.GetComponent<AnimatorComponent>(entity).Speeds[0]);
            Assert.True(Interactions.selectedEntities.ContainsKey(entity.ID));

            Assert.True(States.Call_EnterTheTargetState(StatesManager.E_StateType.State_Delete));
            Assert.Empty(Interactions.Entities);
            Assert.False(Adsorption.IsContainsTheEntity(entity.ID) || Deformation.IsContainsTheEntity(entity.ID) || Appearance.IsContainsTheEntity(entity.ID));
            Assert.Null(Coordinator.Instance.GetComponent<TransformComponent>(entity));
        }
            [Fact]
        public void ClickCtrlClickSelectAllAndBoxSelectChangeTheSelectionItsLayerAndThePropertyEvents()
        {
            EcsScene.Start();
            Conveyor();
            var a = Place("8", "直线输送线", new Vector3(0, 0, 0));
            var b = Place("8", "直线输送线", new Vector3(4, 0, 0));
            var c = Place("8", "直线输送线", new Vector3(-4, 0, 8));
            var opened = new System.Collections.Generic.List<object>();
            int closed = 0;
            EventManager.Instance.Register(EventManager.EventEnum.OpenThePropertyUI, o => opened.Add(o));
            EventManager.Instance.Register(EventManager.EventEnum.CloseThePropertyUI, o => closed++);
            int outline = LayerMask.NameToLayer("Outline"), model = LayerMask.NameToLayer("Model");
            States.Call_EnterTheTargetState(StatesManager.E_StateType.State_ClickSelected);

            Click(Vector3.zero);
            Assert.Equal(new[] { a.ID }, Interactions.selectedEntities.Keys);
            Assert.Equal(outline, a.ModelTrans.gameObject.layer);
            Assert.Same(a, opened.Single());

            Input.SetKey(KeyCode.LeftControl, true);
            Click(new Vector3(4, 0, 0));
            Assert.Equal(new[] { a.ID, b.ID }, Interactions.selectedEntities.Keys.OrderBy(id => id));
            Assert.Equal(1, closed);
            Click(Vector3.zero);
            Assert.Equal(new[] { b.ID }, Interactions.selectedEntities.Keys);
            Assert.Equal(model, a.ModelTrans.gameObject.layer);

            Input.SetKey(KeyCode.A, true);                        // Ctrl+A, the shipped 文件_全选 hotkey
            EngineHost.Step();
            Input.SetKey(KeyCode.A, false);
            Input.SetKey(KeyCode.LeftControl, false);
            Assert.Equal(3, Interactions.selectedEntities.Count);
            Assert.All(new[] { a, b, c }, e => Assert.Equal(outline, e.ModelTrans.gameObject.layer));

            States.Call_ExitTheTargetState(StatesManager.E_StateType.State_ClickSelected);
            States.Call_EnterTheTargetState(StatesManager.E_StateType.State_BoxSelected);
            Mouse(new Vector3(-2, 0, 3), false);                 // empty floor
            Mouse(new Vector3(-2, 0, 3), false);
            Mouse(new Vector3(-2, 0, 3), true);
            Mouse(new Vector3(0, 0, -1), true);
            Mouse(new Vector3(6, 0, -3), true);
            Mouse(new Vector3(6, 0, -3), false);
            Assert.Equal(new[] { a.ID, b.ID }, Interactions.selectedEntities.Keys.OrderBy(id => id));
            Assert.Equal(model, c.ModelTrans.gameObject.layer);
        }

        [Fact]
        public void DraggingOnTheMoveAxisSnapsAConveyorOntoTheNextAndTheRingTurnsOne()
        {
            EcsScene.Start();
            Conveyor();
            var a = Place("8", "直线输送线", new Vector3(0, 0, 0));
            var b = Place("8", "直线输送线", new Vector3(0, 0, 4.5f));   // its input at z = 3.5
            States.Call_EnterTheTargetState(StatesManager.E_StateType.State_DragMove);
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
            Assert.Equal(b.ID, Adsorption.entitys[a.ID]._InterfaceLinkedID[1]);
            Assert.Equal(a.ID, Adsorption.entitys[b.ID]._InterfaceLinkedID[0]);

            // the ring turns a model about its centre in notches of 10°, from +x round towards -z
            var c = Place("8", "直线输送线", new Vector3(10, 0, 0));
            States.Call_ExitTheTargetState(StatesManager.E_StateType.State_DragMove);
            States.Call_EnterTheTargetState(StatesManager.E_StateType.State_DragRotate);
            Click(new Vector3(10, 0, 0));
            Mouse(new Vector3(12, 0, 0), false);
            Mouse(new Vector3(12, 0, 0), false);
            Mouse(new Vector3(12, 0, 0), true);
            for (int deg = 12; deg <= 120; deg += 12)                    // the drag begins at 12°; each 12° step turns it one 10° notch
                Mouse(new Vector3(10, 0, 0) + Quaternion.Euler(0, deg, 0) * Vector3.right * 2, true);
            Mouse(new Vector3(10, 0, 0) + Quaternion.Euler(0, 120, 0) * Vector3.right * 2, false);
            Assert.Equal(new Vector3Int(0, 90, 0), Trans(c).EulerAngles.Value);
            Assert.Equal(new Vector3Int(1000, 0, 0), Trans(c).Position.Value);
        }

        [Fact]
        public void ResizingThroughTheDeformationHandlersScalesStretchesAndRebuildsTheModels()
        {
            EcsScene.Start();
            Model("立柱", new (Vector3, Vector3)[0]);
            var pillar = Place("3", "立柱", Vector3.zero);
            Interactions.OnEvent_MouseClick(Trans(pillar));           // as a click does: the handler is bound to it
            Trans(pillar).Size.Value = new Vector3Int(100, 200, 100);  // as the size field of the property view sets it
            Assert.Equal(new Vector3(1, 2, 1), pillar.ModelTrans.localScale);
            Assert.Equal(100, Trans(pillar).Position.Value.y);

            var conveyor = Conveyor();
            conveyor.transform.Find("接口").gameObject.AddComponent<BoxCollider>();
            var rollers = new GameObject("滚筒").transform;
            rollers.SetParent(conveyor.transform, false);
            new GameObject("滚筒1").AddComponent<MeshRenderer>().transform.SetParent(rollers, false);
            new GameObject("左上竖梁").transform.SetParent(conveyor.transform, false);
            var line = Place("8", "直线输送线", new Vector3(5, 0, 0));
            Interactions.OnEvent_MouseClick(Trans(line));
            Trans(line).Size.Value = new Vector3Int(100, 70, 300);    // 2 m → 3 m long
            var ports = line.ModelTrans.Find("接口");
            Assert.Equal(new Vector3(0, 0, -1.5f), ports.GetChild(0).localPosition);
            Assert.Equal(new Vector3(0, 0, 1.5f), ports.GetChild(1).localPosition);
            Assert.Equal(18, line.ModelTrans.Find("滚筒").childCount); // one roller every 0.16 m
            Assert.Equal(2f, line.ModelTrans.Find("左上竖梁").localScale.z, 3);

            // the stacker shelf (row 35): the templates its handler copies, and the stacker it adds per aisle
            var shelf = Model("堆垛机货架", new[] { (new Vector3(0, 0, -6), Vector3.back) },
                "立柱根节点/立柱", "顶部竖向固定杆/杆", "顶部横向固定杆/杆", "横杆根节点/横杆", "竖杆根节点/竖杆", "存货点", "提升机根节点");
            foreach (var template in new[] { "立柱根节点/立柱", "顶部竖向固定杆/杆", "顶部横向固定杆/杆", "横杆根节点/横杆", "竖杆根节点/竖杆" })
                shelf.transform.Find(template).gameObject.AddComponent<MeshRenderer>();
            shelf.transform.Find("存货点").gameObject.AddComponent<BoxCollider>();
            Model("堆垛机", new (Vector3, Vector3)[0], "地轨", "天轨", "地轨端头-A", "地轨端头-B", "底座-前", "底座-中", "底座-后",
                "顶座-前", "顶座-中", "顶座-后", "立柱-1", "立柱-2", "动力部分", "载货台/前护栏", "载货台/上护栏", "载货台/后护栏",
                "载货台/底板", "载货台/前外货叉", "载货台/后外货叉", "载货台/前中货叉", "载货台/后中货叉", "载货台/前内货叉", "载货台/后内货叉");
            var rack = Place("35", "堆垛机货架", new Vector3(-10, 0, 0));
            Interactions.OnEvent_MouseClick(Trans(rack));
            var levels = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(rack);
            levels.levelNumber.Value = 5;                              // as the shelf's property view sets it
            levels.rowsNumber.Value = 4;
            var stackers = rack.ModelTrans.Find("提升机根节点");
            Assert.Equal(new Vector3Int(500, 1025, 1040), Trans(rack).Size.Value);    // 5 levels of 1.9 m on 0.75 m legs, 4 rows of 2.6 m
            Assert.Equal(20, rack.ModelTrans.Find("立柱根节点").childCount);            // (rows + 1) × 4 pillars for the one aisle
            Assert.Equal(1, stackers.childCount);
            // the stacker's track runs the shelf's length plus its run-outs (10.73 m), from the 27 m of its model
            Assert.Equal(1 + (10.4f + 10.73f - 27f) / 26.67f, stackers.GetChild(0).Find("地轨").localScale.z, 3);
        }

        [Fact]
        public void TheMainColourAndAModelsColourGoIntoTheSceneFileAndComeBack()
        {
            EcsScene.Start();
            Conveyor();
            var e = Place("8", "直线输送线", new Vector3(0, 0, 0));
            var f = Place("8", "直线输送线", new Vector3(3, 0, 0));
            Color blue = new Color(0.1f, 0.3f, 0.9f, 1), red = new Color(0.9f, 0.1f, 0.1f, 1);
            Appearance.SetTheMainColorOfAllEntity(blue);               // the main colour field of the editor panel
            Interactions.OnEvent_MouseClick(Trans(e));
            Appearance.SetTheColorOfEntity(e, red, 0);                 // the colour row of the property view
            Assert.Equal(red, PartColour(e));
            Assert.Equal(blue, PartColour(f));

            var folder = Path.Combine(Path.GetTempPath(), "ecs-scene-" + Path.GetRandomFileName());
            Assert.True(BinaryFileManager.Instance.SaveSceneDataToBin(folder, "colours.zh"));
            BinaryFileManager.Instance.ClearTheSceneDatas();
            Assert.NotEqual(blue, Appearance.GetTheGlobalColorOfSystem().Value);
            Assert.True(BinaryFileManager.Instance.ReadTheScenesDataByBin(Path.Combine(folder, "colours.zh")));

            Assert.Equal(blue, Appearance.GetTheGlobalColorOfSystem().Value);
            var loaded = Interactions.Entities.Values.OrderBy(t => t.Position.Value.x).Select(t => t.Owner).ToArray();
            Assert.Equal(2, loaded.Length);
            Assert.Equal(red, PartColour(loaded[0]));
            Assert.Equal(blue, PartColour(loaded[1]));
        }

        static Color PartColour(Entity e) => Coordinator.Instance.GetComponent<AppearanceComponent>(e)._PartsMats[0].GetColor("_AlbedoColor");

        [Fact]
        public void AlignCopyFreezeHideShowAndDeleteWithItsConfirmWorkOnTheSelection()
        {
            EcsScene.Start();
            Conveyor();
            var a = Place("8", "直线输送线", new Vector3(5, 0, 0));
            var b = Place("8", "直线输送线", new Vector3(2, 1, 3));
            var c = Place("8", "直线输送线", new Vector3(8, 3, 6));
            var all = new[] { a, b, c };
            Interactions.SelectAllEntity();

            Apply(StatesManager.E_StateType.State_RightAlign);
            Assert.All(all, e => Assert.Equal(800, Trans(e).Position.Value.x));
            Trans(b).SetTheModelsPos(new Vector3(3, 1, 3));
            Apply(StatesManager.E_StateType.State_LeftAlign);
            Assert.All(all, e => Assert.Equal(300, Trans(e).Position.Value.x));
            Apply(StatesManager.E_StateType.State_CenterAlign);         // heights: the middle of -0.35 … 3.35
            Assert.All(all, e => Assert.Equal(new Vector3Int(300, 150, Trans(e).Position.Value.z), Trans(e).Position.Value));

            Apply(StatesManager.E_StateType.State_Copy);
            Assert.Equal(6, Interactions.Entities.Count);
            Assert.Equal(3, Interactions.selectedEntities.Count);
            Assert.All(Interactions.selectedEntities.Values, t => Assert.Contains(all, e => Trans(e).Position.Value + new Vector3Int(100, 0, 100) == t.Position.Value));
            var copies = Interactions.selectedEntities.Values.Select(t => t.Owner).ToArray();

            Interactions.ReplaceAllEntityFromSelected(a);
            Apply(StatesManager.E_StateType.State_Freeze);
            Assert.False(Trans(a).CanInteractions);
            Assert.Empty(Interactions.selectedEntities);
            Apply(StatesManager.E_StateType.State_Unfreeze);
            Assert.True(Trans(a).CanInteractions);

            Interactions.ReplaceAllEntityFromSelected(b);
            Apply(StatesManager.E_StateType.State_HideEntitys);
            Assert.False(b.ModelTrans.gameObject.activeSelf);
            Interactions.ReplaceAllEntityFromSelected(c);
            Apply(StatesManager.E_StateType.State_HideOtherEntitys);
            Assert.Equal(new[] { c }, Interactions.Entities.Values.Where(t => t.Owner.ModelTrans.gameObject.activeSelf).Select(t => t.Owner));
            Apply(StatesManager.E_StateType.State_ActivateAllEntitys);
            Assert.All(Interactions.Entities.Values, t => Assert.True(t.Owner.ModelTrans.gameObject.activeSelf && t.CanInteractions));

            // a model on a path asks first; the confirm takes it off the path and deletes it
            var marker = EngineHost.Prefab("Model/路径点标注");                 // the numbered path-point marker
            new GameObject("Number").AddComponent<TMPro.TextMeshPro>().transform.SetParent(marker.transform, false);
            var paths = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
            paths.CreateTheNewMotion(MotionSimulationSystem.E_PathType.输送线, "P1");
            paths.EditorTheMotionPath("P1");
            paths.Call_ClickTheEntity(Trans(copies[0]));
            paths.ExitTheEditorStateOfMotionPath(true);
            Assert.True(paths.Call_WhetherTheEntityIsInTheMotionPath(copies[0].ID));
            Interactions.ReplaceAllEntityFromSelected(copies[0]);
            Apply(StatesManager.E_StateType.State_Delete);
            Assert.Equal(6, Interactions.Entities.Count);
            var confirm = MsgBoxWindow.Instance.Get<UnityEngine.UI.Button>("confirmBtn");
            confirm.onClick.Invoke();
            Assert.Equal(5, Interactions.Entities.Count);
            Assert.DoesNotContain(copies[0].ID, Interactions.Entities.Keys);
            Assert.False(paths.Call_WhetherTheEntityIsInTheMotionPath(copies[0].ID));
        }

        [Fact]
        public void UndoAndRedoReplayAlignCopyAndDeleteFromTheStepFiles()
        {
            EcsScene.Start();
            Conveyor();
            var a = Place("8", "直线输送线", new Vector3(5, 0, 0));
            var b = Place("8", "直线输送线", new Vector3(2, 0, 3));
            Interactions.SelectAllEntity();
            Apply(StatesManager.E_StateType.State_LeftAlign);
            Apply(StatesManager.E_StateType.State_Copy);
            Apply(StatesManager.E_StateType.State_Delete);             // the two copies, selected after copying
            Assert.Equal(2, Interactions.Entities.Count);
            var history = OperationHistoryMgr.Instance;

            Assert.True(history.DoLastStepOperation());                 // the delete: the copies are back
            Assert.Equal(4, Interactions.Entities.Count);
            Assert.True(history.DoLastStepOperation());                 // the copy
            Assert.Equal(2, Interactions.Entities.Count);
            history.DoLastStepOperation();                              // the align
            Assert.Equal(500, Trans(a).Position.Value.x);
            Assert.Equal(200, Trans(b).Position.Value.x);

            Assert.True(history.DoNextStepOperation());                 // align again
            Assert.Equal(200, Trans(a).Position.Value.x);
            Assert.True(history.DoNextStepOperation());                 // copy again
            Assert.Equal(4, Interactions.Entities.Count);
            history.DoNextStepOperation();                              // delete again
            Assert.Equal(2, Interactions.Entities.Count);
        }

        [Fact]
        public void UndoAndRedoReplayCreateMoveAndFreeze()
        {
            EcsScene.Start();
            Conveyor();
            Input.mousePosition = Screen(new Vector3(3, 0, 4));
            States.Call_EnterTheTargetState(StatesManager.E_StateType.State_CreateModel, "8", "直线输送线");
            Mouse(new Vector3(3, 0, 4), true);
            Mouse(new Vector3(3, 0, 4), false);
            States.Call_ExitTheTargetState(StatesManager.E_StateType.State_CreateModel);
            var id = Interactions.Entities.Keys.Single();
            States.Call_EnterTheTargetState(StatesManager.E_StateType.State_DragMove);
            var grab = new Vector3(3, 0, 5.2f);                          // the move axis, beside the new model
            Mouse(grab, false);
            Mouse(grab, false);
            Mouse(grab, true);
            for (float z = 5.3f; z <= 6.25f; z += 0.1f) Mouse(new Vector3(3, 0, z), true);
            Mouse(new Vector3(3, 0, 6.2f), false);
            var moved = Interactions.Entities[id].Position.Value;
            Assert.Equal(490, moved.z);                                    // the drag starts 0.1 m in, at the first step over 3 px
            Apply(StatesManager.E_StateType.State_Freeze);
            var history = OperationHistoryMgr.Instance;

            history.DoLastStepOperation();
            Assert.True(Interactions.Entities[id].CanInteractions);
            history.DoLastStepOperation();
            Assert.Equal(new Vector3Int(300, 0, 400), Interactions.Entities[id].Position.Value);
            history.DoLastStepOperation();
            Assert.Empty(Interactions.Entities);

            history.DoNextStepOperation();
            Assert.Equal(new Vector3Int(300, 0, 400), Interactions.Entities[id].Position.Value);
            history.DoNextStepOperation();
            Assert.Equal(moved, Interactions.Entities[id].Position.Value);
            history.DoNextStepOperation();
            Assert.False(Interactions.Entities[id].CanInteractions);
        }

        /// <summary>A state that acts on entry, entered and left as the toolbar and hotkeys do.</summary>
        static void Apply(StatesManager.E_StateType state)
        {
            Assert.True(States.Call_EnterTheTargetState(state));
            States.Call_ExitTheTargetState(state);
        }

        /// <summary>A left click over <paramref name="at"/>: hover (the fixed steps pick the model), press, release.</summary>
        static void Click(Vector3 at)
        {
            Mouse(at, false);
            Mouse(at, false);
            Mouse(at, true);
            Mouse(at, false);
        }
    }
}
