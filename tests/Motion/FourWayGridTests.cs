using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Motion.Layout;

namespace Tests.Motion
{
    /// <summary>Job 4: the four-way shuttle grid as its user lays it out: its size typed into its property view, its lifts
    /// marked on the cells of the view's grid pop-up, conveyors snapped to the lifts' interfaces, paths made on the path page
    /// and played.</summary>
    public class FourWayGridTests
    {
        const string View = "RightWindow/DevInfoView/PropertyView-四向车库/";

        [Theory]
        [InlineData(0)]
        [InlineData(1)]                                                         // the rack turned a quarter turn by the rotate key as it is dragged out
        public void TheLiftsMarkedOnTheGridsCellsTakeGoodsInFromOneConveyorAndFetchedGoodsOutToAnother(int turns)
        {
            Player.OpenEditor();
            Random.InitState(1);
            var rack = Place("34", Vector3.zero, turns);
            Click(rack.ModelTrans.position);
            Player.Type(View + "CargoColumn", "9");
            Player.Type(View + "CargoRow", "10");
            Player.Type(View + "CargoLayer", "2");
            Player.Type(View + "mGoodCreateInputField", "50");                  // half its slots filled
            Assert.Equal(new Vector3Int(1170, 435, 1500), Trans(rack).Size.Value);
            Assert.Equal(0, rack.ModelTrans.Find("接口").childCount);

            Player.Press(View + "openGridPopBtn");
            EngineHost.Run(3);
            var grid = Player.UI.UiRoot.GetComponentInChildren<GridPop>();
            var columns = grid.transform.Find("gridContent/x");                 // a column a row of the grid, with its border
            Assert.Equal((12, 11), (columns.Cast<Transform>().Count(c => c.gameObject.activeSelf), columns.GetChild(0).childCount));
            foreach (var (x, y) in new[] { (0, 4), (11, 4) })                   // the front and back ends of the main track
            {
                var cell = columns.GetChild(x).GetChild(y).GetComponent<Button>();
                Assert.True(cell.interactable);                                  // offered for a lift
                cell.onClick.Invoke();
            }
            Player.Press("SaveBtn", grid);
            Assert.False(grid.gameObject.activeSelf);
            Assert.Equal(2, rack.ModelTrans.Find("库内提升机").childCount);
            var ports = rack.ModelTrans.Find("接口");
            Assert.Equal(2, ports.childCount);                                   // an interface a lift, facing out of the rack
            Assert.Equal(2, rack.ModelTrans.Find("小车根节点").childCount);       // a shuttle a floor

            var (feed, take) = Conveyors(rack, 0, 1);                            // carrying in to the front lift, away from the back one
            Assert.Equal(new List<uint> { feed.ID, take.ID }, Links(rack));
            var store = rack.ModelTrans.Find("存货点");
            var (_, lastSeen, _) = InAndOut(rack, feed, take, goods => goods.parent == store && goods.gameObject.activeSelf, 300);
            Assert.IsType<ECS.MotionSimulationFuncs.MultiDirShelvesMotion>(Animator.MotionOfEntities[rack.ID]);
            Assert.True(Vector3.Dot(lastSeen - ports.GetChild(1).position, ports.GetChild(1).forward) > 0); // handed out by the back lift, hidden at the conveyor's end
        }
    }
}
