// Stand-in for BestHTTP: sends a real request through HttpClient (a host the code names goes where EngineHost.HostMap
// points it) and calls back on the engine loop, with a null response when the request could not be made.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly HTTPMethods _method;
        private readonly OnRequestFinishedDelegate _callback;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        public Uri Uri { get; }

        /// <summary>The body sent as is.</summary>
        public byte[] RawData { get; set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            _method = methodType;
            _callback = callback;
        }

        public void AddHeader(string name, string value) => _headers.Add(new KeyValuePair<string, string>(name, value));

        public HTTPRequest Send()
        {
            var context = SynchronizationContext.Current;
            Task.Run(async () =>
            {
                HTTPResponse response;
                try
                {
                    response = await SendAsync();
                }
                catch (Exception)
                {
                    // The exception is dropped here, while BestHTTP keeps it on the request's
                    // Exception property.
                    response = null;
                }
                // With no context captured at Send, the callback runs on a pool thread, whereas
                // BestHTTP always calls back on Unity's main thread.
                if (context != null) context.Post(_ => _callback?.Invoke(this, response), null);
                else _callback?.Invoke(this, response);
            });
            return this;
        }

        private async Task<HTTPResponse> SendAsync()
        {
            using var message = new HttpRequestMessage(new HttpMethod(_method.ToString().ToUpperInvariant()), EngineHost.MapUri(Uri));
            if (RawData != null) message.Content = new ByteArrayContent(RawData);
            foreach (var header in _headers)
            {
                if (message.Headers.TryAddWithoutValidation(header.Key, header.Value)) continue;
                message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            using var answer = await Client.SendAsync(message);
            return new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
        }
    }
}
