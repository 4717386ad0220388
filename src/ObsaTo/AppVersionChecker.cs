/*
 * Coroutine that forwards the caller's callback to AppManager.AppVersion.CheckAppVersion, then
 * yields a single frame.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace ObsaTo
{
    public class AppVersionChecker
    {
        public enum AppVersionCheckResult
        {
            GetRemoteVersionFiled,
            UserCancled
        }

        public static System.Collections.IEnumerator CheckAppVersion(System.Action<bool> checkCallBack)
        {

            // The check starts on the first MoveNext, before the yield.
            AppManager.AppVersion.CheckAppVersion(checkCallBack);
            yield return null;
        }
    }
}
