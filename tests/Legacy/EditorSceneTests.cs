using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Legacy
{
    /// <summary>Job 1: the legacy editor scene starts its managers and toolbars, naming a new scene after the time.</summary>
    public class EditorSceneTests
    {
        [Fact]
        public void ANewSceneIsNamedAfterTheTimeAndTheEditorComesUpWithNothingSelected()
        {
            LegacyScene.Fresh();
            GlobalConfig.SceneName.Value = "";
            var scene = new EditorScene();
            var ui = scene.Main._UIManager;

            EngineHost.Step();                                                     // GameMainMgr.Start

            Assert.Matches(@"^\d{4}-\d{2}-\d{2}-\d{2}-\d{2}$", GlobalConfig.SceneName.Value);
            Assert.NotNull(scene.Main._DragMoveManager);
            Assert.NotNull(scene.Main._MotionPage);
            Assert.True(ui._TopToolBarControl.gameObject.activeSelf);
            Assert.True(ui._LeftToolBarControl.gameObject.activeSelf);
            Assert.False(ui._RightToolBarControl.gameObject.activeSelf);          // nothing selected
            Assert.False(scene.Gizmos.gameObject.activeSelf);
            Assert.Empty(scene.Main._EquipmentManager._Equipments);
            Assert.Equal(new[] { "模型", "运动规划", "数据" },
                ui._LeftToolBarControl._oneLevelUIItem.Select(i => i.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
            EngineHost.Run(3);                                                     // the toolbars update without an error
            Assert.True(LegacyScene.Errors.Count == 0, string.Join("\n", LegacyScene.Errors));
        }
    }
}
