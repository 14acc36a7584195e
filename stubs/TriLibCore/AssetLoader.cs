// Stand-in for TriLib: there is no model importer here, so an existing file loads as a blank model (an empty root named
// after the file, as missing art is) handed on through onLoad, onMaterialsLoad and the context; a missing file reports
// its error to onError and gives null.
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
            // All of this runs before the call returns, unlike TriLib, which loads on another
            // thread and calls back later; onProgress and onPreLoad are never called.
            var context = LoadModelFromFileNoThread(path, onError, wrapperGameObject, assetLoaderOptions, customContextData);
            if (context == null) return null;
            onLoad?.Invoke(context);
            onMaterialsLoad?.Invoke(context);
            return context;
        }

        public static AssetLoaderContext LoadModelFromFileNoThread(string path, Action<IContextualizedError> onError = null,
            GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null)
        {
            if (!File.Exists(path))
                return Fail(new FileNotFoundException("File not found.", path), customContextData, onError);
            var root = new GameObject(Path.GetFileNameWithoutExtension(path));
            if (wrapperGameObject != null) root.transform.SetParent(wrapperGameObject.transform, false);
            return new AssetLoaderContext { RootGameObject = root, Options = assetLoaderOptions, CustomData = customContextData };
        }

        public static AssetLoaderContext LoadModelFromStream(Stream stream, string filename = null, string fileExtension = null,
            Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null,
            GameObject wrapperGameObject = null, AssetLoaderOptions assetLoaderOptions = null, object customContextData = null,
            bool haltTask = false, Action<AssetLoaderContext> onPreLoad = null)
        {
            // Always fails here, whatever the stream holds, where TriLib imports a model from it.
            return Fail(new NotSupportedException("No model importer in this build: " + (filename ?? fileExtension)),
                customContextData, onError);
        }

        private static AssetLoaderContext Fail(Exception exception, object customContextData, Action<IContextualizedError> onError)
        {
            onError?.Invoke(new ContextualizedError(exception, new AssetLoaderContext { CustomData = customContextData }));
            return null;
        }
    }
}
