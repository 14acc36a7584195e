// Stand-in for TriLib: what a load hands to its callbacks and mappers.
using UnityEngine;

namespace TriLibCore
{
    public class AssetLoaderContext
    {
        /// <summary>The loaded model's root object.</summary>
        public GameObject RootGameObject;

        public AssetLoaderOptions Options;

        /// <summary>The custom data the caller passed to the load; read it with GetCustomData.</summary>
        public object CustomData;
    }
}
