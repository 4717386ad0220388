// Stand-in for Unity's UnityEngine.Networking (engine stand-in): UnityWebRequest does real HTTP through .NET's
// HttpWebRequest (and reads file:// URLs and local paths) on a background task; the task only sets fields, and
// the handlers' results are made on the main thread (a posted action or the isDone poll).
using System;
using System.IO;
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
    }

    public class UnityWebRequest : IDisposable
    {
        UnityWebRequestAsyncOperation m_Op;
        CancellationTokenSource m_Cancel;
        HttpWebRequest m_Http;
        internal volatile bool m_Finished;
        bool m_MainDone;
        string m_Error;
        bool m_NetError, m_Aborted;

        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => m_Finished && FinishOnMainThread();
        public bool isNetworkError => isDone && m_NetError;
        public bool isHttpError => isDone && !m_NetError && responseCode >= 400;
        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_NetError) return m_Error;
                if (responseCode >= 400) return "HTTP error " + responseCode;
                return downloadHandler?.m_Error;
            }
        }
        public long responseCode { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Cancel = new CancellationTokenSource();
            Task.Run(() => Run());
            return m_Op;
        }

        // Disposing a request that is still running stops it.
        public void Dispose()
        {
            if (m_Op == null || m_Finished) return;
            m_Aborted = true;
            m_Cancel?.Cancel();
            try { m_Http?.Abort(); } catch (Exception) { }
        }

        // Background part: sets fields only.
        void Run()
        {
            try
            {
                if (string.IsNullOrEmpty(url)) throw new UriFormatException("the request has no URL");
                Uri u = ToUri(url);
                if (u.IsFile) RunFile(u); else RunHttp(u);
            }
            catch (Exception) when (m_Aborted) { Fail("the request was aborted"); }
            catch (WebException e) when (e.Response is HttpWebResponse r) { ReadResponse(r); }
            catch (Exception e) { Fail(e.Message); }
            finally { m_Finished = true; Engine.Post(() => FinishOnMainThread()); }
        }
        static Uri ToUri(string url)
        {
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri u) && (u.IsFile || u.Scheme == "http" || u.Scheme == "https")) return u;
            if (Path.IsPathRooted(url)) return new Uri(Path.GetFullPath(url));
            if (!url.Contains("://")) return new Uri("http://" + url);
            throw new UriFormatException("unsupported URL scheme: " + url);
        }
        void Fail(string message) { m_NetError = true; m_Error = message; responseCode = 0; }
        void RunFile(Uri u)
        {
            string path = u.LocalPath;
            if (!File.Exists(path)) { Fail("no file at " + path); return; }
            byte[] data = File.ReadAllBytes(path);
            downloadHandler?.Receive(data, data.Length);
        }
        void RunHttp(Uri u)
        {
            var req = (HttpWebRequest)WebRequest.Create(u);
            m_Http = req;
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            using (var resp = (HttpWebResponse)req.GetResponse()) ReadResponse(resp);
        }
        void ReadResponse(HttpWebResponse resp)
        {
            responseCode = (long)resp.StatusCode;
            var buf = new byte[16384];
            using (Stream s = resp.GetResponseStream())
            {
                if (s == null) return;
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    if (m_Cancel.IsCancellationRequested) throw new WebException("the request was aborted", WebExceptionStatus.RequestCanceled);
                    downloadHandler?.Receive(buf, n);
                }
            }
        }

        // Main-thread part: handlers finish their content, once.
        internal bool FinishOnMainThread()
        {
            if (!m_Finished) return false;
            if (m_MainDone) return true;
            m_MainDone = true;
            downloadHandler?.OnRequestDone(this);
            return true;
        }

        // UTF-8 bytes: letters, digits and - _ . * stay as they are, a space becomes '+', any other byte %xx in lower-case hex.
        public static string EscapeURL(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    public class DownloadHandler
    {
        readonly MemoryStream m_Buffer = new MemoryStream();
        internal string m_Error;
        protected DownloadHandler() { }
        internal void Receive(byte[] buf, int n) { lock (m_Buffer) m_Buffer.Write(buf, 0, n); }
        // Called on the main thread once the request is done: engine objects (textures, clips) are made here.
        internal virtual void OnRequestDone(UnityWebRequest request) { }
        public byte[] data { get { lock (m_Buffer) return m_Buffer.ToArray(); } }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        public DownloadHandlerTexture(bool readable) { }
        // The texture is decoded on first access, on the main thread; data that is no image leaves a blank 2x2 texture.
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    byte[] d = data;
                    if (!m_Texture.LoadImage(d) && d.Length > 0) m_Error = "the data is no image";
                }
                return m_Texture;
            }
        }
        internal override void OnRequestDone(UnityWebRequest request) { _ = texture; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string m_Url;
        readonly AudioType m_Type;
        AudioClip m_Clip;
        bool m_Tried;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; m_Type = audioType; }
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
                    if (m_Clip == null && d.Length > 0) m_Error = "the data is no WAV audio";
                }
                return m_Clip;
            }
        }
        internal override void OnRequestDone(UnityWebRequest request) { if (!request.isNetworkError) _ = audioClip; }
        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
