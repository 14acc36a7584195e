using EditorMode.Model;
using EditorMode.UI.Functions;
using UnityEngine;
using Xunit;

namespace Tests.Legacy
{
    /// <summary>Job 3: a gizmo drag moves the selection by the strategy its equipment kind picks.</summary>
    public class DragMoveTests
    {
        static (EquipmentManager equipments, TransformGizmos gizmos) Scene()
        {
            var (equipments, _, _, gizmos) = ModelTests.Managers();
            return (equipments, gizmos);
        }

        static BaseEquipment Place(EquipmentManager equipments, string name, Vector3 pos, float yaw = 0)
        {
            var equipment = equipments.Call_CloneTheEquipment(name);
            equipment.selfObj.transform.SetPositionAndRotation(pos, Quaternion.Euler(0, yaw, 0));
            return equipment;
        }

        /// <summary>Selects one piece as the click selection does and starts the drag strategy for it.</summary>
        static void Select(EquipmentManager equipments, BaseEquipment equipment)
        {
            equipments.AddTheSelectedEquipment(equipment);
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 1);
        }

        [Fact]
        public void FreeInterfacesFacingEachOtherBindWithin08AndComeApartBeyondIt()
        {
            LegacyScene.Fresh();
            LegacyScene.Conveyor("辊道机");
            var (equipments, gizmos) = Scene();
            var fixedOne = Place(equipments, "辊道机", Vector3.zero);
            var dragged = Place(equipments, "辊道机", new Vector3(0.3f, 0, 3));
            Select(equipments, dragged);

            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, -0.3f));   // interfaces 1.0 apart: a plain move
            Assert.Equal(new Vector3(0.3f, 0, 2.7f), dragged.selfObj.transform.position);
            Assert.Null(dragged.interfaces[1].linkInterface);

            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, -0.3f));   // 0.76 apart: snaps end to end
            AssertNear(new Vector3(0, 0, 2), dragged.selfObj.transform.position);
            Assert.Same(fixedOne.interfaces[0], dragged.interfaces[1].linkInterface);
            Assert.Same(dragged.interfaces[1], fixedOne.interfaces[0].linkInterface);

            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, 0.2f));    // gizmo 0.67 off: stays bound
            AssertNear(new Vector3(0, 0, 2), dragged.selfObj.transform.position);
            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, 0.5f));    // 1.14 off: comes apart, catches up
            AssertNear(gizmos.transform.position, dragged.selfObj.transform.position);
            Assert.Null(dragged.interfaces[1].linkInterface);
            Assert.Null(fixedOne.interfaces[0].linkInterface);
        }

        [Fact]
        public void EachKindSnapsOntoItsOwnTarget()
        {
            // 顶升移载机 goes onto a 链式机: on its centre line, turned across it
            LegacyScene.Fresh();
            LegacyScene.Equipment("链式机", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(1, 0.5f, 6), Vector3Int.zero);
            LegacyScene.Equipment("顶升移载机", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(1, 0.5f, 1), Vector3Int.zero);
            var (equipments, gizmos) = Scene();
            Place(equipments, "链式机", Vector3.zero);
            var lift = Place(equipments, "顶升移载机", new Vector3(3, 0, 1));
            Select(equipments, lift);
            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(-2.8f, 0, 0.5f));
            AssertNear(new Vector3(0, 0, 1.5f), lift.selfObj.transform.position);
            Assert.Equal(90f, lift.selfObj.transform.eulerAngles.y, 3);
            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, 1.2f));     // hangs over the end: set free at the gizmo
            AssertNear(gizmos.transform.position, lift.selfObj.transform.position);

            // 轨道 goes onto a 货架: centred on it, 4 longer
            LegacyScene.Fresh();
            LegacyScene.Equipment("货架", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(2, 3, 10), Vector3Int.zero);
            LegacyScene.Equipment("轨道", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(0.5f, 0.2f, 4), new Vector3Int(0, 0, 1));
            (equipments, gizmos) = Scene();
            Place(equipments, "货架", new Vector3(5, 0, 0));
            var rail = Place(equipments, "轨道", new Vector3(0, 0, 0), 90);
            Select(equipments, rail);
            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(5.5f, 0, 3));
            AssertNear(new Vector3(5, 0, 0), rail.selfObj.transform.position);
            Assert.Equal(14f, rail.Size.z);
            Assert.Equal(3.5f, rail.selfObj.transform.localScale.z, 4);

            // 堆垛机 slides along a 轨道 and takes its length
            LegacyScene.Fresh();
            LegacyScene.Equipment("轨道", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(0.5f, 0.2f, 8), new Vector3Int(0, 0, 1));
            LegacyScene.Equipment("堆垛机", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(1, 10, 1), new Vector3Int(0, 0, 1));
            (equipments, gizmos) = Scene();
            Place(equipments, "轨道", new Vector3(0, 0, -10));
            var crane = Place(equipments, "堆垛机", new Vector3(3, 0, 0));
            Select(equipments, crane);
            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(-2.4f, 0, -8));
            AssertNear(new Vector3(0, 0, -8), crane.selfObj.transform.position);
            Assert.Equal(8f, crane.Size.z);
            gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, -3));       // slides along, stays on the rail's line
            AssertNear(new Vector3(0, 0, -11), crane.selfObj.transform.position);
        }

        [Fact]
        public void TheMatchRectangleBoundsAreStrict()
        {
            var match = new DragMove_ImplictMatch();
            Assert.True(match.IsPointInTheRectangle(new Vector3(0.5f, 0, 0.5f), Vector3.zero, 2, Vector3.forward, 1, Vector3.right));
            Assert.Equal(new Vector2(0.5f, 0.5f), match._ProjectionLength);
            Assert.False(match.IsPointInTheRectangle(new Vector3(1, 0, 0.5f), Vector3.zero, 2, Vector3.forward, 1, Vector3.right));
            Assert.False(match.IsPointInTheRectangle(new Vector3(0, 0, -2), Vector3.zero, 2, Vector3.forward, 1, Vector3.right));
            Assert.True(match.IsPointInTheRectangle(new Vector3(1.5f, 0, 0.2f), new Vector3(1, 0, 0), 1, Vector3.right, 0.5f, Vector3.back));
        }

        internal static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
    }
}
