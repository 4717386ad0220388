/*
 * Talks to the room service over HTTP. Create, destroy, enter, exit and heartbeat each build an
 * anonymous JSON body and pass it to CreateHttpResponse. That method checks reachability, builds a
 * query string of action, nonce, secretId, timestamp and version, signs it with HMAC-SHA1 under
 * secretKey and appends the signature. SendPostHttpResponse then posts the body asynchronously.
 * Results reach the caller only through the callback: HttpRsp(true, body) on success and
 * HttpRsp(false, null) on failure. GetErrorCodeString turns a numeric result code from the server
 * into display text.
 */
using CloudInteractive;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using static HttpHelper;

namespace MultPlayer
{
    /// <summary>
    /// http联网
    /// </summary>
    public class MultPlayerHttp
    {
        /// <summary>
        /// 测试环境IP
        /// </summary>
        private static string ipTest = "http://test.rooms.example";
        /// <summary>
        /// 生产环境IP
        /// </summary>
        private static string ipPro = "https://rooms.example";

        /// <summary>
        /// 当前环境IP
        /// </summary>
        private static string IP()
        {
            // Staging always uses the test address. Otherwise a non-empty multPlayerData.ip from
            // the global config overrides the production default.
            if (HttpHelper.IsPsdEnvStaging)
            {
                return ipTest;
            }
            else
            {
                if (string.IsNullOrEmpty(Config.GlobalConfigData.GlobalConfig().multPlayerData.ip))
                {
                    return ipPro;
                }
                else
                {
                    return Config.GlobalConfigData.GlobalConfig().multPlayerData.ip;
                }
            }
        }
        #region 场景管理

        static string secretId = "YOUR_SECRET_ID";
        static string secretKey = "YOUR_SECRET_KEY";

        /// <summary>
        /// 创建房间
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="psw"></param>
        /// <param name="callback"></param>
        public static void CreateRoom(String userId, string psw, System.Action<HttpRsp> callback)
        {
            // The action name is used twice: in the signed query string and in the JSON body.
            string url = IP() + "/CreateRoom";
            string action = "CreateRoom";
            // Besides the member and password, the body limits the room to two members through
            // maxusers.
            var model = new
            {
                action = "CreateRoom",
                version = "v1",
                membername = userId,
                password = psw,
                maxusers = 2
            };
            CreateHttpResponse(url, action, model, callback);
        }

        /// <summary>
        /// 销毁房间
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="roomId"></param>
        /// <param name="psw"></param>
        /// <param name="callback"></param>
        public static void DestroyRoom(String userId, String roomId, string psw, System.Action<HttpRsp> callback)
        {
            string url = IP() + "/DestroyRoom";
            string action = "DestroyRoom";
            // Destroy, enter, exit and heartbeat send the same fields, differing only in the
            // action value and the request path.
            var model = new
            {
                action = "DestroyRoom",
                version = "v1",
                membername = userId,
                roomnum = roomId,
                password = psw,
            };
            CreateHttpResponse(url, action, model, callback);
        }

        /// <summary>
        /// 进入房间
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="roomId"></param>
        /// <param name="psw"></param>
        /// <param name="callback"></param>
        public static void EnterRoom(String userId, String roomId, string psw, System.Action<HttpRsp> callback)
        {
            string url = IP() + "/EnterRoom";
            string action = "EnterRoom";
            var model = new
            {
                action = "EnterRoom",
                version = "v1",
                membername = userId,
                roomnum = roomId,
                password = psw,
            };
            CreateHttpResponse(url, action, model, callback);
        }

        /// <summary>
        /// 退出房间
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="roomId"></param>
        /// <param name="psw"></param>
        /// <param name="callback"></param>
        public static void ExitRoom(String userId, String roomId, string psw, System.Action<HttpRsp> callback)
        {
            string url = IP() + "/ExitRoom";
            string action = "ExitRoom";
            var model = new
            {
                action = "ExitRoom",
                version = "v1",
                membername = userId,
                roomnum = roomId,
                password = psw,
            };
            CreateHttpResponse(url, action, model, callback);
        }

        /// <summary>
        /// 房间心跳
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="psw"></param>
        /// <param name="callback"></param>
        public static void Heartbeat(String userId, String roomId, string psw, System.Action<HttpRsp> callback)
        {
            // MultPlayerHelper calls this every 3 seconds while the room heartbeat runs, with a
            // callback that ignores the result.
            string url = IP() + "/Heartbeat";
            string action = "Heartbeat";
            var model = new
            {
                action = "Heartbeat",
                version = "v1",
                membername = userId,
                roomnum = roomId,
                password = psw,
            };
            CreateHttpResponse(url, action, model, callback);
        }
        #endregion

        #region http发送请求
        /// <summary>
        /// Room error codes are counted up from this base, so failures run from 1001 to 1016 and 0
        /// means success.
        /// </summary>
        const int ROOM_CODE_BASE = 1000;
        enum HttpCode
        {
            ROOM_OK = 0,   //房间请求成功
            ROOM_INVALID_METHOD = ROOM_CODE_BASE + 1, //房间请求方法非法
            ROOM_PARSE_REQUEST = ROOM_CODE_BASE + 2,  //房间请求解析失败
            ROOM_APPID_ERR       = ROOM_CODE_BASE + 3, //房间appid非法
            ROOM_NO_RESOURCE     = ROOM_CODE_BASE + 4, //房间资源不足
            ROOM_ALLOC_RESOURCE_ERR = ROOM_CODE_BASE + 5, //分配房间资源失败
            ROOM_EXIST              = ROOM_CODE_BASE + 6, //房间已存在
            ROOM_UNEXIST            = ROOM_CODE_BASE + 7, //房间不存在
            ROOM_CREAT_ERR          = ROOM_CODE_BASE + 8, //创建房间失败
            ROOM_NO_PERMISSION      = ROOM_CODE_BASE + 9, //没有房间操作权限
            ROOM_PASSWORD_INCORRECT = ROOM_CODE_BASE + 10, //房间密码错误
            ROOM_DESTROY_ERR        = ROOM_CODE_BASE + 11, //销毁房间失败
		    ROOM_INTERNAL_ERR       = ROOM_CODE_BASE + 12, // 房间内部错误
		    ROOM_HAVE_ENTERED_ERR	  = ROOM_CODE_BASE + 13, // 不允许重复加入房间
		    ROOM_MAX_USERS_REACHED_ERR = ROOM_CODE_BASE + 14,  // 房间达到最大人数
		    ROOM_REPEAT_CREATE_ROOM = ROOM_CODE_BASE + 15,  // 重复创建房间
		    ROOM_UNKNOWN = ROOM_CODE_BASE + 16  // 未知错误
        }

        /// <summary>
        /// Maps each code to user-facing text. Several codes share one message; for example, 1004
        /// and 1005 both give the same no-resources text.
        /// </summary>
        static Dictionary<HttpCode, string> errorStrDic = new Dictionary<HttpCode, string>()
        {
            { HttpCode.ROOM_OK, "ok" },
            { HttpCode.ROOM_INVALID_METHOD, "未知错误" },
            { HttpCode.ROOM_PARSE_REQUEST, "未知错误" },
            { HttpCode.ROOM_APPID_ERR, "校检未通过" },
            { HttpCode.ROOM_NO_RESOURCE, "暂无房间资源" },
            { HttpCode.ROOM_ALLOC_RESOURCE_ERR, "暂无房间资源" },
            { HttpCode.ROOM_EXIST, "房间存在" },
            { HttpCode.ROOM_UNEXIST, "房间不存在" },
            { HttpCode.ROOM_CREAT_ERR, "房间创建错误" },
            { HttpCode.ROOM_NO_PERMISSION, "房间未通过" },
            { HttpCode.ROOM_PASSWORD_INCORRECT, "密码错误" },
            { HttpCode.ROOM_DESTROY_ERR, "房间删除错误" },
            { HttpCode.ROOM_INTERNAL_ERR, "房间内部错误" },
            { HttpCode.ROOM_HAVE_ENTERED_ERR, "重复加入房间" },
            { HttpCode.ROOM_MAX_USERS_REACHED_ERR, "房间已达最大人数" },
            { HttpCode.ROOM_REPEAT_CREATE_ROOM, "重复创建房间" },
            { HttpCode.ROOM_UNKNOWN, "未知错误" },
        };

        public static string GetErrorCodeString(string codeStr)
        {
            // int.Parse throws on a non-numeric string, so callers must pass digits. "1010" yields
            // the password-incorrect text; a number such as 2000, which the cast accepts but the
            // dictionary lacks, yields "unknow error".
            var code = int.Parse(codeStr);
            string errorString;
            if (!errorStrDic.TryGetValue((HttpCode)code, out errorString))
            {
                errorString = "unknow error";
            }
            return errorString;
        }

        static void CreateHttpResponse(string url, string action, object model, System.Action<HttpRsp> callback)
        {
            // Without network access the callback runs at once with a failure result, and no
            // request is built.
            if (!GameUtils.NetReachable())
            {
                callback.Invoke(new HttpRsp(false, null));
                return;
            }

            // The signed string is these pairs joined by '&' in enumeration order, for example
            // "action=CreateRoom&nonce=123&secretId=...&timestamp=...&version=v1". The server has
            // to rebuild the same string.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("action", action);
            dict.Add("nonce", "123");
            dict.Add("secretId", secretId);
            dict.Add("timestamp", HttpHelper.CalTimestamp().ToString());
            dict.Add("version", "v1");
            StringBuilder sb = new StringBuilder();
            // i moves from 0 to 1 after the first pair and stays there, so only the first pair has
            // no leading '&'.
            int i = 0;
            foreach (string key in dict.Keys)
            {
                if (i > 0)
                {
                    sb.AppendFormat("&{0}={1}", key, dict[key]);
                }
                else
                {
                    sb.AppendFormat("{0}={1}", key, dict[key]);
                    i++;
                }
            }

            string Params = sb.ToString();
            // The HMAC-SHA1 result is URL-escaped because it goes into the query string; the final
            // URL ends "...&version=v1&signature=" followed by the escaped digest.
            string signature = UnityWebRequest.EscapeURL(HttpHelper.HMACSHA1Text(Params, secretKey));
            url = url + "?" + Params + "&signature=" + signature;
            // The model is serialized only after signing, and the JSON body is not part of the
            // signed string.
            string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            SendPostHttpResponse(url, jsonData, callback);
        }

        /// <summary>
        /// Every outcome is reported through callback: a response body read successfully gives
        /// success, while a null request or a throw while creating, writing or reading gives
        /// failure. Apart from the early failures, callback runs from the asynchronous completion
        /// handlers rather than before this method returns.
        /// </summary>
        private static void SendPostHttpResponse(string url, string jsonData, System.Action<HttpRsp> callback)
        {
            try
            {
                // 创建HttpWebRequest对象
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (request != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.Referer = "https://livetool.example";
                    request.Timeout = 15000; // 请求超时时间
                    request.ReadWriteTimeout = 10000; // 响应超时时间

                    // 发送POST数据
                    request.BeginGetRequestStream((requestResult) =>
                    {
                        try
                        {
                            HttpWebRequest httpRequest = (HttpWebRequest)requestResult.AsyncState;
                            using (Stream stream = httpRequest.EndGetRequestStream(requestResult))
                            {
                                // 转换请求的数据
                                byte[] byteData = Encoding.ASCII.GetBytes(jsonData);

                                // 向请求的流中写入字节
                                stream.Write(byteData, 0, byteData.Length);

                                // 关闭流
                                stream.Close();
                            }
                            // The response is requested only after the body has been written and
                            // its stream disposed, so the POST is complete before any reply is
                            // read.
                            httpRequest.BeginGetResponse((responseResult) =>
                            {
                                try
                                {
                                    var webRequest = (HttpWebRequest)responseResult.AsyncState;
                                    var response = webRequest.EndGetResponse(responseResult) as HttpWebResponse;
                                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                                    {
                                        string strResult = reader.ReadToEnd();
                                        // Each response is logged together with its URL, which
                                        // includes the signed query.
                                        MultPlayerLog.log("MultPlayer http response:" + url + "\n" + strResult);
                                        callback.Invoke(new HttpRsp(true, strResult));
                                        reader.Close();
                                    }
                                }
                                catch (Exception e)
                                {
                                    MultPlayerLog.log("MultPlayer http failed:" + url + "\n");
                                    Debug.LogError(e.ToString());
                                    callback.Invoke(new HttpRsp(false, null));
                                }
                            }, request);
                        }
                        catch (Exception e)
                        {
                            // Failures to open or write the request stream land here and never
                            // reach the response stage.
                            MultPlayerLog.log("MultPlayer http failed:" + url + "\n");
                            Debug.LogError(e.ToString());
                            callback.Invoke(new HttpRsp(false, null));
                        }
                    }, request);
                }
                else
                {
                    // If WebRequest.Create returns something other than an HttpWebRequest, as it
                    // does for a non-HTTP scheme, the call fails without sending.
                    MultPlayerLog.log("MultPlayer http failed:" + url + "\n");
                    callback.Invoke(new HttpRsp(false, null));
                }
            }
            catch (Exception e)
            {
                // Catches exceptions thrown before any async work begins, such as a malformed URL
                // passed to WebRequest.Create.
                MultPlayerLog.log("MultPlayer http failed:" + url + "\n");
                Debug.LogError(e.ToString());
                callback.Invoke(new HttpRsp(false, null));
            }
        }
        #endregion
    }
}
