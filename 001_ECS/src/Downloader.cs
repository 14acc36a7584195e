using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Instance access is through the Singleton base. In hot-update mode it fetches a module's config
/// and bundles from the module's address into the persistent data folder, then loads them as the
/// local mode does.
/// </summary>
public class Downloader : Singleton<Downloader>
{
    public async Task<bool> Download(ModuleConfig moduleConfig)
    {
        string name = moduleConfig.moduleName;
        string folder = Path.Combine(Application.persistentDataPath, name);
        Directory.CreateDirectory(folder);
        if (!await DownloadFile($"http://{moduleConfig.moduleUrl}/{name}/{name}.json", Path.Combine(folder, name + ".json")))
        {
            return false;
        }
        var moduleABConfig = await AssetLoader.Instance.LoadAssetBundleConfig(name);
        foreach (var bundleName in moduleABConfig.BundleInfoDic.Keys)
        {
            if (!await DownloadFile($"http://{moduleConfig.moduleUrl}/{name}/{bundleName}", Path.Combine(folder, bundleName)))
            {
                return false;
            }
        }
        AssetLoader.Instance.base2Assets[name] = AssetLoader.Instance.ConfigAssembly(moduleABConfig);
        return true;
    }

    private static async Task<bool> DownloadFile(string url, string path)
    {
        using (var request = UnityWebRequest.Get(url))
        {
            await request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                SepLog.Log(LogCategory.Resource, "下载失败:" + url + " " + request.error);
                return false;
            }
            File.WriteAllBytes(path, request.downloadHandler.data);
            return true;
        }
    }
}
