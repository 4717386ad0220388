using LitJson;
using Newtonsoft.Json;
using SimpleJSON;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Login
{
    /// <summary>
    /// Endpoints for the partner OAuth QR login. Its released flag starts true and is separate from
    /// LoginAPI.released.
    /// </summary>
    public class LoginPriveniaAPI
    {
        // 请求域名
        private const string IdUrl = "https://open.oauth.example";
        private const string StagingUrl = "https://id.staging.example";
        private const string ScanUrl = "https://id.oauth.example";

        // 请求控制
        private static CancellationTokenSource cancellationTokenSource;

        public static string Url
        {
            get
            {
                // Staging is used only when this class's own released is false; setting
                // LoginAPI.released does not change it.
                if (!released)
                {
                    return StagingUrl;
                }
                return IdUrl;
            }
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
            cancellationTokenSource = new CancellationTokenSource();

            var responseObject = await HttpHelper.GetCancelAsyncResponse(loginUrl, data, "https://www.portal.example/", header, cancellationTokenSource);
            return responseObject;
        }

        // 获得二维码
        public static string GetQRCode()
        {
            string baseUrl = ScanUrl + "/oauth2/qr_code";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("app_id", "YOUR_OAUTH_APP_ID");
            data.Add("scope", "user_info");
            data.Add("response_type", "code");
            data.Add("redirect_uri", "https://www.portal.example/face/");
            // debug=true is sent only when not released, and as the last parameter because it is
            // added after the others.
            if (!released)
            {
                data.Add("debug", "true");
            }

            // Joins the parameters as key=value pairs with & between them, e.g.
            // "app_id=...&scope=user_info&...". Values are not URL-encoded.
            StringBuilder builder = new StringBuilder();
            int i = 0;
            foreach (var key in data.Keys)
            {
                if (i > 0)
                {
                    builder.AppendFormat("&{0}={1}", key, data[key]);
                }
                else
                {
                    builder.AppendFormat("{0}={1}", key, data[key]);
                    i++;
                }
            }

            string referer = "https://www.portal.example/";
            var responseObject = HttpHelper.HttpGetWithArray(baseUrl, builder.ToString(), referer);
            return responseObject;
        }


        public async static Task<string> GetQRCodeAsync()
        {
            string requeseUrl = ScanUrl + "/rest/c/infra/ks/new/qr/start";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("qrType", "oauth-web");
            data.Add("kpn", "KS_OPEN_PLATFORM");

            // The OAuth parameters go as one JSON string inside serviceOwnParams; state is sent as
            // an empty string.
            LoginParam loginParam = new LoginParam
            {
                appId = "YOUR_OAUTH_APP_ID",
                scope = "user_info",
                redirect_uri = "https://www.portal.example/face/",
                state = "",
            };
            data.Add("serviceOwnParams", JsonMapper.ToJson(loginParam));

            string referer = "https://www.portal.example/";
            var responseObject = await HttpHelper.GetAsyncResponse(requeseUrl, data, referer, null);
            return responseObject;
        }

        private class LoginParam
        {
            public string appId;
            public string scope;
            public string redirect_uri;
            public string state;
        }

        // 扫描二维码
        public async static Task<string> ScanQRCode(string qrLoginToken, string qrLoginSignature)
        {
            string loginUrl = ScanUrl + "/rest/c/infra/ks/new/qr/scanResult";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("qrLoginToken", qrLoginToken);
            data.Add("qrLoginSignature", qrLoginSignature);
            // As in LoginAPI, a new source replaces the old, so only the latest scan wait can be
            // cancelled.
            cancellationTokenSource = new CancellationTokenSource();
            var responseStr = await HttpHelper.GetCancelAsyncResponse(loginUrl, data, "https://www.portal.example/", null, cancellationTokenSource);
            return responseStr;
        }

        // 二维码确认
        public async static Task<string> AcceptQRCode(string qrLoginToken, string qrLoginSignature)
        {
            string loginUrl = ScanUrl + "/rest/c/infra/ks/new/qr/acceptResult";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("qrLoginToken", qrLoginToken);
            data.Add("qrLoginSignature", qrLoginSignature);
            var responseStr = await HttpHelper.GetAsyncResponse(loginUrl, data, "https://www.portal.example/", null);
            return responseStr;
        }

        public static bool released = true;

        //取消请求
        public static void CanelRequest()
        {
            if (cancellationTokenSource != null)
                cancellationTokenSource.Cancel();
        }
    }
}
