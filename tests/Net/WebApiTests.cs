using System.Collections.Generic;
using SyvoZo;
using Xunit;

namespace Tests.Net
{
    /// <summary>The command API's replies, through the data source panel's client: a refused command and an unreadable list
    /// are failures, and say so.</summary>
    public class WebApiTests
    {
        [Fact]
        public void ARefusedCommandCallsBackFalseAndAnUnreadableListGivesNothing()
        {
            using var server = DataPanel.Open();
            var replies = new List<(bool, string)>();

            Assert.False(DataPanel.Done(NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "UpdateSysDsAsync", "{'DsID':'9','DsName':'x'}", (ok, data) => replies.Add((ok, data)))));
            Assert.Equal((false, ""), replies[0]);
            Assert.Null(DataPanel.Listed<Sys_DataSource>("GetSysDsListAsync", "DsName", "x", "LIKE"));
            var refused = DataPanel.Done(NetMgr.WebApi.Post("{'Token': '11','ProjectCode': 'SystemProject','Command': 'DeleteSysDsAsync','Data': {'DsID':'9'}}"));
            Assert.False(refused.Analysis(out object _));
            Assert.Equal("DsID=9 不存在", refused.Msg);
        }
    }
}
