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
    /// <summary>Job 2: a playing conveyor path spawns goods at its head and hands them on device to device.</summary>
    public class PlaybackTests
    {
        /// <summary>Two linked straight conveyors, 2 m each along +z, on path P1.</summary>
        static MotionSimulationSystem.MotionPathInfo Line(int loadingHz)
        {
            Boot();
            var a = Conveyor(new Vector3(0, 0, 0));
            var b = Conveyor(new Vector3(0, 0, 2));
            Link(a, 1, b, 0);
            var path = MakePath("P1", E_PathType.输送线, a, b);
            path._LoadingHZ = loadingHz;
            return path;
        }

        static List<Transform> Goods() =>
            Object.FindObjectsOfType<Transform>().Where(t => t.name == "木托盘" && t.gameObject.activeInHierarchy).ToList();

        /// <summary>Runs the frames and returns when goods appeared (the time of the frame).</summary>
        static List<float> Spawns(int frames)
        {
            var spawns = new List<float>();
            var before = new HashSet<Transform>();
            for (int f = 0; f < frames; f++)
            {
                EngineHost.Step();
                var now = Goods().ToHashSet();
                if (now.Any(g => !before.Contains(g))) spawns.Add(Time.time);
                before = now;
            }
            return spawns;
        }

        [Fact]
        public void GoodsSpawnAtTheHeadEveryLoadingPeriodAndTravelAtTheTableSpeedUntilStopped()
        {
            var path = Line(5);
            Assert.True(Paths.PlayTheMotionPath("P1"));
            Assert.All(path._PathEntityIDs, id => Assert.IsType<LinearMotion>(Animator.MotionOfEntities[id]));

            EngineHost.Run(120);                                    // 2 s at the table's 50 cm/s
            var first = Assert.Single(Goods());
            Assert.Equal(1f, first.position.z, 1);

            EngineHost.Run(150);                                    // handed on to the tail, hidden at its middle
            Assert.Empty(Goods());

            var spawns = Spawns(600);
            Assert.Equal(2, spawns.Count);                          // at 5 s and 10 s
            Assert.Equal(5f, spawns[0], 0);
            Assert.Equal(5f, spawns[1] - spawns[0], 1);

            Paths.StopPlayTheMotionPath("P1");
            Assert.False(path._Playing.Value);
            EngineHost.Step();
            Assert.Empty(Goods());
            Assert.Empty(Spawns(600));
        }

        [Fact]
        public void ASpawnTheHeadRefusesIsTriedAgainASecondLater()
        {
            Line(1);                                                // every second, but a conveyor holds one load
            Paths.PlayTheMotionPath("P1");
            var spawns = Spawns(600);
            Assert.True(spawns.Count >= 3);
            Assert.All(spawns.Zip(spawns.Skip(1), (x, y) => y - x), gap =>
            {
                Assert.True(gap > 1.5f);                            // not every second: the head was taken
                Assert.Equal(System.Math.Round(gap), gap, 1);       // but on a whole second, one retry after another
            });
        }

        [Fact]
        public void AHeadInsideAnotherPlayingPathSpawnsForItsOwnPathOnceThatPathStops()
        {
            Boot();
            var a = Conveyor(new Vector3(0, 0, 0));
            var b = Conveyor(new Vector3(0, 0, 2));
            var c = Conveyor(new Vector3(0, 0, 4));
            Link(a, 1, b, 0);
            Link(b, 1, c, 0);
            var outer = MakePath("P1", E_PathType.输送线, a, b, c);
            outer._LoadingHZ = 30;
            var inner = MakePath("P2", E_PathType.输送线, b, c);
            inner._LoadingHZ = 3;
            Assert.True(Paths.PlayTheMotionPath("P1"));
            Assert.True(Paths.PlayTheMotionPath("P2"));             // b is fed by P1: no spawner of its own
            Assert.Single(Spawns(60 * 5));                          // P1's first goods only

            Paths.StopPlayTheMotionPath("P1");
            var spawns = Spawns(60 * 10);
            Assert.True(spawns.Count >= 3);                         // P2's own rate, not P1's
            Assert.All(spawns.Zip(spawns.Skip(1), (x, y) => y - x), gap => Assert.Equal(3f, gap, 1));
            EngineHost.Run(60 * 3);
            Assert.All(Goods(), g => Assert.True(g.position.z > 1.9f));   // they run on P2, from b to c
        }
    }
}
