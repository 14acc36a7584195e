using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Ecs
{
    /// <summary>The wrapping machine, the palletizer and the lifts, dragged out of the model library, snapped to
    /// straight conveyors and played on a path with goods; their views' own fields, and the outbound station's dock.</summary>
    public class MachineKindTests
    {
        const string Area = "RightWindow/DevInfoView/";

        /// <summary>Where each part of the model is and how it is stretched.</summary>
        static string Pose(Entity e) => string.Join(";", e.ModelTrans.GetComponentsInChildren<Transform>().Select(t => $"{t.name}{t.localPosition}{t.localScale}"));

        /// <summary>The active deck of that name on the model's carrier.</summary>
        static bool HasDeck(Entity e, string name) => e.ModelTrans.Find("载货台").Cast<Transform>().Any(t => t.name == name && t.gameObject.activeSelf);

        /// <summary>Each machine snapped between a feeding and a taking conveyor, then on the path page a path through each three
        /// made, then each played, pallets fed every 2 s: goods (of that name) reach each taking conveyor, with nothing thrown.</summary>
        static void GoodsPassThrough(string goods, params Entity[] machines)
        {
            var ends = machines.Select(m => Conveyors(m, 0, 1)).ToArray();
            for (int i = 0; i < machines.Length; i++) MakePath("P" + i, E_PathType.输送线, 2, "木托盘", true, ends[i].feed, machines[i], ends[i].take);
            for (int i = 0; i < machines.Length; i++) Play("P" + i);
            var reached = new bool[machines.Length];
            NothingThrown(() => Assert.True(RunPaced(() =>
            {
                for (int i = 0; i < reached.Length; i++)
                    reached[i] |= Goods(goods).Any(g => (g.position - ends[i].take.ModelTrans.position).magnitude < 0.5f);
                return reached.All(r => r);
            }, 200, 50), "no goods reached the conveyor after " + string.Join(", ", machines.Where((m, i) => !reached[i]).Select(m => m.ModelTrans.name))));
        }

        /// <summary>The text typed into a field of the machine's view (what it changed checked), then the step undone on the tool
        /// bar: every part is back where it was.</summary>
        static void TypedAndUndone(Entity machine, string field, string text, System.Action changed)
        {
            var pose = Pose(machine);
            Player.Type(Area + field, text);
            changed();
            EditingJobTests.Tool("ShangYiBu");
            Assert.Equal(pose, Pose(machine));
        }

        [Fact]
        public void TheWrappingMachinesChainAndHeightTypedIntoItsViewAreUndoneAndItCarriesGoodsBetweenConveyors()
        {
            Player.OpenEditor();
            var wrapper = Place("100", Vector3.zero);
            TypedAndUndone(wrapper, "PropertyView_缠膜/_SizeOfChild/ZItem/InputField (TMP)", "300",               // the chain 1 m longer
                () => Assert.Equal(1.5f, wrapper.ModelTrans.Find("接口").GetChild(1).localPosition.z, 2));
            TypedAndUndone(wrapper, "PropertyView_缠膜/_HeightOfWrappingMachine", "275",                         // the frame 40 cm higher
                () => Assert.Equal(0.2f, wrapper.ModelTrans.Find("顶板").localPosition.y, 2));
            GoodsPassThrough("木托盘", wrapper);
        }

        [Fact]
        public void ThePalletizersChainTypedIntoItsViewIsUndoneAndItHandsOnStacksOfEightPallets()
        {
            Player.OpenEditor();
            var palletizer = Place("101", Vector3.zero);
            TypedAndUndone(palletizer, "PropertyView_码分/_SizeOfChild/XItem/InputField (TMP)", "160",           // the chain and the frame 40 cm wider
                () => Assert.Equal(0.2f, palletizer.ModelTrans.Find("右侧").localPosition.x, 2));
            GoodsPassThrough("木托盘垛", palletizer);
        }

        [Fact]
        public void TheFourLiftsCarryGoodsBetweenConveyors()
        {
            Player.OpenEditor();
            GoodsPassThrough("木托盘", new[] { "102", "103", "104", "105" }.Select((id, i) => Place(id, new Vector3(3 * i - 4.5f, 0, 0))).ToArray());
        }

        [Fact]
        public void TheOutboundStationsViewSwitchesItsDockAndUndoTakesItBack()
        {
            Player.OpenEditor();
            Place("102", Vector3.zero);                                          // a lift (of type 1) placed and deleted first
            EditingJobTests.Tool("ShanChu");
            var dock = Player.Find<TMP_Dropdown>(Area + "PropertyView_落地机/cargoTypeDropdown");
            Place("39", Vector3.zero);                                           // a station switched to 辊道 and deleted
            dock.value = 1;
            NothingThrown(() => EditingJobTests.Tool("ShanChu"));
            var station = Place("39", Vector3.zero);
            var other = Place("39", new Vector3(6, 0, 0));                       // another on 链式
            Click(station.ModelTrans.position);
            Assert.True(HasDeck(station, "落地机-链式载货台") && !HasDeck(station, "落地机-辊道载货台"));
            Assert.Equal("链式", dock.options[dock.value].text);                   // the view shows the chain deck chosen
            NothingThrown(() =>
            {
                dock.value = 1;
                Assert.True(HasDeck(station, "落地机-辊道载货台") && !HasDeck(station, "落地机-链式载货台"));
                dock.value = 0;
                Assert.True(HasDeck(station, "落地机-链式载货台") && !HasDeck(station, "落地机-辊道载货台"));
                dock.value = 1;
            });
            Click(other.ModelTrans.position);                                    // selected after the one on 链式, then undone:
            Click(station.ModelTrans.position);
            EditingJobTests.Tool("ShangYiBu");                                   // that selection taken back, no step of its view
            Assert.Equal((other.ID, "链式"), (Interactions.selectedEntities.Keys.Single(), dock.options[dock.value].text));
            EditingJobTests.Tool("ShangYiBu");                                   // the other's selection, then its switch
            EditingJobTests.Tool("ShangYiBu");
            Assert.True(HasDeck(station, "落地机-链式载货台") && !HasDeck(station, "落地机-辊道载货台"));
        }
    }
}
