/*
 * Pairs one bundle's info with its loaded AssetBundle and the AssetRef entries it holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BundleRef
{
    public BundleRef(BundleInfo bundle)
    {
        this.bundleInfo = bundle;
    }
    public BundleInfo bundleInfo;

    public AssetBundle bundle;

    public List<AssetRef> chilren;
}
