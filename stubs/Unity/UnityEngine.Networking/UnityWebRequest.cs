// Stand-in for UnityEngine.Networking: UnityWebRequest for local files (file:// or a plain path) and plain HTTP (HttpClient), with DownloadHandler, DownloadHandlerTexture, DownloadHandlerAudioClip, UnityWebRequestTexture and UnityWebRequestMultimedia. The request completes on a later frame of the host loop.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
        public const string kHttpVerbGET = "GET";

        static readonly HttpClient _http = new HttpClient();

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { this.uri = uri; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, object uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; }

        public string url { get; set; }
        public Uri uri { get { return url == null ? null : new Uri(url); } set { url = value == null ? null : (value.IsFile ? value.AbsoluteUri : value.ToString()); } }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public int timeout { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        /// <summary>
        /// Jumps from 0 to 1 when the request finishes, unlike Unity, which reports fractional
        /// progress while downloading.
        /// </summary>
        public float downloadProgress { get { return isDone ? 1f : 0f; } }
        public ulong downloadedBytes { get; private set; }
        [Obsolete] public bool isNetworkError { get { return result == Result.ConnectionError; } }
        [Obsolete] public bool isHttpError { get { return result == Result.ProtocolError; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            Task<(byte[] data, long code, string error, Result result)> task = Task.Run(fetch);
            Action check = null;
            check = () =>
            {
                if (!task.IsCompleted) { HostLoop.frameStartActions.Add(check); return; }
                var r = task.Result;
                responseCode = r.code; error = r.error; result = r.result;
                downloadedBytes = r.data == null ? 0UL : (ulong)r.data.Length;
                if (downloadHandler != null && r.data != null && result == Result.Success)
                {
                    downloadHandler.receive(r.data);
                    if (downloadHandler.error != null) { result = Result.DataProcessingError; error = downloadHandler.error; }
                }
                else if (downloadHandler != null && r.data != null) downloadHandler.receiveRaw(r.data);
                isDone = true;
                op.complete();
            };
            HostLoop.frameStartActions.Add(check);
            return op;
        }

        async Task<(byte[], long, string, Result)> fetch()
        {
            try
            {
                Uri u = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!u.IsAbsoluteUri || u.IsFile)
                {
                    string path = u.IsAbsoluteUri ? u.LocalPath : url;
                    if (!File.Exists(path)) return (null, 0, "Cannot connect to destination host", Result.ConnectionError);
                    return (File.ReadAllBytes(path), 200, null, Result.Success);
                }
                using (var msg = new HttpRequestMessage(new HttpMethod(method), u))
                {
                    // A timeout of 0 becomes five minutes here, unlike Unity, where 0 means no
                    // timeout of its own.
                    using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromMinutes(5)))
                    using (HttpResponseMessage resp = await _http.SendAsync(msg, cts.Token).ConfigureAwait(false))
                    {
                        byte[] data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        long code = (long)resp.StatusCode;
                        if (code >= 400) return (data, code, "HTTP/1.1 " + code + " " + resp.ReasonPhrase, Result.ProtocolError);
                        return (data, code, null, Result.Success);
                    }
                }
            }
            catch (Exception e) { return (null, 0, e.Message, Result.ConnectionError); }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which stops a running request and ends it with
        /// an error.
        /// </summary>
        public void Abort() { }
        public void Dispose() { if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] _data;
        public byte[] data { get { return _data; } }
        public string text { get { return _data == null ? null : System.Text.Encoding.UTF8.GetString(_data); } }
        public bool isDone { get; private set; }
        public string error { get; protected set; }
        internal void receiveRaw(byte[] bytes) { _data = bytes; isDone = true; }
        internal virtual void receive(byte[] bytes) { receiveRaw(bytes); }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool _readable;
        Texture2D _texture;
        public DownloadHandlerTexture() : this(true) { }
        /// <summary>
        /// The readable flag is stored but never used, unlike Unity, where false gives a texture
        /// that is not readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { _readable = readable; }
        public Texture2D texture { get { return _texture; } }
        internal override void receive(byte[] bytes)
        {
            base.receive(bytes);
            var t = new Texture2D(2, 2);
            if (t.LoadImage(bytes)) _texture = t; else error = "Failed to decode the image";
        }
        public static Texture2D GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerTexture)?.texture; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string _url;
        readonly AudioType _type;
        AudioClip _clip;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { _url = url; _type = audioType; }
        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) : this(uri.ToString(), audioType) { }
        public AudioClip audioClip { get { return _clip; } }
        /// <summary>
        /// streamAudio and compressed only store values in this stub, unlike Unity, where they
        /// change how the clip is loaded.
        /// </summary>
        public bool streamAudio { get; set; }
        public bool compressed { get; set; }
        internal override void receive(byte[] bytes)
        {
            base.receive(bytes);
            try { _clip = AudioClip.decode(bytes, _type, Path.GetFileNameWithoutExtension(new Uri(_url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(_url).LocalPath : _url)); }
            catch (Exception e) { error = e.Message; }
            if (_clip == null && error == null) error = "Unsupported audio format: " + _type;
        }
        /// <summary>The decoded clip; null if the data could not be decoded here.</summary>
        public static AudioClip GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return GetTexture(uri, false); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null); }
        public static UnityWebRequest GetTexture(Uri uri) { var r = new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture(true) }; return r; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null); }
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) { var r = new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) }; return r; }
    }
}
