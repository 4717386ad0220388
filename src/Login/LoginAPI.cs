using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Login
{
    public class LoginAPI
    {
        // 请求域名
        private const string IdUrl = "https://id.portal.example";
        private const string StagingUrl = "https://id.staging.example";
        private const string ScanUrl = "https://scan.portal.example";

        // 正式服 or 测试服
        public static bool released = false;

        // 请求控制
        private static CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Picks the staging host unless released is true; released starts false and LoginPanel
        /// sets it from the presence of Staging.txt.
        /// </summary>
        public static string Url
        {
            get
            {
                if (!released)
                {
                    return StagingUrl;
                }
                return IdUrl;
            }
        }


        // 获取验证码请求
        public static string GetVerCode(string account)
        {
            string loginUrl = Url + "/rest/app/login/sms/send";
            UnityEngine.Debug.Log("GetVerCode loginUrl:" + loginUrl);
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("mobile", account);
            data.Add("type", "6");

            // Every request goes through HttpHelper with the same referer; a null response is
            // returned as null rather than an empty string.
            var responseObject = HttpHelper.CreatePostHttpResponse(loginUrl, data, "https://www.portal.example/", null);
            if (responseObject == null)
            {
                return null;
            }

            return HttpHelper.GetResponseString(responseObject);
        }

        // 号码+验证码登录
        public static string LoginWithVerCode(string account, string verCode)
        {
            string loginUrl = Url + "/rest/app/login/mobileCode";
            UnityEngine.Debug.Log("LoginWithVerCode loginUrl:" + loginUrl);
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("code", verCode);
            data.Add("mobile", account);

            IDictionary<string, string> header = new Dictionary<string, string>();
            // deviceType is sent only on the code login and partner login calls, not on the SMS
            // send request.
            header.Add("deviceType", "1");

            var responseObject = HttpHelper.CreatePostHttpResponse(loginUrl, data, "https://www.portal.example/", header);
            if (responseObject == null)
            {
                return null;
            }

            return HttpHelper.GetResponseString(responseObject);
        }

        // 快手登录
        public async static Task<string> LoginWithPriveniaCode(string code)
        {
            string loginUrl = Url + "/rest/app/login/sns/code";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("appId", "YOUR_SNS_APP_ID");
            data.Add("code", code);

            IDictionary<string, string> header = new Dictionary<string, string>();
            header.Add("deviceType", "1");
            header.Add("cookie", "did=1");

            // Each cancellable call replaces the shared source, so CanelRequest only cancels the
            // most recently started request.
            cancellationTokenSource = new CancellationTokenSource();

            var responseObject = await HttpHelper.GetCancelAsyncResponse(loginUrl, data, "https://www.portal.example/", header, cancellationTokenSource);
            return responseObject;
        }


        // 获得二维码
        public static string GetQRCode()
        {
            string loginUrl = ScanUrl + "/rest/pc-direct/qr/start";
            IDictionary<string, string> data = new Dictionary<string, string>();
            // The QR start request always uses ScanUrl, with no staging switch, so the released
            // flag has no effect on it.
            var responseObject = HttpHelper.CreatePostHttpResponse(loginUrl, data, "https://www.portal.example/", null);
            if (responseObject == null)
            {
                return null;
            }

            return HttpHelper.GetResponseString(responseObject);
        }

        public async static Task<string> GetQRCodeAsync()
        {
            string loginUrl = ScanUrl + "/rest/pc-direct/qr/start";
            // This variant passes null data where the synchronous one passes an empty dictionary.
            var responseObject = await HttpHelper.GetAsyncResponse(loginUrl, null, "https://www.portal.example/", null);
            return responseObject;
        }

        // 扫描二维码
        public async static Task<string> ScanQRCode(string qrLoginToken, string qrLoginSignature)
        {
            string loginUrl = ScanUrl + "/rest/pc-direct/qr/scanResult";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("qrLoginToken", qrLoginToken);
            data.Add("qrLoginSignature", qrLoginSignature);

            cancellationTokenSource = new CancellationTokenSource();
            var responseStr = await HttpHelper.GetCancelAsyncResponse(loginUrl, data, "https://www.portal.example/", null, cancellationTokenSource);
            return responseStr;
        }

        // 二维码确认
        public async static Task<string> AcceptQRCode(string qrLoginToken, string qrLoginSignature)
        {
            string loginUrl = ScanUrl + "/rest/pc-direct/qr/acceptResult";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("qrLoginToken", qrLoginToken);
            data.Add("qrLoginSignature", qrLoginSignature);

            // Acceptance is not cancellable, so CanelRequest cannot stop a pending accept.
            var responseStr = await HttpHelper.GetAsyncResponse(loginUrl, data, "https://www.portal.example/", null);
            return responseStr;
        }

        // 用户服务协议
        public static void OpenProtocol()
        {
            // The agreement page follows released, so before the environment check it opens the
            // staging page.
            if (released)
                Process.Start("https://www.portal.example/faceprivacy");
            else
                Process.Start("https://www.staging.example/faceprivacy");
        }

        // 隐私政策
        public static void OpenProtocol2()
        {
            if (released)
                Process.Start("https://www.portal.example/faceprivacy#page=privacy");
            else
                Process.Start("https://www.staging.example/faceprivacy#page=privacy");
        }

        // 打开帮助
        public static void OpenHelp()
        {
            Process.Start("https://www.portal.example/face-catcher#help");
        }


        // 获取 fentaro.midground.api 的 stToken
        public async static Task<string> GetStToken()
        {
            string loginUrl = Url + "/rest/app/token/get";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("sid", "fentaro.midground.api");

            IDictionary<string, string> header = new Dictionary<string, string>();
            // The cookie needs the stored pass token and user id, so UserData.data.user must be
            // filled in first; the did value is always 1.
            header.Add("cookie", string.Format("acPasstoken={0};auth_key={1};did={2}", UserData.data.user.token, UserData.data.user.id, 1));

            cancellationTokenSource = new CancellationTokenSource();
            var responseStr = await HttpHelper.GetCancelAsyncResponse(loginUrl, data, "https://www.portal.example/", header, cancellationTokenSource);
            return responseStr;
        }

        //取消请求
        public static void CanelRequest()
        {
            // Safe to call before any request: it does nothing while no source exists.
            if (cancellationTokenSource != null)
                cancellationTokenSource.Cancel();
        }
    }


}
