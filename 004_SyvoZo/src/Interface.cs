/*
 * Declares the contracts for pooled members carrying a recovery callback, an asynchronous pool
 * that preheats, allots and recovers them, and a synchronous factory-backed pool.
 */
using System;
using System.Threading.Tasks;


namespace SyvoZo
{
    public interface IMember
    {
        Action RecoveryCall { get; set; }
        void Recovery();
    }

    // 异步轻量化对象池
    public interface IPoolTask<M> where M : IMember
    {
        Task Preheat(int num = 1);
        Task<M> Allot();
        void Recovery(M member);

    }

    // 返回新对象方法的接口
    public interface IObjectFactory<T>
    {
        T Create(string key);
    }

    // 对象池接口
    public interface IPool<T>
    {
        T Allocate();
        bool Recycle(T obj);
    }
   


}
