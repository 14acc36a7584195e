using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// Loads the assets of a module from its AssetBundles, as its config (StreamingAssets/&lt;module&gt;/
/// &lt;module&gt;.json) lists them, and the prefabs and textures kept in Addressables. A bundle stays
/// open while an asset of it is loaded; a cloned prefab is released once its instances are gone.
/// </summary>
public class AssetLoader : Singleton<AssetLoader>
{
    /// <summary>
    /// Key: module name. Value: the module's assets by asset path.
    /// </summary>
    public Dictionary<string, Dictionary<string, AssetRef>> base2Assets = new Dictionary<string, Dictionary<string, AssetRef>>();

    /// <summary>
    /// Where the bundles and configs of a module are: the copy downloaded in hot-update mode when
    /// there is one, else the shipped one.
    /// </summary>
    public static string ModulePath(string moduleName)
    {
        string downloaded = Path.Combine(Application.persistentDataPath, moduleName);
        return File.Exists(Path.Combine(downloaded, moduleName + ".json")) ? downloaded : Path.Combine(Application.streamingAssetsPath, moduleName);
    }

    /// <summary>
    /// The module's config, or null when it has none.
    /// </summary>
    public Task<ModuleABConfig> LoadAssetBundleConfig(string moduleName)
    {
        string path = Path.Combine(ModulePath(moduleName), moduleName + ".json");
        if (!File.Exists(path))
        {
            Debug.LogError("模块配置不存在:" + path);
            return Task.FromResult<ModuleABConfig>(null);
        }
        return Task.FromResult(JsonConvert.DeserializeObject<ModuleABConfig>(File.ReadAllText(path)));
    }

    /// <summary>
    /// Joins each asset of the config to its bundle and to the bundles it depends on. Nothing is
    /// loaded yet.
    /// </summary>
    public Dictionary<string, AssetRef> ConfigAssembly(ModuleABConfig moduleABConfig)
    {
        var bundles = moduleABConfig.BundleInfoDic.ToDictionary(item => item.Key, item => new BundleRef(item.Value));
        var assets = new Dictionary<string, AssetRef>();
        foreach (var assetInfo in moduleABConfig.AssetInfoArr)
        {
            var assetRef = new AssetRef(assetInfo) { bundleRef = bundles[assetInfo.bundle_name] };
            if (assetInfo.dependenciesLst != null)
            {
                assetRef.dependencies.AddRange(assetInfo.dependenciesLst.Select(bundleName => bundles[bundleName]));
            }
            assets.Add(assetInfo.asset_path, assetRef);
        }
        return assets;
    }

    /// <summary>
    /// The asset folder/file of the module, loaded once and kept.
    /// </summary>
    public T Generate<T>(string moduleName, string folder, string file) where T : Object
    {
        return LoadAssetRef<T>(moduleName, folder + "/" + file)?.asset as T;
    }

    /// <summary>
    /// A new instance of the module's prefab of that name.
    /// </summary>
    public GameObject Clone(string moduleName, string assetName)
    {
        var assetRef = LoadAssetRef<GameObject>(moduleName, assetName);
        if (assetRef == null)
        {
            return null;
        }
        var instance = Object.Instantiate((GameObject)assetRef.asset);
        assetRef.children ??= new List<GameObject>();
        assetRef.children.Add(instance);
        return instance;
    }

    /// <summary>
    /// Releases each cloned prefab whose instances are all destroyed, and closes a bundle when no
    /// loaded asset holds it.
    /// </summary>
    public void Unload(Dictionary<string, Dictionary<string, AssetRef>> moduleAssets)
    {
        foreach (var assetRef in moduleAssets.Values.SelectMany(assets => assets.Values))
        {
            if (assetRef.children == null || assetRef.children.Count == 0)
            {
                continue;
            }
            assetRef.children.RemoveAll(child => child == null);
            if (assetRef.children.Count == 0)
            {
                assetRef.children = null;
                assetRef.asset = null;
                Release(assetRef.bundleRef, assetRef);
                assetRef.dependencies.ForEach(bundleRef => Release(bundleRef, assetRef));
            }
        }
    }

    public GameObject LoadPerfabFormAddressables(string name)
    {
        return Addressables.InstantiateAsync(name).WaitForCompletion();
    }

    public Texture2D LoadTextureFormAddressables(string name, string extension)
    {
        return Addressables.LoadAssetAsync<Texture2D>(name + extension).WaitForCompletion();
    }

    private AssetRef LoadAssetRef<T>(string moduleName, string assetPath) where T : Object
    {
        if (!base2Assets.TryGetValue(moduleName, out var assets) || !assets.TryGetValue(assetPath, out var assetRef))
        {
            Debug.LogError($"模块{moduleName}中不存在资源:{assetPath}");
            return null;
        }
        if (assetRef.asset == null)
        {
            assetRef.dependencies.ForEach(bundleRef => Hold(moduleName, bundleRef, assetRef));
            Hold(moduleName, assetRef.bundleRef, assetRef);
            assetRef.asset = assetRef.bundleRef.bundle.LoadAsset<T>(assetPath);
        }
        return assetRef;
    }

    private void Hold(string moduleName, BundleRef bundleRef, AssetRef assetRef)
    {
        if (bundleRef.bundle == null)
        {
            bundleRef.bundle = AssetBundle.LoadFromFile(Path.Combine(ModulePath(moduleName), bundleRef.bundleInfo.bundle_name));
        }
        bundleRef.chilren ??= new List<AssetRef>();
        if (!bundleRef.chilren.Contains(assetRef))
        {
            bundleRef.chilren.Add(assetRef);
        }
    }

    private void Release(BundleRef bundleRef, AssetRef assetRef)
    {
        bundleRef.chilren?.Remove(assetRef);
        if (bundleRef.bundle != null && (bundleRef.chilren == null || bundleRef.chilren.Count == 0))
        {
            bundleRef.bundle.Unload(true);
            bundleRef.bundle = null;
        }
    }
}
