/*
 * Loads a module according to the flags in GlobalConfig. Hot update hands the work to Downloader.
 * Otherwise, bundle mode off returns true without loading anything, and bundle mode on reads the
 * module's bundle config and stores the assembled result in base2Assets under the module name.
 */
using System.Threading.Tasks;
using UnityEngine;

public class ModuleManager : Singleton<ModuleManager>
{
    public async Task<bool> Load(ModuleConfig moduleConfig)
    {
        //如果不是热更模式
        if ((!GlobalConfig.HotUpdate))
        {
            if (!GlobalConfig.BundleMode)
            {
                return true;
            }
            ModuleABConfig moduleABConfig = await AssetLoader.Instance.LoadAssetBundleConfig(moduleConfig.moduleName);

            if (moduleABConfig != null)
            {
                SepLog.Log(LogCategory.Resource, "模块包含的AB包总数量:" + moduleABConfig.BundleInfoDic.Count.ToString());
                var assembly = AssetLoader.Instance.ConfigAssembly(moduleABConfig);
                // Add throws if a module with this name was already loaded.
                AssetLoader.Instance.base2Assets.Add(moduleConfig.moduleName, assembly);
                return true;

            }
        }
        else
        {
            return await Downloader.Instance.Download(moduleConfig);
        }
        return false;
    }
}
