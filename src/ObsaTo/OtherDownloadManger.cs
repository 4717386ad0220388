using System;
using System.Collections;
using System.IO;
using ObsaTo.HotUpdate;
using UnityEngine;

namespace ObsaTo
{
    /// <summary>
    /// Downloads of files that are not materials (talking-head libraries and role images), a child of
    /// AppManager (AppManager.OtherDownload). Each file is fetched by a FileDownload polled in a
    /// coroutine, so the finish callback runs on the main thread; the progress callback comes from
    /// FileDownload's worker thread.
    /// </summary>
    public class OtherDownloadManger : MonoBehaviour
    {
        /// <summary>
        /// Folder of the downloaded files, ending with a separator so a name can be appended.
        /// </summary>
        public string GetDownloadPath()
        {
            return FilePath.DownloadPath + DownloadConst.DOWNLOAD_DIR + "Other/";
        }

        /// <summary>
        /// The name FileDownload saves a URL under: the text after the last '/'.
        /// </summary>
        public string GetDownloadName(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Fetches url into downloadPath + fileName (GetDownloadPath() and GetDownloadName(url) when
        /// null) and calls finishCallBack(file, param, url, isSuccess, isCopyFiles). With an md5, a
        /// file already there with that md5 is not fetched again (isCopyFiles false), and a fetched
        /// file with another md5 is deleted and reported as a failure.
        /// </summary>
        public void StartDownload(string url, string downloadPath, string fileName, string md5, object param,
            Action<string, object, string, bool, bool> finishCallBack,
            Action<long, long, long, float> updateCallBack)
        {
            string dir = downloadPath ?? GetDownloadPath();
            string file = dir + (fileName ?? GetDownloadName(url));
            if (!string.IsNullOrEmpty(md5) && File.Exists(file) && IsMd5Match(file, md5))
            {
                finishCallBack?.Invoke(file, param, url, true, false);
                return;
            }
            if (!GameUtils.NetReachable())
            {
                finishCallBack?.Invoke(file, param, url, false, false);
                return;
            }
            StartCoroutine(Download(url, dir, file, md5, param, finishCallBack, updateCallBack));
        }

        private IEnumerator Download(string url, string dir, string file, string md5, object param,
            Action<string, object, string, bool, bool> finishCallBack,
            Action<long, long, long, float> updateCallBack)
        {
            FileDownload fileDownload = new FileDownload(url, dir, updateCallBack);
            fileDownload.Start();
            while (!fileDownload.isFinish)
            {
                if (fileDownload.TimeOut())
                {
                    fileDownload.Abort();
                    fileDownload.errorStatus = AsyncHttpDownload.EErrorStatus.TimeOut;
                    break;
                }
                yield return null;
            }

            bool isSuccess = fileDownload.errorStatus == AsyncHttpDownload.EErrorStatus.None;
            string saved = dir + GetDownloadName(url);
            if (isSuccess && saved != file)
            {
                FileUtils.CreateDirectory(Path.GetDirectoryName(file));
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.Move(saved, file);
            }
            if (isSuccess && !string.IsNullOrEmpty(md5) && !IsMd5Match(file, md5))
            {
                Debug.LogError("OtherDownloadManger md5 mismatch: " + url);
                File.Delete(file);
                isSuccess = false;
            }
            if (!isSuccess)
            {
                Debug.LogError("OtherDownloadManger failed: " + url + " " + fileDownload.errorStatus);
            }
            finishCallBack?.Invoke(file, param, url, isSuccess, isSuccess);
        }

        private static bool IsMd5Match(string file, string md5)
        {
            return GameUtils.GetMD5Hash(file).ToLower().Equals(md5.ToLower());
        }
    }
}
