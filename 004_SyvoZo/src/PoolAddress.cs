/*
 * Instantiates an Addressables prefab by Key and returns its Member component. When IsOnly is set,
 * the first instance is cached in Component and returned on later loads; otherwise each load
 * instantiates a new copy. Load then passes the component to the callback set by SetBindEvent
 * before returning it.
 */
using UnityEngine.ResourceManagement.AsyncOperations;
using GameObject = UnityEngine.GameObject;
using Addressables=UnityEngine.AddressableAssets.Addressables;
using Task = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using System;

namespace SyvoZo
{
    
    // Addressable资源寻址
    //由于不知道单个预知会不会很多次的被加载,理想的情况下可以缓存加载到的组件
    //但是组件只能有一份,当进行第二次调用时,做到Component组件判空后才加载。
    public  class PoolAddress<T> where T : Member
    {
        public  string Key;
        public  bool IsOnly;
        public AsyncOperationHandle<GameObject> Handle;
        
        public T Component;

      
        
        /// <summary>  
        /// 用以绑定资源
        /// </summary>
        public virtual async Task<T> Load()
        {
            T comp = IsOnly ? await Only() : await Create();
            mBindEvent?.Invoke(comp);
            return comp;
        }

        private Action<T> mBindEvent;
        
        
        public void SetBindEvent(Action<T> callback)
        {
            mBindEvent = callback;
        }
        
        protected virtual async Task<T> Only()
        {
            if (this.Component != null)
                return this.Component;
            // Reusing a still-valid handle means a second call made before the first instantiation
            // finishes awaits that same operation rather than starting another copy.
            if (!Handle.IsValid())  
                Handle = Addressables.InstantiateAsync(Key);
            GameObject go = await TokenSource.Token(Handle.Task);  
            Component = go.GetComponent<T>();
            return this.Component;
        }

        protected virtual async Task<T> Create()
        {
           GameObject go = await TokenSource.Token(Addressables.InstantiateAsync(Key).Task);  
           return  go.GetComponent<T>();
        }
    }
   
    
  
}
