// Stand-in for the login and licence server the code names (api.example:8041): a local HTTP server that answers the
// version check from its product table and refuses every login, activation, free trial and SMS code.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class LoginServer : LocalHttpServer
    {
        /// <summary>Latest version of each product, by product id.</summary>
        public static Dictionary<string, string> ProductVersions { get; } = new Dictionary<string, string> { ["zhvr001"] = "1.1.1-beta" };

        protected override JObject Answer(string path, string body)
        {
            JObject request;
            try { request = JObject.Parse(body); } catch (Exception) { request = new JObject(); }
            switch (path)
            {
                case "/apis/getprodversion":
                    var data = new JArray();
                    if (ProductVersions.TryGetValue(request.Value<string>("Prodid") ?? "", out var version))
                        data.Add(new JObject { ["Versioncode"] = version });
                    return new JObject { ["Result"] = 1, ["Msg"] = "", ["Data"] = data };
                case "/apis/pclogin":
                    return Refuse("账号或密码错误");
                case "/apis/registprogramactivecode":
                    return Refuse("激活码无效");
                case "/apis/freeuseringprogram":
                    return Refuse("试用申请未通过");
                case "/apis/send-smscode":
                    return Refuse("验证码发送失败");
                default:
                    return Refuse("接口不存在");
            }
        }

        static JObject Refuse(string message) => new JObject { ["Result"] = 0, ["Msg"] = message };
    }
}
