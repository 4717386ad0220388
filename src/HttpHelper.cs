using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// HTTP over HttpWebRequest: form posts and gets for the login pages, and the calls to the maker's services (start-up
/// config, announcements, cloud models, talking-head roles, rooms). A service call that takes a callback runs on a
/// pool thread and hands its result to the callback on the main thread through Loom.
/// </summary>
public static class HttpHelper
{
    private const string ApiUrl = "https://api.example";
    private const string MateUrl = ApiUrl + "/rest/pc-client/live/mate";
    private const string RoomsUrl = "https://rooms.example";

    /// <summary>The outcome of a call: succ, and data (the answer text, or the server's message on failure).</summary>
    public class HttpRsp
    {
        public bool succ;
        public string data;

        public HttpRsp(bool succ, string data)
        {
            this.succ = succ;
            this.data = data;
        }
    }

    public static class HttpDownload
    {
        /// <summary>Saves url to path; a url starting with "/" is on the API host. False on any failure.</summary>
        public static bool DownloadSync(string url, string path)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                var request = NewRequest(url.StartsWith("/") ? ApiUrl + url : url, "GET", null, null);
                using (var response = request.GetResponse())
                using (var file = File.Create(path))
                {
                    response.GetResponseStream().CopyTo(file);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Download " + url + " failed: " + e.Message);
                return false;
            }
        }

        /// <summary>Downloads on a pool thread; callback gets HttpRsp(succ, path or null) on the main thread.</summary>
        public static void DownloadAsyn(string url, string path, Action<object> callback)
        {
            Task.Run(() => Loom.QueueOnMainThread(callback, DownloadSync(url, path) ? new HttpRsp(true, path) : new HttpRsp(false, null)));
        }
    }

    /// <summary>Lets the services' certificates through (the stand-in makes its own) and enables TLS 1.2.</summary>
    public static void SetValidation()
    {
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            errors == SslPolicyErrors.None || (sender as WebRequest)?.RequestUri.Host.EndsWith(".example") == true;
    }

    /// <summary>Milliseconds since the Unix epoch.</summary>
    public static long CalTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>Base64 of the HMAC-SHA1 of text (UTF-8) under key (UTF-8).</summary>
    public static string HMACSHA1Text(string text, string key)
    {
        using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
    }

    /// <summary>Staging environment: a Staging.txt in the data folder, as LoginPanel, KLink and the material manager read it.</summary>
    public static bool IsPsdEnvStaging => File.Exists(FilePath.DataPath + "/Staging.txt");

    /// <summary>Two-bone IK instead of limb retargeting: an IKStaging.txt in the data folder (like LipsyncStaging.txt).</summary>
    public static bool IsIKStaging()
    {
        return File.Exists(FilePath.DataPath + "/IKStaging.txt");
    }

    #region Generic requests

    /// <summary>
    /// Posts parameters form-encoded with the referer and headers. Returns the response, the error response when
    /// the server answered with an error status, or null when there is none.
    /// </summary>
    public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, string referer, IDictionary<string, string> headers)
    {
        try
        {
            var request = NewRequest(url, "POST", referer, headers);
            byte[] body = FormBody(parameters);
            using (var stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return (HttpWebResponse)request.GetResponse();
        }
        catch (Exception e)
        {
            Debug.LogError("POST " + url + " failed: " + e.Message);
            return (e as WebException)?.Response as HttpWebResponse;
        }
    }

    /// <summary>
    /// Sends a multipart body that the caller has written (contentType names its boundary) with the referer, and
    /// returns the answer. Throws when the request fails.
    /// </summary>
    public static string PostMultipart(string url, string method, string contentType, string referer, byte[] body)
    {
        var request = NewRequest(url, method, referer, null);
        request.ContentType = contentType;
        request.ContentLength = body.Length;
        using (var stream = request.GetRequestStream())
        {
            stream.Write(body, 0, body.Length);
        }
        return GetResponseString((HttpWebResponse)request.GetResponse());
    }

    /// <summary>Reads the body as UTF-8 and closes the response.</summary>
    public static string GetResponseString(HttpWebResponse response)
    {
        using (response)
        using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }

    /// <summary>GET url?query; the body, or null on failure.</summary>
    public static string HttpGetWithArray(string url, string query, string referer)
    {
        try
        {
            var request = NewRequest(string.IsNullOrEmpty(query) ? url : url + "?" + query, "GET", referer, null);
            return GetResponseString((HttpWebResponse)request.GetResponse());
        }
        catch (Exception e)
        {
            Debug.LogError("GET " + url + " failed: " + e.Message);
            return Body((e as WebException)?.Response as HttpWebResponse);
        }
    }

    public static Task<string> GetAsyncResponse(string url, IDictionary<string, string> parameters, string referer, IDictionary<string, string> headers)
    {
        return GetCancelAsyncResponse(url, parameters, referer, headers, null);
    }

    /// <summary>Posts form-encoded without blocking; the body, or null on failure or once cancellation is cancelled.</summary>
    public static async Task<string> GetCancelAsyncResponse(string url, IDictionary<string, string> parameters, string referer, IDictionary<string, string> headers, CancellationTokenSource cancellation)
    {
        try
        {
            var request = NewRequest(url, "POST", referer, headers);
            using ((cancellation?.Token ?? CancellationToken.None).Register(request.Abort))
            {
                byte[] body = FormBody(parameters);
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(body, 0, body.Length);
                }
                return GetResponseString((HttpWebResponse)await request.GetResponseAsync());
            }
        }
        catch (Exception e)
        {
            Debug.Log("POST " + url + " ended: " + e.Message);
            return Body((e as WebException)?.Response as HttpWebResponse);
        }
    }

    private static HttpWebRequest NewRequest(string url, string method, string referer, IDictionary<string, string> headers)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = method;
        request.Timeout = 15000;
        request.ReadWriteTimeout = 10000;
        if (!string.IsNullOrEmpty(referer))
        {
            request.Referer = referer;
        }
        foreach (var header in headers ?? new Dictionary<string, string>())
        {
            request.Headers[header.Key] = header.Value;
        }
        if (method == "POST")
        {
            request.ContentType = "application/x-www-form-urlencoded";
        }
        return request;
    }

    private static byte[] FormBody(IDictionary<string, string> parameters)
    {
        var pairs = (parameters ?? new Dictionary<string, string>()).Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? ""));
        return Encoding.UTF8.GetBytes(string.Join("&", pairs));
    }

    private static string Body(HttpWebResponse response)
    {
        return response == null ? null : GetResponseString(response);
    }

    #endregion

    #region Service calls

    /// <summary>POST https://api.example/rest/pc-client/live/mate/startUpConfig; data is the whole answer.</summary>
    public static void GetAppStartUpConfig(Action<object> callback)
    {
        Async(Posting(MateUrl + "/startUpConfig", Form()), body => new HttpRsp(Result(body) == "1", body), callback);
    }

    /// <summary>The announcement answer {msg, data {version, data [...]}}, or null.</summary>
    public static string GetAnnounce()
    {
        return Posting(MateUrl + "/announce", Form())();
    }

    /// <summary>Trades the host program's pass token for the service token and security, as the login's token call does.</summary>
    public static bool TokenTranslate(string userId, string passToken, string did, out string stToken, out string stSecurity)
    {
        var form = new Dictionary<string, string> { { "sid", "fentaro.midground.api" } };
        var headers = new Dictionary<string, string> { { "cookie", string.Format("acPasstoken={0};auth_key={1};did={2}", passToken, userId, did) } };
        JObject answer = Parse(Body(CreatePostHttpResponse(Login.LoginAPI.Url + "/rest/app/token/get", form, null, headers)));
        stToken = (string)answer?["fentaro.midground.api_st"];
        stSecurity = (string)answer?["ssecurity"];
        return (string)answer?["result"] == "0" && !string.IsNullOrEmpty(stToken) && !string.IsNullOrEmpty(stSecurity);
    }

    /// <summary>A token for one upload of fileType (png, zip) for bizName, or null.</summary>
    public static string GetUploadToken(Enum fileType, Enum bizName)
    {
        HttpRsp rsp = MateData(Posting(MateUrl + "/file/uploadToken", Form("fileType", fileType.ToString(), "bizName", bizName.ToString()))());
        return rsp.succ ? rsp.data : null;
    }

    /// <summary>Sends the file's bytes under the token.</summary>
    public static void UploadFileToCDN(string token, string filePath, Action<object> callback)
    {
        Async(() =>
        {
            var request = NewRequest(MateUrl + "/file/cdnUpload?token=" + Uri.EscapeDataString(token), "POST", null, null);
            request.ContentType = "application/octet-stream";
            byte[] bytes = File.ReadAllBytes(filePath);
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            return GetResponseString((HttpWebResponse)request.GetResponse());
        }, MateData, callback);
    }

    /// <summary>data is "true" when the user may upload another model.</summary>
    public static void CheckFileUploadEnable(Action<object> callback)
    {
        Async(Posting(MateUrl + "/cloud/uploadEnable", Form()), MateData, callback);
    }

    public static void UploadDataToCloud(string resId, string name, Enum resType, string iconToken, string zipToken, string resourceConfig, string version, Action<object> callback)
    {
        var form = Form("resId", resId, "name", name, "resType", resType.ToString(), "iconToken", iconToken, "zipToken", zipToken,
            "resourceConfig", resourceConfig, "version", version);
        Async(Posting(MateUrl + "/cloud/upload", form), MateData, callback);
    }

    /// <summary>A null resourceConfig or iconToken leaves that part unchanged.</summary>
    public static void ModifyCloudDataConfig(string resId, string resourceConfig, string iconToken, string name, Action<object> callback)
    {
        var form = Form("resId", resId, "resourceConfig", resourceConfig, "iconToken", iconToken, "name", name);
        Async(Posting(MateUrl + "/cloud/modify", form), MateData, callback);
    }

    public static void RemoveResFromCloud(string resId, Action<object> callback)
    {
        Async(Posting(MateUrl + "/cloud/remove", Form("resId", resId)), MateData, callback);
    }

    /// <summary>data is {resourceUrl, resourceConfig}.</summary>
    public static void GetDetailResData(string resId, Action<object> callback)
    {
        Async(Posting(MateUrl + "/cloud/detail", Form("resId", resId)), MateData, callback);
    }

    /// <summary>result is the answer {code, msg, data [{id, url}]}.</summary>
    public static void DownloadTalkingHeadRoles(int count, Action<bool, string> callback)
    {
        Async(Posting(MateUrl + "/talkingHead/download", Form("count", count.ToString())), Whole, rsp => callback(((HttpRsp)rsp).succ, ((HttpRsp)rsp).data));
    }

    public static void SelectTalkingHeadRoles(List<int> ids, Action<bool, string> callback)
    {
        Async(Posting(MateUrl + "/talkingHead/select", Form("ids", string.Join(",", ids))), Whole, rsp => callback(((HttpRsp)rsp).succ, ((HttpRsp)rsp).data));
    }

    /// <summary>data is the answer {code, msg, data {room {roomId}}}.</summary>
    public static void CreateBnsRoom(string password, string name, string avatar, Action<object> callback)
    {
        Async(Posting(RoomsUrl + "/CreateBnsRoom", Form("password", password, "name", name, "avatar", avatar)), Whole, callback);
    }

    /// <summary>data is the answer {code, msg}.</summary>
    public static void JoinBnsRoom(string roomId, string password, string name, string avatar, Action<object> callback)
    {
        Async(Posting(RoomsUrl + "/JoinBnsRoom", Form("roomId", roomId, "password", password, "name", name, "avatar", avatar)), Whole, callback);
    }

    /// <summary>The client's identity, then the given name/value pairs; pairs with a null value are left out.</summary>
    private static Dictionary<string, string> Form(params string[] pairs)
    {
        var form = new Dictionary<string, string>
        {
            { "kpn", "FENTARO_APP.LIVE.PC" },
            { "kpf", "WINDOWS_PC" },
            { "userId", Login.UserData.CurUserID() },
            { "did", SystemInfo.deviceUniqueIdentifier },
            { "appver", Application.version },
        };
        string st = Login.UserData.CurUser()?.stToken;
        if (!string.IsNullOrEmpty(st))
        {
            form["fentaro.midground.api_st"] = st;
        }
        for (int i = 0; i + 1 < pairs.Length; i += 2)
        {
            if (pairs[i + 1] != null)
            {
                form[pairs[i]] = pairs[i + 1];
            }
        }
        return form;
    }

    private static Func<string> Posting(string url, IDictionary<string, string> form)
    {
        return () => Body(CreatePostHttpResponse(url, form, null, null));
    }

    /// <summary>Runs request on a pool thread and queues answer(body) (body null on failure) to callback on the main thread.</summary>
    private static void Async(Func<string> request, Func<string, HttpRsp> answer, Action<object> callback)
    {
        Task.Run(() =>
        {
            string body = null;
            try
            {
                body = request();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            Loom.QueueOnMainThread(callback, answer(body));
        });
    }

    /// <summary>{"result":1,"data":...} gives data as text; otherwise the failure carries error_msg.</summary>
    private static HttpRsp MateData(string body)
    {
        JObject answer = Parse(body);
        if ((string)answer?["result"] != "1")
        {
            return new HttpRsp(false, (string)answer?["error_msg"]);
        }
        JToken data = answer["data"];
        return new HttpRsp(true, data == null ? null : data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None));
    }

    private static HttpRsp Whole(string body)
    {
        return new HttpRsp(body != null, body);
    }

    private static string Result(string body)
    {
        return (string)Parse(body)?["result"];
    }

    private static JObject Parse(string body)
    {
        try
        {
            return string.IsNullOrEmpty(body) ? null : JObject.Parse(body);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    #endregion
}
