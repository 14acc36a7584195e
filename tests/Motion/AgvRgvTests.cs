using System.Collections.Generic;
using System.Linq;
using ECS;
using ECS.MotionSimulationFuncs;
using UnityEngine;
using Xunit;
using static Tests.Motion.MotionWorld;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Motion
{
    /// <summary>Job 3: an AGV fetches goods over the A* grid; a linear or circular RGV carries them along its track.</summary>
    public class AgvRgvTests
    {
        static List<Transform> Goods() =>
            Object.FindObjectsOfType<Transform>().Where(t => t.name == "木托盘" && t.gameObject.activeInHierarchy).ToList();

        /// <summary>Runs frames until the condition holds or the seconds pass; the frames' goods positions are collected.</summary>
        static bool RunUntil(System.Func<bool> done, float seconds, List<Vector3> seen = null)
        {
            for (int f = 0; f < seconds * 60; f++)
            {
                EngineHost.Step();
                seen?.AddRange(Goods().Select(g => g.position));
                if (done()) return true;
            }
            return false;
        }

        [Fact]
        public void AnAgvFetchesTheGoodsAtThePickUpStationAndDeliversThemToTheStop()
        {
            Boot();
            var pickUp = Conveyor(new Vector3(0, 0, 0), 0, "20");                 // goods wait at its middle
            Model("15", "提升结构", "载货台").transform.Find("提升结构").gameObject.AddComponent<BoxCollider>();
            var agv = Place("15", new Vector3(3, 0, 4), 0);                        // a fork AGV: mast and carriage
            var stop = Conveyor(new Vector3(0, 0, 14), 0, "18");                   // takes goods at its back
            var path = MakePath("A1", E_PathType.AGV, pickUp, agv, stop);
            path._LoadingHZ = 100;
            Assert.True(Paths.PlayTheMotionPath("A1"));
            Assert.IsType<AgvMotion>(Animator.MotionOfEntities[agv.ID]);

            Assert.True(RunUntil(() => Goods().Count == 1, 2));                     // spawned at the head
            Assert.True(RunUntil(() => Goods().Single().position.z > 1f, 20));      // picked up: the goods leave the station on the AGV
            var fork = agv.ModelTrans.position;
            Assert.True(Vector3.Distance(fork, Goods().Single().position) < 0.5f);

            var seen = new List<Vector3>();
            Assert.True(RunUntil(() => Goods().Count == 0, 40, seen));             // delivered and hidden at the path's end
            Assert.Equal(14f, seen.Last().z, 0);
            Assert.Equal(0f, seen.Last().x, 0);
            Assert.True(agv.ModelTrans.position.z > 10f);                          // the AGV stands at the stop
        }

        [Fact]
        public void AnAgvWhoseWayHomeIsOneGridCellDeliversAndDrivesStraightHome()
        {
            Boot();
            var pickUp = Conveyor(new Vector3(0, 0, 0), 0, "20");
            Model("15", "提升结构", "载货台").transform.Find("提升结构").gameObject.AddComponent<BoxCollider>();
            var agv = Place("15", new Vector3(0, 0, 11), 0);                       // home in the cell it delivers from
            var stop = Conveyor(new Vector3(0, 0, 14), 0, "18");
            MakePath("A1", E_PathType.AGV, pickUp, agv, stop)._LoadingHZ = 100;
            Assert.True(Paths.PlayTheMotionPath("A1"));

            Assert.True(RunUntil(() => Goods().Count == 1, 2));
            Assert.True(RunUntil(() => Goods().Count == 0, 60));                   // handed to the stop, hidden at its end
            Assert.True(RunUntil(() => Vector3.Distance(agv.ModelTrans.position, new Vector3(0, 0, 11)) < 0.3f, 10));
        }

        [Fact]
        public void ALinearRgvFetchesGoodsAtOneSideAndPutsThemOffAtTheOther()
        {
            Boot();
            Model("17", "载货台/车0");                                            // the track's deck carries the cart
            var rgv = Place("17", Vector3.zero, 0,
                (new Vector3(-0.5f, 0, -2), Vector3.left), (new Vector3(-0.5f, 0, 2), Vector3.left),
                (new Vector3(0.5f, 0, -2), Vector3.right), (new Vector3(0.5f, 0, 2), Vector3.right));
            var a = Conveyor(new Vector3(-1.5f, 0, -2), 90);
            var b = Conveyor(new Vector3(1.5f, 0, 2), 90);
            Link(a, 1, rgv, 0);
            Link(rgv, 3, b, 0);
            var path = MakePath("R1", E_PathType.输送线, a, rgv, b);
            Assert.Equal(new[] { a.ID, rgv.ID, b.ID }, path._PathEntityIDs);
            path._LoadingHZ = 100;
            Assert.True(Paths.PlayTheMotionPath("R1"));
            Assert.IsType<LinearRgvMotion>(Animator.MotionOfEntities[rgv.ID]);
            var cart = rgv.ModelTrans.Find("载货台").GetChild(0);

            Assert.True(RunUntil(() => cart.position.z < -1.99f, 8));              // the cart drives to the feeding side
            Assert.True(RunUntil(() => Goods().Single().position.x > -0.01f, 5)); // the goods slide onto it
            EngineHost.Run(120);                                                   // then ride along at 50 cm/s
            Assert.Equal(cart.position, Goods().Single().position);
            Assert.InRange(cart.position.z, -1.1f, -0.9f);
            var seen = new List<Vector3>();
            Assert.True(RunUntil(() => Goods().Count == 0, 15, seen));             // put off to b and hidden there
            Assert.Equal(2f, cart.position.z, 1);
            Assert.Equal(1.5f, seen.Last().x, 0);
        }

        [Fact]
        public void AnAgvKindWithoutAnAnimatorOfItsOwnIsDrivenAsAForkAgv()
        {
            var animator = ECS.MotionSimulationFuncs.Animators.AGVAnimatorsMgr.Instance.GetOneRgvAnimator(ECS.MotionSimulationFuncs.Animators.AGV_Type.jackUpAGV);
            Assert.IsType<ECS.MotionSimulationFuncs.Animators.ForkAgv_Animator>(animator);
        }

        [Fact]
        public void ACircularRgvCarriesGoodsRoundItsLoopToTheConveyorOnTheOtherSide()
        {
            Boot();
            Model("16", "载货台/车0/辅色占位");                                   // the deck carries the car, the car holds the goods
            var rgv = Place("16", Vector3.zero, 0,                                 // 3.5 m x 25 m: the car runs a loop of radius 1 with 22 m straights
                (new Vector3(-1.75f, 0, 2), Vector3.left), (new Vector3(1.75f, 0, 2), Vector3.right),
                (new Vector3(-1.75f, 0, -2), Vector3.left), (new Vector3(1.75f, 0, -2), Vector3.right));
            var a = Conveyor(new Vector3(-2.75f, 0, 2), 90);                       // feeds the left straight
            var b = Conveyor(new Vector3(2.75f, 0, 2), 90);                        // takes goods off the right straight
            Link(a, 1, rgv, 0);
            Link(rgv, 1, b, 0);
            var path = MakePath("C1", E_PathType.输送线, a, rgv, b);
            Assert.Equal(new[] { a.ID, rgv.ID, b.ID }, path._PathEntityIDs);
            path._LoadingHZ = 100;
            EngineHost.Step();                                                     // played from a running scene: the car's step takes the frame's time
            Assert.True(Paths.PlayTheMotionPath("C1"));
            Assert.IsType<CircularRgvMotion>(Animator.MotionOfEntities[rgv.ID]);
            var car = rgv.ModelTrans.Find("载货台").GetChild(0);

            Assert.True(RunUntil(() => car.position.z > 1.99f, 6));                // the car drives up the left straight to the feeder
            Assert.Equal(-1f, car.position.x, 2);
            Assert.True(RunUntil(() => Goods().Single().position.x > -1.01f, 5)); // the goods slide onto it
            var seen = new List<Vector3>();
            Assert.True(RunUntil(() => car.position.x > 0.99f && car.position.z < 2.01f, 60, seen)); // round the far bend, down the right straight
            Assert.Equal(12f, seen.Max(p => p.z), 1);                              // the bend's apex: 11 m half straight + radius 1
            Assert.Equal(car.position, Goods().Single().position);
            Assert.True(RunUntil(() => Goods().Count == 0, 10, seen));             // put off to b and hidden at its end
            Assert.Equal(2.75f, seen.Last().x, 1);
            Assert.Equal(2f, seen.Last().z, 1);
            Assert.Equal(new Vector3(1, 0, 2), car.position);                      // the car waits where it put them off
        }
    }
}
