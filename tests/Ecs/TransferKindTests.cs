using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;
using static Tests.Screens.ModelLibraryTests;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Ecs
{
    /// <summary>The chain, roller and belt conveyors and transfer machines, the scanning door and the weighing
    /// machine (rows 84-92), listed in the library under their names in both languages, each raised and stretched through
    /// its property view and snapped between straight conveyors in a line that a path plays goods through.</summary>
    public class TransferKindTests
    {
        /// <summary>A size (cm) typed into the selected model's property view.</summary>
        static void Size(string axis, int cm) => Player.Type($"RightWindow/DevInfoView/PropertyView/SizeItem/{axis}Item/InputField (TMP)", cm.ToString());

        /// <summary>
        /// A line along +x (the camera sees furthest that way) at <paramref name="z"/>: straight conveyors with a kind between
        /// each two, each released just past the last one's output, where the snap links them; each kind raised 20 cm
        /// (undone) and stretched 50 cm (undone and redone) through its view as it comes, its output following.
        /// </summary>
        static Entity[] Line(float z, params string[] kinds)
        {
            var line = new List<Entity> { Place("8", new Vector3(-19, 0, z), 1) };
            foreach (var id in kinds.SelectMany(kind => new[] { kind, "8" }))
            {
                var output = line[^1].ModelTrans.Find("接口").GetChild(1).position;
                var model = Place(id, output + new Vector3(0.2f + (id == "90" ? 3 : id == "8" ? 1 : 0.75f), 0, 0.2f), 1);
                Assert.Equal(line[^1].ID, Links(model)[0]);                      // its input snapped to the last one's output
                Assert.Equal(model.ID, Links(line[^1])[1]);
                line.Add(model);
                if (id == "8") continue;
                var front = model.ModelTrans.Find("接口").GetChild(1);
                Size("Y", Trans(model).Size.Value.y + 20);
                Assert.Equal(0.2f, front.position.y, 2);                         // its output raised with its top
                EditingJobTests.Tool("ShangYiBu");
                Assert.Equal(0f, front.position.y, 2);
                var length = Trans(model).Size.Value.z + 50;
                Size("Z", length);
                Assert.Equal(length / 200f, front.localPosition.z, 2);           // its output moved out with its front
                EditingJobTests.Tool("ShangYiBu");
                Assert.Equal(length / 200f - 0.25f, front.localPosition.z, 2);   // undone, and redone
                EditingJobTests.Tool("XiaYiBu");
                Assert.Equal(length / 200f, front.localPosition.z, 2);
            }
            return line.ToArray();
        }

        [Fact]
        public void EachKindRaisedAndStretchedThroughItsViewSnapsBetweenStraightConveyorsAndCarriesGoodsOnAPath()
        {
            Player.OpenEditor();
            NothingThrown(() =>
            {
                var lines = new[] { Line(-5, "84", "85", "86", "87", "88"), Line(5, "89", "90", "91", "92") };
                MakePath("P1", E_PathType.输送线, 60, "木托盘", true, lines[0]);
                MakePath("P2", E_PathType.输送线, 60, "木托盘", true, lines[1]);
                Play("P1");
                Play("P2");
                var seen = new HashSet<uint>();                                  // the devices goods passed the middle of
                var devices = lines.SelectMany(line => line).ToList();
                Assert.True(RunPaced(() =>
                {
                    foreach (var goods in Goods())
                        seen.UnionWith(devices.Where(d => d.ModelTrans.InverseTransformPoint(goods.position).magnitude < 0.2f).Select(d => d.ID));
                    return lines.All(line => seen.Contains(line[^1].ID));
                }, 120, 1000), "the goods did not reach the last conveyors");
                Assert.Equal(devices.Select(d => d.ID), devices.Where(d => seen.Contains(d.ID)).Select(d => d.ID));   // carried through each
            });
        }

        [Fact]
        public void TheKindsAreListedInTheLibraryUnderTheirNamesInBothLanguages()
        {
            Player.OpenEditor();
            ClickClass("仓储设备类");
            EngineHost.Step();
            string[] names() => Rows.Where(r => r.TargetModel.ID >= 84 && r.TargetModel.ID <= 92).OrderBy(r => r.TargetModel.ID).Select(r => r.NameText.text).ToArray();
            Assert.Equal(new[] { "双链板组合机", "滚筒线体", "三链条装置", "三链提升转运机", "组合链板机", "双链板机", "伸缩皮带机", "扫描门", "称重测量机" }, names());
            Framework.LanguageTests.Choose("EnglishBtn");
            Assert.Equal(new[] { "Double chain plate combined conveyor", "Roller transfer line", "Three-chain conveyor", "Three-chain lifting transfer",
                "Combined chain plate conveyor", "Double chain plate conveyor", "Telescopic belt conveyor", "Scanning gate", "Weighing and measuring machine" }, names());
        }
    }
}
