/*
 * Static wrappers that POST JSON over BestHTTP to fixed endpoints and report the parsed reply
 * through a callback. Each one builds the request, sets the body as UTF-8 raw data and sends it.
 * The response lambda reads "Result", "Msg" or "Data" and maps them to small integer codes. They
 * share session state through GlobalData: WebLogin stores Loginname and, once the server's Sign
 * matches TOTP.DynAccountSignature, Token. WebEcho sends Token as its Authorization header, and
 * WebActive and WebFreeUse send Loginname.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Progress = System.Action<float>;
using UnityEngine.UI;
using BestHTTP;

public class WebLogin
{
    static string Url = "http://api.example:8041/apis/PClogin";
    /// <summary>
    /// Callback codes: 1 when the server's Result is 1 and its Sign equals the locally computed
    /// signature. 0 for any Result other than 0 or 1. -1 for no response, HTTP failure, Result 0 or
    /// a mismatched Sign.
    /// </summary>
    public static void IRequest(string account, string postData, Action<int, string> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, (request, response) =>
        {
            if (response == null)
            {
                callBack(-1, "登录失败，请检查网络\n若插入加密狗\n请尝试关闭当前软件后重新启动");
                return;
            }
            if (response.IsSuccess)
            {
                Debug.Log(response.DataAsText);
                JObject res = JObject.Parse(response.DataAsText);
                int code = res.Value<int>("Result");
                // Loginname is stored before the code is checked, so even a rejected login leaves
                // the account in GlobalData.
                GlobalData.Loginname = account;
                if (code == 0)
                {
                    string msg = res.Value<string>("Msg");
                    callBack(-1, msg + "\n若插入加密狗\n请尝试关闭当前软件后重新启动");
                }
                else if (code == 1)
                {
                    JToken jt = res["Data"];
                    string token = res.Value<string>("Token");
                    string Sign = res.Value<string>("Sign"); //后端发送
                    // The local hash depends on the UTC hour and the 600-second step, so Sign must
                    // have been made for the same time window to match.
                    string secretHash = TOTP.DynAccountSignature(account, GlobalData.prodid);
                    if (Sign.Equals(secretHash))
                    {
                        // Token is stored only after the signature matches; WebEcho later sends it
                        // as its Authorization header.
                        GlobalData.Token = token;
                        GlobalData.Loginname = account;
                        callBack(1, "");
                    }
                    else
                    {
                        callBack(-1, "验证不通过，请检查系统时间后重试");
                    }
                }
                else
                {
                    GlobalData.Loginname = account;
                    callBack(0, "");
                }
            }
            else
            {
                callBack(-1, "登录失败，请检查网络\n若插入加密狗\n请尝试关闭当前软件后重新启动");
            }
        });
        request.AddHeader("Content-Type", "application/json");
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes(postData);
        request.RawData = mydata;
        request.Send();
    }
}

public class WebEcho
{
    static string Url = "http://api.example:8041/Apis/OMCPortal/GetPageDataAsync";
    public static void IRequest(Action<int> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, (request, response) =>
        {
            // Passes the server's Result through unchanged; a failed HTTP request reports 0.
            if (response.IsSuccess)
            {
                Debug.Log(response.DataAsText);
                JObject res = JObject.Parse(response.DataAsText);
                int code = res.Value<int>("Result");
                if (code == 1)
                {
                    callBack(code);
                }
                else
                {
                    callBack(code);
                }
            }
            else
            {
                callBack(0);
            }
        });
        request.AddHeader("Content-Type", "application/json");
        // Token from the last verified login goes in the header. The body pairs the user id with
        // this device's unique identifier and the product id.
        request.AddHeader("Authorization", GlobalData.Token);
        Newtonsoft.Json.Linq.JObject postData = new();
        postData.Add("Command", "CheckProgramActiveCode");
        Newtonsoft.Json.Linq.JObject data = new();
        data.Add("Userid", GlobalData.userId);
        data.Add("MachineCode", SystemInfo.deviceUniqueIdentifier);
        data.Add("Prodid", GlobalData.prodid);
        postData.Add("Data", data);
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
        request.RawData = mydata;
        request.Send();
    }
}


public class WebActive
{
    static string Url = "http://api.example:8041/apis/RegistProgramActiveCode";
    public static void IRequest(string activeCode, Action<int, string> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, (request, response) =>
        {
            if (response.IsSuccess)
            {
                Debug.Log(response.DataAsText);
                JObject res = JObject.Parse(response.DataAsText);
                int code = res.Value<int>("Result");
                string msg = res.Value<string>("Msg");
                // Result 1 is reported as 1 with a prompt to log in again; any other Result
                // becomes 0 with the server's Msg.
                if (code == 1)
                {
                    if (!string.IsNullOrEmpty(GlobalData.Token))
                    {
                        callBack(code, "激活成功，请重新登录");
                    }
                    else
                    {
                        callBack(code, "激活成功，请重新登录");
                    }
                }
                else
                {
                    callBack(0, msg);
                }
            }
            else
            {
                callBack(0, "请求失败\n返回登陆界面\n请检查网络");
            }
        });
        request.AddHeader("Content-Type", "application/json");
        Newtonsoft.Json.Linq.JObject postData = new();
        postData.Add("ActiveCode", activeCode);
        postData.Add("Prodid", GlobalData.prodid);
        // The activation code is bound to this device's identifier and to the login name stored by
        // WebLogin.
        postData.Add("MachineCode", SystemInfo.deviceUniqueIdentifier);
        postData.Add("LoginName", GlobalData.Loginname);
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
        request.RawData = mydata;
        request.Send();
    }
}


public class WebFreeUse
{
    //匿名登陆，申请试用
    static string Url = "http://api.example:8041/apis/FreeUseringProgram";
    public static void IRequest(Action<int, string> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, (request, response) =>
        {
            if (response.IsSuccess)
            {
                Debug.Log(response.DataAsText);
                JObject res = JObject.Parse(response.DataAsText);
                int code = res.Value<int>("Result");
                string msg = res.Value<string>("Msg");
                // Same mapping as WebActive: 1 with a re-login prompt on Result 1, otherwise 0
                // with the server's Msg.
                if (code == 1)
                {
                    callBack(1, "激活成功,请重新登录");
                }
                else
                {
                    callBack(0, msg);
                }
            }
            else
            {
                callBack(0, "请求失败\n返回登陆界面\n请检查网络");
            }
        });
        request.AddHeader("Content-Type", "application/json");
        Newtonsoft.Json.Linq.JObject postData = new();
        postData.Add("Prodid", GlobalData.prodid);
        // LoginName comes from GlobalData, so it is whatever the last login attempt stored,
        // including a failed one.
        postData.Add("LoginName", GlobalData.Loginname);
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
        request.RawData = mydata;
        request.Send();
    }
}

//获取程序的最高版本号，这个版本号可能高于自身并提示升级
public class WebGetVersion
{
    static string Url = "http://api.example:8041/apis/GetProdVersion";
    public static void IRequest(Action<int> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, async (request, response) =>
        {
            if (response != null)
            {
                if (response.IsSuccess)
                {
                    Debug.Log(response.DataAsText);
                    JObject res = JObject.Parse(response.DataAsText);
                    // Only the first element of Data is read; it is turned back into text and
                    // parsed again as an object to reach Versioncode.
                    JArray JData = res.Value<JArray>("Data");
                    string versionStr = JData[0].ToString();
                    JToken jo = JObject.Parse(versionStr);
                    string version = jo.Value<string>("Versioncode");
                    string maxVersion = GlobalData.GetMaxVersion(version);

                    // Reports 1 when the local version equals what GlobalData.GetMaxVersion
                    // returns for the server's version, and 0 otherwise. A null or failed response
                    // invokes no callback.
                    if (GlobalData.version.Equals(maxVersion))
                    {
                        callBack(1);
                    }
                    else
                    {
                        callBack(0);
                    }
                }
            }
        });
        request.AddHeader("Content-Type", "application/json");
        Newtonsoft.Json.Linq.JObject postData = new();
        postData.Add("Prodid", GlobalData.prodid);
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
        request.RawData = mydata;
        request.Send();
    }
}
public class WebGetSer_webaddr
{
    static string Url = "http://api.example:8041/apis/GetSer_webaddr";
    public static void IRequest( string mobile, Action<int, string> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, async (request, response) =>
        {
            if (response != null && response.IsSuccess)
            {
                Debug.Log(response.DataAsText);
                JObject res = JObject.Parse(response.DataAsText);
                // On success, the first Data element's Webaddr is stored in GlobalData.SerUrl; the
                // callback is reached on the failure path.
                JArray JData = res.Value<JArray>("Data");
                string domainStr = JData[0].ToString();
                JObject jo = JObject.Parse(domainStr);
                GlobalData.SerUrl = jo.Value<string>("Webaddr");

            }
            else
            {
                callBack(0, "请求失败\n返回登陆界面\n请检查网络");
            }
        });
        request.AddHeader("Content-Type", "application/json");
        // The body is an empty UTF-8 string, so the endpoint receives no parameters.
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes("");
        request.RawData = mydata;
        request.Send();
    }
}
public class WebSendSmsCode
{
    static string Url = "http://api.example:8041/apis/send-smscode";
    public static void IRequest( string mobile, Action<int, string> callBack = null)
    {
        HTTPRequest request = new HTTPRequest(new Uri(Url), HTTPMethods.Post, async (request, response) =>
        {
            if (response != null && response.IsSuccess)
            {
                Debug.Log(response.DataAsText);
                JObject res = JObject.Parse(response.DataAsText);
                int code = res.Value<int>("Result");
                string msg = res.Value<string>("Msg");
                // 1 on Result 1, otherwise 0 with the server's Msg. A null or failed response
                // gives 0 with a network prompt.
                if (code == 1)
                {
                    callBack(1, "请求验证码成功");
                }
                else
                {
                    callBack(0, msg);
                }
            }
            else
            {
                callBack(0, "请求失败\n返回登陆界面\n请检查网络");
            }
        });
        request.AddHeader("Content-Type", "application/json");
        Newtonsoft.Json.Linq.JObject postData = new();
        // SecretFlag is sent as the fixed number 3, alongside the phone number in Contact.
        postData.Add("SecretFlag", 3);
        postData.Add("Contact", mobile);
        byte[] mydata = System.Text.Encoding.UTF8.GetBytes(postData.ToString());
        request.RawData = mydata;
        request.Send();
    }
}
