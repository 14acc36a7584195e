using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One asset of a module: the bundles it holds while loaded, the loaded asset, and the instances
/// cloned from it (a GameObject asset is released once all of them are destroyed).
/// </summary>
public class AssetRef
{
    public AssetRef(AssetInfo assetInfo)
    {
        this.assetInfo = assetInfo;
    }

    public AssetInfo assetInfo;

    public BundleRef bundleRef;

    public List<BundleRef> dependencies = new List<BundleRef>();

    public Object asset;

    public List<GameObject> children;
}
