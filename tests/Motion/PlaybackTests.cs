using System.Collections.Generic;
using System.Linq;
using ECS.MotionSimulationFuncs;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Motion
{
    /// <summary>Job 2: a playing conveyor path spawns goods at its head and hands them on device to device.</summary>
    public class PlaybackTests
    {
        /// <summary>Straight conveyors from the library, each released just past the last one's output (2 m along +z),
        /// where the snap links them; the first <paramref name="length"/> m long through its size.</summary>
        static ECS.Entity[] Line(int count, int length = 200)
        {
            Player.OpenEditor();
            var line = new List<ECS.Entity> { Place("8", Vector3.zero) };
            Click(Vector3.zero);
            Player.Type("RightWindow/DevInfoView/PropertyView/SizeItem/ZItem/InputField (TMP)", length.ToString());   // its length typed into its property view
            for (int i = 1; i < count; i++)
            {
                var output = line[i - 1].ModelTrans.Find("接口").GetChild(1).position;
                line.Add(Place("8", output + new Vector3(0.2f, 0, 1.2f)));
                Assert.Equal(line[i].ID, Links(line[i - 1])[1]);                // the snap links output to input
                Assert.Equal(line[i - 1].ID, Links(line[i])[0]);
            }
            return line.ToArray();
        }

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
            var line = Line(2, 300);
            Assert.Equal(new Vector3(0, 0, 1.5f), line[0].ModelTrans.Find("接口").GetChild(1).localPosition);   // stretched to 3 m
            Assert.Equal(new Vector3(0, 0, 2.5f), line[1].ModelTrans.position);                              // snapped to its end
            var path = MakePath("P1", E_PathType.输送线, 6, "木托盘", true, line);
            Play("P1");
            Assert.True(path._Playing.Value);
            Assert.All(path._PathEntityIDs, id => Assert.IsType<LinearMotion>(Animator.MotionOfEntities[id]));

            EngineHost.Run(120);                                    // 2 s at the table's 50 cm/s from the head's middle
            var first = Assert.Single(Goods());
            Assert.Equal(1f, first.position.z, 1);

            EngineHost.Run(200);                                    // handed on to the tail, hidden at its middle
            Assert.Empty(Goods());

            var spawns = Spawns(720);
            Assert.Equal(2, spawns.Count);                          // at 6 s and 12 s
            Assert.Equal(6f, spawns[1] - spawns[0], 1);

            Play("P1", stop: true);
            Assert.False(path._Playing.Value);
            EngineHost.Step();
            Assert.Empty(Goods());
            Assert.Empty(Spawns(600));
        }

        [Fact]
        public void ASpawnTheHeadRefusesIsTriedAgainASecondLater()
        {
            MakePath("P1", E_PathType.输送线, 1, "木托盘", true, Line(2));   // every second, but a conveyor holds one load
            Play("P1");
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
            var line = Line(3);
            var outer = MakePath("P1", E_PathType.输送线, 30, "木托盘", true, line);
            var inner = MakePath("P2", E_PathType.输送线, 3, "木托盘", true, line[1], line[2]);
            Play("P1");
            Play("P2");                                             // the middle one is fed by P1: no spawner of its own
            Assert.True(outer._Playing.Value && inner._Playing.Value);
            Assert.Single(Spawns(60 * 5));                          // P1's first goods only

            Play("P1", stop: true);
            var spawns = Spawns(60 * 10);
            Assert.True(spawns.Count >= 3);                         // P2's own rate, not P1's
            Assert.All(spawns.Zip(spawns.Skip(1), (x, y) => y - x), gap => Assert.Equal(3f, gap, 1));
            EngineHost.Run(60 * 3);
            Assert.All(Goods(), g => Assert.True(g.position.z > 1.9f));   // they run on P2, from the middle one on
        }
    }
}
