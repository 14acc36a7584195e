using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// The engine stand-in is one process-wide scene, so test classes run one after another, they and their tests in the
// order of their names (on every machine the same).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("Tests.ByName", "Tests")]
[assembly: Xunit.TestCaseOrderer("Tests.ByName", "Tests")]

namespace Tests
{
    public class ByName : Xunit.ITestCollectionOrderer, Xunit.Sdk.ITestCaseOrderer
    {
        public IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(IEnumerable<Xunit.Abstractions.ITestCollection> collections) =>
            collections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);

        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : Xunit.Abstractions.ITestCase =>
            cases.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
    }

    /// <summary>
    /// A reset engine is a new player, as a new process starts it: the UI architecture (made once a process, holding
    /// the events the last scene's views registered) and the UI system with its panel stack are made anew on their next
    /// use, the launch module's assets are let go, GlobalData's settings (paths,
    /// the UI scale, the signed-in user) are back at their first values, no event handler is registered yet, the pools
    /// start again and the camera paths' system holds none of the last scene's paths.
    /// </summary>
    static class NewPlayer
    {
        static readonly (FieldInfo field, object value)[] s_GlobalData = typeof(GlobalData)
            .GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsInitOnly && !f.IsLiteral)
            .Select(f => (f, f.GetValue(null))).ToArray();

        [ModuleInitializer]
        internal static void Hook() => EngineHost.Resetting += () =>
        {
            typeof(SyvoZo.Architecture<UIArch>).GetField("mArchitecture", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(UISystem).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            AssetLoader.Instance.base2Assets.Clear();                        // the launch module's assets (its bundles closed by the stand-in)
            foreach (var (field, value) in s_GlobalData) field.SetValue(null, value);
            typeof(GlobalConfig).GetField("currentMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, PlayMode.Editor);
            GlobalConfig.CurrentProject = null;                              // GlobalConfig's first values: the editor, no project or scene
            GlobalConfig.SceneName = new UniRx.StringReactiveProperty("");
            Singleton<EventManager>.Instance.RemoveAllListeners();           // the last scene's handlers go with it
            Singleton<PoolsManager>.Instance.poolDic = null;                 // the pools' root went with the scene: they start again
            FBXModelSystem.isInit = false;                                   // the custom models are read from their catalogue again
            foreach (var field in typeof(CameraVideo.CameraVideoSystem).GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
            {
                var value = field.GetValue(null);
                if (value is System.Collections.IDictionary table) table.Clear();
                else if (value is UniRx.CompositeDisposable handles) handles.Clear();
                else if (!field.IsLiteral) field.SetValue(null, field.FieldType.IsValueType ? System.Activator.CreateInstance(field.FieldType) : null);
            }
        };
    }
}
