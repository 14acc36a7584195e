/*
 * Checks two ordering rules. The lift ledger and the floor registry are driven directly: a lift
 * takes tasks in one direction until every one of them is cleared, and the floor registry counts
 * each taken floor. The task centre gets a minimal hand-built scene with one car, one hoist and
 * one pallet, so that its outbound queue can be checked. That scene is wired through
 * WarehouseDevModels before any task is added.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Motion
{
    /// <summary>The ordering rules the warehouse tasks rest on: lifts, floors and the task centre's queues.</summary>
    public class TaskRuleTests
    {
        [Fact]
        public void ALiftServesOneDirectionAtATimeAndAFloorOneTask()
        {
            var lifts = new SxLiftTaskLedger();
            lifts.RegisterLift((0, 4));
            Assert.True(lifts.TryAdd((0, 4), TiShengJiTaskDirection.Inbound, TiShengJiTaskExecutor.TiShengJi, "InboundLift", "P1"));
            // A second inbound task on the same lift is accepted even with another executor,
            // because the lift keeps a direction rather than a single owner.
            Assert.True(lifts.TryAdd((0, 4), TiShengJiTaskDirection.Inbound, TiShengJiTaskExecutor.Rgv, "InboundRgv", "P2"));
            Assert.False(lifts.CanUseDirection((0, 4), TiShengJiTaskDirection.Outbound));
            Assert.False(lifts.TryAdd((0, 4), TiShengJiTaskDirection.Outbound, TiShengJiTaskExecutor.TiShengJi, "OutboundLift", "P3"));
            // Outbound opens only once both inbound tasks are gone: P1's is completed and P2's is
            // dropped with its path.
            lifts.Complete((0, 4), TiShengJiTaskExecutor.TiShengJi, "InboundLift", "P1");
            lifts.RemoveByPath("P2");
            Assert.True(lifts.TryAdd((0, 4), TiShengJiTaskDirection.Outbound, TiShengJiTaskExecutor.TiShengJi, "OutboundLift", "P3"));

            var floors = new SxFloorTaskRegistry();
            var reservation = new SxInboundReservation { pathName = "P1", entryPos = (1, 4), targetLayer = 2 };
            Assert.True(floors.TryAddInboundReservation((0, 4), reservation));
            // The lift position at (0, 4) already holds P1's reservation, so this one is refused
            // even though its target layer differs.
            Assert.False(floors.TryAddInboundReservation((0, 4), new SxInboundReservation { pathName = "P2", targetLayer = 1 }));
            var task = floors.CreateTaskId();
            Assert.NotEqual(task, floors.CreateTaskId());
            // P3's task takes layer 1, and P1's reservation already holds layer 2.
            floors.AssignTaskLayer("P3", task, 1);
            Assert.Equal(new HashSet<int> { 1, 2 }, floors.GetOccupiedLayers());   // both floors taken: no third task goes to them
            floors.ReleaseTaskLayersByPath("P3");
            // Releasing by path frees only P3's layer; the reservation's layer 2 stays taken.
            Assert.Equal(new HashSet<int> { 2 }, floors.GetOccupiedLayers());
        }

        [Fact]
        public void ACarKeepsOnePendingOutboundTaskAndARepeatedTaskIsDropped()
        {
            EngineHost.Reset();
            var shelves = new GameObject("子母车货架");
            var devs = shelves.AddComponent<WarehouseDevModels>();
            var centre = shelves.AddComponent<TaskCenterSystem>();
            // The centre finds the car through this device list, and the car's RealCode is the key
            // every later call passes.
            centre._warehouseDevModels = devs;
            centre.CarType = "子母车";
            devs.AddNewDev(new DevModel { RealCode = "子母车-0-0", DeviceName = "子母车", Obj = new GameObject("子母车-0-0") });
            var hoist = new GameObject("0-0").AddComponent<GALDEREXGoodsHoist>();
            hoist.CurModel = new DevModel { RealCode = "0-0", DeviceName = "货物提升机" };
            var pallet = new GameObject("托盘").AddComponent<Pallet>();

            // Every call uses the same nodes, car, hoist, pallet and path, with only the task
            // number varying, so passing the same number again repeats the task.
            void Add(string taskNo) => centre.AddZMCTask(new StackerTaskNode(), new StackerTaskNode(), "子母车-0-0", hoist, pallet,
                null, null, taskNo, TaskTypeEnum.出库, "P1", 0, 0, 0, null);
            Assert.True(centre.CanAddOutTask("子母车-0-0"));
            Add("T1");
            Assert.False(centre.CanAddOutTask("子母车-0-0"));                     // one outbound waits per car
            Add("T1");                                                           // the same task again: dropped
            // Because the repeated T1 was dropped, finishing T1 once leaves the car with nothing
            // pending.
            centre.FinishDevTaskInfo(new ZMCTaskInfo { DevRealCode = "子母车-0-0", TaskNo = "T1" });
            Assert.True(centre.CanAddOutTask("子母车-0-0"));                      // nothing else waits
            Add("T2");
            Assert.False(centre.CanAddOutTask("子母车-0-0"));
        }
    }
}
