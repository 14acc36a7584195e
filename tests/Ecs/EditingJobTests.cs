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
    }
}
