using System.Linq;
using EditorMode.Model.Environment;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.Legacy.LegacyScene;

namespace Tests.Legacy
{
    /// <summary>Job 4: the factory outline and walls drawn with the mouse in the building tool, their meshes and labels.</summary>
    public class FactoryTests
    {
        /// <summary>The mouse moved to a point of the canvas (origin at the screen centre), held a frame, clicked.</summary>
        static void ClickAt(float x, float y)
        {
            Input.mousePosition = new Vector3(Screen.width / 2f + x, Screen.height / 2f + y, 0);
            EngineHost.Step();
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            EngineHost.Step();
        }

        static string[] Labels(GraphicTool tool) =>
            tool._DrawGizmos.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.enabled && t.text != "").Select(t => t.text).ToArray();

        [Fact]
        public void AnOutlineAndAWallAreDrawnAndTheFactoryHeightIsReadBack()
        {
            Fresh();
            GlobalConfig.GetPlayMode = PlayMode.Editor;
            GlobalConfig.SceneName.Value = "";
            var scene = new EditorScene();
            EngineHost.Step();
            var tool = scene.Graphic;
            var left = scene.Main._UIManager._LeftToolBarControl;
            Pointer(left._oneLevelUIItem[0].transform.GetChild(1).gameObject, EventTriggerType.PointerClick);   // 模型
            Pointer(left.transform.GetChild(1).GetChild(0).gameObject, EventTriggerType.PointerClick);          // 建筑
            Assert.Equal(5f, tool.Call_GetHeightOfTheFactory());                                                 // nothing drawn yet

            tool.Event_ChangeBuildType(0);                                                                       // the facades button
            var perPixel = tool._ScreenToWorld;                                                                  // 10 / 540 m
            ClickAt(-200, -100);
            ClickAt(200, -100);
            ClickAt(200, 100);
            ClickAt(-200, 100);
            ClickAt(-199, -98);                                                                                  // near the start: closes the outline
            Assert.Equal(1, tool.Call_GetTheGraphicNum());
            Assert.Equal(3f, tool.Call_GetHeightOfTheFactory());                                                 // 300 cm, as the height field reads
            var facade = GameObject.Find("厂房0");
            Assert.Equal(3f, facade.transform.localScale.y);
            Assert.NotEmpty(facade.GetComponent<MeshFilter>().sharedMesh.vertices);
            var data = tool.GetAllGraphicDatas().Single();
            Assert.Equal(("Facades", 20, 1), (data._GraphicType, data._ThicknessWS, data._DirOfSwell));
            Assert.Equal(4, data._DrawPoses_WS.Count);
            DragMoveTests.AssertNear(new Vector3(-200 * perPixel, 0, -100 * perPixel), data._DrawPoses_WS[0]);
            DragMoveTests.AssertNear(new Vector3(200 * perPixel, 0, 100 * perPixel), data._DrawPoses_WS[2]);
            var sides = new[] { 400, 200, 400, 200 }.Select(px => $"{Mathf.RoundToInt(px * perPixel * 1000)}mm");
            Assert.Equal(sides.OrderBy(t => t), Labels(tool).OrderBy(t => t));                                  // a length arrow per side

            tool.Event_ChangeBuildType(1);                                                                       // the walls button
            ClickAt(-200, 200);
            ClickAt(100, 205);                                                                                   // kept on the start's row
            var wall = GameObject.Find("直墙1").transform;
            DragMoveTests.AssertNear(new Vector3(300 * perPixel, 3, 0.2f), wall.localScale);
            Assert.Equal(1.5f, wall.position.y, 4);
            Assert.Contains($"{Mathf.RoundToInt(300 * perPixel * 1000)}mm", Labels(tool));
            Assert.Equal(new[] { "Facades", "Walls" }, tool.GetAllGraphicDatas().Select(d => d._GraphicType));

            Input.mousePosition = new Vector3(Screen.width / 2f - 195, Screen.height / 2f, 0);                  // in line with the outline's left side
            EngineHost.Run(2);
            Assert.Equal($"{Mathf.RoundToInt(100 * perPixel * 100)}cm", tool._TextMeshPro.text);               // the guide to the nearest corner

            Pointer(left.transform.GetChild(1).GetChild(1).gameObject, EventTriggerType.PointerClick);          // 设备: leaves the building tool
            Assert.False(tool._DrawGraphic.enabled);
            NoErrors();
        }
    }
}
