// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP on a background task, redirected to this machine (FENLANO_SERVER_URL or UnityWebRequest.ServerOverride); without a setting only 127.0.0.1/localhost may be reached.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public string text { get { return received == null ? string.Empty : Encoding.UTF8.GetString(received); } }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Done when the request's background task has ended; coroutines yield on it.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal Task task;
        public override bool isDone { get { return task == null || task.IsCompleted; } }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Redirects are not followed, so a 3xx response ends the request with that code and no
        /// error. Unity follows redirects by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>Scheme, host and port every request is sent to (e.g. "http://127.0.0.1:5080"); when null, env var FENLANO_SERVER_URL is used.</summary>
        public static string ServerOverride;

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Never read when sending: any body always goes as one ByteArrayContent of known length,
        /// whereas Unity uses this setting to choose chunked transfer encoding.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        /// <summary>Seconds; 0 means no time limit.</summary>
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        /// <summary>The URL the request really goes to: the setting's scheme, host and port with this request's path and query.</summary>
        public static string RedirectedUrl(string url)
        {
            string target = ServerOverride ?? Environment.GetEnvironmentVariable("FENLANO_SERVER_URL");
            if (string.IsNullOrEmpty(target))
                return url;
            var to = new Uri(target);
            var from = new Uri(url);
            return new UriBuilder(from) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri.AbsoluteUri;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its parameters cannot be changed");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.task = Task.Run(Send);
            return operation;
        }

        async Task Send()
        {
            try
            {
                var target = new Uri(RedirectedUrl(url));
                if (!target.IsLoopback)
                {
                    error = "Cannot resolve destination host";
                    Debug.LogWarning("[UnityWebRequest] blocked request to " + target.Host + " (set FENLANO_SERVER_URL)");
                    return;
                }
                var message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), target);
                if (uploadHandler != null && uploadHandler.data != null)
                    message.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var header in headers)
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                using (var timeoutCancel = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token))
                {
                    if (timeout > 0)
                        timeoutCancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                    using (var response = await client.SendAsync(message, timeoutCancel.Token).ConfigureAwait(false))
                    {
                        responseCode = (long)response.StatusCode;
                        byte[] body = await response.Content.ReadAsByteArrayAsync(timeoutCancel.Token).ConfigureAwait(false);
                        if (downloadHandler != null)
                            downloadHandler.received = body;
                        if (responseCode >= 400)
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
