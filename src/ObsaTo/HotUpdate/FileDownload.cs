/*
 * Wraps one AsyncHttpDownload for a URL. It copies the sizes, progress and error status into
 * public fields and turns each notification into a speed estimate for an optional progress
 * callback. Notifications come from AsyncHttpDownload's I/O callbacks, so these fields and the
 * callback are updated off Unity's main thread.
 */
using System;
using UnityEngine;

namespace ObsaTo.HotUpdate
{
    public class FileDownload
    {
        public AsyncHttpDownload asyncDownload = null;
        public AsyncHttpDownload.EErrorStatus errorStatus = AsyncHttpDownload.EErrorStatus.None;

        public bool isFinish = false;

        //当前完成的大小
        public long completeSize = 0L;
        //文件总大小
        public long totalSize = 0L;
        //上一次的完成大小
        public long lastCompleteSize = 0L;
        //下载速度
        public long downloadSpeed = 0L;

        public float progress = 0;

        private string URL;
        private string downloadFileName;

        //开始的时间
        private long startTime = 0;
        //当前时间
        private long curTime = 0;

        private string downloadPath;
        //当前下载进度改变时回调
        private Action<long, long, long, float> progressCallBack;

        public FileDownload(string url, string downloadPath,Action<long,long,long,float> progressCallBack=null)
        {
            URL = url;
            this.downloadPath =downloadPath;
            downloadFileName = url.Substring(url.LastIndexOf('/') + 1);
            this.progressCallBack = progressCallBack;
        }

        public void Start()
        {
            totalSize = 0;
            completeSize = 0;

            // Recorded in GameUtils.ConvertDateTimeToLong units; CostTime subtracts it later.
            startTime = GameUtils.ConvertDateTimeToLong(DateTime.Now);
            UpdateState();
            Download();
        }

        private void UpdateState()
        {
            // Mirrors the inner download's flag; before the first download exists it is false.
            this.isFinish = asyncDownload != null && asyncDownload.isFinish;
        }

        //异步下载
        private void Download()
        {
            try
            {
                asyncDownload = new AsyncHttpDownload();
                asyncDownload.Start(URL, downloadPath, downloadFileName,OnNotyfyCallback,OnNotifyErrorCallback);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                isFinish = true;
                errorStatus = AsyncHttpDownload.EErrorStatus.Abort;
            }
        }



        private void OnNotyfyCallback(AsyncHttpDownload ahd)
        {
            completeSize = ahd.curCompleteSize;
            totalSize = ahd.allDownloadSize;
            progress = (float)completeSize / (float)totalSize;

            // curTime is 0 until the first notification, which only records a baseline time and
            // size; later notifications compute speed over the interval since the previous one.
            if (0.1 >= curTime)
            {
                curTime = GameUtils.ConvertDateTimeToLong(DateTime.Now);
                lastCompleteSize = completeSize;
            }
            else
            {
                float diffTime = GameUtils.ConvertDateTimeToLong(DateTime.Now) - curTime;
                // Per the inline note, dividing by 10,000,000 gives seconds: 2,000,000 bytes over
                // 20,000,000 units is 2 s, or 1,000,000 bytes per second.
                diffTime /= 10000000;//单位秒

                downloadSpeed = (int)((completeSize - lastCompleteSize) / diffTime);
                if (downloadSpeed < 0)
                {
                    downloadSpeed = 0;
                }
                lastCompleteSize = completeSize;
                curTime = GameUtils.ConvertDateTimeToLong(DateTime.Now);
            }
            progressCallBack?.Invoke(completeSize, totalSize, downloadSpeed, progress);
            UpdateState();
        }

        private void OnNotifyErrorCallback(AsyncHttpDownload ahd)
        {
            // Failures set isFinish here because AsyncHttpDownload reports them through this error
            // callback, not the progress one.
            isFinish = true;
            errorStatus = ahd.errorStatus;
            Debug.LogError("isFinish  true:" + errorStatus.ToString());
        }


        public void Abort()
        {
            if (asyncDownload != null)
            {
                asyncDownload.Abort();
            }
        }

        public string xKsCache()
        {
            if (asyncDownload != null)
            {
                return asyncDownload.xKsCache;
            }
            return string.Empty;
        }

        public bool TimeOut()
        {
            if (asyncDownload != null)
            {
                return asyncDownload.TimeOut();
            }
            // With no download started, it reports a timeout.
            return true;
        }

        public void OnTimeOut()
        {
            if (asyncDownload != null)
            {
                asyncDownload.OnTimeOut();
            }
        }

        public float CostTime()
        {
            // Raw difference in GameUtils.ConvertDateTimeToLong units, not converted to seconds.
            return GameUtils.ConvertDateTimeToLong(DateTime.Now) - startTime;
        }

    }



}
