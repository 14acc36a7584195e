/*
 * Tests the network client against a local DataCenterServer, one fresh server and NetScene per
 * test. Start points both links at the server's port with project "P", runs NetMgr and steps
 * frames until the connect task finishes. The tests then check sends, calls, pushes and the
 * heartbeat, reconnects after the server drops a session, a call with no reply timing out, failed
 * calls reporting errors on the main thread, and the reply cache recording calls and replaying
 * them without a socket.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using StandIns;
using SyvoZo;
using UnityEngine;
using Xunit;

namespace Tests.Net
{
    public class NetClientTests
    {
        /// <summary>
        /// Both links go to the same server and project; NetScene.Until steps frames until the task
        /// ends, and the failure message carries the main link's state.
        /// </summary>
        static void Start(DataCenterServer server, bool moveOn = true)
        {
            NetMgr.BindMainNetConfig("127.0.0.1", server.Port, "P");
            NetMgr.BindMoveNetConfig("127.0.0.1", server.Port, "P");
            var run = NetMgr.Run();
            Assert.True(NetScene.Until(() => run.IsCompleted));
            Assert.True(run.Result, "connected: " + NetMgr.Main.NetState);
        }

        [Fact]
        public void BothLinksConnectAndCallsSendsPushesAndTheHeartbeatGoThroughTheDataCentre()
        {
            using var server = new DataCenterServer();
            // Declared after the server, so it is disposed first and the scene ends while the
            // server still runs.
            using var scene = NetScene.Make();
            Start(server);
            // The server numbers sessions in connect order, so the motion link, connecting second,
            // is expected to hold "S2".
            Assert.True(NetScene.Until(() => NetMgr.Move.NetState == NetClient.State.Connected && NetMgr.Move.SessionId == "S2"),
                $"motion link: {NetMgr.Move.NetState} {NetMgr.Move.SessionId}, quit: {EngineHost.QuitRequested}");

            // a send arrives and a call gets it back
            NetMgr.Main.Send("DevState", new JObject { ["id"] = 7 }, project: "P");
            Assert.True(NetScene.Until(() => server.Received.Any(p => (string)p["Command"] == "DevState")));
            // The call sends empty data and expects back the object the send above stored under
            // the same command.
            var call = NetMgr.Move.Call("DevState", "");
            Assert.True(NetScene.Until(() => call.IsCompleted));
            Assert.True(call.Result.Analysis(out JObject state));
            Assert.Equal(7, (int)state["id"]);

            // the caller is now subscribed: later data is pushed to it, on the loop's thread
            var pushed = new List<(string data, int thread)>();
            // Each push records its thread id, so the check below can tell whether the data was
            // handed over on the loop's thread.
            NetMgr.Move.Subscribe("DevState", d => pushed.Add((d, Thread.CurrentThread.ManagedThreadId)));
            NetMgr.Main.Send("DevState", new JObject { ["id"] = 8 }, project: "P");
            Assert.True(NetScene.Until(() => pushed.Count == 1));
            Assert.Equal(8, (int)JObject.Parse(pushed[0].data)["id"]);
            Assert.Equal(EngineHost.MainThreadId, pushed[0].thread);

            // the heartbeat goes every 3 s on the main link, for the project SystemBase
            Assert.True(NetScene.Until(() => server.Received.Any(p => (string)p["Command"] == "Echo"), 400));
            var echo = server.Received.First(p => (string)p["Command"] == "Echo");
            Assert.Equal("SystemBase", (string)echo["Project"]);
            Assert.Equal("sessionID", (string)echo["SessionId"]);
        }

        [Fact]
        public void ADroppedMotionLinkIsClosedOffAtTheCentreAndReconnects()
        {
            using var server = new DataCenterServer();
            using var scene = NetScene.Make();
            Start(server);
            Assert.True(NetScene.Until(() => NetMgr.Move.SessionId == "S2"));
            int closed = 0;
            NetMgr.Move.Bind.onClose.AddListener(() => closed++);

            // Closing the motion link's session from the server side drives the client's onClose
            // listener.
            server.Drop("S2");
            Assert.True(NetScene.Until(() => closed == 1));
            // the main link tells the centre to stop the dropped session's motion data
            Assert.True(NetScene.Until(() => server.Received.Any(p => (string)p["Command"] == "GetAllMoveData")));
            var off = server.Received.First(p => (string)p["Command"] == "GetAllMoveData");
            Assert.Equal("P", (string)off["Project"]);
            Assert.Equal("sessionID", (string)off["SessionId"]);
            // The Data field is a JSON string that parses to the dropped session's id, a "2" and
            // the word Close.
            Assert.Equal(new JObject { ["Item1"] = "S2", ["Item2"] = "2", ["Item3"] = "Close" }.ToString(), JObject.Parse((string)off["Data"]).ToString());

            // The reconnect is the server's third connection, so it gets "S3".
            Assert.True(NetScene.Until(() => NetMgr.Move.SessionId == "S3", 600));
            Assert.Equal(NetClient.State.Connected, NetMgr.Move.NetState);
        }

        [Fact]
        public void ADroppedMainLinkReconnectsAfterTheReconnectTime()
        {
            using var server = new DataCenterServer();
            using var scene = NetScene.Make(moveOn: false);
            Start(server);
            // With the motion link off, only the main link connects, giving one session.
            Assert.True(NetScene.Until(() => server.Sessions.Length == 1));
            int closed = 0;
            NetMgr.Main.Bind.onClose.AddListener(() => closed++);

            // the link's one timer counts the heartbeat's 3 s, then the reconnect's: it starts again at a heartbeat
            Assert.True(NetScene.Until(() => server.Received.Any(p => (string)p["Command"] == "Echo"), 400));
            // Frames are counted from the drop, so the range below measures the wait before
            // reconnecting.
            int frame = Time.frameCount;
            server.Drop("S1");
            Assert.True(NetScene.Until(() => closed == 1));
            Assert.True(NetScene.Until(() => NetMgr.Main.NetState == NetClient.State.Connected, 600), "main link: " + NetMgr.Main.NetState);
            // At 60 frames a second, 3 s is 180 frames, inside the range; 400 leaves room for the
            // connect itself.
            Assert.InRange(Time.frameCount - frame, 150, 400);   // 3 s at 60 frames a second, then the connect
            // The reconnect takes "S2", and "S1" must no longer be listed.
            Assert.True(NetScene.Until(() => server.Sessions.SequenceEqual(new[] { "S2" })), string.Join(",", server.Sessions));   // the dropped session is gone
        }

        [Fact]
        public void ACallThatGetsNoReplyRunsOutOfTimeAndAFailedOneSaysWhy()
        {
            // Port 0 picks a free port; the listener takes connections but never reads or answers,
            // so the connect succeeds and calls get no reply.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                using var scene = NetScene.Make(moveOn: false);
                NetMgr.BindMainNetConfig("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, "P");
                var run = NetMgr.Run();
                Assert.True(NetScene.Until(() => run.IsCompleted));
                Assert.True(run.Result);

                // An overTime of 1 with a wait of up to 2000 frames leaves the call time to expire
                // rather than be answered.
                var call = NetMgr.Main.Call("GetX", "", overTime: 1);
                Assert.True(NetScene.Until(() => call.IsCompleted, 2000));
                Assert.Equal(NetRequest.State.OverTime, call.Result.mState);
                Assert.False(call.Result.Analysis(out JObject _, out string why));
                Assert.Equal("请求超时", why);
            }
            finally { silent.Stop(); }

            using var server = new DataCenterServer();
            using var scene2 = NetScene.Make(moveOn: false);
            Start(server);
            var errors = new List<string>();
            NetMgr.Main.Bind.onError.AddListener(errors.Add);
            // A command the server holds no data for is answered as a failure.
            var unknown = NetMgr.Main.Call("GetNothing", "");
            Assert.True(NetScene.Until(() => unknown.IsCompleted));
            Assert.False(unknown.Result.Analysis(out JObject _, out string msg));
            Assert.Equal("没有数据: GetNothing", msg);
            // The error listener gets the command name, a colon, then the message.
            Assert.Equal(new[] { "GetNothing:没有数据: GetNothing" }, errors);
        }

        [Fact]
        public void AFailedCallsErrorReachesItsListenerOnTheMainThread()
        {
            using var server = new DataCenterServer();
            using var scene = NetScene.Make(moveOn: false);
            Start(server);
            var threads = new List<int>();
            // Only the thread id is kept, so the assertion below checks where the error is raised,
            // not its text.
            NetMgr.Main.Bind.onError.AddListener(_ => threads.Add(Thread.CurrentThread.ManagedThreadId));
            var unknown = NetMgr.Main.Call("GetNothing", "");
            Assert.True(NetScene.Until(() => unknown.IsCompleted));
            // Exactly one error, raised on the main thread.
            Assert.Equal(new[] { EngineHost.MainThreadId }, threads);
        }

        [Fact]
        public void ACallbackCallIsDoneWithOnceItsReplyIsIn()
        {
            using var server = new DataCenterServer();
            using var scene = NetScene.Make(moveOn: false);
            Start(server);
            // Storing {"a":1} under GetX first gives the call below a reply.
            NetMgr.Main.Send("GetX", "{\"a\":1}", project: "P");
            var loading = new List<bool>();
            NetMgr.Main.Bind.onLoading.AddListener(loading.Add);
            JObject got = null;
            // The callback's Analysis fills got, so got turning non-null is the sign the reply
            // arrived.
            NetMgr.Main.Call("GetX", "", r => r.Analysis(out got));
            Assert.True(NetScene.Until(() => got != null));
            Assert.Equal(1, (int)got["a"]);
            // Loading is reported on when the call starts and off once its reply is in.
            Assert.Equal(new[] { true, false }, loading);   // no request is left pending
        }

        [Fact]
        public void TheReplyCacheRecordsCallsAndReplaysThemWithoutTheSocket()
        {
            string dataPath;
            using (var server = new DataCenterServer())
            {
                using var scene = NetScene.Make(moveOn: false, writeCache: true);
                dataPath = Application.dataPath;
                Start(server);
                NetMgr.Main.Send("GetX", "{\"a\":1}", project: "P");
                var call = NetMgr.Main.Call("GetX", "");
                Assert.True(NetScene.Until(() => call.IsCompleted));
                // Reset runs inside the server's block, so NetMgr is torn down and the cache
                // written while the server still exists.
                EngineHost.Reset();   // the cache is written when the NetMgr goes
            }
            // The cache maps each command to its reply text, stored as an escaped JSON string.
            Assert.Equal("{\"GetX\":\"{\\\"a\\\":1}\"}", File.ReadAllText(Path.Combine(dataPath, "NetCache", "NetCache.json")));

            // No server here; the same data path lets the replay find the recorded file.
            using var replayScene = NetScene.Make(moveOn: false, readCache: true, dataPath: dataPath);
            var replay = NetMgr.Main.Call("GetX", "");
            // The task is already complete before any frame is stepped, since the reply comes from
            // the cache.
            Assert.True(replay.IsCompleted);
            Assert.True(replay.Result.Analysis(out JObject a));
            Assert.Equal(1, (int)a["a"]);
        }
    }
}
