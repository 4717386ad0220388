using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Login
{
    /// <summary>
    /// Start-up router: after the update check, either show phone login or skip to start-up with
    /// the saved user.
    /// </summary>
    public class LoginPanel : MonoBehaviour
    {
        public GameObject objVerCode;

        public GameObject objStartUp;

        public GameObject objLaunch;

        private static LoginPanel m_instance;
        public static LoginPanel Instance()
        {
            return m_instance;
        }

        private void Awake()
        {
            m_instance = this;
            objLaunch.SetActive(true);
        }

        public void UpdateCallBack(bool isContinue)
        {
            if (isContinue)
            {
                // Auto-login needs a saved user, auto on, a login under 15 days old and a stored
                // stSecurity; if any fails, manual login is shown.
                if (UserData.data.user == null || !UserData.data.auto || !CheckTokenValidPeriod(UserData.data.user.loginTime) || string.IsNullOrEmpty(UserData.data.user.stSecurity))
                {
                    // The environment is chosen only on the manual path; the auto-login path
                    // leaves LoginAPI.released unchanged.
                    LoginAPI.released = CheckLoginReleaseEnv();
                    objLaunch.SetActive(false);
                    objVerCode.SetActive(true);
                }
                else
                {
                    StartCoroutine(SkipStart());
                }
            }
        }

        // 15天有效
        private bool CheckTokenValidPeriod(string dateStr)
        {
            if (DateTime.TryParse(dateStr, out DateTime loginDate))
            {
                // Days since the saved login; e.g. a login 14.9 days ago passes and one 15.0 days
                // ago fails. A time that cannot be parsed also fails.
                TimeSpan timeSpan = DateTime.Now - loginDate;
                double days = timeSpan.TotalDays;
                if (days < 15)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CheckLoginReleaseEnv()
        {
            // Staging is used only if Staging.txt exists in the data folder; otherwise the release
            // hosts are used.
            return !System.IO.File.Exists(FilePath.DataPath + "/Staging.txt");
        }


        IEnumerator SkipStart()
        {
            // The auto-login is logged as a success before the avatar download, even if the
            // download later fails.
            BI.BILog.Instance().LogEvent_Login_Success(UserData.data.user, true);
            UnityWebRequest wr = new UnityWebRequest(UserData.data.user.avatar);
            DownloadHandlerTexture texD1 = new DownloadHandlerTexture(true);
            wr.downloadHandler = texD1;

            yield return wr.SendWebRequest();
            int rawWidth = 200;
            int rawHeight = 200;
            if (!wr.isNetworkError)
            {
                var texture = new Texture2D(rawWidth, rawHeight);
                // 获取下载的Texture2D对象
                texture = texD1.texture;
                // 将下载的Texture2D对象生成Sprite
                Sprite avatarSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                objLaunch.SetActive(false);
                objStartUp.SetActive(true);
                objStartUp.GetComponent<LoginStartUp>().StartUp(avatarSprite);
            }
            else
            {
                // A failed avatar download sends the user back to phone login instead of starting
                // up.
                Debug.LogError("LoadAvatar error:" + wr.error);
                objLaunch.SetActive(false);
                objVerCode.SetActive(true);
                objVerCode.GetComponent<LoginVerCode>().ShowMsgInfo("网络错误，请重新登录");
            }
        }
    }
}
