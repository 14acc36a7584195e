using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using Xunit;
using static Tests.Motion.MotionWorld;

namespace Tests.Motion
{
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
                typeof(sxRgv).GetField(part).SetValue(cart, go);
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
