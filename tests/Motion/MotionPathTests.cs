using ECS;
using UnityEngine;
using Xunit;
using static Tests.Motion.MotionWorld;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Motion
{
    /// <summary>Job 1: motion paths are created, filled by clicking devices, renamed, selected, edited and deleted.</summary>
    public class MotionPathTests
    {
        static int Layer(Entity e) => e.ModelTrans.gameObject.layer;

        [Fact]
        public void AConveyorPathTakesOnlyLinkedDevicesAndAShortPathDoesNotPlay()
        {
            Boot();
            var a = Conveyor(new Vector3(0, 0, 0));
            var b = Conveyor(new Vector3(0, 0, 2));
            var c = Conveyor(new Vector3(5, 0, 0));
            var d = Conveyor(new Vector3(0, 0, 4));
            Link(a, 1, b, 0);
            Link(b, 1, d, 0);
            var paths = Paths;

            var path = paths.CreateTheNewMotion(E_PathType.输送线, "P1");
            Assert.True(path._Selected.Value);
            Assert.True(paths.IsExistsOfTheMotionPathName("P1"));
            paths.EditorTheMotionPath("P1");
            paths.Call_ClickTheEntity(Trans(a));
            Assert.Equal(new[] { a.ID }, path._PathEntityIDs);
            // only the device linked to the path's end waits to be clicked
            Assert.Equal(LayerMask.NameToLayer("Outline"), Layer(a));
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(b));
            Assert.Equal(LayerMask.NameToLayer("Model"), Layer(c));

            // a path of one device is too short to play, and says so
            Assert.False(paths.PlayTheMotionPath("P1"));
            Assert.Contains("[Info_Console] " + Text(20012), Logs);

            paths.Call_ClickTheEntity(Trans(b));
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);
            paths.ExitTheEditorStateOfMotionPath(true);
            Assert.Equal(LayerMask.NameToLayer("Model"), Layer(c));

            // cancelling an edit drops what was clicked in it; clicking the end steps back
            paths.EditorTheMotionPath("P1");
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(d));
            paths.Call_ClickTheEntity(Trans(d));
            Assert.Equal(new[] { a.ID, b.ID, d.ID }, path._PathEntityIDs);
            paths.ExitTheEditorStateOfMotionPath(false);
            Assert.Equal(new[] { a.ID, b.ID }, path._PathEntityIDs);
            paths.EditorTheMotionPath("P1");
            paths.Call_ClickTheEntity(Trans(b));
            paths.ExitTheEditorStateOfMotionPath(true);
            Assert.Equal(new[] { a.ID }, path._PathEntityIDs);

            path._PathName.Value = "P2";                  // renamed from its view
            var other = paths.CreateTheNewMotion(E_PathType.AGV, "A1");
            Assert.False(path._Selected.Value);
            paths.SelectedTheTargetMotionPath("P2");
            Assert.True(path._Selected.Value);
            Assert.False(other._Selected.Value);
            Assert.True(paths.DeleteTheMotionPath("A1"));
            Assert.Single(paths._MotionInfos);
            Assert.True(paths.DeleteTheMotionPath("P2"));
            Assert.Empty(paths._MotionInfos);
            Assert.False(paths.IsExistsOfTheMotionPathName("P2"));
        }

        [Fact]
        public void AnAgvPathGoesFromAPickUpStationByANearAgvToAStop()
        {
            Boot();
            var pickUp = Conveyor(new Vector3(0, 0, 0), 0, "20");
            var agv = Place("15", new Vector3(3, 0, 0), 0);
            var stop = Conveyor(new Vector3(6, 0, 0), 0, "18");
            var farAgv = Place("15", new Vector3(80, 0, 0), 0);
            var paths = Paths;

            var path = paths.CreateTheNewMotion(E_PathType.AGV, "A1");
            paths.EditorTheMotionPath("A1");
            paths.Call_ClickTheEntity(Trans(pickUp));
            Assert.Equal(new[] { pickUp.ID }, path._PathEntityIDs);
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(agv));      // AGVs within 50 m wait to be chosen
            Assert.Equal(LayerMask.NameToLayer("Model"), Layer(farAgv));
            paths.Call_ClickTheEntity(Trans(agv));
            Assert.Equal(LayerMask.NameToLayer("Warn"), Layer(stop));
            Assert.False(paths.PlayTheMotionPath("A1"));                   // an AGV path needs three devices
            paths.Call_ClickTheEntity(Trans(stop));
            paths.ExitTheEditorStateOfMotionPath(true);
            Assert.Equal(new[] { pickUp.ID, agv.ID, stop.ID }, path._PathEntityIDs);
        }
    }
}
