// Stand-in for the localization SDK's string server: serves strings and screen tags and takes screenshot uploads, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StringServerStandIn
{
    /// <summary>
    /// Answers, for one app:
    /// POST /apps/{appId}/strings: body {"languages", "groups" (null: all), "versions": {lang: {group: n}}, "missing": {lang: {key: value}}};
    ///   answer {"languages": {lang: {group: {"version", "entries": {key: {"value", "draft"}}}}}} with the groups newer than sent.
    /// GET /apps/{appId}/screenTags: a JSON array of tags.
    /// POST /apps/{appId}/screenshots: a multipart form with "stringBody" and "file"; kept in <see cref="Screenshots"/>.
    /// Requests need "Authorization: Bearer {apiSecret}".
    /// </summary>
    public sealed class StringServer : IDisposable
    {
        public sealed class Screenshot
        {
            public string StringBody;
            public byte[] Image;
        }

        readonly HttpListener listener = new HttpListener();
        readonly string appId;
        readonly string apiSecret;
        // {lang: {group: {"version": n, "entries": {key: {"value", "draft"}}}}}
        readonly JObject strings;

        public string Url { get; }
        public List<string> ScreenTags { get; } = new List<string>();
        public List<Screenshot> Screenshots { get; } = new List<Screenshot>();
        public Dictionary<string, Dictionary<string, string>> Missing { get; } = new Dictionary<string, Dictionary<string, string>>();
        // When not 0, every request is answered with this status and no body.
        public int FailWithStatus { get; set; }
        // When true, every request is taken and never answered, as by a server that hangs.
        public bool HoldRequestsOpen { get; set; }

        public StringServer(string appId, string apiSecret, string stringsJson)
        {
            this.appId = appId;
            this.apiSecret = apiSecret;
            strings = JObject.Parse(stringsJson);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        // Sets one entry and raises its group's version, as a translator's edit would.
        public void SetEntry(string language, string group, string key, string value, string draft = null)
        {
            lock (strings)
            {
                var lang = (JObject)(strings[language] ?? (strings[language] = new JObject()));
                var g = (JObject)(lang[group] ?? (lang[group] = new JObject { ["version"] = 0, ["entries"] = new JObject() }));
                g["entries"][key] = new JObject { ["value"] = value, ["draft"] = draft };
                g["version"] = (int)g["version"] + 1;
            }
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception) { Answer(context, 400, null, null); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            if (HoldRequestsOpen) return;
            if (FailWithStatus != 0) { Answer(context, FailWithStatus, null, null); return; }
            if (request.Headers["Authorization"] != "Bearer " + apiSecret) { Answer(context, 401, null, null); return; }
            string prefix = "/apps/" + appId + "/";
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith(prefix)) { Answer(context, 404, null, null); return; }
            byte[] body;
            using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); body = ms.ToArray(); }
            switch (request.HttpMethod + " " + path.Substring(prefix.Length))
            {
                case "POST strings":
                    Answer(context, 200, "application/json", Strings(JObject.Parse(Encoding.UTF8.GetString(body))).ToString(Formatting.None));
                    break;
                case "GET screenTags":
                    lock (strings) Answer(context, 200, "application/json", new JArray(ScreenTags).ToString(Formatting.None));
                    break;
                case "POST screenshots":
                    var parts = Multipart(body, request.ContentType);
                    if (!parts.TryGetValue("stringBody", out var stringBody) || !parts.TryGetValue("file", out var image) || image.Length == 0
                        || string.IsNullOrEmpty((string)JObject.Parse(Encoding.UTF8.GetString(stringBody))["screenTag"]))
                    {
                        Answer(context, 400, null, null);
                        return;
                    }
                    lock (strings) Screenshots.Add(new Screenshot { StringBody = Encoding.UTF8.GetString(stringBody), Image = image });
                    Answer(context, 200, "application/json", "{}");
                    break;
                default:
                    Answer(context, 404, null, null);
                    break;
            }
        }

        JObject Strings(JObject request)
        {
            var groups = request["groups"] is JArray g ? g.Select(t => (string)t).ToList() : null;
            var versions = request["versions"] as JObject ?? new JObject();
            var answer = new JObject();
            lock (strings)
            {
                if (request["missing"] is JObject missing)
                    foreach (var lang in missing.Properties())
                    {
                        if (!Missing.TryGetValue(lang.Name, out var keys)) Missing[lang.Name] = keys = new Dictionary<string, string>();
                        foreach (var entry in ((JObject)lang.Value).Properties()) keys[entry.Name] = (string)entry.Value;
                    }
                foreach (var language in (request["languages"] as JArray ?? new JArray()).Select(t => (string)t))
                {
                    if (!(strings[language] is JObject serverGroups)) continue;
                    var answerGroups = new JObject();
                    foreach (var group in serverGroups.Properties())
                    {
                        if (groups != null && !groups.Contains(group.Name)) continue;
                        int known = (int?)versions[language]?[group.Name] ?? 0;
                        if ((int)group.Value["version"] > known) answerGroups[group.Name] = group.Value.DeepClone();
                    }
                    answer[language] = answerGroups;
                }
            }
            return new JObject { ["languages"] = answer };
        }

        static Dictionary<string, byte[]> Multipart(byte[] body, string contentType)
        {
            var parts = new Dictionary<string, byte[]>();
            int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.Ordinal);
            if (b < 0) return parts;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"'));
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length;
                int next = IndexOf(body, boundary, start);
                if (next < 0) break;
                int h = IndexOf(body, headerEnd, start);
                if (h > 0 && h < next)
                {
                    string headers = Encoding.UTF8.GetString(body, start, h - start);
                    int n = headers.IndexOf("name=\"", StringComparison.Ordinal);
                    if (n >= 0)
                    {
                        string name = headers.Substring(n + 6, headers.IndexOf('"', n + 6) - n - 6);
                        int contentStart = h + headerEnd.Length;
                        int contentEnd = next - 2; // the CRLF before the boundary
                        parts[name] = body.Skip(contentStart).Take(Math.Max(0, contentEnd - contentStart)).ToArray();
                    }
                }
                pos = next;
            }
            return parts;
        }

        static int IndexOf(byte[] hay, byte[] needle, int start)
        {
            for (int i = start; i <= hay.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }

        static void Answer(HttpListenerContext context, int status, string contentType, string body)
        {
            try
            {
                context.Response.StatusCode = status;
                if (contentType != null) context.Response.ContentType = contentType;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
