// Stand-in for the data centre behind NetMgr (a server that commands other machines): a local TCP server, one JSON
// package a line. It gives each connection a session id, answers the heartbeat, keeps the last data sent under each
// command and answers calls with it, and pushes data sent later to the sessions that called for it until they are closed off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class DataCenterServer : IDisposable
    {
        sealed class Session
        {
            public string Id;
            public TcpClient Client;
            public StreamWriter Writer;
        }

        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<Session> _sessions = new List<Session>();
        readonly Dictionary<string, string> _records = new Dictionary<string, string>();
        readonly Dictionary<string, HashSet<string>> _subscribers = new Dictionary<string, HashSet<string>>();
        int _lastSession;

        public int Port { get; }

        readonly List<JObject> _received = new List<JObject>();

        /// <summary>Every package the server received, in order.</summary>
        public JObject[] Received { get { lock (_sessions) return _received.ToArray(); } }

        /// <summary>Starts on a free port of 127.0.0.1.</summary>
        public DataCenterServer()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        /// <summary>The session ids of the open connections, oldest first.</summary>
        public string[] Sessions { get { lock (_sessions) return _sessions.Select(s => s.Id).ToArray(); } }

        /// <summary>Drops a connection from the server's side, as a restart of the centre does.</summary>
        public void Drop(string sessionId)
        {
            lock (_sessions)
            {
                var session = _sessions.FirstOrDefault(s => s.Id == sessionId);
                if (session == null) return;
                _sessions.Remove(session);
                Close(session);
            }
        }

        // shut down first: a read blocked on the socket ends then
        static void Close(Session session)
        {
            try { session.Client.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            session.Client.Close();
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                Session session;
                StreamReader reader;
                try
                {
                    var stream = client.GetStream();
                    session = new Session { Client = client, Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                    reader = new StreamReader(stream, Encoding.UTF8);
                }
                catch (Exception) { client.Close(); continue; }   // the client went at once
                lock (_sessions)
                {
                    session.Id = "S" + ++_lastSession;
                    _sessions.Add(session);
                }
                Push(session, "GetSessionID", session.Id);
                new Thread(() => Read(session, reader)) { IsBackground = true, Name = "DataCenter " + session.Id }.Start();
            }
        }

        void Read(Session session, StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    JObject package;
                    try { package = JObject.Parse(line); }
                    catch (JsonException) { continue; }
                    lock (_sessions)
                    {
                        _received.Add(package);
                        Handle(session, package);
                    }
                }
            }
            catch (Exception) { }
            lock (_sessions) _sessions.Remove(session);
            Close(session);
        }

        void Handle(Session from, JObject package)
        {
            string command = package.Value<string>("Command") ?? "", tag = package.Value<string>("EventArgs") ?? "", data = package.Value<string>("Data") ?? "";
            string key = package.Value<string>("Project") + "/" + command;
            if (command == "Echo")
            {
                Push(from, tag, Reply(1, ""));
                return;
            }
            JObject closing = null;
            try { closing = data.TrimStart().StartsWith("{") ? JObject.Parse(data) : null; } catch (JsonException) { }
            if (closing?.Value<string>("Item3") == "Close")
            {
                // (session, kind, "Close"): that session gets no more of this command's data
                if (_subscribers.TryGetValue(key, out var off)) off.Remove(closing.Value<string>("Item1"));
                Push(from, tag, Reply(1, ""));
                return;
            }
            if (tag.StartsWith("Call:"))
            {
                if (!_subscribers.TryGetValue(key, out var on)) _subscribers[key] = on = new HashSet<string>();
                on.Add(from.Id);
                Push(from, tag, _records.TryGetValue(key, out var kept) ? Reply(1, "", kept) : Reply(0, "没有数据: " + command));
                return;
            }
            _records[key] = data;
            Push(from, tag, Reply(1, ""));
            if (_subscribers.TryGetValue(key, out var subscribers))
                foreach (var s in _sessions.Where(s => subscribers.Contains(s.Id)).ToList()) Push(s, command, data);
        }

        static string Reply(int result, string message, string data = "") => new JObject { ["result"] = result, ["Msg"] = message, ["Data"] = data }.ToString(Formatting.None);

        static void Push(Session to, string tag, string data)
        {
            try
            {
                lock (to) to.Writer.WriteLine(JsonConvert.SerializeObject(new JObject { ["EventArgs"] = tag, ["Data"] = data }, Formatting.None));
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_sessions) foreach (var s in _sessions) Close(s);
        }
    }
}
