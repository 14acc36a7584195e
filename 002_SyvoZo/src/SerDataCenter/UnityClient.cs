using System;
using StreamReader = System.IO.StreamReader;
using StreamWriter = System.IO.StreamWriter;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using SerDataCenter.Client.Events;
using SerDataCenter.Client.Protocol;
using SerDataCenter.ClientEngine;
using UnityEngine;

namespace SerDataCenter.Client
{
    /// <summary>
    /// TCP client of the data centre. Each package is one line of UTF-8 JSON (a ProtobufPackageInfo).
    /// The socket is read on a thread of its own, and the events are raised there; closing it from
    /// here raises none.
    /// </summary>
    public class UnityClient
    {
        readonly string mIp;
        readonly int mPort;
        readonly object mSendLock = new object();
        TcpClient mTcp;
        StreamWriter mWriter;
        /// <summary>
        /// Set by Close on the caller's thread and read by Run on the client's thread.
        /// </summary>
        volatile bool mClosing;

        public event EventHandler ClientConnected;
        public event EventHandler ClientClosed;
        public event EventHandler<ErrorEventArgs> ClientError;
        public event EventHandler<PackageEventArgs<ProtobufPackageInfo>> NewPackageReceived;

        public UnityClient(string ip, int port)
        {
            mIp = ip;
            mPort = port;
        }

        public bool IsConnected { get; private set; }

        public void UnityInit()
        {
            // Must run before Connect, which uses this TcpClient. NoDelay sends each short line at
            // once rather than holding it back to batch.
            mTcp = new TcpClient { NoDelay = true };
        }

        /// <summary>Connects on the client's thread: ClientConnected, or ClientError when nobody answers.</summary>
        public void Connect()
        {
            // A background thread, so it does not keep the process alive on exit.
            new Thread(Run) { IsBackground = true, Name = $"UnityClient {mIp}:{mPort}" }.Start();
        }

        public bool SendCommand(string sessionId, string project, string command, string eventArgs, string data)
        {
            // Serialized without indentation and with line breaks inside strings escaped, so each
            // package stays one line.
            string line = JsonConvert.SerializeObject(new ProtobufPackageInfo { SessionId = sessionId, Project = project, Command = command, EventArgs = eventArgs, Data = data });
            // Lines from several threads go out whole, one after another; IsConnected is checked
            // under the same lock.
            lock (mSendLock)
            {
                if (!IsConnected) return false;
                try
                {
                    // AutoFlush sends the line now; a broken socket returns false instead of
                    // throwing.
                    mWriter.WriteLine(line);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            // Set before the shutdown so that Run, woken by it, raises neither ClientClosed nor
            // ClientError.
            mClosing = true;
            IsConnected = false;
            try
            {
                // ends the read blocked on the socket, and tells the centre at once
                mTcp?.Client?.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            mTcp?.Close();
        }

        void Run()
        {
            StreamReader reader;
            try
            {
                mTcp.Connect(mIp, mPort);
                var stream = mTcp.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                // No byte-order mark before the first line, and "\n" ends each line on every
                // platform.
                mWriter = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                // A Close during the connect leaves this false, and Run stops below without
                // raising ClientConnected.
                IsConnected = !mClosing;
            }
            catch (Exception)
            {
                if (!mClosing) Raise(() => ClientError?.Invoke(this, new ErrorEventArgs()));
                return;
            }
            if (mClosing) return;
            Raise(() => ClientConnected?.Invoke(this, EventArgs.Empty));
            while (true)
            {
                string line;
                try
                {
                    // A failing read, as after Close's shutdown, counts as end of stream.
                    line = reader.ReadLine();
                }
                catch (Exception)
                {
                    line = null;
                }
                if (line == null) break;
                ProtobufPackageInfo package = null;
                try
                {
                    package = JsonConvert.DeserializeObject<ProtobufPackageInfo>(line);
                }
                catch (JsonException)
                {
                }
                // A line that isn't valid JSON is still raised, with a null package.
                Raise(() => NewPackageReceived?.Invoke(this, new PackageEventArgs<ProtobufPackageInfo>(package)));
            }
            IsConnected = false;
            if (!mClosing) Raise(() => ClientClosed?.Invoke(this, EventArgs.Empty));
        }

        // a listener's exception is logged, and the socket goes on
        static void Raise(Action raise)
        {
            try
            {
                raise();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
