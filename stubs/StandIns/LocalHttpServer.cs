// Stand-in for the servers the code reaches over HTTP (not a library): a local HTTP listener on a free port of 127.0.0.1
// that answers each request's path and body with JSON; the login and command server stand-ins build on it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public abstract class LocalHttpServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        /// <summary>"127.0.0.1:port" of the running server.</summary>
        public string Address { get; }

        /// <summary>The URL the requests go to: "http://127.0.0.1:port/".</summary>
        public string Url => $"http://{Address}/";

        /// <summary>Starts on a free port of 127.0.0.1.</summary>
        protected LocalHttpServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "127.0.0.1:" + port;
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The answer to a request; path in lower case.</summary>
        protected abstract JObject Answer(string path, string body);

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JObject answer;
                lock (_listener) answer = Answer(context.Request.Url.AbsolutePath.ToLowerInvariant(), body);
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.ContentType = "application/json;charset=UTF-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            if (!_listener.IsListening) return;
            _listener.Stop();
            _listener.Close();
        }
    }
}
