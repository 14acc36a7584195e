/*
 * Represents one pending request. Bind sets the command and recycle action, and Wait polls mIsDone
 * until completion or timeout. Whoever completes the request sets mIsDone, mState, mMsg and mData.
 * Reset clears the per-request fields so the object can be reused, while mGuid stays fixed from
 * construction.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UniRx;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
using Debug = UnityEngine.Debug;
namespace SyvoZo
{
    /// <summary>
    /// Netter通讯器发出一个请求的封装包
    /// </summary>
    [Serializable]
    public class NetRequest
    {
        /// <summary>
        /// 用这个来专门返回 不会误判
        /// </summary>
        public enum State { None, Success, Error, OverTime }

        public enum Way { Call, Send, Subscribe }
        public static bool IsDebug = true;

        public const string Echo = "Echo";
        public const string GetSessionID = "GetSessionID";

        public Guid mGuid;
        /// <summary> 请求码 </summary>
        public string mCommand;
        /// <summary> 包状态 </summary>
        public State mState;
        /// <summary> 请求耗时 </summary>
        public float mTime;

        public bool mIsDone;
        public string mMsg;
        public string mData;
        public int ToTalCount;
        public int ToTalPages;


        public Action<NetRequest> Callback;

        public Action mRecycleEvent;
        public static bool isAppExist = false;
        public NetRequest()
        {
            mGuid = Guid.NewGuid();
        }

        public void Reset()
        {
            // Reset keeps mGuid, mRecycleEvent, ToTalCount and ToTalPages, so a pooled request
            // keeps its identity and its way back to the pool.
            Callback = null;
            mCommand = null;
            mIsDone = false;
            mState = State.None;
            mMsg = null;
            mData = null;
            mTime = 0;
        }

        /// <summary> 设置数据 </summary>
        public void Bind(string command, Action recycleEvent)
        {
            mCommand = command;
            mRecycleEvent = recycleEvent;
        }

        /// <summary>
        /// 等待反馈 约等于注册一个反馈事件
        /// </summary>
        /// <returns></returns>
        public async Task Wait(float deltaTime, float overTime = 15)
        {
            if(IsDebug) Debug.Log($"await start:{mTime}");
            // Polls once per second and counts elapsed seconds in mTime; the deltaTime parameter
            // is not read. With overTime 15, the check first passes when mTime reaches 16, so the
            // timeout fires about 16 seconds after Wait starts.
            while (!mIsDone)
            {
                if (mTime > overTime)
                {
                    // Sets mIsDone itself so the caller sees a finished request whose state is
                    // OverTime and whose message reports the timeout.
                    mState = State.OverTime;
                    mMsg = "请求超时";
                    mIsDone = true;
                    break;
                }
                  
                await Task.Delay(1000);
                mTime++;
            }
            
            if(IsDebug) Debug.Log($"await finish:{mTime}");
        }


        public void Recycle()
        {
            // Does nothing when no recycle action was bound.
            mRecycleEvent?.Invoke();
        }
    }
}
