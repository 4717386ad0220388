using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HttpLive
{
    /// <summary>
    /// The first live platform's web calls for the gift panel: the user's live room and the gifts of that room.
    /// Answers are {"result": 1, "data": ...}; any other answer is a failure with error_msg.
    /// </summary>
    public static class HttpFentaroLive
    {
        private const string Url = "https://api.example";

        /// <summary>
        /// The user's live room id, and the room's gift list as the text of {"giftList": [...]}. False (with both
        /// empty) when either call fails.
        /// </summary>
        public static bool GetUserLiveGiftStr(string userId, string stToken, out string liveId, out string giftStr)
        {
            liveId = "";
            giftStr = "";
            JToken room = Post("/rest/zt/live/web/startPlay", userId, stToken, null);
            if (room == null)
            {
                return false;
            }
            JToken gifts = Post("/rest/zt/live/web/gift/list", userId, stToken, (string)room["liveId"]);
            if (gifts == null)
            {
                return false;
            }
            liveId = (string)room["liveId"];
            giftStr = gifts.ToString(Newtonsoft.Json.Formatting.None);
            return true;
        }

        /// <summary>
        /// The answer's data, or null on a failure (logged).
        /// </summary>
        private static JToken Post(string path, string userId, string stToken, string liveId)
        {
            var form = new Dictionary<string, string>
            {
                { "kpn", "FENTARO_APP" },
                { "subBiz", "mainApp" },
                { "kpf", "WINDOWS_PC" },
                { "userId", userId },
                { "did", SystemInfo.deviceUniqueIdentifier },
                { "fentaro.midground.api_st", stToken },
                { "visitorId", userId },
            };
            if (liveId != null)
            {
                form.Add("liveId", liveId);
            }
            var response = HttpHelper.CreatePostHttpResponse(Url + path, form, "https://www.site.example/", null);
            string body = response == null ? null : HttpHelper.GetResponseString(response);
            JObject answer = null;
            try
            {
                answer = string.IsNullOrEmpty(body) ? null : JObject.Parse(body);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Debug.LogError(e.Message);
            }
            if ((string)answer?["result"] != "1" || answer["data"] == null)
            {
                Debug.Log("获取错误：" + path + " " + (string)answer?["error_msg"]);
                return null;
            }
            return answer["data"];
        }
    }
}
