using System.Collections.Generic;

/// <summary>
/// One entry per bundle. The crc is kept as a string.
/// </summary>
public class BundleInfo
{
    /// <summary>
    /// 包名
    /// </summary>
    public string bundle_name = null;
    /// <summary>
    /// 该包的CRC码
    /// </summary>
    public string crc = null;
    /// <summary>
    /// 包含的资源
    /// </summary>
    public List<string> assetLst = null;
}

/// <summary>
/// A single asset, its dependency list and the bundle that contains it.
/// </summary>
public class AssetInfo
{
    /// <summary>
    /// 资源名称
    /// </summary>
    public string asset_path = null;
    /// <summary>
    /// 依赖的资源
    /// </summary>
    public List<string> dependenciesLst = null;
    /// <summary>
    /// 所属包名
    /// </summary>
    public string bundle_name = null;
}

/// <summary>
/// Module AssetBundle 配置
/// </summary>
public class ModuleABConfig
{
    /// <summary>
    /// Key:ab名  Value:ab信息
    /// </summary>
    public Dictionary<string, BundleInfo> BundleInfoDic = null;
    /// <summary>
    /// 资源信息数组
    /// </summary>
    public AssetInfo[] AssetInfoArr = null;

    /// <summary>
    /// 初始化资源配置
    /// </summary>
    /// <param name="assetCount"></param>
    public ModuleABConfig(int assetCount)
    {
        // The array length is fixed at construction, and AddAsset indexes into it directly.
        this.BundleInfoDic = new Dictionary<string, BundleInfo>();
        this.AssetInfoArr = new AssetInfo[assetCount];
    }


    /// <summary>
    /// Parameterless constructor for deserialization. Both collections stay null until assigned.
    /// </summary>
    public ModuleABConfig() { }

    /// <summary>
    /// 添加ab包
    /// </summary>
    public void AddBundle(string bundleName, BundleInfo info)
    {
        // The indexer replaces any existing entry with the same bundle name rather than throwing.
        this.BundleInfoDic[bundleName] = info;
    }

    /// <summary>
    /// 添加资源信息
    /// </summary>
    /// <param name="index">索引</param>
    /// <param name="assetInfo">资源信息</param>
    public void AddAsset(int index, AssetInfo assetInfo)
    {
        // Index must be in 0..assetCount-1, otherwise an IndexOutOfRangeException is thrown.
        this.AssetInfoArr[index] = assetInfo;
    }
}
