// Stand-in for TriLib: the load settings asset.
using UnityEngine;

namespace TriLibCore
{
    public class AssetLoaderOptions : ScriptableObject
    {
        public bool ShowLoadingWarnings;
    }
}
