// Stands in for the game's content and feedback server (not rebuilt): serves a local folder over HTTP.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Stubs
{
    public class ContentServer : IDisposable
    {
        private readonly string root;
        private HttpListener listener;

        public ContentServer(string folder)
        {
            root = Path.GetFullPath(folder);
        }

        /// <summary>A 127.0.0.1 port where nothing listens now.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public string Start()
        {
            string address = "http://127.0.0.1:" + FreePort();
            listener = new HttpListener();
            listener.Prefixes.Add(address + "/");
            listener.Start();
            Task.Run(Loop);
            return address;
        }

        private void Loop()
        {
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                Task.Run(() => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            HttpListenerResponse res = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
                if (req.HttpMethod == "POST" && path == "/api/v1/feedback")
                {
                    string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                    Console.WriteLine("[server] feedback X-API-KEY=" + req.Headers["X-API-KEY"] + " " + body);
                    res.ContentType = "application/json";
                    Send(res, 200, Encoding.UTF8.GetBytes("{}"), true);
                    return;
                }
                string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
                bool inside = file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal);
                if ((req.HttpMethod != "GET" && req.HttpMethod != "HEAD") || !inside || !File.Exists(file))
                {
                    Send(res, 404, new byte[0], true);
                    return;
                }
                if (file.EndsWith(".json")) res.ContentType = "application/json";
                byte[] data = File.ReadAllBytes(file);
                res.Headers["ETag"] = "\"" + Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant() + "\"";
                Send(res, 200, data, req.HttpMethod == "GET");
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] error " + e.Message);
                res.Abort();
            }
        }

        private static void Send(HttpListenerResponse res, int status, byte[] data, bool withBody)
        {
            res.StatusCode = status;
            res.ContentLength64 = data.Length;
            if (withBody) res.OutputStream.Write(data, 0, data.Length);
            res.Close();
        }

        public void Dispose()
        {
            HttpListener l = listener;
            listener = null;
            if (l != null) l.Close();
        }
    }
}
