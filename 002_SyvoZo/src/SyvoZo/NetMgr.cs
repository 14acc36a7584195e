/*
 * Singleton component that owns two NetClient connections, the Main channel and the Move channel,
 * plus a WebApi created on first use. Once the static Run sets IsInit, Update drives both clients
 * every frame. Bind wires the two clients together: Move connects after Main connects and closes
 * when Main closes. Move also takes its session id from onSession, and when Move closes it asks
 * Main to send a GetAllMoveData close message. An optional JSON cache file under the data path
 * maps commands to payloads; it is loaded in Awake and written when the object is destroyed.
 */
using Newtonsoft.Json; //序列化相关
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression; //压缩相关
using System.Linq;
using System.Threading.Tasks;
using UniRx;
using UniRx.Triggers;
using Debug = UnityEngine.Debug;
using UnityEngine;
/// <summary>
/// 管理器 > 网络
/// </summary>
namespace SyvoZo
{
    public class NetMgr : MonoSingleton<NetMgr>
    {
        #region Netter2.0

        [SerializeField] private NetClient mMain = new NetClient(NetChannel.Main);
        [SerializeField] private NetClient mMove = new NetClient(NetChannel.Move, false);

        /// <summary>
        /// Both accessors yield null when Instance is null.
        /// </summary>
        public static NetClient Main => Instance?.mMain;
        public static NetClient Move => Instance?.mMove;

        #endregion

        #region WebApi

        [SerializeField] private WebApi mWebApi;
        /// <summary>
        /// Creates the WebApi on first access and stores it in the serialized field, so later calls
        /// reuse the same object.
        /// </summary>
        public static WebApi WebApi => Instance.mWebApi ?? (Instance.mWebApi = new WebApi());

        #endregion
        
        #region 缓存网络数据

        /// <summary>
        /// 缓存网络数据到json文件
        /// </summary>
        [SerializeField] private bool mWriteCacheData = false;

        [SerializeField] public bool ReadCacheData = false;
        /// <summary>
        /// 缓存命令 : 缓存数据(Json格式)
        /// </summary>
        private Dictionary<string, string> mCacheDictionary;

        private void Awake()
        {
            // The cache is loaded only when either flag is set; a missing file yields an empty
            // dictionary.
            if (mWriteCacheData || ReadCacheData)
            {
                var cacheFilePath = Application.dataPath + "/NetCache/NetCache.json";
                mCacheDictionary = File.Exists(cacheFilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(cacheFilePath)) : new Dictionary<string, string>();
                
                // The file is written once, when this object is destroyed, and only if writing is
                // still enabled at that moment.
                if (mWriteCacheData)
                    this.OnDestroyAsObservable().Where(_ => mWriteCacheData).Subscribe(_ =>
                    {
                        // Creates the NetCache folder if needed so WriteAllText can write the file
                        // on a first run.
                        Directory.CreateDirectory(Path.GetDirectoryName(cacheFilePath));
                        File.WriteAllText(cacheFilePath, JsonConvert.SerializeObject(mCacheDictionary));
                    });
            }
        }
        public void CacheData(string command, string data)
        {
            // A later write for the same command replaces the earlier data.
            if (mWriteCacheData)
                mCacheDictionary[command] = data;
        }

        public string GetCacheData(string command)
        {
            // Returns null when the command has no cached entry.
            mCacheDictionary.TryGetValue(command, out var data);
            return data;
        }
        #endregion

        #region 开关

        public string projectType;
        
        public bool DisableReconnect = false;
        public bool IsInit = false;
        public static bool MainIsConnect()
        {
            // True only when the main client's NetState is Connected; false also when mMain is
            // null.
            return Instance.mMain?.NetState == NetClient.State.Connected;
        }
        public static string GetMoveSessionId()
        {
            return Move.GetSessionId();
        }
        #endregion

        #region API

        [SerializeField] private NetWay mWay;
        
        public static NetWay GetNetWay()
        {
            return Instance.mWay;
        }

        public static void SetNetWay(NetWay netWay)
        {
            Instance.mWay = netWay;
        }
        /// <summary>
        /// 绑定数据中心IP横端口
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public static void BindMainNetConfig(string ip, int port, string projectCode)
        {
            var netConfig = new NetConfig
            {
                ip = ip,
                part = port,
            };
            // projectType is shared with BindMoveNetConfig, so whichever bind runs last sets the
            // project that later Main.Send calls use.
            Instance.projectType = projectCode;
            Main.SetConfig(netConfig,Instance.projectType);
        }
            
        /// <summary>
        /// 绑定数据中心IP横端口
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        public static void BindMoveNetConfig(string ip, int port, string projectCode)
        {
            var netConfig = new NetConfig
            {
                ip = ip,
                part = port,
            };
            Instance.projectType = projectCode;
            Move.SetConfig(netConfig,Instance.projectType);
        }
        public static void BindWebApiNetConfig(string url)
        {
            WebApi.SetRequestUrl(url);
        }
       
        /// <summary>
        /// Clears DisableReconnect and wires the client events, then sets IsInit so Update starts
        /// driving both clients. Returns the result of the main client's ActiveWait.
        /// </summary>
        public static async Task<bool> Run()
        {
            Instance.DisableReconnect = false;
            Instance.Bind();
            Instance.IsInit = true;
            return await Main.ActiveWait(true);
        }
        
        #endregion

        /// <summary>
        /// The parameters are not read here. Unlike the static Run, this leaves IsInit unchanged,
        /// so Update stays idle unless IsInit is already true.
        /// </summary>
        public async Task<bool> Run(string configName, string configFolder, string configSuffix = ".json")
        {
            DisableReconnect = false;
            Bind();
            //启动主连接
            return await Main.ActiveWait(true);
        }

        public static string GetProjectType()
        {
            return Instance.projectType;
        }
        
        /// <summary>
        /// Each call adds another set of listeners to the clients' events.
        /// </summary>
        private void Bind(string sessionID = NetConst.SessionID_Main)
        {
            Main.SetSessionId(sessionID);

            Main.Bind.onClose.AddListener(() =>
            {
                Move.Close();
            });

            Main.Bind.onConnect.AddListener(async () =>
            {
                // Move connects only if Main still reports Connected when the event runs.
                if (Main.NetState != NetClient.State.Connected) return;
                await Move.Connect();
            });

            Move.Bind.onSession.AddListener((id) =>
            {
                Debug.Log("收到订阅运动SessionID"+Move.SessionId+"--->"+id);
                Move.SetSessionId(id);
            });

            Move.Bind.onClose.AddListener(() => {

                // The tuple serializes as an object with Item1, Item2 and Item3 keys carrying the
                // Move session id, "2" and "Close". Main sends it to close the Move subscription
                // for that session.
                var jsonStr = JsonConvert.SerializeObject(new Tuple<string, string,string>(Move.SessionId, "2","Close"));
                Debug.Log("关闭订阅运动数据:"+Move.SessionId);
                Main.Send("GetAllMoveData", jsonStr, project: projectType);
            });
        }
        private void Reconnect()
        {
            if (!DisableReconnect)
            {
                mMain.Reconnect(Time.deltaTime);
                
            }

            // Move is reconnected only while Main is connected, matching the onConnect rule in
            // Bind.
            if (mMain.ConnectState != NetClient.State.Connected) return;

            if (!DisableReconnect)
            {
                mMove.Reconnect(Time.deltaTime);

            }
        }

        private void Echo()
        {
            mMain.Echo(Time.deltaTime);
        }
        private void Check()
        {
            mMain.Update();
            mMove.Update();
        }
        
        public void Close()
        {
            Move.Close();
            Main.Close();
            Debug.Log("关闭服务");
        }

        /// <summary>
        /// Order per frame: echo on Main, reconnect when allowed, then let both clients run their
        /// Update.
        /// </summary>
        void Update()
        {
            if (!IsInit) return;
            Echo();
            if(!DisableReconnect) Reconnect();
            Check();
        }

        protected override void OnDestroy()
        {
            Close();
            base.OnDestroy();
        }

        /// <summary>
        /// Both quit and OnDestroy call Close, so Close can run twice during shutdown.
        /// </summary>
        public void OnApplicationQuit()
        {
            Close();
        }
    }
}
