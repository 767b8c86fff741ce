// Stand-in for the engine's WWW, WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http, finished on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----form" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) => fields.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        /// <summary>
        /// This stub always announces multipart/form-data. Unity's WWWForm switches to multipart
        /// only once binary data is added, and otherwise uses application/x-www-form-urlencoded.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "multipart/form-data; boundary=\"" + boundary + "\"" };
        /// <summary>
        /// This stub always builds a multipart body with one part per added field, in the order
        /// they were added, and ends it with the closing boundary. Unity sends a form that has only
        /// text fields URL-encoded instead.
        /// </summary>
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\n");
                    W("Content-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n");
                    W("Content-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    // One HTTP exchange running in the background; its outcome becomes visible at the start of a frame.
    internal sealed class HttpJob
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = System.Net.DecompressionMethods.None, UseCookies = false });
        static readonly List<HttpJob> running = new List<HttpJob>();
        static HttpJob() { EngineLoop.BeforeFrame += Pump; EngineLoop.OnReset += () => { foreach (var j in running.ToArray()) j.Abort(); running.Clear(); }; }

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task<(long code, string reason, string version, Dictionary<string, string> headers, byte[] body, string error)> task;
        public readonly string url;
        public bool done, aborted;
        public long code;
        public string statusLine, error;
        public byte[] body;
        public Dictionary<string, string> headers;
        public event Action Finished;

        // Named hosts sent elsewhere, e.g. HostOverrides["static.assets.example"] = "127.0.0.1:8080" (or "http://127.0.0.1:8080").
        internal static readonly Dictionary<string, string> HostOverrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static string Rewrite(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var u) || !HostOverrides.TryGetValue(u.Host, out var target)) return url;
            var b = new UriBuilder(u);
            if (target.Contains("://")) { var t = new Uri(target); b.Scheme = t.Scheme; b.Host = t.Host; b.Port = t.Port; }
            else { var parts = target.Split(':'); b.Host = parts[0]; b.Port = parts.Length > 1 ? int.Parse(parts[1]) : (b.Scheme == "https" ? 443 : 80); }
            return b.Uri.AbsoluteUri;
        }

        public HttpJob(string url, string method, byte[] body, IDictionary<string, string> requestHeaders, int timeoutSeconds)
        {
            this.url = url;
            if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            try { task = Send(Build(url, method, body, requestHeaders), cancel.Token); }
            catch (Exception e) { task = Task.FromResult((0L, (string)null, (string)null, (Dictionary<string, string>)null, new byte[0], e.Message)); }
            running.Add(this);
        }

        static HttpRequestMessage Build(string url, string method, byte[] body, IDictionary<string, string> requestHeaders)
        {
            var msg = new HttpRequestMessage(new HttpMethod(method), Rewrite(url));
            if (body != null && method != "GET" && method != "HEAD") msg.Content = new ByteArrayContent(body);
            if (requestHeaders != null)
                foreach (var h in requestHeaders)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) || h.Key.Equals("Content-Encoding", StringComparison.OrdinalIgnoreCase))
                    {
                        msg.Content ??= new ByteArrayContent(new byte[0]);
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            if (msg.Content != null && msg.Content.Headers.ContentType == null && method == "POST")
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            return msg;
        }

        static async Task<(long, string, string, Dictionary<string, string>, byte[], string)> Send(HttpRequestMessage msg, CancellationToken token)
        {
            try
            {
                using (var resp = await client.SendAsync(msg, token).ConfigureAwait(false))
                {
                    var bytes = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var kv in resp.Headers.Concat(resp.Content.Headers)) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    return ((long)resp.StatusCode, resp.ReasonPhrase, resp.Version.ToString(), h, bytes, null);
                }
            }
            catch (OperationCanceledException) { return (0, null, null, null, new byte[0], "Request timeout"); }
            catch (HttpRequestException e) when (e.InnerException is SocketException se)
            {
                string host = msg.RequestUri.Host;
                return (0, null, null, null, new byte[0], se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain
                    ? "Could not resolve host: " + host
                    : "Failed to connect to " + host + " port " + msg.RequestUri.Port + ": " + se.Message);
            }
            catch (Exception e) { return (0, null, null, null, new byte[0], e.Message); }
        }

        static void Pump()
        {
            if (running.Count == 0) return;
            // A frame with requests in flight lasts up to 10 ms of real time, so a loop driven by frames gives the network time to answer.
            Task.WaitAny(running.Select(j => (Task)j.task).ToArray(), 10);
            foreach (var j in running.ToArray())
            {
                if (!j.task.IsCompleted) continue;
                running.Remove(j);
                if (j.aborted) continue;
                var r = j.task.Result;
                j.code = r.code; j.body = r.body; j.headers = r.headers ?? new Dictionary<string, string>();
                if (r.error != null) j.error = r.error;
                else
                {
                    j.statusLine = "HTTP/" + r.version + " " + r.code + " " + r.reason;
                    j.headers["STATUS"] = j.statusLine;
                }
                j.done = true;
                j.Finished?.Invoke();
            }
        }

        public void Abort()
        {
            if (done) return;
            aborted = true;
            cancel.Cancel();
            running.Remove(this);
            error = "Request aborted";
            body = new byte[0];
            headers = new Dictionary<string, string>();
            done = true;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpJob job;

        // Named hosts sent to another address, shared with UnityWebRequest: HostOverrides["name.example"] = "127.0.0.1:8080".
        public static Dictionary<string, string> HostOverrides => HttpJob.HostOverrides;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            job = new HttpJob(url, postData != null ? "POST" : "GET", postData, headers, 0);
        }

        public string url { get; }
        public bool isDone => job.done;
        /// <summary>
        /// This stub reports only 0 until the job is done and 1 afterwards, unlike Unity, which
        /// reports fractional progress while data moves.
        /// </summary>
        public float progress => job.done ? 1f : 0f;
        public float uploadProgress => job.done ? 1f : 0f;
        public string error
        {
            get
            {
                if (!job.done) return null;
                if (job.error != null) return job.error;
                return job.code >= 400 ? job.statusLine.Substring(job.statusLine.IndexOf(' ') + 1) : null;
            }
        }
        public byte[] bytes => job.done ? job.body : new byte[0];
        public string text => job.done ? Encoding.UTF8.GetString(job.body) : "";
        public Dictionary<string, string> responseHeaders => job.done ? job.headers : new Dictionary<string, string>();
        public override bool keepWaiting => !job.done;
        public void Dispose() => job.Abort();

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public byte[] data => received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbHEAD = "HEAD", kHttpVerbDELETE = "DELETE";
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        HttpJob job;
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            r.uploadHandler.contentType = formData.headers["Content-Type"];
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = string.Join("&", formFields.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? "")));
            return Post(uri, body);
        }
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode => job != null && job.done ? job.code : -1;
        public bool isDone => job != null && job.done;
        public bool isNetworkError => job != null && job.done && job.error != null;
        public bool isHttpError => job != null && job.done && job.error == null && job.code >= 400;
        [Obsolete] public bool isError => isNetworkError || isHttpError;
        public string error => isNetworkError ? job.error : isHttpError ? job.statusLine : null;
        /// <summary>
        /// While a sent request is running, this stub reports 0, with no intermediate values as
        /// Unity gives. It reports -1 only before SendWebRequest is called.
        /// </summary>
        public float downloadProgress => isDone ? 1f : job == null ? -1f : 0f;
        public float uploadProgress => isDone ? 1f : job == null ? -1f : 0f;

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetResponseHeader(string name) => isDone && job.headers.TryGetValue(name.ToUpperInvariant(), out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call to SendWebRequest returns the first operation and sends nothing new,
            // whereas Unity throws InvalidOperationException when a request is sent twice.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var h = new Dictionary<string, string>(requestHeaders);
            if (uploadHandler?.contentType != null && !h.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))) h["Content-Type"] = uploadHandler.contentType;
            job = new HttpJob(url, method, uploadHandler?.data, h, timeout);
            job.Finished += () =>
            {
                if (downloadHandler != null) { downloadHandler.received = job.body; downloadHandler.isDone = true; }
                operation.Complete();
            };
            return operation;
        }
        [Obsolete] public AsyncOperation Send() => SendWebRequest();
        public void Abort() { job?.Abort(); operation?.Complete(); }
        /// <summary>
        /// This stub aborts only a request that is still running and never disposes the handlers,
        /// while Unity's Dispose also disposes them by default.
        /// </summary>
        public void Dispose() { if (job != null && !job.done) job.Abort(); }
    }
}
