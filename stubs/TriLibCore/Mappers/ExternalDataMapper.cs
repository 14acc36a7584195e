// Stand-in for TriLib: base of the assets that find the stream of a file a model refers to.
using System.IO;
using UnityEngine;

namespace TriLibCore.Mappers
{
    public abstract class ExternalDataMapper : ScriptableObject
    {
        public abstract Stream Map(AssetLoaderContext assetLoaderContext, string originalFilename, out string finalPath);
    }
}
