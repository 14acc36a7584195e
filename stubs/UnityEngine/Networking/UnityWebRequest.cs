// Stand-in for UnityEngine.Networking: UnityWebRequest sends real requests through HttpClient (file paths are read from disk);
// a host the code names goes where EngineHost.HostMap says. The answer is handed over on the loop's thread, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        internal void Finish() => Complete();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        CancellationTokenSource m_Cancel;
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() : this((string)null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        /// <summary>A POST of postData, URL-encoded as a form's text is.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var bytes = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                bytes == null ? null : new UploadHandlerRaw(bytes) { contentType = "application/x-www-form-urlencoded" });
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

        /// <summary>Starts the request; the operation completes (on the thread of the caller's SynchronizationContext) once the answer is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again.");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            var context = SynchronizationContext.Current;
            m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            var token = m_Cancel.Token;
            Task.Run(() => Exchange(token)).ContinueWith(t =>
            {
                var answer = t.Result;
                // With no SynchronizationContext captured, Finish runs on the continuation's
                // thread-pool thread, so result, isDone and the handler's data change off the
                // caller's thread; Unity always completes requests on its main thread.
                if (context != null) context.Post(_ => Finish(answer), null);
                else Finish(answer);
            });
            return m_Operation;
        }

        public void Dispose()
        {
            m_Cancel?.Cancel();
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }

        sealed class Answer
        {
            public long Code; public byte[] Body; public string Error; public Result Result;
        }

        async Task<Answer> Exchange(CancellationToken token)
        {
            try
            {
                var target = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!target.IsAbsoluteUri || target.IsFile)
                {
                    string path = target.IsAbsoluteUri ? target.LocalPath : url;
                    if (!File.Exists(path)) return new Answer { Result = Result.ConnectionError, Error = "Cannot connect to destination host" };
                    return new Answer { Code = 200, Body = await File.ReadAllBytesAsync(path, token), Result = Result.Success };
                }
                using var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), EngineHost.MapUri(target));
                if (uploadHandler?.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    if (!string.IsNullOrEmpty(uploadHandler.contentType)) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in m_Headers)
                {
                    if (message.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await s_Client.SendAsync(message, token);
                var answer = new Answer { Code = (long)response.StatusCode, Body = await response.Content.ReadAsByteArrayAsync(token) };
                if (answer.Code >= 400)
                {
                    answer.Result = Result.ProtocolError;
                    answer.Error = $"HTTP/1.1 {answer.Code} {response.ReasonPhrase}";
                }
                else answer.Result = Result.Success;
                return answer;
            }
            catch (OperationCanceledException)
            {
                return new Answer { Result = Result.ConnectionError, Error = m_Cancel.IsCancellationRequested && timeout > 0 ? "Request timeout" : "Request aborted" };
            }
            catch (HttpRequestException e)
            {
                return new Answer { Result = Result.ConnectionError, Error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host" };
            }
            catch (Exception e)
            {
                return new Answer { Result = Result.ConnectionError, Error = e.Message };
            }
        }

        void Finish(Answer answer)
        {
            responseCode = answer.Code;
            result = answer.Result;
            error = answer.Error;
            if (answer.Body != null && downloadHandler != null && !downloadHandler.Receive(answer.Body) && result == Result.Success)
            {
                result = Result.DataProcessingError;
                error = downloadHandler.error;
            }
            isDone = true;
            m_Operation.Finish();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
