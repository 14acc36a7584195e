/*
 * An asynchronous pool of Addressables-backed members. Make loads one through PoolAddress, points
 * its RecoveryCall back at this pool, records it and pushes it onto an idle stack. Allot pops from
 * that stack, making a member first when the stack is empty. Recovery runs the optional callback
 * before pushing the member back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyvoZo
{
    
    /// <summary>  
    /// 自动生产具象的组件
    /// </summary>   
    public class PoolAsync<T> :IPoolTask<T> where T : Member
    {
        protected  PoolAddress<T> MakeTask;
        protected  Action<T> RecoveryTask;
        
        /// <summary>
        /// Holds every member this pool has made, idle or in use; nothing shown removes entries.
        /// </summary>
        protected List<T> mRecords = new List<T>();
        protected Stack<T> mIdels = new Stack<T>();

        public PoolAsync(PoolAddress<T> make, Action<T> recovery = null )
        {
            MakeTask = make;
            RecoveryTask = recovery;
        }

        /// <param name="num">预载数量</param> 
        public virtual async Task Preheat(int num = 1)
        {
            List<Task> list = new List<Task>();
            for (int i = 0; i < num; i++)
            {
                list.Add(Make());
            }
            await TokenSource.Token(Task.WhenAll(list));
        }

        protected virtual async Task<T> Make()
        {
            if (MakeTask == null)
                return null;
            T member = await MakeTask.Load();
            // The closure lets member.Recovery() return the member to this pool without the caller
            // holding a pool reference.
            member.RecoveryCall = () => { Recovery(member); };
            mRecords.Add(member);
            mIdels.Push(member);
            return member;
        }

            
        
        public virtual async Task<T> Allot()
        {
            if (mIdels.Count == 0)
                await Make();
            return  mIdels.Pop();
        }

        public virtual void Recovery(T member)
        {
            RecoveryTask?.Invoke(member);
            mIdels.Push(member);
        }
        
    }
}
