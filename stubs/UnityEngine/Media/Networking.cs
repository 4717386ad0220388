// Stand-in for Unity's UnityEngine.Networking (engine stand-in): UnityWebRequest does real HTTP through .NET's
// HttpWebRequest (and reads file:// URLs and local paths) on a background task; the task only sets fields, and
// `completed` and the handlers' results are raised on the main thread (a posted action or the isDone poll).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone
        {
            get
            {
                if (!webRequest.m_Finished) return false;
                webRequest.FinishOnMainThread();
                return true;
            }
        }
        internal void Raise() { progress = 1f; FireCompleted(); }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders;
        UnityWebRequestAsyncOperation m_Op;
        CancellationTokenSource m_Cancel;
        HttpWebRequest m_Http;
        internal volatile bool m_Finished;
        bool m_MainDone, m_Disposed;
        byte[] m_Body;
        long m_Total = -1, m_Received, m_Sent;
        string m_Error;
        bool m_NetError, m_Aborted;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(Uri uri) : this(uri?.AbsoluteUri, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.AbsoluteUri; }
        public string method { get; set; }
        public int timeout { get; set; }
        public int redirectLimit { get; set; } = 32;
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }

        public bool isDone => m_Finished && FinishOnMainThread();
        public bool isModifiable => m_Op == null;
        public bool isNetworkError => isDone && m_NetError;
        public bool isHttpError => isDone && !m_NetError && responseCode >= 400;
        public Result result => !isDone ? Result.InProgress : m_NetError ? Result.ConnectionError : responseCode >= 400 ? Result.ProtocolError
            : downloadHandler?.m_Error != null ? Result.DataProcessingError : Result.Success;
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_NetError) return m_Error;
                if (responseCode >= 400) return "HTTP/1.1 " + responseCode + " " + HttpReason(responseCode);
                return downloadHandler?.m_Error;
            }
        }
        public long responseCode { get; private set; }
        public float downloadProgress => m_Op == null ? -1f : m_Finished ? 1f : m_Total > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref m_Received) / m_Total) : 0f;
        public float uploadProgress => m_Op == null ? -1f : m_Finished || m_Body == null || m_Body.Length == 0 ? (m_Finished ? 1f : 0f) : Mathf.Clamp01((float)Interlocked.Read(ref m_Sent) / m_Body.Length);
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref m_Received);
        public ulong uploadedBytes => (ulong)Interlocked.Read(ref m_Sent);

        public void SetRequestHeader(string name, string value)
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            m_RequestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out string v) ? v : null;
        public string GetResponseHeader(string name) => m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out string v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Body = uploadHandler?.data;
            m_Cancel = new CancellationTokenSource();
            Task.Run(() => Run());
            return m_Op;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (m_Op == null || m_Finished) return;
            m_Aborted = true;
            m_Cancel?.Cancel();
            try { m_Http?.Abort(); } catch (Exception) { }
        }
        public void Dispose()
        {
            if (m_Disposed) return;
            Abort();
            m_Disposed = true;
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        // Background part: sets fields only.
        void Run()
        {
            try
            {
                if (string.IsNullOrEmpty(url)) throw new WebException("Cannot resolve destination host", WebExceptionStatus.NameResolutionFailure);
                Uri u = ToUri(url);
                if (u.IsFile) RunFile(u); else RunHttp(u);
            }
            catch (Exception e) when (m_Aborted) { Fail("Request aborted", e); }
            catch (WebException e) when (e.Response is HttpWebResponse r) { ReadResponse(r); }
            catch (WebException e) { Fail(NetMessage(e), e); }
            catch (Exception e) { Fail(e is UriFormatException ? "Cannot resolve destination host" : e.Message, e); }
            finally { m_Finished = true; Engine.Post(() => FinishOnMainThread()); }
        }
        static Uri ToUri(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri u) && (u.IsFile || u.Scheme == "http" || u.Scheme == "https")) return u;
            if (Path.IsPathRooted(url)) return new Uri(Path.GetFullPath(url));
            if (!url.Contains("://")) return new Uri("http://" + url);
            throw new WebException("Unsupported Protocol", WebExceptionStatus.ProtocolError);
        }
        void Fail(string message, Exception e) { m_NetError = true; m_Error = message; responseCode = 0; }
        static string NetMessage(WebException e)
        {
            switch (e.Status)
            {
                case WebExceptionStatus.NameResolutionFailure: return "Cannot resolve destination host";
                case WebExceptionStatus.ConnectFailure: return "Cannot connect to destination host";
                case WebExceptionStatus.Timeout: return "Request timeout";
                case WebExceptionStatus.TrustFailure: case WebExceptionStatus.SecureChannelFailure: return "Unable to complete SSL connection";
                case WebExceptionStatus.RequestCanceled: return "Request aborted";
                default: return "Generic/unknown HTTP error";
            }
        }
        void RunFile(Uri u)
        {
            string path = u.LocalPath;
            if (!File.Exists(path)) { Fail("Cannot connect to destination host", null); return; }
            byte[] data = File.ReadAllBytes(path);
            m_Total = data.Length;
            downloadHandler?.Receive(data, data.Length);
            Interlocked.Exchange(ref m_Received, data.Length);
            m_Sent = m_Body?.Length ?? 0;
            responseCode = 0;
            m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            downloadHandler?.Complete(path);
        }
        void RunHttp(Uri u)
        {
            var req = (HttpWebRequest)WebRequest.Create(u);
            m_Http = req;
            req.Method = method ?? kHttpVerbGET;
            req.AllowAutoRedirect = redirectLimit > 0;
            if (redirectLimit > 0) req.MaximumAutomaticRedirections = redirectLimit;
            if (timeout > 0) { req.Timeout = timeout * 1000; req.ReadWriteTimeout = timeout * 1000; }
            req.ServicePoint.Expect100Continue = useHttpContinue;
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            if (certificateHandler != null)
            {
                CertificateHandler ch = certificateHandler;
                req.ServerCertificateValidationCallback = (s, cert, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None || ch.ValidateCertificate(cert?.GetRawCertData());
            }
            foreach (var h in m_RequestHeaders) SetHeader(req, h.Key, h.Value);
            if (uploadHandler != null && !m_RequestHeaders.ContainsKey("Content-Type") && uploadHandler.contentType != null) req.ContentType = uploadHandler.contentType;
            if (m_Body != null && m_Body.Length > 0)
            {
                req.ContentLength = m_Body.Length;
                using (Stream s = req.GetRequestStream())
                    for (int o = 0; o < m_Body.Length; o += 16384)
                    {
                        int n = Math.Min(16384, m_Body.Length - o);
                        s.Write(m_Body, o, n);
                        Interlocked.Add(ref m_Sent, n);
                    }
            }
            using (var resp = (HttpWebResponse)req.GetResponse()) ReadResponse(resp);
        }
        static void SetHeader(HttpWebRequest req, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type": req.ContentType = value; break;
                case "user-agent": req.UserAgent = value; break;
                case "accept": req.Accept = value; break;
                case "referer": req.Referer = value; break;
                case "content-length": break;
                case "connection": if (value.Equals("keep-alive", StringComparison.OrdinalIgnoreCase)) req.KeepAlive = true; else if (value.Equals("close", StringComparison.OrdinalIgnoreCase)) req.KeepAlive = false; break;
                case "host": req.Host = value; break;
                case "if-modified-since": req.IfModifiedSince = DateTime.Parse(value); break;
                default: req.Headers[name] = value; break;
            }
        }
        void ReadResponse(HttpWebResponse resp)
        {
            responseCode = (long)resp.StatusCode;
            m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string k in resp.Headers.AllKeys) m_ResponseHeaders[k] = resp.Headers[k];
            m_Total = resp.ContentLength;
            var buf = new byte[16384];
            using (Stream s = resp.GetResponseStream())
            {
                if (s == null) return;
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    if (m_Cancel.IsCancellationRequested) throw new WebException("Request aborted", WebExceptionStatus.RequestCanceled);
                    downloadHandler?.Receive(buf, n);
                    Interlocked.Add(ref m_Received, n);
                }
            }
            downloadHandler?.Complete(resp.ContentType);
        }

        // Main-thread part: handlers finish their content, then `completed` fires once.
        internal bool FinishOnMainThread()
        {
            if (!m_Finished) return false;
            if (m_MainDone) return true;
            m_MainDone = true;
            downloadHandler?.OnRequestDone(this);
            m_Op?.Raise();
            return true;
        }

        static string HttpReason(long code)
        {
            try { string s = ((HttpStatusCode)code).ToString(); return string.Concat(s.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString())); }
            catch (Exception) { return ""; }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] body = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(EscapeURL(postData).Replace("%3d", "=").Replace("%3D", "=").Replace("%26", "&"));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var req = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data) { contentType = "application/x-www-form-urlencoded" });
            if (formData != null) foreach (var h in formData.headers) req.SetRequestHeader(h.Key, h.Value);
            return req;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            if (formFields != null) foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        // Unity escapes like WWW.EscapeURL: UTF-8, spaces as '+', lower-case hex.
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    public class CertificateHandler : IDisposable
    {
        protected internal virtual bool ValidateCertificate(byte[] certificateData) => false;
        public void Dispose() { }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data == null ? null : (byte[])data.Clone(); contentType = "application/octet-stream"; }
    }

    public class DownloadHandler : IDisposable
    {
        readonly MemoryStream m_Buffer = new MemoryStream();
        internal string m_Error;
        internal bool m_Done;
        protected DownloadHandler() { }
        internal void Receive(byte[] buf, int n) { lock (m_Buffer) m_Buffer.Write(buf, 0, n); ReceiveData(buf, n); }
        internal void Complete(string contentType) { m_ContentType = contentType; CompleteContent(); }
        internal string m_ContentType;
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        // Called on the main thread once the request is done: engine objects (textures, clips) are made here.
        internal virtual void OnRequestDone(UnityWebRequest request) { m_Done = true; }
        public bool isDone => m_Done;
        public string error => m_Error;
        public byte[] data { get { lock (m_Buffer) return GetData(); } }
        protected virtual byte[] GetData() => m_Buffer.ToArray();
        public string text => GetText();
        protected virtual string GetText() { byte[] d = data; return d == null ? null : Encoding.UTF8.GetString(d); }
        public virtual void Dispose() { }
        protected static T GetCheckedDownloader<T>(UnityWebRequest www) where T : DownloadHandler
        {
            if (www == null) throw new ArgumentNullException(nameof(www));
            if (!(www.downloadHandler is T h)) throw new InvalidOperationException("Can't get " + typeof(T).Name + " from a UnityWebRequest without one");
            return h;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerBuffer>(www).text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        public DownloadHandlerFile(string path) { m_Path = path; }
        public bool removeFileOnAbort { get; set; }
        internal override void OnRequestDone(UnityWebRequest request)
        {
            base.OnRequestDone(request);
            if (request.isNetworkError) { if (removeFileOnAbort && File.Exists(m_Path)) File.Delete(m_Path); return; }
            string dir = Path.GetDirectoryName(Path.GetFullPath(m_Path));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(m_Path, base.GetData());
        }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool m_Readable;
        Texture2D m_Texture;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { m_Readable = readable; }
        // The texture is decoded on first access, on the main thread; bad image data gives Unity's 8x8 placeholder.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    byte[] d = data;
                    if (d.Length == 0 || !m_Texture.LoadImage(d, !m_Readable))
                    {
                        m_Texture = new Texture2D(8, 8);
                        var px = new Color[64]; for (int i = 0; i < 64; i++) px[i] = new Color(1f, 0f, 1f, 1f);
                        m_Texture.SetPixels(px); m_Texture.Apply(false, !m_Readable);
                        if (d.Length > 0) m_Error = "Failed to decode texture";
                    }
                }
                return m_Texture;
            }
        }
        internal override void OnRequestDone(UnityWebRequest request) { base.OnRequestDone(request); _ = texture; }
        public static Texture2D GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerTexture>(www).texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string m_Url;
        readonly AudioType m_Type;
        AudioClip m_Clip;
        bool m_Tried;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; m_Type = audioType; }
        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) : this(uri?.AbsoluteUri, audioType) { }
        public bool streamAudio { get; set; }
        public bool compressed { get; set; }
        // Only WAV data can be decoded by the stand-in; other types give no clip and an error.
        public AudioClip audioClip
        {
            get
            {
                if (!m_Tried)
                {
                    m_Tried = true;
                    byte[] d = data;
                    if (m_Type == AudioType.WAV || m_Type == AudioType.UNKNOWN) m_Clip = AudioClip.FromWav(d, Path.GetFileNameWithoutExtension(m_Url ?? ""));
                    if (m_Clip == null && d.Length > 0) m_Error = "Failed to decode audio clip";
                }
                return m_Clip;
            }
        }
        internal override void OnRequestDone(UnityWebRequest request) { base.OnRequestDone(request); if (!request.isNetworkError) _ = audioClip; }
        public static AudioClip GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerAudioClip>(www).audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => GetAudioClip(uri?.AbsoluteUri, audioType);
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> m_Fields = new List<(string, string)>();
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public void AddField(string fieldName, string value) => m_Fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f =>
            Networking.UnityWebRequest.EscapeURL(f.name) + "=" + Networking.UnityWebRequest.EscapeURL(f.value))));
    }
}
