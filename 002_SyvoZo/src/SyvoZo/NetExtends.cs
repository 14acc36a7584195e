/*
 * Turns a NetMsg or a finished NetRequest into a bool plus a typed object, deserializing its Data
 * JSON with Json.NET. Success requires result 1 for NetMsg, or State.Success for NetRequest. Empty
 * data yields default(T) and still counts as success, while a parse error is logged and returns
 * false. Once past its isAppExist and null checks, the NetRequest form also logs errors and
 * timeouts and recycles the request, so the request must not be used afterwards.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
namespace SyvoZo
{
    public static class NetExtends
    {
        public static bool Analysis<T>(this NetMsg self, out T data)
        {
            return Analysis(self, out data, out string _);
        }
        /// <summary>
        /// The message is set before the result check, so callers get Msg on failure too.
        /// </summary>
        static bool Analysis<T>(this NetMsg self, out T data, out string msg)
        {
            msg = self.Msg;
            if (self.result == 1)
            {
                try
                {
                    data = !string.IsNullOrEmpty(self.Data) ? JsonConvert.DeserializeObject<T>(self.Data) : default;
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogError("数据解析错误！" + e.Message);
                    data = default;
                    return false;
                }
            }
            else
            {
                data = default;
                return false;
            }
        }

        public static bool Analysis<T>(this NetRequest self, out T data)
        {
            return Analysis(self, out data, out string _);
        }
        public static bool Analysis<T>(this NetRequest self, out T data, out string msg)
        {
            msg = null;
            data = default;

            // While NetRequest.isAppExist is true, this returns false without reading or recycling
            // the request.
            if (NetRequest.isAppExist)
            {
                return false;
            }

            if (self == null)
            {
                return false;
            }

            // A Success request whose data fails to parse is reset to false below, but it is still
            // recycled.
            bool t_Ret = self.mState == NetRequest.State.Success;
            msg = self.mMsg;
            switch (self.mState)
            {
                case NetRequest.State.Error:
                    {
                        Debug.Log($"请求接口{self.mCommand}失败：{msg}");
                        break;
                    }
                case NetRequest.State.OverTime:
                    {
                        Debug.LogError($"请求超时:{self.mCommand}-->{self.mTime}");
                        break;
                    }
                case NetRequest.State.Success:
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(self.mData))
                            {
                                data = default;
                            }
                            else
                            {
                                data = JsonConvert.DeserializeObject<T>(self.mData);
                            }
                        }
                        catch (Exception e)
                        {
                            t_Ret = false;
                            Debug.LogError("数据解析错误！" + e.Message);
                        }
                        break;
                    }
            }

            self.Recycle();
            return t_Ret;
        }
    }
}
