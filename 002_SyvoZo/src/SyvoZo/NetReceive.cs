/*
 * Poolable entry that binds a command to a callback and a recycle action; Do runs the callback and
 * Recycle invokes the recycle action.
 */
using System;
using System.Threading.Tasks;

namespace SyvoZo
{
    /// <summary> 网络 > 收 </summary>
    public class NetReceive
    {
        public Guid mGuid;
        public string mCommand;
        public Action mEvent;
        public Action mRecycleEvent;
        
        public void Reset()
        {
            // mRecycleEvent and mGuid survive Reset, so Recycle still works after a reset.
            mCommand = null;
            mEvent = null;
        }
        public void Bind(string command, Action call, Action recycleEvent)
        {
            mCommand = command;
            mEvent = call;
            mRecycleEvent = recycleEvent;
        }

        public async void Do()
        {
            mEvent?.Invoke();
            await Task.CompletedTask;
        } 

        public void Recycle()
        {
            mRecycleEvent?.Invoke();
        }
        

    }
}
