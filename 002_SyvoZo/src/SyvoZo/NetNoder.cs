/*
 * Serializable holder for one network node's name, session id, endpoint, project type and
 * reconnect interval; each value is assigned either directly or through a small setter.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace SyvoZo
{
    /// <summary> 网络 > 节点 <para/>
    /// - Build一个对象节点表明存在1个独立的对象并连接
    /// </summary>
    [Serializable]
    public class NetNoder
    {
        /// <summary>
        /// 网元名字
        /// </summary>
        public string Name;

        /// <summary>
        /// 会话ID
        /// </summary>
        public string SessionId;

        /// <summary>
        /// 数据中心IP
        /// </summary>
        public string Ip;

        /// <summary>
        /// 端口号
        /// </summary>
        public int Part;
        public string mProjectType;
        public float ReconnectTime = 3F;

        public void SetName(string name) { Name = name; }
        public void SetIP(string ip) { Ip = ip; }
        public void SetPart(int part)
        {
            Part = part;
        }
        /// <summary>
        /// This overload takes a string and sets mProjectType rather than Part; the compiler picks
        /// it over SetPart(int) by argument type.
        /// </summary>
        public void SetPart(string type)
        {
            mProjectType = type;
        }
        
    }
}
