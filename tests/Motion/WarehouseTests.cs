using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using Xunit;
using static Tests.Motion.MotionWorld;

namespace Tests.Motion
{
    sealed class Vec3Comparer : IEqualityComparer<Vector3>
    {
        readonly float _tolerance;
        public Vec3Comparer(float tolerance) => _tolerance = tolerance;
        public bool Equals(Vector3 a, Vector3 b) => Vector3.Distance(a, b) <= _tolerance;
        public int GetHashCode(Vector3 v) => 0;
    }

    /// <summary>Job 4: the warehouse systems store and fetch goods with their cars and lifts.</summary>
    public class WarehouseTests
    {
        /// <summary>Runs frames as the shelves' motion does (the grid's runtime state each frame) until done or the seconds pass.</summary>
        static bool Run(GridMap grid, System.Func<bool> done, float seconds)
        {
            for (int f = 0; f < seconds * 60; f++)
            {
                EngineHost.Step();
                grid.UpdateRuntimeState();
                if (done()) return true;
            }
            return false;
        }

        [Fact]
        public void TheFourWayShuttleGridStoresGoodsFromItsLiftAndFetchesThemBack()
        {
            Boot();
            var car = EngineHost.Prefab("四向穿梭车");                             // the cart and its two wheel sets
            var cart = car.AddComponent<sxRgv>();
            foreach (var part in new[] { "x", "z", "ding" })
            {
                var go = new GameObject(part);
                go.transform.SetParent(car.transform, false);
                cart.Set(part, go);
            }
            var shelf = new RgvShelves_DefComponent { liftingPoses = new List<Vector3Int>() };
            var goodsRoot = new GameObject("货物").transform;
            var carsRoot = new GameObject("小车").transform;
            int[,] maps = null;
            var grid = shelf.gridMap;
            grid.NewGridMap(6, 8, 2, goodsRoot, carsRoot, shelf, ref maps);     // 2 floors; main track at y = 4, lanes beside it
            var lift = new GameObject("提升机");
            new GameObject("载货台").transform.SetParent(lift.transform, false);
            lift.transform.position = grid.GetWorldPos(0, 4, 1);                 // outside the grid, at the main track's end
            grid.SetTiShengJi(0, 4, lift.transform);
            var carts = carsRoot.GetComponentsInChildren<sxRgv>();
            Assert.Equal(2, carts.Length);                                       // one per floor, at home
            Assert.All(carts, c => Assert.Equal((2, 1), c.GetPos()));
            EngineHost.Step();

            var goods = new GameObject("木托盘").transform;
            Assert.True(Run(grid, () => grid.CanGetGoods(0, 4, "P1"), 2));        // the conveyor asks before handing goods in
            grid.PutGoods(goods, grid.GetNearTiShengJiPos((0, 4)), (0, 4), "P1");
            var upper = carts.Single(c => c.Layer == 2);
            // lifted to the top floor, taken from the transfer cell and run down the lane to its deepest slot
            Assert.True(Run(grid, () => grid.GetGoods(2, (2, 8)) == goods.gameObject, 30));
            Assert.True(grid.nodesMap[2][2, 8].isGoods);
            Assert.Equal(grid.GetWorldPos(2, 8, 2).x, goods.position.x, 1);
            Assert.True(Run(grid, () => upper.GetPos() == (2, 1), 15));         // the cart goes home

            GameObject handedOut = null;
            Assert.True(grid.CanTakeGoods((0, 4)));
            Assert.True(grid.TakeGoods((0, 4), (0, 4), (g, path) => handedOut = g, "P1"));
            Assert.True(Run(grid, () => handedOut != null, 40));                 // fetched, lowered and handed to the conveyor
            Assert.Same(goods.gameObject, handedOut);
            Assert.False(grid.nodesMap[2][2, 8].isGoods);
            Assert.Equal(lift.transform.Find("载货台").position.y, goods.position.y, 1);
        }

        [Fact]
        public void AStackerShelfsCranesStoreGoodsFromOneConveyorAndFetchGoodsForAnother()
        {
            Boot();
            // the shelf's templates and the crane it adds per aisle (row 1's model), as the asset table gives them
            var art = Model("35", "立柱根节点/立柱", "顶部竖向固定杆/杆", "顶部横向固定杆/杆", "横杆根节点/横杆", "竖杆根节点/竖杆", "存货点", "提升机根节点");
            foreach (var template in new[] { "立柱根节点/立柱", "顶部竖向固定杆/杆", "顶部横向固定杆/杆", "横杆根节点/横杆", "竖杆根节点/竖杆" })
                art.transform.Find(template).gameObject.AddComponent<MeshRenderer>();
            art.transform.Find("存货点").gameObject.AddComponent<BoxCollider>();
            Model("1", "地轨", "天轨", "地轨端头-A", "地轨端头-B", "底座-前", "底座-中", "底座-后", "顶座-前", "顶座-中", "顶座-后", "立柱-1", "立柱-2",
                "动力部分", "载货台/前护栏", "载货台/上护栏", "载货台/后护栏", "载货台/底板", "载货台/前外货叉", "载货台/后外货叉", "载货台/前中货叉",
                "载货台/后中货叉", "载货台/前内货叉", "载货台/后内货叉");
            var rack = Place("35", new Vector3(0, 3, 0), 0, (new Vector3(0, 0, -6), Vector3.back));   // 6 m high, on the floor
            Coordinator.Instance.GetSystem<InteractionsSystem>().OnEvent_MouseClick(Trans(rack));
            var shelf = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(rack);
            shelf.levelNumber.Value = 4;                                         // as its property view sets them
            shelf.aisleNumber.Value = 2;
            shelf.rowsNumber.Value = 3;
            shelf.goodsRetentionRate.Value = 50;
            Coordinator.Instance.GetSystem<InteractionsSystem>().RemoveAllEntityFromSelected();
            var store = rack.ModelTrans.Find("存货点");
            Assert.Equal(48, store.childCount);                                 // half of 2 aisles × 2 sides × 3 rows × 4 levels
            Assert.Equal(2, rack.ModelTrans.Find("提升机根节点").childCount);     // a crane per aisle

            var feed = Conveyor(new Vector3(-0.63f, 0, -5));                     // at aisle 0's front, carrying in
            var take = Conveyor(new Vector3(0.63f, 0, -5), 180);                 // at aisle 1's front, carrying away
            LinkToShelf(feed, 1, rack);
            LinkToShelf(take, 0, rack);
            MakePath("IN", MotionSimulationSystem.E_PathType.输送线, feed, rack)._LoadingHZ = 100;
            MakePath("OUT", MotionSimulationSystem.E_PathType.输送线, rack, take)._LoadingHZ = 8;
            Assert.True(Paths.PlayTheMotionPath("IN"));
            Assert.True(Paths.PlayTheMotionPath("OUT"));
            Assert.IsType<ECS.MotionSimulationFuncs.StackerShelvesMotions>(Animator.MotionOfEntities[rack.ID]);
            var aisles = new[] { store.GetChild(0), store.GetChild(1) };          // the goods regrouped per aisle
            Assert.All(aisles, a => Assert.Equal(24, a.childCount));

            Transform fetched = null;
            var lastSeen = Vector3.zero;
            for (int f = 0; f < 60 * 25; f++)
            {
                EngineHost.Step();
                fetched ??= Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "塑料托盘-料箱垛" && t.gameObject.activeInHierarchy && !t.IsChildOf(store));
                if (fetched != null && fetched.gameObject.activeInHierarchy) lastSeen = fetched.position;
            }
            Assert.Equal(25, aisles[0].childCount);                             // the conveyor's goods, set down in aisle 0's left rack
            var stored = aisles[0].GetChild(24);
            Assert.Equal("木托盘", stored.name);
            Assert.Equal(-3.23f, stored.position.x, 1);
            Assert.InRange(stored.position.z, -3.9f, 3.9f);
            Assert.Equal(23, aisles[1].childCount);                             // one fetched from aisle 1, handed to the conveyor and hidden at its end
            Assert.False(fetched.gameObject.activeInHierarchy);
            Assert.Equal(0.63f, lastSeen.x, 2);
            Assert.True(lastSeen.z < -4.5f);
        }

        /// <summary>A pooled part the shelves ask the asset table for by name: a box with the named children (a/b for nested ones).</summary>
        static GameObject Part(string key, params string[] children)
        {
            var part = EngineHost.Prefab(key);
            part.AddComponent<MeshRenderer>();
            foreach (var child in children) Tests.Framework.Prefabs.Child(part.transform, child);
            return part;
        }

        /// <summary>The model of table row <paramref name="tableID"/> with its part roots, each holding a template with a renderer.</summary>
        static GameObject Shelf(string tableID, params string[] templates)
        {
            var model = Model(tableID, templates);
            foreach (var template in templates.Where(t => t.Contains('/')))
                model.transform.Find(template).gameObject.AddComponent<MeshRenderer>();
            model.transform.Find("主轨道").gameObject.AddComponent<BoxCollider>();
            return model;
        }

        /// <summary>
        /// Plays an inbound path (feed → shelves) and an outbound one (shelves → take) and runs until a stored pallet
        /// has been handed to the outbound conveyor and hidden at its end, and the feed's first goods sit in a slot.
        /// </summary>
        static (Transform fetched, Vector3 lastSeen, Transform stored) InAndOut(Entity rack, Entity feed, Entity take, Transform store,
            System.Func<Transform, bool> isStored, float seconds)
        {
            MakePath("IN", MotionSimulationSystem.E_PathType.输送线, feed, rack)._LoadingHZ = 8;
            MakePath("OUT", MotionSimulationSystem.E_PathType.输送线, rack, take)._LoadingHZ = 8;
            Assert.True(Paths.PlayTheMotionPath("IN"));
            Assert.True(Paths.PlayTheMotionPath("OUT"));
            Transform fetched = null, fed = null;
            var lastSeen = Vector3.zero;
            var stored = store.Cast<Transform>().ToHashSet();
            RunPaced(() =>
            {
                fed ??= Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "木托盘" && t.gameObject.activeInHierarchy);
                fetched ??= stored.FirstOrDefault(t => t.parent != store);
                if (fetched != null && fetched.gameObject.activeInHierarchy) lastSeen = fetched.position;
                return fetched != null && !fetched.gameObject.activeInHierarchy && fed != null && isStored(fed);
            }, seconds, 25);
            EngineHost.Run(60);                                                 // the stored goods are set down
            return (fetched, lastSeen, fed);
        }

        static int Filled(Dictionary<string, List<Stack<StorageModel>>> stacks)
        {
            try { return stacks.Values.Sum(s => s[1].Count); }
            catch (System.InvalidOperationException) { return -1; }            // being rebuilt
        }

        [Fact]
        public void AMultiShuttleShelfsCarStoresConveyorGoodsAndFetchesStoredGoodsThroughItsLiftsAndBufferStations()
        {
            Boot();
            Random.InitState(1);
            Shelf("68", "主轨道/轨道", "立柱/立柱", "存货点", "小车根节点", "载货托板/托板", "缓存台/缓存台/边框1", "缓存台/缓存台/边框2",
                "缓存台/缓存台/65滚筒", "多穿库提升机", "小车换层提升机", "端头架/梁");
            Part("边框1"); Part("边框2"); Part("65滚筒"); Part("料箱");
            Part("多穿库提升机", "载货台");                                      // the goods lifts' carrier
            Part("小车换层提升机", "载货台");                                    // the car lift's
            Part("库内穿梭车", "外叉", "内叉/左", "内叉/右");                     // the car and its forks
            // the shelf's two interfaces, at its goods lifts
            var rack = Place("68", Vector3.zero, 0, (new Vector3(-1.2f, 0, -4.54f), Vector3.back), (new Vector3(1.2f, 0, -4.54f), Vector3.back));
            Coordinator.Instance.GetSystem<InteractionsSystem>().OnEvent_MouseClick(Trans(rack));  // entering its deformation builds it
            Assert.True(RunPaced(() => rack.ModelTrans.GetComponent<MultiShuttleWarehouseSystem>().mStorageDic.Count == 54, 30));  // its empty slots, before the user fills them
            Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(rack).goodsRetentionRate.Value = 50;   // as its property view sets it
            Coordinator.Instance.GetSystem<InteractionsSystem>().RemoveAllEntityFromSelected();
            var model = rack.ModelTrans;
            var shelves = model.GetComponent<MultiShuttleWarehouseSystem>();
            var devices = model.GetComponent<WarehouseDevModels>();
            Assert.True(RunPaced(() => Filled(shelves.mStorageDic) == 54, 30));  // the slot stacks are worked out on a worker thread
            Assert.Equal(new[] { "库内穿梭车-0-0" }, devices.GetDevsByName("库内穿梭车").Select(d => d.RealCode));   // a car for the aisle's ground level
            Assert.Equal(2, devices.GetDevsByName("货物提升机").Count);
            Assert.Single(devices.GetDevsByName("换层提升机"));
            Assert.Equal(6, devices.GetDevsByName("暂存台").Count);                                      // a buffer station a level and side
            Assert.Equal(54, shelves.mStorageDic.Count);                                                 // 2 sides × 9 ranks × 3 levels
            Assert.Equal(54, model.Find("存货点").childCount);                                            // half the 108 slots

            var feed = Conveyor(new Vector3(-1.2f, 0, -5.54f));
            var take = Conveyor(new Vector3(1.2f, 0, -5.54f), 180);
            LinkToShelf(feed, 1, rack);
            LinkToShelf(take, 0, rack);
            var (fetched, lastSeen, fed) = InAndOut(rack, feed, take, model.Find("存货点"),
                goods => shelves.mStorageDic.Values.Any(s => s[1].Any(slot => slot.goods == goods)), 600);
            Assert.NotNull(fetched);
            Assert.False(fetched.gameObject.activeInHierarchy);                  // fetched, lowered by lift 0-1 and hidden at the conveyor's end
            Assert.Equal(1.2f, lastSeen.x, 1);
            Assert.True(lastSeen.z < -4.5f);
            var slot = shelves.mStorageDic.Values.SelectMany(s => s[1]).Single(m => m.goods == fed);   // the feed's goods, stored
            Assert.Equal(shelves._goodsPosDictRule[slot.address], shelves._goodsRoot.InverseTransformPoint(fed.position), new Vec3Comparer(0.01f));
        }

        [Fact]
        public void AParentChildCarShelfsCarStoresConveyorGoodsAndFetchesStoredGoodsThroughItsHoists()
        {
            Boot();
            Random.InitState(1);
            Shelf("66", "主轨道/轨道", "连接竖梁/梁", "立柱/立柱", "存货点", "小车根节点", "托盘架/架", "库内提升机", "小车换层提升机");
            Part("方杆"); Part("107滚筒"); Part("链式托架"); Part("塑料托盘-料箱垛");
            Part("库内提升机", "载货台");
            Part("小车换层提升机", "载货台");
            Part("子母车", "载货台", "顶升", "子车");                             // the parent car, its jack and its child car
            var rack = Place("66", Vector3.zero, 0);
            Coordinator.Instance.GetSystem<InteractionsSystem>().OnEvent_MouseClick(Trans(rack));  // one level, 3 rows, 1 + 7 columns
            Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(rack).goodsRetentionRate.Value = 50;
            Coordinator.Instance.GetSystem<InteractionsSystem>().RemoveAllEntityFromSelected();
            var model = rack.ModelTrans;
            var shelves = model.GetComponent<GALDEREXSystem>();
            var devices = model.GetComponent<WarehouseDevModels>();
            RunPaced(() => devices.GetDevsByName("子母车").Count == 1, 30);
            Assert.Equal(new Vector3Int(1260, 215, 450), Trans(rack).Size.Value);  // 8 columns of 1.4 m and the aisle, 3 rows of 1.5 m
            Assert.Equal(new[] { "子母车-0-0" }, devices.GetDevsByName("子母车").Select(d => d.RealCode));
            Assert.Equal(new[] { "0-0", "0-1" }, devices.GetDevsByName("货物提升机").Select(d => d.RealCode).OrderBy(c => c));
            Assert.Single(devices.GetDevsByName("换层提升机"));
            Assert.Equal(6, shelves.mStorageDic.Count);                                                  // 2 sides × 3 rows
            Assert.Equal(12, Filled(shelves.mStorageDic));                                               // half the 24 slots
            var doors = model.Find("接口");
            Assert.Equal(2, doors.childCount);                                                           // an interface a hoist

            var feed = Conveyor(doors.GetChild(0).position + new Vector3(0, 0.33f, -1));
            var take = Conveyor(doors.GetChild(1).position + new Vector3(0, 0.33f, -1), 180);
            Link(feed, 1, rack, 0);
            Link(rack, 1, take, 0);
            var (fetched, lastSeen, fed) = InAndOut(rack, feed, take, model.Find("存货点"),
                goods => shelves.mStorageDic.Values.Any(s => s[1].Any(slot => slot.goods == goods)), 600);
            Assert.NotNull(fetched);
            Assert.False(fetched.gameObject.activeInHierarchy);                  // fetched by the child car, handed out by hoist 0-1, hidden at the conveyor's end
            Assert.Equal(doors.GetChild(1).position.x, lastSeen.x, 1);
            Assert.True(lastSeen.z < doors.GetChild(1).position.z);
            var slot = shelves.mStorageDic.Values.SelectMany(s => s[1]).Single(m => m.goods == fed);   // the feed's goods, taken from hoist 0-0 and stored
            Assert.Equal(slot.pos, shelves._goodsRoot.InverseTransformPoint(fed.position), new Vec3Comparer(0.01f));
        }

        [Fact]
        public void ARoboticArmsTrayStacksGoodsOnItsSlotsUntilFull()
        {
            Boot();
            var tray = new GameObject("托盘位").AddComponent<RoboticTray>();
            tray.Init();                                                         // the slots from Configs/Pallet/RoboicTrayData.csv
            tray.SetPalletType("木托盘-料箱垛", "料箱");
            var placed = new List<Vector3>();
            while (!tray.Finish && placed.Count < 20)
            {
                placed.Add(tray.transform.InverseTransformPoint(tray.GetGoodsPosition()));
                tray.AttachGoods(new GameObject("料箱"));
            }
            Assert.Equal(8, placed.Count);                                       // two layers of four
            Assert.Equal(8, placed.Distinct().Count());
            Assert.Equal(4, placed.Count(p => p.y < 0.3f));
        }
    }
}
