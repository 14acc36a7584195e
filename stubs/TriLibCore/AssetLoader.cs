// Stand-in for TriLib: there is no model importer here, so every load gives null and reports the reason to onError.
using System;
using System.IO;
using UnityEngine;

namespace TriLibCore
{
    public static class AssetLoader
    {
        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad = null,
            Action<AssetLoaderContext> onMaterialsLoad = null, Action<AssetLoaderContext, float> onProgress = null,
            Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions assetLoaderOptions = null, object customContextData = null, bool haltTask = false,
            Action<AssetLoaderContext> onPreLoad = null, bool isZipFile = false)
        {
            return Fail(File.Exists(path) ? NoImporter(path) : new FileNotFoundException("File not found.", path),
                customContextData, onError);
        }

        public static AssetLoaderContext LoadModelFromFileNoThread(string path, Action<IContextualizedError> onError = null,
            GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null)
        {
            return Fail(File.Exists(path) ? NoImporter(path) : new FileNotFoundException("File not found.", path),
                customContextData, onError);
        }

        public static AssetLoaderContext LoadModelFromStream(Stream stream, string filename = null, string fileExtension = null,
            Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null,
            GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null,
            bool haltTask = false, Action<AssetLoaderContext> onPreLoad = null)
        {
            return Fail(NoImporter(filename ?? fileExtension), customContextData, onError);
        }

        private static Exception NoImporter(string name) =>
            new NotSupportedException("No model importer in this build: " + name);

        private static AssetLoaderContext Fail(Exception exception, object customContextData, Action<IContextualizedError> onError)
        {
            onError?.Invoke(new ContextualizedError(exception, new AssetLoaderContext { CustomData = customContextData }));
            return null;
        }
    }
}
