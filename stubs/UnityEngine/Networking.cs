// Stand-in for the Unity engine (Unity cannot be had here): UnityWebRequest, WWW and WWWForm doing real
// HTTP with HttpClient (and file:// reads). A reply is handed back to the player loop, which then
// marks the request done, as Unity does between frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        public byte[] data => received;
        public string text => received == null ? null : Encoding.UTF8.GetString(received);
        public bool isDone { get; internal set; }
        internal virtual void Received(byte[] bytes) { received = bytes; isDone = true; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }
    public class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public Texture2D texture => received == null ? null : Texture2D.Placeholder("texture", received);
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture ?? Texture2D.Placeholder("texture", www.downloadHandler.data ?? new byte[0]);
    }
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string url;
        /// <summary>
        /// The audio type is ignored here, while Unity uses it to decode the received bytes.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType type) { this.url = url; }
        public AudioClip audioClip => received == null ? null : new AudioClip { name = Path.GetFileNameWithoutExtension(new Uri(url).LocalPath) };
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        /// <summary>
        /// A request that takes longer than 30 seconds is cancelled and reported as a network
        /// error, unlike Unity, whose timeout defaults to none.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static int inFlight;
        /// <summary>Requests sent and not yet handed back to the player loop.</summary>
        public static int InFlight => inFlight;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; method = kHttpVerbGET; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        volatile bool done;
        // Set from the request's own thread, as Unity's is: a busy wait on it ends.
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var r = new UnityWebRequest(url, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data) { contentType = form.contentType });
            return r;
        }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");

        public void SetRequestHeader(string name, string value) { headers[name] = value; }
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        [Obsolete] public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call hands back the first operation here, unlike Unity, which throws an
            // InvalidOperationException for a request that was already sent.
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            if (downloadHandler == null) downloadHandler = new DownloadHandlerBuffer();
            System.Threading.Interlocked.Increment(ref inFlight);
            Task.Run(Run);
            return operation;
        }

        async Task Run()
        {
            byte[] body = null; long code = 0; string err = null; bool netError = false;
            var got = new Dictionary<string, string>();
            try
            {
                var u = new Uri(url);
                if (u.IsFile)
                {
                    if (File.Exists(u.LocalPath)) { body = File.ReadAllBytes(u.LocalPath); code = 200; }
                    else { netError = true; err = "Cannot connect to destination host"; }
                }
                else
                {
                    using var msg = new HttpRequestMessage(new HttpMethod(method), u);
                    if (uploadHandler?.data != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data);
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    }
                    foreach (var h in headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using HttpResponseMessage resp = await client.SendAsync(msg);
                    body = await resp.Content.ReadAsByteArrayAsync();
                    code = (long)resp.StatusCode;
                    foreach (var h in resp.Headers.Concat(resp.Content.Headers)) got[h.Key] = string.Join(",", h.Value);
                    if (code >= 400) err = $"HTTP/1.1 {code} {resp.ReasonPhrase}";
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is IOException)
            {
                netError = true; err = "Cannot connect to destination host";
            }
            responseCode = code; error = err; isNetworkError = netError; responseHeaders = got;
            downloadHandler.Received(body ?? new byte[0]);
            done = true;
            EngineLoop.Post(() =>
            {
                operation.Complete();
                System.Threading.Interlocked.Decrement(ref inFlight);
            });
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
        /// <summary>
        /// The nonReadable flag is ignored in this stub.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => GetTexture(uri);
    }
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----standin" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { multipart = true; fields.Add((fieldName, contents, fileName, mimeType)); }

        internal string contentType => multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded";

        public byte[] data
        {
            get
            {
                if (!multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
                var ms = new MemoryStream();
                void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\n");
                    W(f.file == null ? $"Content-Disposition: form-data; name=\"{f.name}\"\r\n\r\n"
                        : $"Content-Disposition: form-data; name=\"{f.name}\"; filename=\"{f.file}\"\r\nContent-Type: {f.mime}\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public WWW(string url, byte[] postData) { request = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(postData)); request.SendWebRequest(); }
        public override bool keepWaiting => !request.isDone;
        public bool isDone => request.isDone;
        public string url => request.url;
        public string error => request.error;
        public string text => request.downloadHandler?.text ?? "";
        public byte[] bytes => request.downloadHandler?.data ?? new byte[0];
        public int bytesDownloaded => bytes.Length;
        public float progress => request.isDone ? 1f : 0f;
        public Texture2D texture => Texture2D.Placeholder(System.IO.Path.GetFileNameWithoutExtension(url), bytes);
        public AudioClip GetAudioClip() => GetAudioClip(false, false);
        /// <summary>
        /// Both flags are ignored, and the clip only carries a name taken from the URL; no audio
        /// data is read from the download.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) => new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(url) };
        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public void Dispose() { }
    }
}
