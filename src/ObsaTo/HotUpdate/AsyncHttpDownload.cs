/*
 * Downloads one URL into a temp file using asynchronous HttpWebRequest calls whose callbacks run
 * on thread-pool threads. Start sends the request and arms a 5-second thread-pool timeout; the
 * response callback disarms it. On 200 it starts a chain of 1024-byte reads, on 304 it retries as
 * a range request, and otherwise it fails. Each read writes, reports progress and issues the next
 * read until the stream returns 0 bytes, when DownloadContent renames the temp file into place.
 * OnFail reports at most one failure, guarded by isFinish under syncLock.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

namespace ObsaTo.HotUpdate
{
    public class AsyncHttpDownload
    {
        public enum EErrorStatus
        {
            None,
            Cancel,
            TimeOut,
            NoResponse,
            Abort,
        }

        public EErrorStatus errorStatus = EErrorStatus.None;

        public bool isFinish = false;
        /// <summary>
        /// Value of the x-ks-cache response header when present; Start does not reset it.
        /// </summary>
        public string xKsCache = null;

        private string URL;

        private HttpWebRequest httpRequest = null;

        private DownloadContent content = null;

        public long curCompleteSize = 0;
        public long allDownloadSize = 0;

        /// <summary>
        /// Fraction curCompleteSize / allDownloadSize, e.g. 512 of 2048 bytes gives 0.25; a
        /// response without Content-Length reports -1, which makes it negative.
        /// </summary>
        public float progress = 0;

        private WaitHandle waitHandle = null;

        private RegisteredWaitHandle regWaitHandle = null;

        private float checkTime = 0f;

        private const int TIMEOUT_TIME = 5000;

        private Action<AsyncHttpDownload> notifyCallback = null;
        private Action<AsyncHttpDownload> notifyErrorCallback = null;

        private readonly object syncLock = new object();

        /// <summary>
        /// downloadPath needs a trailing separator, because DownloadContent joins it to the file
        /// name by plain concatenation.
        /// </summary>
        public void Start(string url, string downloadPath, string downloadFileName, Action<AsyncHttpDownload> notify, Action<AsyncHttpDownload> notifyError)
        {
            URL = url;
            isFinish = false;
            errorStatus = EErrorStatus.None;
            content = new DownloadContent(downloadPath, downloadFileName);
            notifyCallback = notify;
            notifyErrorCallback = notifyError;
            httpRequest = WebRequest.Create(URL) as HttpWebRequest;
            httpRequest.ProtocolVersion = HttpVersion.Version10;
            httpRequest.ServicePoint.ConnectionLimit = 100;
            httpRequest.Timeout = TIMEOUT_TIME;
            httpRequest.ReadWriteTimeout = 10000;
            httpRequest.IfModifiedSince = content.lastModifiedTime;
            // The timeout waits on the request's async wait handle, and the response callback gets
            // the request as its state.
            var iresult= httpRequest.BeginGetResponse(OnResponseCallback, httpRequest);
            RegisterTimeOut(iresult.AsyncWaitHandle);
        }

        private void OnResponseCallback(IAsyncResult result)
        {
            try
            {
                // The timeout is disarmed first so a late thread-pool timer cannot fail a download
                // that has already answered.
                UnRegisterTimtOut();
                // BetterEndGetResponse returns error responses such as 304 instead of throwing, so
                // the status checks below see them.
                var response = (result.AsyncState as HttpWebRequest).BetterEndGetResponse(result) as HttpWebResponse;

                foreach (var key in response.Headers)
                {
                    if (key.Equals("x-ks-cache"))
                    {
                        xKsCache = response.Headers["x-ks-cache"];
                        break;
                    }
                }

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    content.webResponse = response;
                    allDownloadSize = response.ContentLength;
                    ReadStream(OnReadSteamCallBack);
                }
                else if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    // On 304, drop the first request and ask for the remainder by byte range.
                    if (httpRequest != null)
                    {
                        httpRequest.Abort();
                        httpRequest = null;
                    }

                    PartialDownload();
                }
                else
                {
                    response.Close();
                    OnFail(EErrorStatus.NoResponse);
                }

            }
            catch (Exception e)
            {
                OnFail(EErrorStatus.Abort);
                Debug.Log(e.ToString());

            }
        }

        private void ReadStream(AsyncCallback callback)
        {
            // Reads up to one buffer into the shared byte array; the content is passed as state so
            // the callback can spot a stale read.
            content.webResponse.GetResponseStream().BeginRead(content.byteBuffer, 0, DownloadContent.BYTE_BUFFER_SIZE, callback, content);
        }

        private void OnReadSteamCallBack(IAsyncResult result)
        {
            lock (syncLock)
            {
                var downloadContent = result.AsyncState as DownloadContent;
                // After a failure content is nulled, so a read that finishes afterwards returns
                // without touching the closed file.
                if (content != downloadContent)
                {
                    return;
                }
                try
                {
                    var readNumber = downloadContent.webResponse.GetResponseStream().EndRead(result);
                    if (readNumber > 0)
                    {
                        downloadContent.fileStream.Write(downloadContent.byteBuffer, 0, readNumber);
                        downloadContent.fileStream.Flush();
                        curCompleteSize += readNumber;
                        progress = (float)curCompleteSize / (float)allDownloadSize;
                        notifyCallback?.Invoke(this);
                        checkTime = 0;
                        ReadStream(OnReadSteamCallBack);
                    }
                    else
                    {
                        // Zero bytes marks the end of the stream; finishing before notifying lets
                        // the listener see isFinish already set.
                        OnDownloadFinish();
                        notifyCallback?.Invoke(this);
                    }
                }
                catch (Exception e)
                {
                    OnFail(EErrorStatus.Abort);
                    Debug.Log(e.ToString());
                }
            }
        }

        private void OnDownloadFinish()
        {
            // Finish must be set before Close so that CloseFile moves the temp file onto the final
            // name.
            content.state = DownloadContent.EDownloadState.Finish;
            content.Close();
            content = null;
            httpRequest.Abort();
            httpRequest = null;
            isFinish = true;
        }

        private void OnFail(EErrorStatus status)
        {
            lock (syncLock)
            {
                // Only the first failure is reported, and none after success; the lock is
                // reentrant, so calls from inside OnReadSteamCallBack still get in.
                if (isFinish)
                {
                    return;
                }
                isFinish = true;
                if (content != null)
                {
                    content.state = DownloadContent.EDownloadState.Failed;
                    content.Close();
                    content = null;
                }
                if (httpRequest != null)
                {
                    httpRequest.Abort();
                    httpRequest = null;
                }
                errorStatus = status;
                notifyErrorCallback?.Invoke(this);
            }
        }

        private void RegisterTimeOut(WaitHandle handle)
        {
            waitHandle = handle;
            // executeOnlyOnce is true, so the callback runs once: with timeOut true after
            // TIMEOUT_TIME ms without a signal, or false when the handle is signalled.
            regWaitHandle = ThreadPool.RegisterWaitForSingleObject(handle, OnTimeoutCallback, httpRequest, TIMEOUT_TIME, true);
        }

        private void OnTimeoutCallback(object state, bool timeOut)
        {
            if (timeOut)
            {
                OnFail(EErrorStatus.TimeOut);
            }
        }

        private void UnRegisterTimtOut()
        {
            if (regWaitHandle != null && waitHandle != null)
            {
                regWaitHandle.Unregister(waitHandle);
                regWaitHandle = null;
                waitHandle = null;
            }
        }

        private void PartialDownload()
        {
            httpRequest = WebRequest.Create(URL) as HttpWebRequest;
            httpRequest.Timeout = TIMEOUT_TIME;
            // Requests bytes from lastTimeFinishLength onward; the download continues only if the
            // server answers 206.
            httpRequest.AddRange((int)content.lastTimeFinishLength);

            var iresult = httpRequest.BeginGetResponse(OnPartialDownloadResponseCallback, httpRequest);
            RegisterTimeOut(iresult.AsyncWaitHandle);
            Debug.Log("AsyncHttpDownload 发起断点续传请求，上一次完成的包大小 : " + content.lastTimeFinishLength);

        }

        private void OnPartialDownloadResponseCallback(IAsyncResult result)
        {
            UnRegisterTimtOut();
            var response = (result.AsyncState as HttpWebRequest).BetterEndGetResponse(result) as HttpWebResponse;

            if (response.StatusCode == HttpStatusCode.PartialContent)
            {
                content.webResponse = response;
                // The counters resume from the part already on disk: with 4096 bytes kept and 1024
                // remaining, the total becomes 5120.
                curCompleteSize = content.lastTimeFinishLength;
                allDownloadSize = content.lastTimeFinishLength + response.ContentLength;
                Debug.Log("AsyncHttpDownload 断点续传回复还需要下载的大小 : " + response.ContentLength);
                ReadStream(OnReadSteamCallBack);
                checkTime = 0;
            }
            else
            {
                response.Close();
                OnFail(EErrorStatus.NoResponse);
            }
            Debug.Log("AsyncHttpDownload 断点续传回复 : " + response.StatusCode);
        }

        public void Abort()
        {
            // Only a download still in progress is failed; finished or failed ones are left as
            // they are.
            if (content != null && content.state == DownloadContent.EDownloadState.Downloading)
            {
                OnFail(EErrorStatus.Abort);
            }
        }

        //超过5秒判断为超时
        public bool TimeOut()
        {
            // Uses Time.deltaTime, so it is polled per frame from Unity's main thread; it returns
            // true once each time more than 5 seconds pass without a chunk, then restarts the
            // count.
            checkTime += Time.deltaTime;
            if (checkTime > 5)
            {
                checkTime = 0;
                return true;
            }
            return false;
        }

        //超时，放弃这次的下载
        public void OnTimeOut()
        {
            // Reports TimeOut unless the download has already finished or failed.
            OnFail(EErrorStatus.TimeOut);
        }

    }
}
