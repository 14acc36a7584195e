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
            Tests.Ecs.EcsScene.Start();                              // the first scene, until GameGizmos.Start is through
            var ui = UIArch.Interface.GetSystem<UISystem>();
            Assert.IsType<LoginPanel>(ui.PanelStack.Single());
            Assert.True(ui.GetPanel<LoginPanel>().gameObject.activeSelf);
            Assert.Same(ui.UiRoot.transform, ui.GetPanel<LoginPanel>().transform.parent);
            Assert.NotNull(Coordinator.Instance.GetSystem<AppearanceSystem>());
            Assert.NotNull(Singleton<PoolsManager>.Instance.modelRootObj);

            var popUp = (UI_DoubleSelectionWindow)Prefabs.PopUps().doubleSelectionWindow;
            AssetLoader.Instance.base2Assets.Remove("Scence1");        // loaded once a process, as a player starts once
            new GameObject("GameEntry").AddComponent<GameEntry>();
            Assert.Equal("启动成功，可以进入主逻辑了！", popUp.info.text);
            Assert.Equal(3, AssetLoader.Instance.base2Assets["Scence1"].Keys.Count(k => k.StartsWith("Shaders/")));   // beside the legacy models
            Assert.True(AssetLoader.Instance.Generate<ShaderVariantCollection>("Scence1", "Shaders", "SepShader_S_StandardGrid.shadervariants").isWarmedUp);
            Assert.NotNull(UIArch.Interface.GetModel<EditorMode.HotKeyManager>());
        }
    }
}
