/*
 * Synchronous object pools. Pool hands out objects from a FIFO queue of idle ones and falls back
 * to a factory, keyed by LoadKey, when the queue is empty. SimpleObjectPool fills that queue at
 * construction, either immediately or one object per frame through a coroutine. On recycling, it
 * resets the object and then either requeues it or, once the queue has reached its cap, destroys
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoZo
{
    public abstract class Pool<T> :IPool<T>
    {
        protected CustomObjectFactory<T> mFactory;
        protected Queue<T> mCacheStack = new Queue<T>();
        protected int mMaxCnt = 5;


        public string LoadKey;
        public int CurCount => mCacheStack.Count;

        public T Allocate()
        {

            // Idle objects come back out in the order they were recycled, and a new one is built
            // only when none are queued.
            if (mCacheStack.Count != 0)
            {

                return mCacheStack.Dequeue();
            }
            return mFactory.Create(LoadKey);
            
        }

        public abstract bool Recycle(T obj);

        protected Pool() { }

    }
  
    // 返回一个定制对象
    public class CustomObjectFactory<T> : IObjectFactory<T>
    {
        private System.Func<string, T> mFactoryFunc;

        public CustomObjectFactory(System.Func<string, T> factoryMethod)
        {
            mFactoryFunc = factoryMethod;
        }
        
        public T Create(string key)
        {
             return mFactoryFunc.Invoke(key);
        }
    }

    //对象池
    public class SimpleObjectPool<T> : Pool<T>
    {
        private readonly System.Action<T> mResetMethod;
       
        public SimpleObjectPool (System.Func<string,T> factoryMethod ,System.Action<T> resetMethod = null, int initCnt = 0,string loadKey = "",MonoBehaviour mono = null)        {
            mFactory = new CustomObjectFactory<T>(factoryMethod);
            mResetMethod = resetMethod;
            LoadKey = loadKey;
            // The cap on idle objects equals the preload count, so a pool built with initCnt 3
            // keeps at most 3 queued objects.
            mMaxCnt = initCnt;
            if (mono != null)
            {
                
                mono.StartCoroutine(CreatePool(initCnt,loadKey));
            }
            else
            {
                for (int i = 0; i < initCnt; ++i)
                {
                    mCacheStack.Enqueue(mFactory.Create(loadKey));
                }
            }
        }

        IEnumerator CreatePool(int initCnt,string loadKey)
        {
            for (int i = 0; i < initCnt; ++i)
            {
                var obj = mFactory.Create(loadKey);
                // Yielding a plain object makes Unity resume on the next frame, so with initCnt 4
                // the queue fills over four frames, and Allocate builds fresh objects meanwhile.
                yield return obj;
                mCacheStack.Enqueue(obj);
            }
           
        }


        public override bool Recycle(T obj)
        {

            if (mCacheStack.Count < mMaxCnt)
            {
              
                mResetMethod?.Invoke(obj);

                mCacheStack.Enqueue(obj);
                
                return true;
            }
           
            Debug.Log("未回收到池子中，池中已达上限:"+mMaxCnt);
            mResetMethod?.Invoke(obj);
            Object.Destroy(obj as GameObject);
            return false;
        }
    }
    
    
  

    
    
}
