using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Motion
{
    sealed class Vec3Comparer : IEqualityComparer<Vector3>
    {
        readonly float _tolerance;
        public Vec3Comparer(float tolerance) => _tolerance = tolerance;
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= _tolerance;
        public int GetHashCode(Vector3 v) => 0;
    }

    /// <summary>Job 4: the warehouses, placed, built and fed from the editor, store conveyors' goods and fetch stored goods.</summary>
    public class WarehouseTests
    {
        /// <summary>A shelf of table row <paramref name="id"/> from the library, selected for its property area.</summary>
        static Entity Shelf(string id, Vector3 at)
        {
            Player.OpenEditor();
            Random.InitState(1);
            var rack = Place(id, at);
            Click(rack.ModelTrans.position);
            return rack;
        }

        /// <summary>Types the value into the field of the shelf's property view.</summary>
        static void Type(string view, string field, int value) => Player.Type("RightWindow/DevInfoView/" + view + "/" + field, value.ToString());

        [Fact]
        public void AStackerShelfsCranesStoreGoodsFromOneConveyorAndFetchGoodsForAnother()
        {
            var rack = Shelf("35", new Vector3(0, 0, 5));
            var store = rack.ModelTrans.Find("存货点");
            var cranes = rack.ModelTrans.Find("提升机根节点");
            Assert.Equal(1, cranes.childCount);                                 // as placed: the crane of its one aisle
            var first = MakePath("入库", E_PathType.输送线, Conveyors(rack, 0, 3).feed, rack);   // in only: its one aisle takes no out path as well
            Transform stored = null;
            NothingThrown(() =>
            {
                Play("入库");
                Assert.True(first._Playing.Value);
                Assert.True(RunPaced(() => (stored ??= Goods().FirstOrDefault()) != null
                    && Vector3.Distance(store.InverseTransformPoint(stored.position), new Vector3(-1.3f, -2.475f, -0.65f)) < 0.01f, 60, 25));
            }, errors: true);                                                    // the conveyor's goods, set down by the crane in the left rack's first place
            Play("入库", stop: true);

            Player.Find<UnityEngine.UI.Toggle>("TitleBar/Modes/EditorTog").isOn = true;   // back to the edit mode, the shelf selected
            Click(rack.ModelTrans.position);
            Type("PropertyView-StackerShelf", "CargoLayer", 4);                  // levels, aisles, rows and goods rate typed into its property view
            Type("PropertyView-StackerShelf", "AlisNum", 2);
            Type("PropertyView-StackerShelf", "CargoRow", 3);
            Type("PropertyView-StackerShelf", "mGoodCreateInputField", 50);
            Assert.Equal(48, store.childCount);                                 // half of 2 aisles × 2 sides × 3 rows × 4 levels
            Assert.Equal(2, cranes.childCount);                                 // a crane per aisle, the first stretched with the shelf as the one added
            System.Func<Transform, IEnumerable<Vector3>> stretched = c => c.GetComponentsInChildren<Transform>().Select(t => t.localScale)
                .Concat(c.Cast<Transform>().Take(4).Select(t => t.localPosition));   // its parts' scales, its tracks and track ends where they stay as it moves
            Assert.Equal(stretched(cranes.GetChild(1)), stretched(cranes.GetChild(0)), new Vec3Comparer(0.001f));
            Assert.Equal(8, rack.ModelTrans.Find("接口").childCount);            // an interface at each end of each rack by an aisle

            var (feed, take) = Conveyors(rack, 2, 4);                            // at aisle 0's front, at aisle 1's front
            Assert.Equal(new List<uint> { feed.ID, take.ID }, Links(rack).Skip(2));   // after the first two
            var (fetched, lastSeen, fed) = InAndOut(rack, feed, take, goods => goods.IsChildOf(store), 60, 100);
            Assert.IsType<ECS.MotionSimulationFuncs.StackerShelvesMotions>(Animator.MotionOfEntities[rack.ID]);
            Assert.Equal(store.GetChild(0), fed.parent);                         // the conveyor's goods, taken into aisle 0
            Assert.True(RunPaced(() => Mathf.Abs(fed.position.x + 3.23f) < 0.05f, 20, 25));   // and set down in its left rack
            Assert.True(fetched.parent != store.GetChild(0));                    // fetched from aisle 1, hidden at the conveyor's end
            Assert.Equal(0.63f, lastSeen.x, 2);
            Assert.True(lastSeen.z < 0.5f);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void AMultiShuttleShelfsCarsStoreConveyorGoodsAndFetchStoredGoodsThroughItsLiftsAndBufferStations(int aisles)
        {
            var rack = Shelf("68", new Vector3(0, 0, 6));                       // entering its deformation builds it
            var shelves = rack.ModelTrans.GetComponent<MultiShuttleWarehouseSystem>();
            Assert.True(RunPaced(() => shelves.mStorageDic.Count == 54, 30));   // its empty slots, before the user fills them
            Type("PropertyView-多穿车库", "CargoRow", aisles);                    // its aisles and goods rate typed into its property view
            Assert.True(RunPaced(() => shelves.mStorageDic.Count == 54 * aisles, 30));
            Type("PropertyView-多穿车库", "mGoodCreateInputField", 50);
            var devices = rack.ModelTrans.GetComponent<WarehouseDevModels>();
            Assert.True(RunPaced(() => Filled(shelves.mStorageDic) == 54 * aisles, 30));   // the slot stacks are worked out on a worker thread
            Assert.Equal(aisles, devices.GetDevsByName("库内穿梭车").Select(d => d.RealCode.Split('-')[1]).Distinct().Count());   // cars in each aisle
            Assert.Equal(2 * aisles, devices.GetDevsByName("货物提升机").Count);
            Assert.Equal(6 * aisles, devices.GetDevsByName("暂存台").Count);      // a buffer station a level and side
            var ports = rack.ModelTrans.Find("接口");
            Assert.Equal(2 * aisles, ports.childCount);                          // two an aisle, at its goods lifts

            var (feed, take) = Conveyors(rack, 0, ports.childCount - 1);
            var (fetched, lastSeen, fed) = InAndOut(rack, feed, take,
                goods => shelves.mStorageDic.Values.Any(s => s[1].Any(slot => slot.goods == goods)), 600);
            Assert.True(Vector3.Distance(take.ModelTrans.position, lastSeen) < 0.2f);   // fetched, lowered by the last lift, carried out of the rack along the take conveyor and hidden at its middle
            var slot = shelves.mStorageDic.Values.SelectMany(s => s[1]).Single(m => m.goods == fed);   // the feed's goods, stored
            Assert.Equal(shelves._goodsPosDictRule[slot.address], shelves._goodsRoot.InverseTransformPoint(fed.position), new Vec3Comparer(0.01f));
        }

        static int Filled(Dictionary<string, List<Stack<StorageModel>>> stacks)
        {
            try { return stacks.Values.Sum(s => s[1].Count); }
            catch (System.InvalidOperationException) { return -1; }            // being rebuilt
        }

        [Fact]
        public void AParentChildCarShelfsCarStoresConveyorGoodsAndFetchesStoredGoodsThroughItsHoists()
        {
            var rack = Shelf("66", new Vector3(0, 0, 6));                       // one level, 1 + 7 columns
            Type("PropertyView-子母车库", "CargoColumn", 4);                     // its rows and goods rate typed into its property view
            Type("PropertyView-子母车库", "mGoodCreateInputField", 50);
            var shelves = rack.ModelTrans.GetComponent<GALDEREXSystem>();
            var devices = rack.ModelTrans.GetComponent<WarehouseDevModels>();
            Assert.True(RunPaced(() => devices.GetDevsByName("子母车").Count == 1, 30));
            Assert.Equal(new Vector3Int(1260, 215, 600), Trans(rack).Size.Value);  // 8 columns of 1.4 m and the aisle, 4 rows of 1.5 m
            Assert.Equal(new[] { "0-0", "0-1" }, devices.GetDevsByName("货物提升机").Select(d => d.RealCode).OrderBy(c => c));
            Assert.True(RunPaced(() => Filled(shelves.mStorageDic) == 16, 30));   // half the 32 slots
            var doors = rack.ModelTrans.Find("接口");
            Assert.Equal(2, doors.childCount);                                   // an interface a hoist

            var (feed, take) = Conveyors(rack, 0, 1);
            Assert.Equal(new List<uint> { feed.ID, take.ID }, Links(rack));     // the hoists' interfaces, in and out
            var (fetched, lastSeen, fed) = InAndOut(rack, feed, take,
                goods => shelves.mStorageDic.Values.Any(s => s[1].Any(slot => slot.goods == goods)), 600);
            Assert.True(Vector3.Distance(take.ModelTrans.position, lastSeen) < 0.2f);   // fetched by the child car, handed out by hoist 0-1, carried out of the rack along the take conveyor and hidden at its middle
            var slot = shelves.mStorageDic.Values.SelectMany(s => s[1]).Single(m => m.goods == fed);   // taken from hoist 0-0 and stored
            Assert.True(RunPaced(() => Vector3.Distance(slot.pos, shelves._goodsRoot.InverseTransformPoint(fed.position)) < 0.01f, 20, 25));
        }

        /// <summary>A parent-child car shelf of two levels and one car, which its level lift carries between them.</summary>
        static (Entity rack, GALDEREXSystem shelves, WarehouseDevModels devices) TwoLevelsOneCar()
        {
            var rack = Shelf("66", new Vector3(0, 0, 6));
            Type("PropertyView-子母车库", "CargoColumn", 4);
            Type("PropertyView-子母车库", "CargoLayer", 2);
            Type("PropertyView-子母车库", "mCarCntInput", 1);
            Type("PropertyView-子母车库", "mGoodCreateInputField", 0);
            var devices = rack.ModelTrans.GetComponent<WarehouseDevModels>();
            Assert.True(RunPaced(() => devices.GetDevsByName("子母车").Count == 1, 30));
            return (rack, rack.ModelTrans.GetComponent<GALDEREXSystem>(), devices);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AParentChildCarsPathStoppedWhileItsLevelLiftComesForTheCarOrCarriesItLetsBothGoAndStoresAgainWhenPlayed(bool riding)
        {
            var (rack, shelves, devices) = TwoLevelsOneCar();
            var (feed, _) = Conveyors(rack, 0, 1);
            MakePath("IN", E_PathType.输送线, 8, "木托盘", true, feed, rack);
            Play("IN");
            var lift = devices.GetDevsByName("换层提升机").Single();
            ZMCar car() => devices.GetDevsByName("子母车").Single().Obj.GetComponent<ZMCar>();
            Assert.True(RunPaced(() => car().isMoveToBridge && (car().transform.parent.name == "载货台") == riding, 60, 25));   // the first goods sent to the other level
            Play("IN", stop: true);
            Assert.True(RunPaced(() => !car().isMoveToBridge && !lift.DynamicModel.IsDoingTask, 2));   // the car free to move, the lift to take the next car
            Play("IN");
            NothingThrown(() => Assert.True(RunPaced(() => shelves.mStorageDic.Values.Any(s => s[1].Count > 0), 300, 25)));
        }

        [Fact]
        public void AParentChildCarShelfsHoistHandsAPalletOnTheLevelItLiftedItToThoughTheNextPathsGoodsFollowAtOnce()
        {
            var (rack, shelves, _) = TwoLevelsOneCar();
            var (feed, _) = Conveyors(rack, 0, 1);
            MakePath("IN", E_PathType.输送线, 8, "木托盘", true, feed, rack);
            MakePath("IN2", E_PathType.输送线, 8, "木托盘", true, feed, rack);   // a second inbound path over the same conveyor and hoist
            Play("IN");
            Play("IN2");
            Transform fed = null;
            bool lifted = false;
            float? setDown = null;
            float Height() => shelves._goodsRoot.InverseTransformPoint(fed.position).y;
            NothingThrown(() => Assert.True(RunPaced(() =>
            {
                fed ??= Goods().FirstOrDefault();
                if (fed == null) return false;
                lifted |= fed.parent.name == "载货台";                          // on the hoist's platform
                if (lifted && setDown == null && fed.parent == shelves._goodsRoot) setDown = Height();   // pushed off it at a level
                return setDown != null && shelves.mStorageDic.Values.Any(s => s[1].Any(slot => slot.goods == fed));
            }, 200, 25)));
            Assert.Equal(setDown.Value, Height(), 1);                            // taken by the car and stored on that level
        }

        [Fact]
        public void AParentChildCarShelfsOutboundPathStoppedWhileItsHoistPushesAPalletOffStopsCleanly()
        {
            var rack = Shelf("66", new Vector3(0, 0, 6));
            Type("PropertyView-子母车库", "CargoColumn", 4);
            Type("PropertyView-子母车库", "mGoodCreateInputField", 50);
            var shelves = rack.ModelTrans.GetComponent<GALDEREXSystem>();
            var devices = rack.ModelTrans.GetComponent<WarehouseDevModels>();
            Assert.True(RunPaced(() => Filled(shelves.mStorageDic) == 16, 30));
            var (_, take) = Conveyors(rack, 0, 1);
            MakePath("OUT", E_PathType.输送线, 8, "木托盘", true, rack, take);
            Play("OUT");
            var hoist = devices.GetDevsByName("货物提升机").Single(d => d.RealCode == "0-1").Obj.GetComponent<GALDEREXGoodsHoist>();
            bool lifted = false;
            Assert.True(RunPaced(() =>
            {
                var pallet = hoist.CurPallet?.transform;
                lifted |= pallet != null && pallet.parent.name == "载货台";
                return lifted && pallet != null && pallet.parent == shelves._goodsRoot;   // being pushed off the platform
            }, 600, 25));
            NothingThrown(() =>
            {
                Play("OUT", stop: true);
                RunPaced(() => false, 4, 25);                                      // past the push's end
            });
        }

        [Fact]
        public void TheParentChildCarShelfsColumnCountTypedIntoItsViewIsUndoneFromTheToolBar()
        {
            var rack = Shelf("66", new Vector3(0, 0, 6));                       // no path through it: no confirmation asked
            var columns = Player.Find<TMPro.TMP_InputField>("RightWindow/DevInfoView/PropertyView-子母车库/CargoColumn");
            var (text, size) = (columns.text, Trans(rack).Size.Value);
            Type("PropertyView-子母车库", "CargoColumn", 4);
            Assert.NotEqual(size, Trans(rack).Size.Value);
            Tests.Ecs.EditingJobTests.Tool("ShangYiBu");
            Assert.Equal((text, size), (columns.text, Trans(rack).Size.Value));   // the column count and the shelf back
        }

        [Theory]
        [InlineData("66", "PropertyView-子母车库")]
        [InlineData("68", "PropertyView-多穿车库")]
        public void AGoodsSizeTypedIntoAShuttleShelfsPalletViewStaysWhenTheShelfIsSelectedAgain(string id, string view)
        {
            var rack = Shelf(id, new Vector3(0, 0, 6));
            const string length = "mChosePalletTypeView/vector3Item/XItem/InputField (TMP)";   // the goods' length
            Type(view, length, 150);
            Click(new Vector3(0, 0, -2));                                        // the floor
            Assert.Empty(Interactions.selectedEntities);
            Click(rack.ModelTrans.position);                                     // its view shown again
            Assert.Equal("150", Player.Find<TMPro.TMP_InputField>("RightWindow/DevInfoView/" + view + "/" + length).text);
        }

        [Fact]
        public void ARoboticArmStacksBoxesFromOneConveyorOnThePalletWaitingOnAnotherAndSendsTheStackOn()
        {
            Player.OpenEditor();
            var arm = Place("61", Vector3.zero);
            var boxes = Place("8", new Vector3(-1.5f, 0, -1.2f));                // its output beside the arm
            var pallets = Place("8", new Vector3(1.5f, 0, -1.2f));
            var stack = Place("8", new Vector3(1.5f, 0, 0.9f));                  // snapped on the pallets' conveyor, its input by the arm
            Assert.Equal(stack.ID, Links(pallets)[1]);
            MakePath("托盘", E_PathType.输送线, 100, "木托盘", false, pallets, stack);   // the pallet waits at the end
            MakePath("码垛", E_PathType.输送线, 6, "料箱", true, boxes, arm, stack);     // boxes
            Play("托盘");
            Play("码垛");
            Assert.IsType<ECS.MotionSimulationFuncs.RoboticArmMotion>(Animator.MotionOfEntities[arm.ID]);

            var pallet = Goods();
            Assert.True(RunPaced(() => (pallet = Goods()).Count == 1 && pallet[0].position.z > 0, 20, 50));   // the pallet waits on the stack conveyor
            var tray = new List<Transform>();
            Assert.True(RunPaced(() => (tray = Object.FindObjectsOfType<RoboticTray>().SelectMany(t => t.transform.Cast<Transform>()).ToList()).Count == 3, 120, 50));
            Assert.Equal(3, tray.Select(b => b.position).Distinct(new Vec3Comparer(0.1f)).Count());   // set down on their slots, beside one another
            Assert.All(tray, b => Assert.True(Vector3.Distance(b.position, pallet[0].position) < 1));
            Assert.True(RunPaced(() => Goods("木托盘-料箱垛").Count == 1, 300, 50));    // eight boxes: the stack replaces the pallet
            var done = Goods("木托盘-料箱垛").Single();
            Assert.True(RunPaced(() => !done.gameObject.activeInHierarchy, 30, 50));   // and goes on to the path's end
        }
    }
}
