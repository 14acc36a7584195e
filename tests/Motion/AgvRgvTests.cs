using System.Collections.Generic;
using System.Linq;
using ECS;
using ECS.MotionSimulationFuncs;
using TMPro;
using UnityEngine;
using Xunit;
using Tests.Ecs;
using static Tests.Motion.Layout;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Motion
{
    /// <summary>Job 3: an AGV fetches goods over the A* grid; a linear or circular RGV carries them along its track.</summary>
    public class AgvRgvTests
    {
        /// <summary>Runs frames until the condition holds or the seconds pass; the frames' goods positions (or those of the
        /// goods followed, while they show) are collected.</summary>
        static bool RunUntil(System.Func<bool> done, float seconds, List<Vector3> seen = null, Transform follow = null)
        {
            for (int f = 0; f < seconds * 60; f++)
            {
                EngineHost.Step();
                seen?.AddRange(Goods().Where(g => follow == null || g == follow).Select(g => g.position));
                if (done()) return true;
            }
            return false;
        }

        /// <summary>A pick-up station, an AGV at <paramref name="agvAt"/> and a stop <paramref name="stopZ"/> m out, the AGV's path played.</summary>
        static (Entity pickUp, Entity agv, Entity stop) AgvLayout(Vector3 agvAt, float stopZ = 9)
        {
            Player.OpenEditor();
            var pickUp = Place("20", Vector3.zero);
            var agv = Place("15", agvAt);
            var stop = Place("18", new Vector3(0, 0, stopZ));
            MakePath("A1", E_PathType.AGV, pickUp, agv, stop);
            Play("A1");
            return (pickUp, agv, stop);
        }

        [Fact]
        public void AnAgvFetchesTheGoodsAtThePickUpStationAndDeliversThemToTheStop()
        {
            var (_, agv, _) = AgvLayout(new Vector3(3, 0, 4));                 // a fork AGV: mast and carriage
            Assert.IsType<AgvMotion>(Animator.MotionOfEntities[agv.ID]);

            Assert.True(RunUntil(() => Goods().Count == 1, 2));                     // spawned at the head
            var goods = Goods().Single();
            Assert.True(RunUntil(() => goods.position.z > 1f, 20));                // picked up: the goods leave the station on the AGV
            Assert.True(Vector3.Distance(agv.ModelTrans.position, goods.position) < 0.5f);

            var seen = new List<Vector3>();
            Assert.True(RunUntil(() => !goods.gameObject.activeInHierarchy, 40, seen, goods));   // delivered and hidden at the path's end
            Assert.Equal(9f, seen.Last().z, 0);
            Assert.Equal(0f, seen.Last().x, 0);
            Assert.True(agv.ModelTrans.position.z > 6f);                           // the AGV stands at the stop
        }

        [Fact]
        public void AnAgvWhoseWayHomeIsOneGridCellDeliversAndDrivesStraightHome()
        {
            var (_, agv, _) = AgvLayout(new Vector3(0, 0, 7));                 // home in the cell it delivers from
            Assert.True(RunUntil(() => Goods().Count == 1, 2));
            var goods = Goods().Single();
            Assert.True(RunUntil(() => !goods.gameObject.activeInHierarchy, 75));  // turned round, handed to the stop, hidden at its end
            Assert.True(RunUntil(() => Vector3.Distance(agv.ModelTrans.position, new Vector3(0, 0, 7)) < 0.3f, 10));
        }

        [Fact]
        public void AnAgvWhoseWayToTheStopIsOneGridCellDeliversThere()
        {
            AgvLayout(new Vector3(3, 0, 4), 7);                                    // the stop 7 m out: one cell from where it loads
            NothingThrown(() =>
            {
                Assert.True(RunUntil(() => Goods().Count == 1, 2));
                var goods = Goods().Single();
                var seen = new List<Vector3>();
                Assert.True(RunUntil(() => !goods.gameObject.activeInHierarchy, 40, seen, goods));
                Assert.Equal(7f, seen.Max(p => p.z), 1);                           // set down at the stop, not driven past it
            });
        }

        [Fact]
        public void AnAgvOnTwoPathsDeliversTheSecondPathsGoodsWhenTheFirstIsStopped()
        {
            Player.OpenEditor();
            var pickUp = Place("20", Vector3.zero);
            var agv = Place("15", new Vector3(3, 0, 4));
            var stop = Place("18", new Vector3(0, 0, 9));
            var pickUp2 = Place("20", new Vector3(6, 0, 0));                      // a second station and stop beside them
            var stop2 = Place("18", new Vector3(6, 0, 9));
            MakePath("A1", E_PathType.AGV, pickUp, agv, stop);
            MakePath("A2", E_PathType.AGV, pickUp2, agv, stop2);
            Play("A1");
            Play("A2");
            NothingThrown(() =>
            {
                Transform carried = null;
                Assert.True(RunUntil(() => (carried = Goods().FirstOrDefault(g => g.position.x > 5 && g.position.z > 1)) != null, 60));   // A2's goods on the AGV
                Play("A1", stop: true);
                var seen = new List<Vector3>();
                Assert.True(RunUntil(() => !carried.gameObject.activeInHierarchy, 40, seen, carried));
                Assert.Equal(new Vector3(6, 0, 9), seen.Last(), new Vec3Comparer(0.1f));   // still delivered to A2's stop
            });
        }

        [Fact]
        public void ALinearRgvFetchesGoodsAtOneSideAndPutsThemOffAtTheOther()
        {
            Player.OpenEditor();
            var rgv = Place("17", Vector3.zero);
            Click(Vector3.zero);
            const string view = "RightWindow/DevInfoView/PropertyView-CSC/";       // its track's length and its car's size typed into its property view
            Player.Type(view + "railLengthInputField", "1600");
            foreach (var (axis, cm) in new[] { ("X", 150), ("Y", 80), ("Z", 250) }) Player.Type(view + "RGVSizeItem/" + axis + "Item/InputField (TMP)", cm.ToString());
            Assert.Equal(1600, Trans(rgv).Size.Value.z);
            Assert.Equal(0.2f, rgv.ModelTrans.Find("载货台").GetChild(0).Find("前中面").localPosition.z, 3);   // the car 40 cm longer
            Player.Find<TMP_Dropdown>(view + "carTypeDropdown").value = 1;                    // the chain car chosen: it runs the path
            Assert.Equal("链式穿梭车", rgv.ModelTrans.Find("载货台").GetChild(0).name);
            UndoneAndRedone(rgv, view, () => Assert.Equal(0.2f, rgv.ModelTrans.Find("载货台").GetChild(0).Find("前中面").localPosition.z, 3));
            var ports = rgv.ModelTrans.Find("接口");
            var a = Place("8", ports.GetChild(0).position + new Vector3(-1.1f, 0, 0), 1);   // turned to feed it from the left
            var b = Place("8", ports.GetChild(3).position + new Vector3(1.1f, 0, 0), 1);    // and to take from its right
            Assert.Equal(new List<uint> { a.ID, GlobalData.MaxEntity, GlobalData.MaxEntity, b.ID }, Links(rgv));
            MakePath("R1", E_PathType.输送线, 100, "木托盘", true, a, rgv, b);
            Play("R1");
            Assert.IsType<LinearRgvMotion>(Animator.MotionOfEntities[rgv.ID]);
            var cart = rgv.ModelTrans.Find("载货台").GetChild(0);

            Assert.True(RunUntil(() => cart.position.z < -6.49f, 20));             // the cart drives to the feeding side
            Assert.True(RunUntil(() => Goods().Single().position.x > -0.01f, 5)); // the goods slide onto it
            EngineHost.Run(120);                                                   // then ride along at 50 cm/s
            Assert.Equal((cart.position.x, cart.position.z), (Goods().Single().position.x, Goods().Single().position.z));   // along it (the chain car raised 15 cm: grown from its table height of 50 cm)
            Assert.InRange(cart.position.z, -5.6f, -5.4f);
            var seen = new List<Vector3>();
            Assert.True(RunUntil(() => Goods().Count == 0, 40, seen));             // put off to b and hidden there
            Assert.Equal(6.5f, cart.position.z, 1);
            Assert.Equal(1.75f, seen.Last().x, 0);
        }

        /// <summary>The car switch undone on the tool bar: the roller car shown again, the step before kept; redone: the chain car.</summary>
        static void UndoneAndRedone(Entity rgv, string view, System.Action stepBeforeKept)
        {
            EditingJobTests.Tool("ShangYiBu");
            Assert.Equal("辊道穿梭车", rgv.ModelTrans.Find("载货台").GetChild(0).name);
            Assert.Equal("辊道穿梭车", Player.Find<TMP_Dropdown>(view + "carTypeDropdown").captionText.text);
            stepBeforeKept();
            EditingJobTests.Tool("XiaYiBu");
            Assert.Equal("链式穿梭车", rgv.ModelTrans.Find("载货台").GetChild(0).name);
            Assert.Equal("链式穿梭车", Player.Find<TMP_Dropdown>(view + "carTypeDropdown").captionText.text);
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
            Player.OpenEditor();
            var rgv = Place("16", Vector3.zero);
            Click(Vector3.zero);
            const string view = "RightWindow/DevInfoView/PropertyView_环穿/";
            Player.Type(view + "railLengthInputField", "1500");                  // its track's length and its car's length typed into its property view
            Player.Type(view + "RGVSizeItem/ZItem/InputField (TMP)", "250");
            Assert.Equal(0.2f, rgv.ModelTrans.Find("载货台").GetChild(0).Find("前中面").localPosition.z, 3);   // the car 40 cm longer
            Player.Find<TMP_Dropdown>(view + "carTypeDropdown").value = 1;        // the chain car chosen: it runs the loop
            Assert.Equal("链式穿梭车", rgv.ModelTrans.Find("载货台").GetChild(0).name);
            UndoneAndRedone(rgv, view, () => Assert.Equal(0.2f, rgv.ModelTrans.Find("载货台").GetChild(0).Find("前中面").localPosition.z, 3));
            Assert.Equal(new Vector3Int(350, 90, 1500), Trans(rgv).Size.Value);    // 3.5 m x 15 m: a loop of radius 1 with 12 m straights
            var ports = rgv.ModelTrans.Find("接口");
            var a = Place("8", ports.GetChild(0).position + new Vector3(-1.1f, 0, 0), 1);   // feeds the left straight
            var b = Place("8", ports.GetChild(1).position + new Vector3(1.1f, 0, 0), 1);    // takes goods off the right straight
            MakePath("C1", E_PathType.输送线, 100, "木托盘", true, a, rgv, b);
            Play("C1");
            Assert.IsType<CircularRgvMotion>(Animator.MotionOfEntities[rgv.ID]);
            var car = rgv.ModelTrans.Find("载货台").GetChild(0);

            Assert.True(RunUntil(() => car.position.z > 1.99f, 6));                // the car drives up the left straight to the feeder
            Assert.Equal(-1f, car.position.x, 2);
            Assert.True(RunUntil(() => Goods().Single().position.x > -1.01f, 5)); // the goods slide onto it
            var seen = new List<Vector3>();
            Assert.True(RunUntil(() => car.position.x > 0.99f && car.position.z < 2.01f, 60, seen)); // round the far bend, down the right straight
            Assert.Equal(7f, seen.Max(p => p.z), 1);                               // the bend's apex: 6 m half straight + radius 1
            Assert.Equal(car.position, Goods().Single().position);
            Assert.True(RunUntil(() => Goods().Count == 0, 10, seen));             // put off to b and hidden at its end
            Assert.Equal(2.75f, seen.Last().x, 1);
            Assert.Equal(2f, seen.Last().z, 1);
            Assert.Equal(new Vector3(1, 0, 2), car.position);                      // the car waits where it put them off
        }
    }
}
