/*
 * Wraps a UnityClient socket so game code can connect, make request/reply calls, send one-way
 * messages and receive server pushes, all keyed by string commands. Connect builds a fresh client,
 * attaches its four event handlers, then polls mState until it is connected or the attempt times
 * out. Reconnect and Echo are meant to be driven every frame with a delta time, and they share the
 * CurTimer accumulator. Incoming packages are routed by their EventArgs string: first the
 * session-id push, then subscribed commands, then "Way:command:guid" replies that are matched
 * against pending requests. Most handlers are queued through ThreadSynchronizationContext and
 * processed when Update is called. Results are reported through the UnityEvents in NetBindEvent.
 */
using System;
using System.Collections.Generic;
using SerDataCenter.Client;
using SerDataCenter.Client.Events;
using SerDataCenter.Client.Protocol;
using SerDataCenter.ClientEngine;
using UnityEngine;
using UnityEngine.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace SyvoZo
{
    [Serializable]
    public class NetSessionEvent : UnityEvent<string> { }
    [Serializable]
    public class NetErrorEvent : UnityEvent<string> { }
    [Serializable]
    public class NetLoadingEvent : UnityEvent<bool> { }

    /// <summary>
    /// Serializable set of callbacks the client raises: a session id was received, a connect
    /// attempt finished, the connection closed, a request failed (with its error text), and whether
    /// any Call is still pending. isOpenBox decides whether a failed Call goes to onError (true) or
    /// is only logged as a warning.
    /// </summary>
    [Serializable]
    public class NetBindEvent
    {
        public NetSessionEvent onSession = new NetSessionEvent();
        public UnityEvent onConnect = new UnityEvent();
        /// <summary>
        /// 断开连接回调
        /// </summary>
        public UnityEvent onClose = new UnityEvent();
        public NetErrorEvent onError = new NetErrorEvent();
        public NetLoadingEvent onLoading = new NetLoadingEvent();
        public bool isOpenBox = true;
        /// <summary>
        /// Close calls this, so every listener is dropped on close and must be added again before
        /// the next connection.
        /// </summary>
        public void Clear()
        {
            isOpenBox = true;
            onSession?.RemoveAllListeners();
            onConnect?.RemoveAllListeners();
            onClose?.RemoveAllListeners();
            onError?.RemoveAllListeners();
            onLoading?.RemoveAllListeners();
        }
    }

    [Serializable]
    public class NetClient
    {
        /// <summary>
        /// 初始化对象数量
        /// </summary>
        [SerializeField] private static int mPreheat = 1000;
        public enum State
        {
            /// <summary>
            /// 没有连接
            /// </summary>
            NoConnect,
            /// <summary>
            /// 连接关闭
            /// </summary>
            ConnectClose,
            /// <summary>
            /// 连接中
            /// </summary>
            Connecting,
            /// <summary>
            /// 连接完毕
            /// </summary>
            Connected,
            /// <summary>
            /// 连接超时
            /// </summary>
            ConnectOver,
        }
        /// <summary>
        /// Static, so it turns on the extra logging in Subscribe, CheckSendData, CheckSessionId and
        /// CheckSubscribeData for every NetClient at once.
        /// </summary>
        public static bool IsDebug = false;
        /// <summary>
        /// Master switch. Connect and Reconnect do nothing while it is false, and Close clears it,
        /// so after Close only Active(true) or ActiveWait(true) allows connecting again.
        /// </summary>
        [SerializeField] bool mIsOn;
        /// <summary>
        /// Wait resets this to 0 and uses it as the elapsed seconds of the current connect attempt,
        /// so the initial value is never used for timing.
        /// </summary>
        [SerializeField] float mConnectTime = 3f;
        /// <summary>
        /// Seconds between reconnect attempts in Reconnect, and also the heartbeat period used by
        /// Echo.
        /// </summary>
        [SerializeField] float mReconnectTime = 3f;
        [SerializeField] NetChannel mChannel;
        [SerializeField] NetBindEvent mBind = new NetBindEvent();
        [SerializeField] string mIp;
        /// <summary>
        /// Passed as the second argument of the UnityClient constructor, next to mIp.
        /// </summary>
        [SerializeField] int mPart;
        [SerializeField] string mSessionId;
        /// <summary>
        /// Used as the project by the Send and Call overloads that take no project argument; the
        /// callback form of Call always uses it.
        /// </summary>
        [SerializeField] string mProjectType;
        /// <summary>
        /// Written by Connect, Wait and Close and by the client event handlers; read by Wait,
        /// Reconnect, Echo and the connect/request gates.
        /// </summary>
        [SerializeField] State mState;
        /// <summary>
        /// Shared by Reconnect and Echo. They never advance it in the same state, because Reconnect
        /// stops while Connecting or Connected and Echo runs only while Connected.
        /// </summary>
        [SerializeField] float CurTimer;
        /// <summary>
        /// 获取当前连接状态
        /// </summary>
        public State ConnectState => mState;

        public NetBindEvent Bind => mBind;
        public State NetState => mState;
        public string SessionId => mSessionId;
        public float ReconnectTime => mReconnectTime;
        /// <summary>
        /// Replaced on every Connect; the previous instance is closed first.
        /// </summary>
        UnityClient mClient;
        /// <summary>
        /// Built with a factory that creates a new NetRequest, a delegate that calls Reset, and
        /// mPreheat as its count. AllotRequest takes its requests from this pool.
        /// </summary>
        SimpleObjectPool<NetRequest> mRequestPools = new SimpleObjectPool<NetRequest>(key => new NetRequest(), msg => msg.Reset(), mPreheat, "");
        /// <summary>
        /// Pending Call requests, keyed by Guid. The Guid travels in the outgoing tag and comes
        /// back in the reply, which lets CheckCallData find the request. The number of entries
        /// drives onLoading.
        /// </summary>
        Dictionary<System.Guid, NetRequest> mRequests = new Dictionary<System.Guid, NetRequest>();
        /// <summary>
        /// Holds one handler per command. A second Subscribe for the same command is ignored rather
        /// than replacing the first.
        /// </summary>
        Dictionary<string, Action<string>> mSubscribes = new Dictionary<string, Action<string>>();
        /// <summary>
        /// Invoked only by SetSessionId. The incoming "GetSessionID" push goes to onSession and
        /// does not change mSessionId here.
        /// </summary>
        public Action OnSessionIdChangeAction;
        /// <summary>
        /// 是否能连接
        /// </summary>
        bool IsCanConnect => mState == State.ConnectClose || mState == State.NoConnect || mState == State.ConnectOver || (mClient != null && !mClient.IsConnected);

        /// <summary>
        /// 是否能请求
        /// </summary>
        bool IsCanRequest => mState == State.Connected;

        /// <summary>
        /// Only stores the channel and the switch; nothing connects until Connect, Active or
        /// ActiveWait is called.
        /// </summary>
        public NetClient(NetChannel channel, bool isOn = true)
        {
            SetChannel(channel);
            this.mIsOn = isOn;
        }
        public void SetChannel(NetChannel channel)
        {
            this.mChannel = channel;
        }
        /// <summary>
        /// 设置连接配置
        /// </summary>
        /// <param name="ip"></param>
        public void SetConfig(string ip, int part, string type)
        {
            // Takes effect on the next Connect, which returns false while the ip is null or blank.
            this.mIp = ip;
            this.mPart = part;
            this.mProjectType = type;
        }
        /// <summary>
        /// 设置连接配置
        /// </summary>
        public void SetConfig(NetConfig config, string type)
        {
            // Same as the other overload, but reads ip and part from a NetConfig.
            this.mIp = config.ip;
            this.mPart = config.part;
            this.mProjectType = type;
        }
        /// <summary>
        /// 设置sessionID
        /// </summary>
        /// <param name="sessionId"></param>
        public void SetSessionId(string sessionId)
        {
            mSessionId = sessionId;
            OnSessionIdChangeAction?.Invoke();
        }
        /// <summary>
        /// 获取当前的sessionId
        /// </summary>
        public string GetSessionId()
        {
            return mSessionId;
        }
        /// <summary>
        /// 设置网络激活状态
        /// </summary>
        /// <param name="state">要激活的状态</param>
        public async void Active(bool state)
        {
            // As an async void method its connect result is lost; use ActiveWait to observe it.
            // When switching off, Close must run before mIsOn is cleared, because Close returns
            // early once mIsOn is false.
            if (!state)
            {
                Close();
                mIsOn = false;
                return;
            }

            mIsOn = true;
            await Connect();
        }

        /// <summary>
        /// Same as Active but returns Connect's result. Switching off returns true.
        /// </summary>
        public async Task<bool> ActiveWait(bool state)
        {
            if (!state)
            {
                Close();
                mIsOn = false;
                return true;
            }

            mIsOn = true;
            return await Connect();
        }

        /// <summary>
        /// 发起连接
        /// </summary>
        public async Task<bool> Connect()
        {
            //判断网络是否可以
            if (!mIsOn)
            {
                return false;
            }
            //判断配置文件是否合法
            if (string.IsNullOrEmpty(mIp))
            {
                return false;
            }
            //判断配置文件是否能用 
            if (string.IsNullOrWhiteSpace(mIp))
            {
                return false;
            }
            //判断是否处于可以连接的状态
            if (!IsCanConnect)
            {
                // Refuses while Connecting, or while Connected with a live client, so overlapping
                // Active or Reconnect calls do not create a second client.
                return false;
            }

            if (mClient != null)
            {
                // Each attempt closes the earlier client and replaces it with a new one.
                mClient.Close();
                mClient = null;
            }

            // made on this (the main) thread before the socket's thread can post to it first
            _ = ThreadSynchronizationContext.Instance;
            //初始化连接
            mClient = new UnityClient(mIp, mPart);
            // Handlers are attached before UnityInit and Connect so that this attempt's connected
            // and closed events reach them.
            BindListener(true);
            mClient.UnityInit();

            // The state must be Connecting before the connect starts, because Wait loops only
            // while it stays Connecting and OnClientConnectedEvent moves it to Connected.
            mState = State.Connecting;
            mClient?.Connect();
            //客户端开始连接
            bool reslut = await Wait();
            // onConnect fires after every attempt that gets this far, whether or not it succeeded;
            // callers must check the returned bool.
            Bind?.onConnect?.Invoke();
            return reslut;
        }
        /// <summary>
        /// 重连
        /// </summary>
        /// <param name="deltaTime">执行间隔 Time.deltaTime</param>
        public async void Reconnect(float deltaTime)
        {
            //判断网络是否可以
            if (!mIsOn)
            {
                return;
            }

            //判断配置文件是否合法
            if (string.IsNullOrEmpty(mIp))
            {
                return;
            }

            //判断配置文件是否能用
            if (string.IsNullOrWhiteSpace(mIp))
            {
                return;
            }

            // NotReachable just breaks out, so no retry time is counted while offline. Every other
            // reachability value falls into the retry logic through the stacked case labels.
            switch (Application.internetReachability)
            {
                // 重连没有网络
                case NetworkReachability.NotReachable:
                    break;
                // 重连3G
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                // 重连wifi
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                default:
                    // 正在连接
                    if (mState == State.Connecting)
                    {
                        return;
                    }
                    //开启重连
                    if (mState == State.Connected)
                    {
                        return;
                    }
                    //计时器
                    CurTimer += deltaTime;
                    //没能到重连时间
                    if (CurTimer < ReconnectTime)
                    {
                        return;
                    }
                    //重置并记录时间
                    CurTimer = 0;
                    //判断是否禁用重连
                    if (MonoSingleton<NetMgr>.Instance.DisableReconnect)
                    {
                        return;
                    }
                    //发起连接
                    await Connect();
                    Debug.Log("重连");
                    break;
            }
        }
        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            //判断网络是否可用
            if (!mIsOn)
            {
                // With the switch already off this does nothing, so calling Close after
                // Active(false) or after another Close has no effect.
                return;
            }
            //判断是否已经关闭
            if (mState == State.ConnectClose)
            {
                return;
            }
            // The state is set before onClose fires, so listeners see ConnectClose.
            mState = State.ConnectClose;
            //重新连接委托
            mBind?.onClose?.Invoke();
            //清理连接
            mClient?.Close();
            //关闭网络连接
            BindListener(false);
            //关闭网络开关
            mIsOn = false;
            // This removes every listener, including those just notified by onClose.
            Bind.Clear();
            Debug.Log($"{mChannel}服务关闭!");
        }
        /// <summary>
        /// 心跳
        /// </summary>
        public bool Echo(float deltaTime)
        {
            //判断是否能用
            if (mState != State.Connected)
            {
                // While connected, sends an "Echo" command with an empty JSON object to project
                // "SystemBase" once every ReconnectTime seconds. Returns true only on the call
                // that actually sends.
                return false;
            }
            //统计时间
            CurTimer += deltaTime;
            //判断是否统计完成
            if (CurTimer < ReconnectTime)
            {
                return false;
            }
            CurTimer = 0;
            this.Send<JObject>("Echo", null, project: "SystemBase");
            return true;
        }

        /// <summary>
        /// Yields between checks and adds Time.deltaTime each time until mState leaves Connecting
        /// or overTime seconds pass; on timeout it sets ConnectOver. Example: with overTime 15 at
        /// 60 fps, it makes about 900 checks.
        /// </summary>
        async Task<bool> Wait(float overTime = 15f)
        {
            mConnectTime = 0;
            while (mState == State.Connecting)
            {
                if (mConnectTime > overTime)
                {
                    mState = State.ConnectOver;
                    break;
                }

                await System.Threading.Tasks.Task.Yield();
                mConnectTime += Time.deltaTime;
            }
            return mState == State.Connected;
        }

        /// <summary>
        /// 在主线程处理网络数据
        /// </summary>
        public void Update()
        {
            // Processes the work queued by PushEvent, including Call callbacks, onClose and
            // subscription handlers, so it must be called regularly from the main thread for them
            // to run.
            ThreadSynchronizationContext.Instance.Update();
        }
        void PushEvent(Action obj)
        {
            ThreadSynchronizationContext.Instance.Post(obj);
        }

        /// <summary>
        /// 绑定/卸载网络接收监听
        /// </summary>
        /// <param name="state">监听状态</param>
        void BindListener(bool state)
        {
            // Does nothing when there is no client. Close calls it after mClient.Close to detach
            // the handlers of the current client.
            if (mClient == null)
            {
                return;
            }

            if (state)
            {
                mClient.ClientConnected += OnClientConnectedEvent;
                mClient.ClientClosed += OnClientClosedEvent;
                mClient.ClientError += OnClientErrorEvent;
                mClient.NewPackageReceived += OnClientReceiveEvent;
            }
            else
            {
                mClient.ClientConnected -= OnClientConnectedEvent;
                mClient.ClientClosed -= OnClientClosedEvent;
                mClient.ClientError -= OnClientErrorEvent;
                mClient.NewPackageReceived -= OnClientReceiveEvent;
            }
        }
        /// <summary>
        /// 连接断开
        /// </summary>
        void OnClientErrorEvent(object sender, ErrorEventArgs e)
        {
            // Marks the connection closed at once, so IsCanRequest fails from now on, then queues
            // Close for the main thread.
            mState = State.ConnectClose;
            PushEvent(Close);
        }
        /// <summary>
        /// 连接断开
        /// </summary>
        void OnClientClosedEvent(object sender, EventArgs e)
        {
            // the link stays on, so Reconnect brings it back
            mState = State.ConnectClose;
            // Only onClose is raised, from the main-thread queue; listeners are kept.
            PushEvent(() => mBind?.onClose?.Invoke());
        }
        /// <summary>
        /// 连接成功
        /// </summary>
        void OnClientConnectedEvent(object sender, EventArgs e)
        {
            // This state change is what ends Connect's Wait loop with success.
            mState = State.Connected;
        }
        /// <summary>
        /// 网络接收数据解析
        /// </summary>
        void OnClientReceiveEvent(object sender, PackageEventArgs<ProtobufPackageInfo> e)
        {
            // The dispatch order matters: the "GetSessionID" command is consumed first, then
            // subscribed commands, and only then is EventArgs parsed as Way:command:guid.
            if (e.Package == null)
            {
                Debug.Log("package is null");
                return;
            }

            string data = e.Package.Data;
            string command = e.Package.EventArgs;
            if (CheckSessionId(command, "SessionId", data)) return;
            //Server 订阅返回数据
            if (CheckSubscribeData(command, "Subscribe", data)) return;

            // Example: "Call:Login:<guid>" gives way Call, command Login and the guid text. Fewer
            // than three parts is dropped, and extra segments are ignored.
            string[] analysis = e.Package.EventArgs.Split(':');
            if (analysis.Length < 3)
            {
                return;
            }

            if (!Enum.TryParse(analysis[0], out NetRequest.Way way))
            {
                return;
            }

            string t_command = analysis[1];
            string t_gidStr = analysis[2];
            switch (way)
            {
                case NetRequest.Way.Call:
                    {
                        // Call replies are handled on the main thread through PushEvent; Send
                        // acknowledgements are only logged, right here.
                        PushEvent(() => CheckCallData(t_command, t_gidStr, data));
                    }
                    break;
                case NetRequest.Way.Send:
                    {
                        CheckSendData(t_command, t_gidStr, data);
                    }
                    break;
            }
        }


        /// <summary>
        /// Takes a pooled NetRequest and binds it to the command, plus a delegate that returns this
        /// same instance to mRequestPools.
        /// </summary>
        NetRequest AllotRequest(string command)
        {
            NetRequest request = mRequestPools.Allocate();
            request.Bind(command, () =>
            {
                mRequestPools.Recycle(request);
            });
            return request;
        }
        /// <summary>
        /// 异步请求
        /// </summary>
        /// <typeparam name="T">请求数据类型</typeparam>
        /// <param name="com">请求标记</param>
        /// <param name="data">请求数据</param>
        /// <param name="callback">请求回调</param>
        public void Call<T>(string com, T data, Action<NetRequest> callback)
        {
            // The callback form returns immediately; the callback runs from CheckCallData once the
            // reply arrives. No timeout is applied in this form.
            if (callback == null)
            {
                Debug.LogError("callback can not be null");
                return;
            }

            //判断是否能用
            if (!IsCanRequest)
            {
                // When not Connected the request is dropped silently, and the callback never runs.
                return;
            }
            NetRequest request = AllotRequest(com);
            request.Callback = callback;

            // The request is registered before sending, so a fast reply can find it.
            AddRequest(request.mGuid, request);

            string jsonData;
            // A string payload is sent as-is, with null becoming an empty string. Anything else is
            // serialized with Json.NET, and null becomes "{}".
            if (typeof(T) == typeof(string))
            {
                jsonData = data != null ? data as string : string.Empty;
            }
            else
            {
                jsonData = data != null ? JsonConvert.SerializeObject(data) : new JObject().ToString();
            }

            // The session argument is the literal "sessionID", and the tag "Call:<com>:<guid>" is
            // what OnClientReceiveEvent splits back apart.
            mClient.SendCommand("sessionID", mProjectType, com, $"{NetRequest.Way.Call}:{com}:{request.mGuid}", jsonData);
        }
        /// <summary>
        /// 异步等待请求
        /// </summary>
        /// <typeparam name="T">请求数据类型</typeparam>
        /// <param name="command">请求标记</param>
        /// <param name="data">请求数据</param>
        /// <param name="overTime">回调超时</param>
        public async Task<NetRequest> Call<T>(string command, T data, string sessionID = "sessionID", float overTime = 60f)
        {
            // Forwards to the project overload, using mProjectType as the project.
            return await Call(command, data, mProjectType, sessionID, overTime);
        }

        public async Task<NetRequest> Call<T>(string command, T data, string project, string sessionID = "sessionID", float overTime = 60f)
        {
            // In NetMgr's cache-read mode there is no network traffic. A Success request is built
            // from the cached data for this command, even when not connected, and it is not added
            // to mRequests.
            if (MonoSingleton<NetMgr>.Instance.ReadCacheData)
            {
                string t_cacheData = MonoSingleton<NetMgr>.Instance.GetCacheData(command);
                var resultNetRequest = AllotRequest(command);
                resultNetRequest.mCommand = command;
                resultNetRequest.mData = t_cacheData;
                resultNetRequest.mState = NetRequest.State.Success;
                return resultNetRequest;
            }

            //判断是否能用
            if (!IsCanRequest)
            {
                // Returns null when not Connected; NetExtends.Analysis turns a null request into
                // false.
                return null;
            }

            NetRequest request = AllotRequest(command);
            AddRequest(request.mGuid, request);

            string jsonData;
            if (typeof(T) == typeof(string))
            {
                jsonData = data != null ? data as string : string.Empty;
            }
            else
            {
                jsonData = data != null ? JsonConvert.SerializeObject(data) : new JObject().ToString();
            }

            mClient.SendCommand(sessionID, project, command, $"{NetRequest.Way.Call}:{command}:{request.mGuid}", jsonData);
            // Waits with the overTime limit, then unregisters the request, which also updates
            // onLoading.
            await request.Wait(Time.deltaTime, overTime);
            RemoveRequest(request.mGuid);
            // Caches request.mData exactly as the reply left it, whatever the request's final
            // state.
            MonoSingleton<NetMgr>.Instance.CacheData(command, request.mData);
            return request;
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <typeparam name="T">发送数据类型</typeparam>
        /// <param name="command">发送标记</param>
        /// <param name="data">发送数据</param>
        public void Send<T>(string command, T data, string sessionID = "sessionID")
        {
            // Forwards to the project overload, using mProjectType as the project.
            Send(command, data, mProjectType, sessionID);
        }

        public void Send<T>(string command, T data, string project = null, string sessionID = "sessionID")
        {
            //判断是否能用
            if (!IsCanRequest)
            {
                return;
            }

            string jsonData;
            if (typeof(T) == typeof(string))
            {
                jsonData = data != null ? data as string : string.Empty;
            }
            else
            {
                jsonData = data != null ? JsonConvert.SerializeObject(data) : new JObject().ToString();
            }

            // The Send tag repeats the command where the guid would be
            // ("Send:<command>:<command>"), so replies go to CheckSendData, which only logs.
            mClient.SendCommand(sessionID, project, command, $"{NetRequest.Way.Send}:{command}:{command}", jsonData);
        }
        /// <summary>
        /// 订阅
        /// </summary>
        /// <param name="command">订阅标记</param>
        /// <param name="callEvent">订阅回调</param>
        public void Subscribe(string command, Action<string> callEvent)
        {
            //判断是否能用
            if (callEvent == null)
            {
                return;
            }

            //查找指定类型订阅
            if (mSubscribes.TryGetValue(command, out _))
            {
                if (IsDebug)
                {
                    Debug.LogWarning("订阅事件已存在：" + command);
                }

                return;
            }
            mSubscribes.Add(command, callEvent);
        }
        /// <summary>
        /// 取消所有订阅
        /// </summary>
        public void RemoveAllSubscribe()
        {
            // Pending Call requests are not affected.
            mSubscribes.Clear();
        }

        void CheckCallData(string command, string guidStr, string data)
        {
            // Runs on the main thread through PushEvent. An unparseable or unknown guid, such as a
            // reply arriving after the request was removed, is logged and dropped.
            if (!System.Guid.TryParse(guidStr, out var guid))
            {
                Debug.Log($"comman GUID转换失败 {command} {guid}");
                return;
            }

            if (!mRequests.TryGetValue(guid, out var request))
            {
                Debug.Log($"comman GUID未找到 {command} {guid}");
                return;
            }

            // Clearing these first means a parse failure leaves mData null.
            request.mMsg = null;
            request.mData = null;
            try
            {
                NetMsg rspData = JsonConvert.DeserializeObject<NetMsg>(data);
                request.mMsg = rspData.Msg;
                request.mData = rspData.Data;
                request.ToTalCount = rspData.ToTalCount;
                request.ToTalPages = rspData.ToTalPages;

                // result 1 means success. Any other value is an error, reported as "command:msg"
                // to onError when isOpenBox is true, otherwise as a warning; for example, command
                // Login with Msg "denied" gives "Login:denied".
                if (rspData.result == 1)
                {
                    request.mState = NetRequest.State.Success;
                }
                else
                {
                    request.mState = NetRequest.State.Error;
                    if (mBind.isOpenBox)
                    {
                        mBind?.onError?.Invoke(command + ":" + request.mMsg);
                    }
                    else
                    {
                        Debug.LogWarning(command + ":" + request.mMsg);
                    }
                }
            }
            catch (Exception e)
            {
                // Malformed JSON marks the request Error with the exception message; onError is
                // not raised in this case.
                Debug.LogError("解析服务返回数据出错,数据为:" + data + "\n报错信息：" + e.Message);
                request.mState = NetRequest.State.Error;
                request.mMsg = e.Message;
            }

            // mIsDone is set on the main thread, where the reply was posted; PushEvent then runs the
            // callback at once.
            request.mIsDone = true;
            // Without a Callback the request stays in mRequests, for its awaiting caller to
            // remove. With one, the request is removed just before the callback runs on the main
            // thread.
            if (request.Callback == null)
            {
                return;
            }

            PushEvent(() =>
            {
                RemoveRequest(guid);
                request.Callback(request);
            });
        }
        /// <summary>
        /// Only logs, and only when IsDebug is set.
        /// </summary>
        void CheckSendData(string command, string guid, string data)
        {
            if (IsDebug)
            {
                Debug.Log($"{mChannel} Send:{command}{guid}////{data}");
            }
        }
        /// <summary>
        /// The second parameter only labels the debug log. The real test is whether the command
        /// equals "GetSessionID"; if so, its data is passed to onSession on the main thread.
        /// </summary>
        bool CheckSessionId(string command, string guid, string data)
        {
            if (IsDebug)
            {
                Debug.Log($"{mChannel} Subscribe:{command}////{guid}////{data}");
            }

            if (command != "GetSessionID")
            {
                return false;
            }

            PushEvent(() =>
            {
                mBind.onSession?.Invoke(data);
            });
            return true;
        }
        /// <summary>
        /// Matches the raw EventArgs string against the subscribed commands. A match's handler runs
        /// later on the main thread with the package data.
        /// </summary>
        bool CheckSubscribeData(string command, string guid, string data)
        {
            if (IsDebug)
            {
                Debug.Log($"{mChannel} Subscribe:{command}////{guid}////{data}");
            }

            if (!mSubscribes.TryGetValue(command, out var callBack))
            {
                return false;
            }
            PushEvent(() =>
            {
                callBack?.Invoke(data);
            });
            return true;
        }
        /// <summary>
        /// Dictionary.Add throws on a duplicate Guid. onLoading reports true while any request is
        /// pending. Example: with two calls in flight, adding gives true, true; removing gives
        /// true, then false.
        /// </summary>
        void AddRequest(Guid guid, NetRequest request)
        {
            mRequests.Add(guid, request);
            mBind?.onLoading?.Invoke(mRequests.Count != 0);
        }
        void RemoveRequest(Guid guid)
        {
            mRequests.Remove(guid);
            mBind?.onLoading?.Invoke(mRequests.Count != 0);
        }
    }
}
