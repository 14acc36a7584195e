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
            Start();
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
            Start();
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
        public void DraggingAConveyorOnTheMoveAxisSnapsItsOutputOntoTheNextInputAndLinksThem()
        {
            Start();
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
        }

        [Fact]
        public void ResizingThroughTheDeformationHandlersScalesStretchesAndRebuildsTheModels()
        {
            Start();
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
