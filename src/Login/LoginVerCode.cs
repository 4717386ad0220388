using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Login
{

    /// <summary>
    /// Phone and SMS code login, plus the shared message box that the QR screen uses as well.
    /// </summary>
    public class LoginVerCode : MonoBehaviour
    {
        public Toggle m_InputToggle;
        public Toggle m_CodeToggle;

        public GameObject m_InputRoot;
        public GameObject m_CodeRoot;

        public InputField inputAccount;
        public InputField inputVer1;
        public Button btnGetVerCode;
        public InputField inputVer2;
        public Image ImgVer;
        public Button btnChange;
        public Text textError;
        public Toggle tgAutoLogin;
        public Toggle tgUserAgreement;
        public Button btnLogin;
        public Button btnProtocol;
        public Button btnProtocol2;
        public Button btnHelp;

        public GameObject objQRCode;
        public GameObject objPriveniaQRCode;
        public GameObject objStartUp;

        public Text loginBtnText;
        private WaitForSeconds forSeconds = new WaitForSeconds(1);

        // Start is called before the first frame update
        void Start()
        {
            // Starts disabled; only CheckoutValidate enables it, once both fields have the right
            // length.
            btnLogin.interactable = false;

            tgAutoLogin.isOn = UserData.data.auto;
            tgUserAgreement.isOn = UserData.data.agree;
            if (UserData.data.user != null)
            {
                inputAccount.text = UserData.data.user.account;
            }

            inputAccount.onValueChanged.AddListener((string s) =>
            {
                CheckoutValidate();
            });
            inputVer1.onValueChanged.AddListener((string s) =>
            {
                CheckoutValidate();
            });
            tgAutoLogin.onValueChanged.AddListener((bool isOn) =>
            {
                // Both toggles write straight to disk on every change, not only on a successful
                // login.
                UserData.data.auto = isOn;
                UserData.Instance2Json();
            });
            tgUserAgreement.onValueChanged.AddListener((bool isOn) =>
            {
                UserData.data.agree = isOn;
                UserData.Instance2Json();
            });
            btnGetVerCode.onClick.AddListener(OnClickGetVerCode);
            btnLogin.onClick.AddListener(OnClickLogin);
            btnProtocol.onClick.AddListener(OnClickProtocol);
            btnProtocol2.onClick.AddListener(OnClickProtocol2);
            btnHelp.onClick.AddListener(OnClickHelp);

            m_InputToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnChangeToggle(true);
                }
            });
            m_CodeToggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    OnChangeToggle(false);
                }
            });
        }

        void CheckoutValidate()
        {
            int accountLength = inputAccount.text.Length;

            // Length checks only: 11 characters for the phone and 6 for the code; content is not
            // checked.
            if (inputVer1.text.Length == 6 &&
                accountLength == 11)
            {
                btnLogin.interactable = true;
                var colors = btnLogin.colors;
                // Each channel is over 255, so (255, 61, 100, 255) gives a fully opaque pink.
                colors.normalColor = new Color(255f / 255, 61f / 255, 100f / 255, 255f / 255);
                btnLogin.colors = colors;
                Color c = loginBtnText.color;
                c.a = 1;
                loginBtnText.color = c;
            }
            else
            {
                btnLogin.interactable = false;

                var colors = btnLogin.colors;
                colors.normalColor = new Color(1, 1, 1, 0.4f);
                btnLogin.colors = colors;
                Color c = loginBtnText.color;
                c.a = 0.5f;
                loginBtnText.color = c;
            }
        }

        void OnChangeToggle(bool isInputToggle)
        {
            m_InputRoot.SetActive(isInputToggle);
            m_CodeRoot.SetActive(!isInputToggle);
        }

        /// <summary>
        /// The request blocks the UI thread until LoginAPI returns.
        /// </summary>
        void OnClickGetVerCode()
        {
            ShowMsgInfo("");
            if (CheckCorrectAccount())
            {
                string result = LoginAPI.GetVerCode(inputAccount.text);
                if (string.IsNullOrEmpty(result))
                {
                    ShowMsgInfo("出错了,请检查网络环境");
                }
                else
                {
                    JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                    string auth_result = jObject["result"].ToString();

                    Debug.Log(result);

                    if (auth_result != "0")
                    {
                        ShowMsgInfo(jObject["error_msg"].ToString());
                    }
                }

                // The 60 s countdown starts even when the request failed or the server refused it.
                StartCoroutine(CountDown());
            }
            else
            {
                ShowMsgInfo("请输入正确的手机号");
            }
        }

        bool CheckCorrectAccount()
        {
            if (!string.IsNullOrEmpty(inputAccount.text) &&
                inputAccount.text.Length == 11)
                return true;
            else
                return false;
        }

        IEnumerator CountDown()
        {
            btnGetVerCode.interactable = false;
            // Counts down from 60 to 1, showing "60s" ... "1s", one second per step.
            for (int i = 60; i > 0; i--)
            {
                btnGetVerCode.GetComponentInChildren<Text>().text = string.Format("{0}s", i);
                yield return forSeconds;
            }
            btnGetVerCode.GetComponentInChildren<Text>().text = "重新获取";
            btnGetVerCode.interactable = true;

        }

        void OnClickLogin()
        {
            ShowMsgInfo("");
            // The agreement is checked before anything is sent, unlike the QR flow.
            if (!tgUserAgreement.isOn)
            {
                ShowMsgInfo("登录需要同意用户协议和隐私政策");
                return;
            }

            if (!CheckCorrectAccount())
            {
                ShowMsgInfo("请正确输入手机号");
                return;
            }

            if (string.IsNullOrEmpty(inputVer1.text) ||
                inputVer1.text.Length != 6)
            {
                ShowMsgInfo("短信验证码错误");
                return;
            }

            string result = LoginAPI.LoginWithVerCode(inputAccount.text, inputVer1.text);
            if (string.IsNullOrEmpty(result))
            {
                ShowMsgInfo("出错了,请检查网络环境");
            }
            else
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                string auth_result = jObject["result"].ToString();

                Debug.Log(result);

                if (auth_result != "0")
                {
                    ShowMsgInfo(jObject["error_msg"].ToString());
                    BI.BILog.Instance().LogEvent_Login_Failed(true, true);
                }
                else
                {
                    if (UserData.data.user == null)
                    {
                        UserData.data.user = new User();
                    }

                    UserData.data.user.account = jObject["mobile"].ToString();
                    UserData.data.user.id = jObject["userid"].ToString();
                    UserData.data.user.name = jObject["username"].ToString();
                    // The key case differs from the QR reply ("acPassToken" here, "acPasstoken"
                    // there).
                    UserData.data.user.token = jObject["acPassToken"].ToString();
                    UserData.data.user.avatar = jObject["avatar"].ToString().Contains("gif") ? "https://images.example/style/image/defaultAvatar.jpg" : jObject["avatar"].ToString();
                    UserData.data.auto = tgAutoLogin.isOn;
                    UserData.data.agree = tgUserAgreement.isOn;

                    UserData.data.user.loginTime = System.DateTime.Now.ToString();
                    UserData.data.user.loginType = "Fentaro";
                    UserData.data.user.version = 1;

                    BI.BILog.Instance().LogEvent_Login_Success(UserData.data.user, true);

                    InitStToken();
                }
            }
        }

        void OnClickProtocol()
        {
            LoginAPI.OpenProtocol();
        }

        void OnClickProtocol2()
        {
            LoginAPI.OpenProtocol2();
        }
        void OnClickHelp()
        {
            LoginAPI.OpenHelp();
        }

        /// <summary>
        /// Gets the st token for the logged-in user; an empty reply only logs, and leaves the user
        /// on this screen with no message.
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
                Debug.Log("Token获取错误");
            }
            else
            {
                JObject jObject = JsonConvert.DeserializeObject<JObject>(result);

                string auth_st = jObject["result"].ToString();
                if (auth_st != "0")
                {
                    Debug.Log("Token获取错误：" + jObject["error_msg"].ToString());
                    ShowMsgInfo("出错了,请检查网络环境");
                }
                else
                {
                    UserData.data.user.stToken = jObject["fentaro.midground.api_st"].ToString();
                    UserData.data.user.stSecurity = jObject["ssecurity"].ToString();

                    UserData.Instance2Json();
                    StartCoroutine(SkipStart());
                }
            }
        }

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
                    ShowMsgInfo("出错了,请检查网络环境");
                }
            }
        }

        /// <summary>
        /// An empty string only clears the text; it does not hide the box. A non-empty message
        /// restarts the 3 s timer to hide it.
        /// </summary>
        public void ShowMsgInfo(string strMsg)
        {
            textError.text = strMsg;

            if (!string.IsNullOrEmpty(strMsg))
            {
                textError.transform.parent.gameObject.SetActive(true);
                CancelInvoke("HideMsgInfo");
                Invoke("HideMsgInfo", 3.0f);
            }
        }

        public void HideMsgInfo()
        {
            textError.transform.parent.gameObject.SetActive(false);
        }
    }
}
