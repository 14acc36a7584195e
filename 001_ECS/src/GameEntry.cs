/*
 * Bootstraps the application once. It fixes the load mode, loads the launch module through
 * ModuleManager, warms three shader variant collections taken from that module, and registers a
 * HotKeyManager with the UI architecture. After that, every frame passes the loaded module table
 * to AssetLoader.Unload.
 */
using UnityEngine;
using ECS;
using System.Reflection;
using SyvoZo;
using EditorMode;

public class GameEntry : MonoBehaviour
{
    public static GameEntry Instance;
    public Assembly _Assembly;
    private async void Awake()
    {

        // InitGlobal sets Instance before the first await, so a second GameEntry's Awake finds it
        // non-null and does nothing.
        if (Instance == null)
        {
            InitGlobal();

            if (await ModuleManager.Instance.Load(GlobalConfig.launchModule))
            {
                ShaderVariantCollection svc = AssetLoader.Instance.Generate<ShaderVariantCollection>(GlobalConfig.launchModule.moduleName,
                                                      "Shaders",
                                                      "SepShader_S_BaseStandard.shadervariants");

                // WarmUp compiles the collection's shader variants ahead of first use, and this
                // check skips collections that are already warmed.
                if (!svc.isWarmedUp)
                {
                    svc.WarmUp();
                }

                svc = AssetLoader.Instance.Generate<ShaderVariantCollection>(GlobalConfig.launchModule.moduleName,
                                                        "Shaders",
                                                        "SepShader_S_InfTutorial.shadervariants");
                if (!svc.isWarmedUp)
                {
                    svc.WarmUp();
                }

                svc = AssetLoader.Instance.Generate<ShaderVariantCollection>(GlobalConfig.launchModule.moduleName,
                                                        "Shaders",
                                                        "SepShader_S_StandardGrid.shadervariants");
                if (!svc.isWarmedUp)
                {
                    svc.WarmUp();
                }

                SepLog.Log(LogCategory.Resource, "启动成功，可以进入主逻辑了！");
            }

            // This sits outside the success branch, so it runs even when the launch module fails
            // to load.
            Architecture<UIArch>.Interface.RegisterModel<HotKeyManager>(new HotKeyManager());

        }
    }

    private void InitGlobal()
    {
        Instance = this;
        // The equipment managers create their classes by name from this assembly.
        _Assembly = GetType().Assembly;

        // With these values, ModuleManager.Load takes its local bundle path rather than the
        // download path.
        GlobalConfig.HotUpdate = false;
        GlobalConfig.BundleMode = true;


        DontDestroyOnLoad(this.gameObject);
    }

    private void Update()
    {
        AssetLoader.Instance.Unload(AssetLoader.Instance.base2Assets);
    }
}
