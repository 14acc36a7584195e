using System.Collections.Generic;
using System.Linq;
using ECS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Motion.Layout;
using E_PathType = ECS.MotionSimulationSystem.E_PathType;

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

            // a conveyor carrying in to the front lift and one carrying away from the back one, each turned with the rack and released 1.1 m out of its lift
            Vector3 Out(int i) => ports.GetChild(i).position + ports.GetChild(i).forward * 1.1f;
            var feed = Place("8", Out(0), turns);
            var take = Place("8", Out(1), turns);
            Assert.Equal(new List<uint> { feed.ID, take.ID }, Links(rack));
            var store = rack.ModelTrans.Find("存货点");
            var stored = store.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToList();
            MakePath("IN", E_PathType.输送线, 8, "木托盘", true, feed, rack);
            MakePath("OUT", E_PathType.输送线, 8, "木托盘", true, rack, take);
            Play("IN");
            Play("OUT");
            Assert.IsType<ECS.MotionSimulationFuncs.MultiDirShelvesMotion>(Animator.MotionOfEntities[rack.ID]);

            var thrown = new List<string>();
            Application.LogCallback onLog = (text, _, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text); };
            Application.logMessageReceivedThreaded += onLog;
            Transform fed = null, fetched = null;
            var lastSeen = Vector3.zero;
            Assert.True(RunPaced(() =>
            {
                fed ??= Goods().FirstOrDefault();
                fetched ??= stored.FirstOrDefault(t => t.parent != store);
                if (fetched != null && fetched.gameObject.activeInHierarchy) lastSeen = fetched.position;
                return fed != null && fed.parent == store && fed.gameObject.activeSelf && fetched != null && !fetched.gameObject.activeInHierarchy;
            }, 300, 25), "no goods were both stored and fetched");
            Application.logMessageReceivedThreaded -= onLog;
            Assert.Empty(thrown);
            Assert.True(Vector3.Dot(lastSeen - ports.GetChild(1).position, ports.GetChild(1).forward) > 0); // handed out by the back lift, hidden at the conveyor's end
        }
    }
}
