// Stand-in for UnityEngine.Resources: every load goes through EngineHost.LoadAsset (the asset table, else a blank placeholder).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => EngineHost.LoadAsset(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => EngineHost.LoadAsset(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => EngineHost.LoadAsset(path, typeof(T)) as T;

        // only what the table holds under that folder: there is nothing else to list
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var prefix = string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/";
            return EngineHost.Assets.Where(kv => kv.Key.StartsWith(prefix) && kv.Value != null)
                .Select(kv => systemTypeInstance.IsInstanceOfType(kv.Value) ? kv.Value
                    : kv.Value is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance) ? g.GetComponent(systemTypeInstance) : null)
                .Where(o => o != null).ToArray();
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        /// <summary>
        /// Frees nothing in this stub, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Returns an operation already done, unlike Unity, where it completes later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
