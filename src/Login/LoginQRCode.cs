using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Login
{
    /// <summary>
    /// Drives the QR sign-in path: fetch a QR image, wait for the scan, wait for the accept, then
    /// fetch the st token and hand off to the startup panel. Errors go through the shared message
    /// box on loginVerCode.
    /// </summary>
    public class LoginQRCode : MonoBehaviour
    {
        public LoginVerCode loginVerCode;
        public Image imgQR;
        public GameObject ObjQRMask;
        public Button btnQRError;
        public Toggle tgAutoLogin;
        public Toggle tgUserAgreement;
        public Button btnBackVer;
        public GameObject objVerCode;
        public GameObject objStartUp;

        // Start is called before the first frame update
        void Start()
        {
            // Cancels any request still pending on LoginAPI before the first QR fetch, so an
            // earlier scan or accept wait cannot finish into this screen.
            LoginAPI.CanelRequest();
            RefreshQRAsync();
            btnQRError.onClick.AddListener(() =>
            {
                // The error button doubles as the refresh button; ShowErrorMsg shows it and
                // RefreshQRAsync hides it again.
                RefreshQRAsync();
            });
            btnBackVer.onClick.AddListener(() =>
            {
                // Only toggles visibility; the pending scan wait started by this screen keeps
                // running while the SMS screen is shown.
                gameObject.SetActive(false);
                objVerCode.SetActive(true);
            });
        }

        /// <summary>
        /// Blocking twin of RefreshQRAsync; it does not clear the error box or the scanned mask
        /// first.
        /// </summary>
        private void RefreshQR()
        {
            string result = LoginAPI.GetQRCode();
            if (string.IsNullOrEmpty(result))
            {
                ShowErrorMsg("出错了,请检查网络环境");
            }
            else
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                // Every reply is assumed to carry a "result" field, where "0" means success; a
                // missing field throws here.
                string auth_result = jObject["result"].ToString();

                Debug.Log(result);

                if (auth_result != "0")
                {
                    ShowErrorMsg(jObject["error_msg"].ToString());
                }
                else
                {
                    Sprite sp = LoadUtils.LoadSpriteFromBase64(jObject["imageData"].ToString());

                    imgQR.GetComponent<Image>().sprite = sp;

                    ScanQRAsync(jObject["qrLoginToken"].ToString(), jObject["qrLoginSignature"].ToString());
                }
            }
        }
        /// <summary>
        /// async void, so an exception from parsing or a missing field is not caught by any caller.
        /// </summary>
        private async void RefreshQRAsync()
        {
            HideErrorMsg();
            // Clears the "scanned" mask left over from an earlier QR before the new code is shown.
            ObjQRMask.SetActive(false);

            string result = await LoginAPI.GetQRCodeAsync();

            if (string.IsNullOrEmpty(result))
            {
                ShowErrorMsg("出错了,请检查网络环境");
            }
            else
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                string auth_result = jObject["result"].ToString();

                Debug.Log(result);

                if (auth_result != "0")
                {
                    ShowErrorMsg(jObject["error_msg"].ToString());
                }
                else
                {
                    Sprite sp = LoadUtils.LoadSpriteFromBase64(jObject["imageData"].ToString());

                    imgQR.GetComponent<Image>().sprite = sp;

                    // The scan wait is started without being awaited; each refresh starts a new
                    // wait alongside any earlier one.
                    ScanQRAsync(jObject["qrLoginToken"].ToString(), jObject["qrLoginSignature"].ToString());
                }
            }
        }

        /// <summary>
        /// Waits for the phone to scan the code. Success returns a new signature, which must be
        /// used for the accept step in place of the one given here.
        /// </summary>
        private async void ScanQRAsync(string qrLoginToken, string qrLoginSignature)
        {
            string result = await LoginAPI.ScanQRCode(qrLoginToken, qrLoginSignature);

            Debug.Log("Scan result:" + result);
            if (!string.IsNullOrEmpty(result))
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);


                string auth_result = jObject["result"].ToString();

                if (auth_result != "0")
                {
                    ShowErrorMsg(jObject["error_msg"].ToString());
                }
                else
                {
                    // The mask marks the code as scanned while the phone is asked to confirm.
                    ObjQRMask.SetActive(true);
                    ScanAcceptQR(qrLoginToken, jObject["qrLoginSignature"].ToString());
                }
            }
            else
            {
                ShowErrorMsg("出错了,请检查网络环境");
            }
        }

        /// <summary>
        /// Second stage: waits for the phone to confirm, then fills UserData from the reply.
        /// </summary>
        private async void ScanAcceptQR(string qrLoginToken, string qrLoginSignature)
        {
            string result = await LoginAPI.AcceptQRCode(qrLoginToken, qrLoginSignature);

            Debug.Log("Accept result:" + result);
            ObjQRMask.SetActive(false);

            // The agreement is checked only after the phone has confirmed, so an unticked box
            // throws away an accepted login and a new QR is needed.
            if (!tgUserAgreement.isOn)
            {
                ShowErrorMsg("登录需要同意用户协议和隐私政策");
                return;
            }

            if (string.IsNullOrEmpty(result))
            {
                ShowErrorMsg("出错了,请重试");
            }
            else
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                string auth_result = jObject["result"].ToString();

                if (auth_result != "0")
                {
                    ShowErrorMsg(jObject["error_msg"].ToString());
                    BI.BILog.Instance().LogEvent_Login_Failed(true, false);
                }
                else
                {
                    if (UserData.data.user == null)
                    {
                        UserData.data.user = new User();
                    }

                    // QR login gives no phone number, so account is cleared; the SMS screen fills
                    // its field from it on the next launch.
                    UserData.data.user.account = "";
                    UserData.data.user.id = jObject["userId"].ToString();
                    UserData.data.user.name = jObject["ac_username"].ToString();
                    UserData.data.user.token = jObject["acPasstoken"].ToString();
                    // Any avatar URL containing "gif" is swapped for the default image, as the
                    // texture download below is used only for static images.
                    UserData.data.user.avatar = jObject["ac_userimg"].ToString().Contains("gif") ? "https://images.example/style/image/defaultAvatar.jpg" : jObject["ac_userimg"].ToString();
                    UserData.data.auto = tgAutoLogin.isOn;
                    UserData.data.agree = tgUserAgreement.isOn;

                    UserData.data.user.loginTime = System.DateTime.Now.ToString();
                    // QR and SMS login both store the same loginType and version 1; the BI call's
                    // second argument is what tells them apart (false here).
                    UserData.data.user.loginType = "Fentaro";
                    UserData.data.user.version = 1;

                    BI.BILog.Instance().LogEvent_Login_Success(UserData.data.user, false);

                    // The session token is fetched only after the user fields are set, as
                    // InitStToken returns early without an id.
                    InitStToken();
                }
            }
        }

        void ShowErrorMsg(string msg)
        {
            loginVerCode.ShowMsgInfo(ErrorMsgParse(msg));
            btnQRError.gameObject.SetActive(true);
        }

        void HideErrorMsg()
        {
            loginVerCode.HideMsgInfo();
            btnQRError.gameObject.SetActive(false);
        }

        /// <summary>
        /// Maps known server messages to the text shown; anything unknown is shown as it came.
        /// </summary>
        string ErrorMsgParse(string msg)
        {
            switch (msg)
            {
                case "二维码失效":
                case "token expired":
                    return "二维码已失效\n请点击刷新";
                case "账号名或密码为空":
                    return "请输入合规的账号和密码";
                case "密码错误":
                case "账号不存在":
                    return "帐号不存在或密码错误";
                case "网络错误":
                    return "网络错误，请稍后重试";
                case "token canceled":
                    return "取消登录\n点击刷新";
                default:
                    return msg;
            }
        }

        /// <summary>
        /// Same flow as LoginVerCode.InitStToken, but an empty reply shows an error here instead of
        /// only logging it.
        /// </summary>
        public async void InitStToken()
        {
            if (UserData.data.user == null || string.IsNullOrEmpty(UserData.data.user.id))
            {
                return;
            }

            string result = await LoginAPI.GetStToken();

            Debug.Log("Token result:" + result);
            if (string.IsNullOrEmpty(result))
            {
                ShowErrorMsg("出错了,请重试");
            }
            else
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                string auth_st = jObject["result"].ToString();
                if (auth_st != "0")
                {
                    Debug.Log("Token获取错误：" + jObject["error_msg"].ToString());
                    ShowErrorMsg("网络错误");
                }
                else
                {
                    UserData.data.user.stToken = jObject["fentaro.midground.api_st"].ToString();
                    UserData.data.user.stSecurity = jObject["ssecurity"].ToString();

                    // Saves the st token and security value together with the user fields before
                    // leaving the screen.
                    UserData.Instance2Json();
                    StartCoroutine(SkipStart());
                }
            }
        }

        /// <summary>
        /// Downloads the avatar and only then opens the startup panel, so a failed avatar download
        /// keeps the user on this screen.
        /// </summary>
        IEnumerator SkipStart()
        {
            using (UnityWebRequest wr = new UnityWebRequest(UserData.data.user.avatar))
            {
                DownloadHandlerTexture texD1 = new DownloadHandlerTexture(true);
                wr.downloadHandler = texD1;
                yield return wr.SendWebRequest();

                int width = 200;
                int height = 200;

                if (!wr.isNetworkError)
                {

                    // This 200x200 texture is replaced on the next line by the downloaded one; the
                    // sprite takes the downloaded size.
                    Texture2D t = new Texture2D(width, height);

                    t = texD1.texture;

                    Sprite sp = Sprite.Create(t, new Rect(0, 0, (float)t.width, (float)t.height), new Vector2(0.5f, 0.5f));

                    objStartUp.SetActive(true);
                    objStartUp.GetComponent<LoginStartUp>().StartUp(sp);

                    gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("LoadAvatar error:" + wr.error);
                    ShowErrorMsg("网络错误");
                }
            }
        }
    }

}
