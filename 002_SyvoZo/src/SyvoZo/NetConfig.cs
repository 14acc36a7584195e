/*
 * Serializable endpoint whose ToUrl builds a base URL from ip and part.
 */
using System;
using UnityEngine;

namespace SyvoZo
{
    [Serializable]
    public struct NetConfig
    {
        public string key;
        /// <summary>
        /// 域名Domain
        /// </summary> 
        public string ip;
        public int part;
        public string ToUrl(string path = null, bool isHttp = true)
        {
            var head = isHttp ? "http" : "https";
            var url = $"{head}://{ip}:{part}/";
            if (!string.IsNullOrEmpty(path))
            {
                url += path;
            }
            return url;
        }
    }
}
