using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Login
{
    /// <summary>
    /// Partner QR login: fetch code, wait for scan, wait for accept, exchange the code for a
    /// session, fetch the stToken, then load the avatar and start up.
    /// </summary>
    public class LoginPriveniaQRCode : MonoBehaviour
    {
        public LoginVerCode loginVerCode;

        //扫描二维码图片
        public Image imgQR;

        public GameObject ObjQRMask;

        // 请求失败点击刷新
        public Button btnQRError;

        public Toggle tgAutoLogin;

        public Toggle tgUserAgreement;

        public Button btnBackVer;

        // 点击切换页面
        public GameObject objVerCode;

        public GameObject objStartUp;

        private void Start()
        {
            // Cancels any scan wait still pending before a new QR code is requested.
            LoginPriveniaAPI.CanelRequest();
            RefreshQRAsync();
            btnQRError.onClick.AddListener(RefreshQRAsync);
            btnBackVer.onClick.AddListener(delegate
            {
                gameObject.SetActive(false);
                objVerCode.SetActive(true);
            });
        }

        private async void RefreshQRAsync()
        {
            HideErrorMsg();
            ObjQRMask.SetActive(false);
            var qrInfo = await LoginPriveniaAPI.GetQRCodeAsync();
            // An empty reply means the request failed; the refresh button is shown so the user can
            // retry.
            if (string.IsNullOrEmpty(qrInfo))
            {
                ShowErrorMsg("出错了,请检查网络环境");
            }
            else
            {
                var result = JsonConvert.DeserializeObject<JObject>(qrInfo);
                string resultCode = result["result"].ToString();
                Debug.Log(qrInfo);

                // QR endpoints report success as result "1", while the LoginAPI login and token
                // replies use "0".
                if (resultCode != "1")
                {
                    ShowErrorMsg(result["error_msg"].ToString());
                }
                else
                {
                    var sprite = LoadUtils.LoadSpriteFromBase64(result["imageData"].ToString());
                    imgQR.GetComponent<Image>().sprite = sprite;
                    string qrLoginToken = result["qrLoginToken"].ToString();
                    string qrLoginSignature = result["qrLoginSignature"].ToString();
                    ScanQRAsync(qrLoginToken, qrLoginSignature);
                }
            }
        }

        private async void ScanQRAsync(string qrLoginToken, string qrLoginSignature)
        {
            var responseStr = await LoginPriveniaAPI.ScanQRCode(qrLoginToken, qrLoginSignature);
            Debug.Log("Scan result:" + responseStr);
            // An empty scan reply, such as after cancellation, ends the flow quietly with no error
            // shown.
            if (!string.IsNullOrEmpty(responseStr))
            {
                var result = JsonConvert.DeserializeObject<JObject>(responseStr);
                if (result["result"].ToString() != "1")
                {
                    ShowErrorMsg(result["error_msg"].ToString());
                }
                else
                {
                    ObjQRMask.SetActive(true);
                    // Acceptance uses the signature from the scan reply, not the one from the QR
                    // start reply.
                    ScanAcceptQR(qrLoginToken, result["qrLoginSignature"].ToString());
                }
            }
        }

        private async void ScanAcceptQR(string qrLoginToken, string qrLoginSignature)
        {
            var responseStr = await LoginPriveniaAPI.AcceptQRCode(qrLoginToken, qrLoginSignature);
            Debug.Log("Accept result received:" + !string.IsNullOrEmpty(responseStr));
            ObjQRMask.SetActive(false);

            // Agreement is checked only after the accept reply arrives, so an unchecked box
            // discards an accepted login and needs a new QR code.
            if (!tgUserAgreement.isOn)
            {
                ShowErrorMsg("登录需要同意用户协议和隐私政策");
            }
            else
            {
                if (string.IsNullOrEmpty(responseStr))
                {
                    ShowErrorMsg("出错了,请重试");
                }
                else
                {
                    var result = JsonConvert.DeserializeObject<JObject>(responseStr);
                    if (result["result"].ToString() != "1")
                    {
                        ShowErrorMsg(result["error_msg"].ToString());
                        BI.BILog.Instance().LogEvent_Login_Failed(true);
                    }
                    else
                    {
                        // serviceOwnToken is itself a JSON string, parsed again to read the
                        // authorization code.
                        var tokenJson = JsonConvert.DeserializeObject<JObject>(result["serviceOwnToken"].ToString());
                        string priveniaLoginToken = tokenJson["code"].ToString();
                        PriveniaQRLogin(priveniaLoginToken);
                    }
                }
            }
        }

        private async void PriveniaQRLogin(string code)
        {
            var responseStr = await LoginAPI.LoginWithPriveniaCode(code);
            Debug.Log("Privenia result received:" + !string.IsNullOrEmpty(responseStr));
            if (string.IsNullOrEmpty(responseStr))
            {
                ShowErrorMsg("出错了,请重试");
            }
            else
            {
                var result = JsonConvert.DeserializeObject<JObject>(responseStr);
                if (result["result"].ToString() != "0")
                {
                    ShowErrorMsg(result["error_msg"].ToString());
                    BI.BILog.Instance().LogEvent_Login_Failed(false);
                }
                else
                {
                    if (UserData.data.user == null)
                    {
                        UserData.data.user = new User();
                    }
                    // account is cleared because a QR login has no phone number.
                    UserData.data.user.account = "";
                    UserData.data.user.id = result["userid"].ToString();
                    UserData.data.user.name = result["username"].ToString();
                    UserData.data.user.token = result["acPassToken"].ToString();
                    // Any avatar URL containing "gif" is swapped for the default image, so it is
                    // never passed to the texture download.
                    UserData.data.user.avatar = result["avatar"].ToString().Contains("gif") ? "https://imgs.cdn.example/style/image/defaultAvatar.jpg" : result["avatar"].ToString();
                    UserData.data.auto = tgAutoLogin.isOn;
                    UserData.data.agree = tgUserAgreement.isOn;
                    // Stored in the local culture format; LoginPanel parses it back with
                    // DateTime.TryParse for the 15-day check.
                    UserData.data.user.loginTime = DateTime.Now.ToString();
                    UserData.data.user.loginType = "Privenia";
                    UserData.data.user.version = 1;

                    BI.BILog.Instance().LogEvent_Login_Success(UserData.data.user);

                    InitStToken();
                }
            }
        }

        // 失败提示
        private void ShowErrorMsg(string msg)
        {
            loginVerCode.ShowMsgInfo(ErrorMsgParse(msg));
            btnQRError.gameObject.SetActive(true);
        }

        // 关闭失败提示
        private void HideErrorMsg()
        {
            loginVerCode.HideMsgInfo();
            btnQRError.gameObject.SetActive(false);
        }

        /// <summary>
        /// Maps known server messages and codes to display text; anything unknown is shown
        /// unchanged.
        /// </summary>
        private string ErrorMsgParse(string msg)
        {
            switch (msg)
            {
                case "二维码失效":
                case "token expired":
                    {
                        return "二维码已失效\n请点击刷新";
                    }
                case "100400000":
                    {
                        return "二维码错误\n请点击刷新"; 
                    }
                case "100400001":
                    {
                        return "Token错误\n请点击刷新"; 
                    }
                case "100400002":
                    {
                        return "二维码已失效\n请点击刷新"; 
                    }
                case "100400003":
                    {
                        return "二维码错误\n请点击刷新"; 
                    }
                case "100400004":
                    {
                        return "取消登录\n点击刷新"; 
                    }
                case "账号名或密码为空":
                    {
                        return "请输入合规的账号和密码";
                    }
                case "密码错误":
                case "账号不存在":
                    {
                        return "帐号不存在或密码错误"; 
                    }
                case "网络错误":
                    {
                        return "网络错误，请稍后重试";
                    }
                case "token canceled":
                    {
                        return "取消登录\n点击刷新";
                    }
                default:
                    {
                        return msg; 
                    }
            }
        }



        public async void InitStToken()
        {
            // Needs a logged-in user id, because GetStToken puts the id into the cookie.
            if (UserData.data.user == null || string.IsNullOrEmpty(UserData.data.user.id))
            {
                return;
            }

            var responseStr = await LoginAPI.GetStToken();
            Debug.Log("Token result received:" + !string.IsNullOrEmpty(responseStr));
            if (string.IsNullOrEmpty(responseStr))
            {
                ShowErrorMsg("出错了,请重试");
            }
            else
            {
                var result = JsonConvert.DeserializeObject<JObject>(responseStr);
                if (result["result"].ToString() != "0")
                {
                    Debug.Log("Token获取错误：" + result["error_msg"].ToString());
                    ShowErrorMsg("网络错误");
                }
                else
                {
                    UserData.data.user.stToken = result["fentaro.midground.api_st"].ToString();
                    UserData.data.user.stSecurity = result["ssecurity"].ToString();  
                    // User data is saved only after the stToken and ssecurity are set, so a stored
                    // user with stSecurity can skip login later.
                    UserData.Instance2Json();

                    StartCoroutine(SkipStart());
                }
            }
        }

        IEnumerator SkipStart()
        {
            UnityWebRequest wr = new UnityWebRequest(UserData.data.user.avatar);
            Debug.Log("用户头像链接" + UserData.data.user.avatar);
            DownloadHandlerTexture texD1 = new DownloadHandlerTexture(true);
            wr.downloadHandler = texD1;

            yield return wr.SendWebRequest();
            int rawWidth = 200;
            int rawHeight = 200;
            // Only network errors are checked, so an HTTP error status still goes on to build a
            // sprite.
            if (!wr.isNetworkError)
            {
                // This texture is replaced by the downloaded one at once; 200x200 only applies to
                // the object made here.
                var texture = new Texture2D(rawWidth, rawHeight);
                // 获取下载的Texture2D对象
                texture = texD1.texture;
                // 将下载的Texture2D对象生成Sprite
                Sprite avatarSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

                objStartUp.SetActive(true);
                objStartUp.GetComponent<LoginStartUp>().StartUp(avatarSprite);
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
