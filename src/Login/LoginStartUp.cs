using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Login
{
    /// <summary>
    /// Final panel: shows name and avatar, starts the viewer and menu programs, then ends this
    /// process.
    /// </summary>
    public class LoginStartUp : MonoBehaviour
    {
        public Image imgAvatar;
        public Text textUserName;
        public Text textLoading;
        public Image loadingImg;

        IEnumerator LoadAvatar(string url)
        {
            using (UnityWebRequest wr = new UnityWebRequest(url))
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

                    imgAvatar.GetComponent<Image>().sprite = sp;
                }
                else
                {
                    UnityEngine.Debug.LogError("LoadAvatar error:" + wr.error);
                }
            }
        }

        /// <summary>
        /// Called after the login screen has saved UserData, so user is not null here.
        /// </summary>
        public void StartUp(Sprite sprite)
        {
            textUserName.text = UserData.data.user.name;
            imgAvatar.GetComponent<Image>().sprite = sprite;

            StartCoroutine(ProcessStart());
            StartCoroutine(LoadingStart());
        }

        /// <summary>
        /// Grows the bar by 1 unit per frame from 1 to 99; at 60 frames per second that takes about
        /// 1.6 s, longer than the 1 s before the process ends.
        /// </summary>
        IEnumerator LoadingStart()
        {
            int target = 100;
            for (int i = 1; i < target; i++)
            {
                (loadingImg.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, i);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Waits 0.5 s so the panel draws, launches the programs, then waits another 0.5 s before
        /// ending the process.
        /// </summary>
        IEnumerator ProcessStart()
        {
            yield return new WaitForSeconds(0.5f);
            StartProcess();
            yield return new WaitForSeconds(0.5f);
            UnityEngine.Debug.Log("1");
            StopCoroutine("LoadAvatar");
            UnityEngine.Debug.Log("2");
            // Kill ends the app at once; no Unity quit callbacks run, so the login data must
            // already be saved before this point.
            Process.GetCurrentProcess().Kill();
            UnityEngine.Debug.Log("3");
        }

        void StartProcess()
        {
            // Two levels above the Data folder; the menu and viewer are each expected in a sibling
            // folder named like their exe.
            DirectoryInfo info = new DirectoryInfo(string.Format("{0}..\\..\\", Application.dataPath));
            string rootPath = info.FullName.Replace("\\", "/");

            string menuPath = string.Format("{0}{1}/{1}.exe", rootPath, "FentaRoVirtualMenu");
            string viewPath = string.Format("{0}{1}/{1}.exe", rootPath, "FentaRoVirtualView");
            UnityEngine.Debug.Log(menuPath + "\n" + viewPath);

            try
            {
                // The viewer is started before the menu; if the first start throws, the second is
                // skipped and the process still ends.
                Process.Start(viewPath, "true");

                UnityEngine.Debug.Log("4");

                Process.Start(menuPath, "true");

                UnityEngine.Debug.Log("5");
            }
            catch (System.Exception e)
            {
                textLoading.text = "启动遇到错误！";
                UnityEngine.Debug.LogError("启动遇到错误:" + e.Message);

                UnityEngine.Debug.Log("6");
            }
        }
    }
}
