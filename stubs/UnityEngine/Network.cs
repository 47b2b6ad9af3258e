// Stand-in for the engine's (Unity's) WWW and UnityWebRequest: real HTTP through HttpClient, off
// the frame thread, with isDone turning true when the answer is in; file:// and jar:file://A!/B
// (file B inside the package folder A) are read at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>One request and its answer, shared by WWW and UnityWebRequest.</summary>
    class HttpCall
    {
        static readonly HttpClient client = new HttpClient();
        public volatile bool done;
        public bool networkError;
        public string error;
        public long code;
        public byte[] bytes = new byte[0];
        public ulong uploaded;
        public readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HttpCall(string url, string method, byte[] body, Dictionary<string, string> requestHeaders)
        {
            if (url.StartsWith("file://") || url.StartsWith("jar:file://"))
            {
                string path = url.StartsWith("jar:") ? url.Substring(11).Replace("!/", "/") : url.Substring(7);
                try { bytes = File.ReadAllBytes(path); code = 200; }
                catch (Exception e) { error = "Couldn't open file " + path + ": " + e.Message; networkError = true; }
                done = true;
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    var req = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null) { req.Content = new ByteArrayContent(body); uploaded = (ulong)body.Length; }
                    foreach (var h in requestHeaders)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    using (var res = await client.SendAsync(req))
                    {
                        code = (long)res.StatusCode;
                        foreach (var h in res.Headers) headers[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in res.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                        bytes = await res.Content.ReadAsByteArrayAsync();
                    }
                }
                catch (Exception e) { error = e.Message; networkError = true; }
                done = true;
            });
        }
    }

    public class WWW : IDisposable
    {
        readonly HttpCall call;
        readonly string url;

        public WWW(string url) { this.url = url; call = new HttpCall(url, "GET", null, new Dictionary<string, string>()); }

        public bool isDone { get { return call.done; } }
        public string error
        {
            get { return call.error ?? (call.done && call.code >= 400 ? call.code + " " + (System.Net.HttpStatusCode)(int)call.code : null); }
        }
        public byte[] bytes { get { return call.bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(call.bytes); } }
        public Dictionary<string, string> responseHeaders { get { return call.headers; } }
        /// <summary>
        /// Any finished download without an error yields an empty bundle named after the URL; Unity
        /// parses the bytes and gives null when they are not a bundle.
        /// </summary>
        public AssetBundle assetBundle { get { return call.done && error == null ? new AssetBundle { name = Path.GetFileName(url) } : null; } }

        /// <summary>
        /// The arguments and the downloaded bytes are ignored, and the clip holds only a name;
        /// Unity decodes the audio data.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return new AudioClip { name = Path.GetFileName(url) }; }

        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data { get { return bytes; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        HttpCall call;
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        public string url, method;
        public DownloadHandler downloadHandler;
        public UploadHandler uploadHandler;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }
        public static UnityWebRequest Head(string url) { return new UnityWebRequest(url, "HEAD"); }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public AsyncOperation Send()
        {
            if (uploadHandler != null && uploadHandler.contentType != null && !requestHeaders.ContainsKey("Content-Type"))
                requestHeaders["Content-Type"] = uploadHandler.contentType;
            call = new HttpCall(url, method, uploadHandler == null ? null : uploadHandler.data, requestHeaders);
            return new AsyncOperation { done = () => isDone };
        }

        public bool isDone
        {
            get
            {
                if (call == null || !call.done) return false;
                // The handler's data stays empty until isDone is read as true, while Unity fills
                // the handler without that call.
                if (downloadHandler != null) downloadHandler.bytes = call.bytes;
                return true;
            }
        }
        public bool isError { get { return isDone && call.networkError; } }
        public string error { get { return isDone ? call.error : null; } }
        public long responseCode { get { return isDone ? call.code : 0; } }
        public ulong downloadedBytes { get { return isDone ? (ulong)call.bytes.Length : 0; } }
        public ulong uploadedBytes { get { return isDone ? call.uploaded : 0; } }

        public string GetResponseHeader(string name)
        {
            string v;
            return isDone && call.headers.TryGetValue(name, out v) ? v : null;
        }

        /// <summary>
        /// Nothing is freed or aborted here, unlike Unity, where Dispose releases the request's
        /// native resources.
        /// </summary>
        public void Dispose() { }
    }
}
