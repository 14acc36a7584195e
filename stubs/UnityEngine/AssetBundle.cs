// Stand-in for UnityEngine: AssetBundle. A bundle file that exists opens (its content is art); its assets come from the
// host's asset table (EngineHost.LoadAsset). A missing file gives null, as Unity does.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        /// <summary>
        /// Completes at once, unlike Unity, where requests finish on a later frame.
        /// </summary>
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset) { this.asset = asset; Complete(); }
        public Object asset { get; }
    }

    public sealed class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Open = new Dictionary<string, AssetBundle>();
        string m_Path;
        bool m_Unloaded;

        internal AssetBundle() { }

        static AssetBundle() => EngineHost.Resetting += () => s_Open.Clear();      // a new player has no bundle open

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            string full = Path.GetFullPath(path);
            if (s_Open.TryGetValue(full, out var open) && open != null && !open.m_Unloaded)
            {
                Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileName(path), m_Path = full };
            s_Open[full] = bundle;
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0)
            {
                Debug.LogError("Failed to read data for the AssetBundle.");
                return null;
            }
            // Any non-empty array opens, whereas Unity gives null for bytes that are not a bundle.
            return new AssetBundle { name = "memory" };
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, System.Type type)
        {
            if (m_Unloaded) { Debug.LogError($"AssetBundle {this.name} has been unloaded."); return null; }
            // Every bundle finds every asset in the host table, whereas Unity finds only the
            // bundle's own assets.
            return EngineHost.LoadAsset(name, type);
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset<T>(name));

        /// <summary>The objects of the host's asset table.</summary>
        public Object[] LoadAllAssets() => m_Unloaded ? new Object[0] : EngineHost.Assets.Values.Where(o => o != null).ToArray();

        /// <summary>
        /// The argument is ignored, whereas Unity with true also destroys the objects loaded from
        /// the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Unloaded = true;
            if (m_Path != null) s_Open.Remove(m_Path);
        }
    }
}
