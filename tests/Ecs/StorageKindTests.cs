using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Ecs
{
    /// <summary>The spiral elevator, the CTU, the plane (partition) shelves and the AGV work area from the model library,
    /// each changed through its own property view's field (the change undone from the tool bar); the spiral elevator fed by a
    /// conveyor snapped at its foot.</summary>
    public class StorageKindTests
    {
        const string Area = "RightWindow/DevInfoView/";

        /// <summary>The editor with the model of row <paramref name="id"/> placed from the library and selected.</summary>
        static Entity Placed(string id)
        {
            Player.OpenEditor();
            return Place(id, new Vector3(2, 0, 2));
        }

        static void Choose(string dropdown, int index) => Player.Find<TMP_Dropdown>(Area + dropdown).value = index;

        [Fact]
        public void TheSpiralElevatorsAngleTurnsItsTopInterfaceAndUndoTurnsItBack()
        {
            var top = Placed("110").ModelTrans.Find("接口").GetChild(1);
            Choose("PropertyView_ScrewElevator/mAngleDropdown", 1);                      // 90°
            Assert.Equal(90, top.localEulerAngles.y, 1);
            Assert.Equal(1.13f, top.localPosition.x, 2);                                  // out of the side it turned to
            EditingJobTests.Tool("ShangYiBu");
            Assert.Equal(0, top.localEulerAngles.y, 1);
            Assert.Equal(-0.83f, top.localPosition.x, 2);
        }

        [Fact]
        public void TheCtusTypeGivesItsSlotsAndHeightAndUndoTakesThemBack()
        {
            var ctu = Placed("111");
            var slots = ctu.ModelTrans.Find("货格根节点");
            Choose("PropertyView-CTU/numType", 3);                                        // 10 slots
            Assert.Equal(10, slots.childCount);
            Assert.Equal(7.2f, Trans(ctu).GetTheModelsSize().y, 2);                       // four slots of 0.6 m more
            EditingJobTests.Tool("ShangYiBu");
            Assert.Equal(6, slots.childCount);
            Assert.Equal(4.8f, Trans(ctu).GetTheModelsSize().y, 2);
        }

        [Fact]
        public void ThePartitionShelfsDoubleDepthDoublesItsBoardsAndUndoTakesItBack()
        {
            var boards = Placed("69").ModelTrans.Find("隔板");
            Assert.Equal(2, boards.childCount);                                           // as placed: its 单伸 layout
            Player.Type(Area + "PropertyView-calnovo/mDanYuanChiCunNode/XItem/InputField (TMP)", "80");   // its cells' width typed first
            Assert.Equal(0.8f, boards.GetChild(0).localScale.x, 2);                       // its boards laid out by it
            Choose("PropertyView-calnovo/mHJType", 1);                                    // 双伸
            Assert.Equal(4, boards.childCount);
            var type = Player.Find<TMP_Dropdown>(Area + "PropertyView-calnovo/mHJType");
            EditingJobTests.Tool("ShangYiBu");
            Assert.Equal((2, "单伸"), (boards.childCount, type.options[type.value].text));
            EditingJobTests.Tool("XiaYiBu");                                              // redone
            Assert.Equal((4, "双伸"), (boards.childCount, type.options[type.value].text));
        }

        [Fact]
        public void TheAgvWorkAreaOpensItsOwnViewWhoseSizeStretchesTheArea()
        {
            var area = Placed("48");
            Assert.True(Player.Find<PropertyView_AgvWorkArea>(Area + "PropertyView_Agv工作区").gameObject.activeSelf);
            Assert.Equal(new Vector3(5, 0.1f, 5), area.ModelTrans.Find("区域").localScale);            // 5 × 5 m as placed
            Player.Type(Area + "PropertyView_Agv工作区/SizeItem/XItem/InputField (TMP)", "800");
            Assert.Equal(8, area.ModelTrans.Find("区域").localScale.x, 2);
            Click(new Vector3(2, 0, -4));                                                        // the floor
            Assert.Empty(Interactions.selectedEntities);
            Click(new Vector3(5.5f, 0, 2));                                                      // beyond its first 5 m
            Assert.True(Interactions.selectedEntities.ContainsKey(area.ID));
        }

        [Fact]
        public void TheSpiralElevatorTakesAConveyorAtItsFootAndCarriesItsGoodsUpItsClimb()
        {
            var spiral = Placed("110");
            var foot = spiral.ModelTrans.Find("接口").GetChild(0);
            var feed = Place("8", foot.position + foot.forward * 1.1f);                    // runs along +z, into the foot
            Assert.Contains(spiral.ID, Links(feed));
            MakePath("UP", MotionSimulationSystem.E_PathType.输送线, feed, spiral);
            Play("UP");
            NothingThrown(() => Assert.True(RunPaced(() => Goods().Any(g => g.position.y > 7), 120, 50), "no goods reached the top"));
        }
    }
}
