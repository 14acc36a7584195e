/*
 * Checks in one test that Player.Start leaves only the login panel on the UI stack, active under
 * the UI root, with the ECS system, the pools, the launch module's shader assets and the hot-key
 * model in place.
 */
using System.Linq;
using ECS;
using MainInterfaceUI;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 1: GameGizmos brings the systems and the UI up to the login panel; GameEntry loads the launch module.</summary>
    public class StartTests
    {
        [Fact]
        public void StartLoadsTheLaunchModuleAndComesUpToTheLoginPanel()
        {
            Player.Start();
            // Single throws unless the stack holds exactly one panel, so this also shows that
            // nothing was pushed over the login panel.
            Assert.IsType<LoginPanel>(Player.UI.PanelStack.Single());
            Assert.True(Player.Top.gameObject.activeSelf);
            Assert.Same(Player.UI.UiRoot.transform, Player.Top.transform.parent);
            Assert.NotNull(Coordinator.Instance.GetSystem<AppearanceSystem>());
            Assert.NotNull(Singleton<PoolsManager>.Instance.modelRootObj);

            var popUp = (UI_DoubleSelectionWindow)GameObject.Find("PopWindows").GetComponent<UI_PopWindowsControl>().doubleSelectionWindow;
            Assert.Equal("启动成功，可以进入主逻辑了！", popUp.info.text);
            // Counts the keys of module Scence1 that start with Shaders/; there must be exactly
            // three.
            Assert.Equal(3, AssetLoader.Instance.base2Assets["Scence1"].Keys.Count(k => k.StartsWith("Shaders/")));   // beside the legacy models
            // The variant collection must already be warmed up by the end of start, not only
            // loaded.
            Assert.True(AssetLoader.Instance.Generate<ShaderVariantCollection>("Scence1", "Shaders", "SepShader_S_StandardGrid.shadervariants").isWarmedUp);
            Assert.NotNull(UIArch.Interface.GetModel<EditorMode.HotKeyManager>());
        }
    }
}
