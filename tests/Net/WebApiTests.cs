using System.Collections.Generic;
using System.Threading.Tasks;
using StandIns;
using SyvoZo;
using UnityEngine;
using Xunit;

namespace Tests.Net
{
    /// <summary>The command API's replies: a refused command and an unreadable list are failures, and say so.</summary>
    public class WebApiTests
    {
        [Fact]
        public void ARefusedCommandCallsBackFalseAndAnUnreadableListGivesNothing()
        {
            using var server = new CommandServer();
            using var scene = NetScene.Make();
            NetMgr.BindWebApiNetConfig(server.Url);
            var replies = new List<(bool, string)>();

            Assert.False(NetScene.Done(NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "UpdateSysDsAsync", "{'DsID':'9','DsName':'x'}", (ok, data) => replies.Add((ok, data)))));
            Assert.Equal((false, ""), replies[0]);
            Assert.Null(NetScene.Done(NetMgr.WebApi.GetTheListDataFromWeb<Sys_DataSource>("DsName", "x", "LIKE", "SystemProject", "GetSysDsListAsync")));
            var refused = NetScene.Done(NetMgr.WebApi.Post("{'Token': '11','ProjectCode': 'SystemProject','Command': 'DeleteSysDsAsync','Data': {'DsID':'9'}}"));
            Assert.False(refused.Analysis(out object _));
            Assert.Equal("DsID=9 不存在", refused.Msg);
        }
    }
}
