/*
 * Wraps TriLib's AssetLoader with one shared AssetLoaderOptions loaded in OnInit, which every
 * later load passes on. File loads check the path first and then chain this class's callbacks
 * after the caller's. The mesh callback hides the model and the materials callback shows it again,
 * so a file-loaded model stays hidden until its materials finish. The stream load and the
 * no-thread load skip these internal callbacks. Stage and progress logging is controlled by
 * IsDebugModel.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SyvoZo;
using TriLibCore;
using UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace _3D.Model
{
    using AssetLoader = TriLibCore.AssetLoader;

    /// <summary>
    /// Fbx导入系统 <br/>
    /// 支持多种格式，见支持表 ：<br/>
    /// https://trilib.geometryworks.net/formattable?tag=g-formattable-loading
    /// </summary>
    public class FbxImportSystem : AbstractSystem
    {
        /// <summary>
        /// Readonly and initialized to true, so mesh, progress and material logs are written;
        /// errors are logged whatever its value.
        /// </summary>
        public readonly bool IsDebugModel = true;
        private AssetLoaderOptions _assetLoaderOptions;
        protected override void OnInit()
        {
            // Resources.Load returns null when no asset of this name exists in a Resources folder,
            // and every load would then pass null options; OnInit must run before any load.
            _assetLoaderOptions =  Resources.Load<AssetLoaderOptions>("LibAsset Loader Options");
            
        }

  


        /// <summary>
        /// 简单载入 ，须调用CommonSystem.ExitGame()取消线程
        /// </summary>
        /// <param name="path"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public AssetLoaderContext LoadModelFromFileEasy(string path,GameObject parent =null)
        {
          // Loads on the calling thread with no callbacks, and unlike LoadModelFromFile it does
          // not check that the file exists.
          return  AssetLoader.LoadModelFromFileNoThread(path,null,parent,_assetLoaderOptions);

        }
        /// <summary>
        /// 提供基础载入方法，路径及完成时回调
        /// </summary>
        /// <param name="path"></param>
        /// <param name="onCompleted"></param>
        /// <param name="onError"></param>
        /// <returns></returns>
        public AssetLoaderContext LoadModelFromFileEasy(string path,Action<AssetLoaderContext> onCompleted,Action<IContextualizedError> onError=null,bool isZipFile=false)
        {
         // onCompleted goes into the materials slot, so it fires when materials finish; because
         // the caller's delegate runs before the internal one, the root is still inactive inside
         // onCompleted.
         return LoadModelFromFile(path,null,onCompleted,null,onError,null
                              ,null,false,null,isZipFile);
        }


        /// <summary>
        /// 通过路径载入资源
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="onLoad">所有网络载入完成后调用（貌似载入过程也调用）</param>
        /// <param name="onMaterialsLoad">材质完成后调用</param>
        /// <param name="onProgress">载入进度回调</param>
        /// <param name="onError">错误回调</param>
        /// <param name="wrapperGameObject">父级物体</param>
        /// <param name="customContextData">自定义数据实现获取自定义数据</param>
        /// <param name="haltTask">是否等待模型的网络实例化完成，默认false不等待</param>
        /// <param name="onPreLoad">资源开始加载调用</param>
        /// <param name="isZipFile">是否是zip文件</param>
        /// <returns></returns>
        public AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null, Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null, 
            object customContextData = null, bool haltTask = false, Action<AssetLoaderContext> onPreLoad = null,bool isZipFile=false) 
        {
            // A missing file returns null without calling any callback, so callers must check the
            // return value.
            if (!File.Exists(path))
            {
                Debug.LogWarning($"[Fbx导入系统] 载入模型错误 文件不存在:"+path);
                return null;
            }
            
            // Combining delegates puts the caller's handler first and the internal one second; for
            // example, a caller's onLoad still sees the root active, and OnLoad deactivates it
            // afterwards.
            onLoad = onLoad == null ? OnLoad : onLoad + OnLoad;//-添加额外回调 
            onProgress = onProgress == null ? OnProgress : onProgress + OnProgress; 
            // The internal OnMaterialsLoad reactivates the root only after the caller's handler
            // has run.
            onMaterialsLoad = onMaterialsLoad == null ? OnMaterialsLoad : onMaterialsLoad + OnMaterialsLoad;
            onError = onError == null ? OnError : onError + OnError;
             
            return AssetLoader.LoadModelFromFile(path, onLoad, onMaterialsLoad, onProgress, onError, wrapperGameObject, _assetLoaderOptions, customContextData, haltTask, onPreLoad,isZipFile);
        }

        /// <summary>
        /// 流载入
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="filename"></param>
        /// <param name="fileExtension"></param>
        /// <param name="onLoad"></param>
        /// <param name="onMaterialsLoad"></param>
        /// <param name="onProgress"></param>
        /// <param name="onError"></param>
        /// <param name="onPreLoad"></param>
        /// <returns></returns>
        public AssetLoaderContext LoadModelFrom(Stream stream, string filename = null, string fileExtension = null, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null, Action<AssetLoaderContext> onPreLoad = null)
        {
            // A null or unreadable stream returns null before TriLib is called.
            if (stream == null || stream.CanRead==false)
            {
                Debug.LogWarning($"[Fbx导入系统] 载入模型错误 流已失效或不可读");
                return null;
            }
            
            // No internal callbacks, wrapper parent or custom data are passed, so the model is
            // never hidden here and only the caller's handlers run.
            return AssetLoader.LoadModelFromStream(stream, filename, fileExtension,
                onLoad, onMaterialsLoad, onProgress, onError, null, _assetLoaderOptions, null, false, onPreLoad);
        }

        /// <summary>
        /// Hides the root between mesh completion and material completion; OnMaterialsLoad shows it
        /// again, and RootGameObject is used without a null check.
        /// </summary>
        public void OnLoad(AssetLoaderContext assetLoaderContext)
        {
            var rootGameObject = assetLoaderContext.RootGameObject;
            rootGameObject.SetActive(false);
            if (IsDebugModel)
            {
                Debug.Log("[Fbx导入系统] "+rootGameObject.name + "模型网格加载完成,等待材质加载");
            }
        }

        private void OnProgress(AssetLoaderContext assetLoaderContext, float progress)
        {
            if (IsDebugModel)
            {
                // A null root logs an empty name instead of throwing.
                Debug.Log($"[Fbx导入系统] {(assetLoaderContext.RootGameObject != null ? assetLoaderContext.RootGameObject.name : string.Empty)}模型加载进度：{progress}");
            }
        }

        private void OnMaterialsLoad(AssetLoaderContext assetLoaderContext)
        {
            var rootGameObject = assetLoaderContext.RootGameObject;
            // Reverses the SetActive(false) from OnLoad, so the model becomes visible once its
            // materials complete.
            rootGameObject.SetActive(true);
            if (IsDebugModel)
            {
                Debug.Log("[Fbx导入系统] "+rootGameObject.name + "模型材质加载完成,模型加载 完成");
            }
        }
 

        private void OnError(IContextualizedError error)
        {
            // Logs only the inner exception carried by the contextualized error.
            Debug.LogError($"[Fbx导入系统] 错误:"+ error.GetInnerException());
        }
        

        public override Task OpenSystem(object parma = null)
        {
            // Opening needs no work, because the loader only depends on the options set in OnInit.
            return Task.CompletedTask;
        }

        public override void CloseSystem() 
        {
             
        }
    }
}
