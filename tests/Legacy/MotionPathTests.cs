using System.Collections.Generic;
using System.Linq;
using EditorMode.UI.LeftTools.SecondLevel_Motion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.LegacyScene;

namespace Tests.Legacy
{
    /// <summary>Job 6: conveyor paths built from linked interfaces in the motion page, played with goods at the birth rate.</summary>
    public class MotionPathTests
    {
        class Line
        {
            public EditorScene Scene;
            public Dictionary<string, BaseEquipment> Pieces = new Dictionary<string, BaseEquipment>();
            public Transform Content => Scene.Main._MotionPage._ContentObj;
            public MotionPathUI Row(int i) => Content.GetComponentsInChildren<MotionPathUI>()[i];
            public List<ConveyingMotionPath> Paths => Scene.Main._MotionPage._twoLevelMenu_Tools[0].Call_GetAllTheMotionPath();
        }

        /// <summary>
        /// A conveyor line A → B → C, where C (a turning module) goes on to D straight ahead or E to
        /// its right, and a lone piece F; linked as a loaded scene links them; the motion page open on
        /// its conveyor tool.
        /// </summary>
        static Line OpenLine()
        {
            Fresh();
            Conveyor("辊道机");
            Equipment("转向模块", "MultiInterfaceEquipment", "LineInterfaceEquipmentMotion", new Vector3(2, 0.5f, 2), Vector3Int.zero,
                (new Vector3(0, 0, -1), 180), (new Vector3(0, 0, 1), 0), (new Vector3(1, 0, 0), 90));
            Model("木托盘", "BaseGoods", new Vector3(1, 0.15f, 1));
            GlobalConfig.SceneName.Value = "";
            var line = new Line { Scene = new EditorScene() };
            EngineHost.Step();
            var equipments = line.Scene.Main._EquipmentManager;
            BaseEquipment Put(string key, string name, Vector3 pos, float yaw = 0)
            {
                var piece = line.Pieces[key] = equipments.Call_CloneTheEquipment(name);
                piece.selfObj.transform.SetPositionAndRotation(pos, Quaternion.Euler(0, yaw, 0));
                piece._runningSpeed = 25;
                return piece;
            }
            Put("A", "辊道机", new Vector3(0, 0, 0));
            Put("B", "辊道机", new Vector3(0, 0, 2));
            Put("C", "转向模块", new Vector3(0, 0, 4));
            Put("D", "辊道机", new Vector3(0, 0, 6));
            Put("E", "辊道机", new Vector3(2, 0, 4), 90);
            Put("F", "辊道机", new Vector3(10, 0, 0));
            Singleton<ModelInterfaceManager>.Instance.AutoLinkInterface();

            var left = line.Scene.Main._UIManager._LeftToolBarControl;
            Pointer(left._oneLevelUIItem[1].transform.GetChild(1).gameObject, EventTriggerType.PointerClick);     // 运动规划
            Pointer(left.transform.GetChild(1).GetChild(0).gameObject, EventTriggerType.PointerClick);            // 输送线
            return line;
        }

        static void NewPathFrom(Line line, string start)
        {
            line.Content.parent.parent.GetChild(1).GetComponentInChildren<Button>().onClick.Invoke();             // 新增运动路径
            var row = line.Row(line.Paths.Count - 1);
            Pointer(row.transform.GetChild(2).gameObject, EventTriggerType.PointerDown);                          // edit it
            Pointer(line.Pieces[start].selfObj, EventTriggerType.PointerClick);                                  // its first piece
        }

        static GameObject[] ShownArrows() =>
            GameObject.Find("PoolRoot").GetComponentsInChildren<BoxCollider>().Select(c => c.gameObject).Where(g => g.name.StartsWith("Arrow")).ToArray();

        [Fact]
        public void APathFollowsTheLinksAsksAtABranchAndPlaysWithGoodsAtTheBirthRate()
        {
            var line = OpenLine();
            NewPathFrom(line, "A");
            var path = line.Paths[0];
            Assert.Equal(new[] { "A", "B" }, path._PathModels.Select(m => line.Pieces.First(p => p.Value == m).Key));
            var arrows = ShownArrows();
            Assert.Equal(2, arrows.Length);                                                 // at C: straight on, or right
            DragMoveTests.AssertNear(line.Pieces["C"].interfaces[2].interfaceTrans.position, arrows[1].transform.position);
            Pointer(arrows[1], EventTriggerType.PointerDown);
            Assert.Equal(new[] { "A", "B", "C", "E" }, path._PathModels.Select(m => line.Pieces.First(p => p.Value == m).Key));
            Assert.Equal(new[] { 0, 0, 2, -1 }, path._indexOfInterfaces);
            Assert.Equal(new[] { "路径0" }, line.Paths.Select(p => p._PathName));

            Pointer(line.Row(0).transform.GetChild(1).gameObject, EventTriggerType.PointerDown);               // play
            Assert.True(path._IsPlayingAnim);
            var goods = line.Scene.Main._GoodsManager;
            Assert.True(Until(() => goods._Goods.Count > 0, 3));
            var first = goods._Goods.Single();                                              // born at once on A
            DragMoveTests.AssertNear(new Vector3(0, 0.5f, 0), first.selfObj.transform.position);
            var xs = new List<float>();
            Assert.True(Until(() =>
            {
                xs.Add(first.selfObj.transform.position.x);
                return first.selfObj.transform.parent.name == "PoolRoot";                    // handed back at the end of E
            }));
            DragMoveTests.AssertNear(new Vector3(2, 0.5f, 4), first.selfObj.transform.position);
            Assert.Contains(xs, x => x > 0.5f && x < 1.9f);                                 // it went right at C along E
            Assert.True(Time.time < 20);
            Until(() => Time.time > 20.1f);
            Assert.Single(goods._Goods);                                                    // 3 a minute: the next one after 20 s
            Assert.Same(first, goods._Goods[0]);                                            // taken back from the pool
            NoErrors();
        }

        [Fact]
        public void APathOfOnePieceIsRefused()
        {
            var line = OpenLine();
            NewPathFrom(line, "F");
            Assert.Single(line.Paths[0]._PathModels);
            Assert.Empty(ShownArrows());
            Pointer(line.Row(0).transform.GetChild(1).gameObject, EventTriggerType.PointerDown);
            Assert.False(line.Paths[0]._IsPlayingAnim);
            Assert.Equal("播放失败，路径长度过短！", line.Scene.PopUp.info.text);
            EngineHost.Run(3);
            Assert.Empty(line.Scene.Main._GoodsManager._Goods);
        }

        [Fact]
        public void AtATransferLiftThePathMayTurnOntoTheChainConveyorUnderIt()
        {
            var line = OpenLine();
            Equipment("链式机", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(1, 0.5f, 6), Vector3Int.zero,
                (new Vector3(0, 0, 3), 0), (new Vector3(0, 0, -3), 180));
            Conveyor("顶升移载机", 1);
            var equipments = line.Scene.Main._EquipmentManager;
            BaseEquipment Put(string key, string name, Vector3 pos, float yaw = 0)
            {
                var piece = line.Pieces[key] = equipments.Call_CloneTheEquipment(name);
                piece.selfObj.transform.SetPositionAndRotation(pos, Quaternion.Euler(0, yaw, 0));
                return piece;
            }
            Put("chain", "链式机", new Vector3(20, 0, 0));
            Put("lift", "顶升移载机", new Vector3(20, 0, 1), 90);
            Put("G", "辊道机", new Vector3(21.5f, 0, 1), 90);
            Put("H", "辊道机", new Vector3(20, 0, 4));
            Singleton<ModelInterfaceManager>.Instance.AutoLinkInterface();

            NewPathFrom(line, "lift");
            var arrows = ShownArrows();
            Assert.Equal(2, arrows.Length);                                                 // on along G, or down onto the chain
            Assert.Empty(line.Paths[0]._PathModels);
            Pointer(arrows[1], EventTriggerType.PointerDown);
            Assert.Equal(new[] { "lift", "chain", "H" }, line.Paths[0]._PathModels.Select(m => line.Pieces.First(p => p.Value == m).Key));
            Assert.Equal(new[] { -1, 0, -1 }, line.Paths[0]._indexOfInterfaces);
            Assert.Equal(new[] { null, line.Pieces["chain"].interfaces[0].interfaceTrans, null }, line.Paths[0]._PathModelInterfaces);
            NoErrors();
        }
    }
}
