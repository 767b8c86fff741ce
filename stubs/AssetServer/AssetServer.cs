// Stand-in for the game's asset server: serves the files of a folder over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace AssetServerStandIn
{
    /// <summary>
    /// GET answers with the file of the folder whose path is the longest tail of the request path, so
    /// "/game-assets/app_prod1/AssetBundles/Android/3/basicconfiguration/GeneralData.json" finds
    /// "basicconfiguration/GeneralData.json" whatever the server's own prefix. Other paths get 404.
    /// </summary>
    public sealed class AssetServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;

        public string Url { get; }
        public string HostAndPort { get; }
        // While false every request is answered 503, as a server that is down for maintenance.
        public bool Answering { get; set; } = true;

        public AssetServer(string folder)
        {
            root = Path.GetFullPath(folder);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HostAndPort = "127.0.0.1:" + port;
            Url = "http://" + HostAndPort;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { }
                finally { context.Response.Close(); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            if (!Answering) { context.Response.StatusCode = 503; return; }
            string file = Find(Uri.UnescapeDataString(context.Request.Url.AbsolutePath));
            if (context.Request.HttpMethod != "GET" || file == null) { context.Response.StatusCode = 404; return; }
            byte[] body = File.ReadAllBytes(file);
            context.Response.StatusCode = 200;
            context.Response.ContentType = file.EndsWith(".json") ? "application/json" : "text/plain";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        string Find(string requestPath)
        {
            string[] parts = requestPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts) if (part == "..") return null;
            for (int start = 0; start < parts.Length; start++)
            {
                string candidate = Path.Combine(root, string.Join(Path.DirectorySeparatorChar.ToString(), parts, start, parts.Length - start));
                if (File.Exists(candidate)) return candidate;
            }
            return null;
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }
    }
}
