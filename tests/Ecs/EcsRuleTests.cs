using System.IO;
using System.Linq;
using ECS;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Ecs
{
    /// <summary>The rules the editing jobs rest on: which systems take an entity, the snap's reach, the history's depth.</summary>
    public class EcsRuleTests
    {
        static Entity Create(string id, Vector3 at)
        {
            var name = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Rows.Find(id)?["NAME"].ToString() ?? "无此模型";
            var entity = Coordinator.Instance.CreateAndInitializedEntity(at, GlobalData.MaxEntity, id, name);
            if (entity != null) Trans(entity).SetTheModelsPos(at);
            return entity;
        }

        [Fact]
        public void SystemsTakeAnEntityOnlyWhileItsSignatureHoldsTheirBitsAndAMissingRowReturnsThePooledEntity()
        {
            Player.OpenEditor();
            var camera = Create("65", Vector3.zero);                      // a camera, as the camera page adds one: a transform only
            Assert.Equal(1, camera.Signature);
            Assert.True(Interactions.IsContainsTheEntity(camera.ID));
            var appearance = Coordinator.Instance.GetSystem<AppearanceSystem>();
            Assert.False(Adsorption.IsContainsTheEntity(camera.ID) || Coordinator.Instance.GetSystem<DeformationSystem>().IsContainsTheEntity(camera.ID) || appearance.IsContainsTheEntity(camera.ID));

            var conveyor = Place("8", new Vector3(3, 0, 0));
            Coordinator.Instance.RemoveComponent<AppearanceComponent>(conveyor);
            Assert.Equal(0b01111, conveyor.Signature);
            Assert.False(appearance.IsContainsTheEntity(conveyor.ID));
            Assert.True(Adsorption.IsContainsTheEntity(conveyor.ID));

            // every failed creation gives its entity back: a pool of MaxEntity still has room afterwards
            for (int i = 0; i < GlobalData.MaxEntity; i++)
                Assert.Null(Create("999", Vector3.zero));
            Assert.NotNull(Create("8", new Vector3(6, 0, 0)));
        }

        [Theory]
        [InlineData(0.5f, 0f, true)]     // 0.25 m² apart: within the 0.3 reach
        [InlineData(0.6f, 0f, false)]    // 0.36 m²: too far
        [InlineData(0.3f, 1.2f, false)]  // close in plan but 1.2 m higher
        public void InterfacesSnapWithinTheirSquaredReachAndHeight(float gap, float height, bool snaps)
        {
            Player.OpenEditor();
            var a = Create("8", Vector3.zero);                            // output at z 1
            var b = Create("8", new Vector3(0, height, 2 + gap));          // input at z 1 + gap
            Interactions.ReplaceAllEntityFromSelected(a);
            Adsorption.Call_StartDragMove();
            var drag = Vector3.zero;
            int turn = 0;
            Assert.Equal(snaps, Adsorption.Call_CalculateTheNewDragVec3(a.ModelTrans.position, a.ModelTrans.position, ref drag, ref turn));
            Adsorption.Call_OverDragMove();
            Assert.Equal(snaps ? b.ID : GlobalData.MaxEntity, Links(a)[1]);
            if (snaps) Assert.Equal(gap, drag.z, 3);
        }

        [Fact]
        public void TheHistoryKeepsTheLastFiveStepsAndDropsTheOldest()
        {
            Player.OpenEditor();
            var a = Place("8", Vector3.zero);
            var states = Singleton<StatesManager>.Instance;
            for (int step = 1; step <= 7; step++)
            {
                Trans(a).SetTheModelsPos(new Vector3(step, 0, 0));
                Assert.True(states.Call_EnterTheTargetState(StatesManager.E_StateType.State_LeftAlign));   // records the positions before it
                states.Call_ExitTheTargetState(StatesManager.E_StateType.State_LeftAlign);
            }
            Assert.Equal(new[] { "3", "4", "5", "6", "7" }, Directory.GetFiles(GlobalData._OperationPath).Select(Path.GetFileName).OrderBy(n => n));

            var history = OperationHistoryMgr.Instance;
            for (int undo = 0; undo < 4; undo++) Assert.True(history.DoLastStepOperation());
            Assert.False(history.DoLastStepOperation());                // the fifth is the last one kept
            Assert.Equal(300, Trans(a).Position.Value.x);                // as it stood before the third align
            Assert.False(history.DoLastStepOperation());
            Assert.Equal(300, Trans(a).Position.Value.x);

            for (int redo = 0; redo < 4; redo++) Assert.True(history.DoNextStepOperation());
            Assert.False(history.DoNextStepOperation());
        }
    }
}
