using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace ForceUpdate {
    /// <summary>
    /// Asks the update service whether this version may or must be upgraded: a form POST of the product, version,
    /// language and channel to /rest/app/upgrade/check on the online host, or on the test host when Staging.txt is in
    /// the data folder. The answer goes to the callback on the main thread.
    /// </summary>
    public class ForceUpdateManager {
        public async void SendMessage(Action<ForceUpdateInfo> callBack) {
            string url = (HttpHelper.IsPsdEnvStaging ? ForceUpdateConfig.request_test_url : ForceUpdateConfig.request_online_url) + "/rest/app/upgrade/check";
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("productName", ForceUpdateConfig.app_product_name);
            data.Add("version", Application.version);
            data.Add("language", ForceUpdateConfig.app_language);
            data.Add("channel", ForceUpdateConfig.app_channel);

            string result = await HttpHelper.GetAsyncResponse(url, data, null, null);
            ForceUpdateInfo info = null;
            try {
                info = string.IsNullOrEmpty(result) ? null : JsonConvert.DeserializeObject<ForceUpdateInfo>(result);
            }
            catch (JsonException e) {
                Debug.LogError("update check answer unreadable: " + e.Message);
            }

            // An unreachable or refusing service gives an answer with result 0 and nothing to update.
            if (info == null || info.result != 1) {
                Debug.LogError("update check failed: " + result);
                info = new ForceUpdateInfo();
            }
            UpdateInfo update = info.UpdateInfo();
            Debug.Log(string.Format("update check: version {0}, canUpgrade {1}, forceUpdate {2}, latest {3} {4}", Application.version,
                info.IsCanUpdate(), info.IsForceUpdate(), update?.version, update?.downloadUrl));
            callBack(info);
        }
    }
}
