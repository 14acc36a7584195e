using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// The engine stand-in is one process-wide scene, so test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A reset engine is a new player, as a new process starts it: the UI architecture (made once a process, holding
    /// the events the last scene's views registered) is made anew on its next use, and GlobalData's settings (paths,
    /// the UI scale, the signed-in user) are back at their first values.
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
            foreach (var (field, value) in s_GlobalData) field.SetValue(null, value);
        };
    }
}
