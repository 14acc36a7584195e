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
        public void TheMecanumWheelSorterSendsGoodsOutSidewaysAndLaysOutItsWheelsAsItIsResized()
        {
            Player.OpenEditor();
            NothingThrown(() =>
            {
                var sorter = Place("96", Vector3.zero);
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
