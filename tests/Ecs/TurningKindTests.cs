using System.Linq;
using ECS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Motion.Layout;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

namespace Tests.Ecs
{
    /// <summary>The turning kinds of the model library (rows 93-96) at their own jobs: the rotating conveyor turns its goods
    /// by the turn chosen in its view, the curves take their angle and side from theirs and undo gives them back, the
    /// Mecanum wheel sorter sends goods out sideways.</summary>
    public class TurningKindTests
    {
        const string Area = "RightWindow/DevInfoView/";

        /// <summary>The goods' heading (degrees about the vertical) wherever each test asks, until the first goods are hidden at
        /// the path's end.</summary>
        static void Follow(System.Action<Vector3, float> seen)
        {
            Transform goods = null;
            Assert.True(RunPaced(() =>
            {
                goods ??= Goods().FirstOrDefault();
                if (goods != null && goods.gameObject.activeInHierarchy) seen(goods.position, goods.eulerAngles.y);
                return goods != null && !goods.gameObject.activeInHierarchy;
            }, 60, 1000), "the goods never reached the path's end");
        }

        [Fact]
        public void TheRotatingConveyorTurnsItsGoodsByTheTurnChosenInItsView()
        {
            Player.OpenEditor();
            float onFeed = 0, onMid = 0, onTake = 0;
            NothingThrown(() =>
            {
                var first = Place("93", Vector3.zero);
                var (feed, mid) = Conveyors(first, 0, 3);                      // in at its back, out at its right (+x)
                var second = Place("93", new Vector3(3.3f, 0, 0));             // its left snapped to the middle conveyor's end
                Assert.Contains(mid.ID, Links(second));
                var take = Place("8", second.ModelTrans.Find("接口/接口1").position + Vector3.forward * 1.1f);   // out at its front
                Assert.Contains(second.ID, Links(take));
                Click(second.ModelTrans.position);
                Assert.Equal("90°", Player.Find<TMP_Text>(Area + "PropertyView-旋转/rotationType/Caption").text);   // the table's turn
                Player.Find<TMP_Dropdown>(Area + "PropertyView-旋转/rotationType").value = 1;                          // 180°
                MakePath("P", E_PathType.输送线, 10, "木托盘", true, feed, first, mid, second, take);
                Play("P");
                Follow((at, heading) =>
                {
                    if (at.z < -1) onFeed = heading;
                    else if (at.x > 1 && at.x < 2.2f) onMid = heading;
                    else if (at.z > 1) onTake = heading;
                });
            });
            Assert.Equal(270, Mathf.Repeat(onMid - onFeed, 360), 0);           // a quarter turn on the first
            Assert.Equal(180, Mathf.Repeat(onTake - onMid, 360), 0);           // a half turn on the second
        }

        [Fact]
        public void ACurvesAngleAndSideChangeItsModelAndUndoTakesThemBack()
        {
            Player.OpenEditor();
            const string view = Area + "PropertyView-转弯辊道机/";
            NothingThrown(() =>
            {
                foreach (var (id, x) in new[] { ("94", 0f), ("95", 6f) })
                {
                    var curve = Place(id, new Vector3(x, 0, 0));
                    Conveyors(curve, 0, 1);                                     // snapped at its entry and its exit
                    var exit = curve.ModelTrans.Find("接口").GetChild(1);
                    Assert.Equal(90, exit.localEulerAngles.y, 1);              // a quarter turn to the right
                    Click(curve.ModelTrans.position);
                    Player.Find<TMP_Dropdown>(view + "mAngleDropdown").value = 1;   // 45°
                    Assert.Equal(45, exit.localEulerAngles.y, 1);
                    Player.Find<Toggle>(view + "mLeftDirTog").isOn = true;
                    Assert.Equal(315, exit.localEulerAngles.y, 1);             // 45° to the left
                    if (id == "94") Assert.Equal(6, curve.ModelTrans.Find("面板").childCount);   // a roller every 7.5°

                    EditingJobTests.Tool("ShangYiBu");
                    Assert.Equal(45, exit.localEulerAngles.y, 1);
                    Assert.True(Player.Find<Toggle>(view + "mRightDirTog").isOn);
                    EditingJobTests.Tool("ShangYiBu");
                    Assert.Equal(90, exit.localEulerAngles.y, 1);
                    Assert.Equal(3, Player.Find<TMP_Dropdown>(view + "mAngleDropdown").value);
                    if (id == "94") Assert.Equal(12, curve.ModelTrans.Find("面板").childCount);

                    Player.Type(view + "mTurnRollerSizeItem/XItem/InputField (TMP)", "100");   // its radius, 63 → 100 cm
                    Assert.Equal(new Vector3Int(165, 70, 165), Trans(curve).Size.Value);
                    Player.Type(view + "mTurnRollerSizeItem/YItem/InputField (TMP)", "90");
                    Player.Type(view + "mTurnRollerSizeItem/YItem/InputField (TMP)", "110");  // raised twice, 40 cm in all
                    Assert.Equal(20, Trans(curve).Position.Value.y);                    // half of it, its feet kept on the floor
                    Assert.Equal(1.8f, curve.ModelTrans.Find("前腿1").localScale.y, 3);   // its 0.5 m legs 0.4 m longer
                }
            });
        }

        [Fact]
        public void TheMecanumWheelSorterSendsGoodsOutSidewaysAndLaysOutItsWheelsAsItIsResized()
        {
            Player.OpenEditor();
            NothingThrown(() =>
            {
                var sorter = Place("96", Vector3.zero);
                Assert.Equal(13 * 13, sorter.ModelTrans.Find("万向轮根节点").childCount);   // as placed, over 1.2 × 1.2 m
                Player.Type(Area + "PropertyView/SizeItem/XItem/InputField (TMP)", "150");
                Assert.Equal(16 * 13, sorter.ModelTrans.Find("万向轮根节点").childCount);   // a wheel every 9 cm, 1.5 × 1.2 m
                var (feed, take) = Conveyors(sorter, 0, 3);                     // in at its back, out at its right (+x)
                MakePath("P", E_PathType.输送线, 10, "木托盘", true, feed, sorter, take);
                Play("P");
                var sideways = false;
                Follow((at, _) => sideways |= at.x > 1.2f);                     // on the conveyor at its right
                Assert.True(sideways);
            });
        }
    }
}
