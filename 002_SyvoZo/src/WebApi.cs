/*
 * An HTTP helper that posts JSON to a configured URL, or to a per-call override, through
 * UnityWebRequest and parses the reply into a NetMsg. One Post wraps a command and a body into a
 * {Command, Data} object; the other sends a prepared string. The two query helpers build a larger
 * envelope by string concatenation and send it through NetMgr.WebApi rather than this instance, so
 * the shared instance's URL is the one used.
 */
using UnityEngine.Networking;
using UnityEngine;
using System.Text;
using System.Threading.Tasks;
using SyvoZo;
using UnityEngine.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

[System.Serializable]
public class WebApi
{
    [SerializeField]
    string mRequestUrl;
    public string GetRequestUrl()
    {
        return mRequestUrl;
    }

    public void SetRequestUrl(string url)
    {
        mRequestUrl = url;
    }
    public async Task<NetMsg> Post(string command, JObject rawBody, string url = "")
    {
        try
        {
            JObject heads = new JObject();
            heads.Add("Command", command);
            heads.Add("Data", rawBody);
            // An empty url argument falls back to mRequestUrl.
            url = string.IsNullOrEmpty(url) ? mRequestUrl : url;
            // Post with an empty form only serves to create a POST request. The upload handler is
            // then replaced with the raw UTF-8 JSON body, and Content-Type is set explicitly.
            using (var catClient = UnityWebRequest.Post(url, ""))
            {
                catClient.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(heads.ToString()));
                catClient.SetRequestHeader("Content-Type", @"application/json;charset=UTF-8");
                // The timeout is in seconds.
                catClient.timeout = 30;
                // Awaitable through the GetAwaiter extension for UnityWebRequestAsyncOperation.
                await catClient.SendWebRequest();

                // A transport or HTTP failure returns a NetMsg with result 0 and the error text.
                // Exceptions are logged and rethrown to the caller.
                if (catClient.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("post error:" + catClient.error);
                    return new NetMsg { result = 0, Msg = catClient.error, Data = string.Empty };
                }

                return JsonConvert.DeserializeObject<NetMsg>(catClient.downloadHandler.text);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            throw;
        }
    }
    public async Task<NetMsg> Post(string t_data, string url = "")
    {
        string uploadUrl = string.IsNullOrEmpty(url) ? mRequestUrl : url;
        using (var catClient = UnityWebRequest.Post(uploadUrl, ""))
        {
            try
            {
                catClient.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(t_data));
                catClient.SetRequestHeader("Content-Type", @"application/json;charset=UTF-8");
                catClient.timeout = 30;
                await catClient.SendWebRequest();

                if (catClient.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("post error:" + catClient.error);
                    // Unlike the other overload, a failed request returns null here, and an
                    // exception returns a NetMsg with the default result 0 and the request's error
                    // text.
                    return null;
                }
                return JsonConvert.DeserializeObject<NetMsg>(catClient.downloadHandler.text);
            }
            catch (System.Exception error)
            {
                Debug.Log(error);
                return new NetMsg { Msg = catClient.error, Data = string.Empty };
            }

        }
    }

    public async Task<List<T>> GetTheListDataFromWeb<T>(string t_PropertyName, string t_PropertyValue, string t_Rule, string t_ProjectCode, string t_Command, bool t_IsPager = false) where T : class
    {
        // Builds a single-condition query with one QueryExpression, page size 10 and page index 0,
        // and serializes it as the Data field.
        ServerData.QuerySingleTable redData = new ServerData.QuerySingleTable();
        List<ServerData.QueryExpression> expressionList = new List<ServerData.QueryExpression>(1);
        ServerData.QueryExpression qcs_name = new ServerData.QueryExpression { PropertyName = t_PropertyName, PropertyValue = t_PropertyValue, Rule = t_Rule };
        expressionList.Add(qcs_name);
        redData.IsPager = t_IsPager;
        redData.Wheres = expressionList;
        redData.PageSize = 10;
        redData.PageIndex = 0;
        string ssss = JsonConvert.SerializeObject(redData);
        // The envelope uses single-quoted keys and values and a fixed Token value. ProjectCode and
        // Command are inserted unescaped, so they must not contain single quotes.
        StringBuilder beginStr = new StringBuilder("{'Token': '11','ProjectCode': '");
        beginStr.Append(t_ProjectCode);
        beginStr.Append("','Command': '");
        beginStr.Append(t_Command);
        beginStr.Append("','Data': ");
        beginStr.Append(ssss);
        beginStr.Append("}");

        NetMsg redNetMsg = await NetMgr.WebApi.Post(beginStr.ToString());
        // A null reply yields an empty list. Otherwise Data is deserialized as List<T> without
        // checking result.
        if (redNetMsg == null)
        {
            return new List<T>(0);
        }
        return JsonConvert.DeserializeObject<List<T>>(redNetMsg.Data);
    }

    public async Task<bool> GetTheSimpleDataFromWeb(string t_ProjectCode, string t_Command, string t_sendData, UnityAction<bool, string> t_callBack = null)
    {
        StringBuilder beginStr = new StringBuilder("{'Token': '11','ProjectCode': '");
        beginStr.Append(t_ProjectCode);
        beginStr.Append("','Command': '");
        beginStr.Append(t_Command);
        beginStr.Append("','Data': ");
        // t_sendData is inserted raw, so it must already be valid JSON text.
        beginStr.Append(t_sendData);
        beginStr.Append("}");
        NetMsg redNetMsg = await NetMgr.WebApi.Post(beginStr.ToString());
        if (redNetMsg == null)
        {
            t_callBack?.Invoke(false, null);
            return false;
        }
        // Success means result 1. The callback receives that flag and Data, or (false, null) when
        // no reply was parsed.
        bool redResult = redNetMsg.result == 1;
        t_callBack?.Invoke(redResult, redNetMsg.Data);
        return redResult;
    }
}
