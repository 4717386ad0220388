using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Main.BugLog;
using UnityEngine;

namespace ObsaTo.Cloud
{
    /// <summary>
    /// Sends the program's local log to the maker's log collection.
    /// </summary>
    public static class CloudDataManager
    {
        /// <summary>
        /// Uploads the player log (Application.consoleLogPath) as a multipart form to the report upload URL, the
        /// staging one when Staging.txt is in the data folder. The upload runs in the background; a missing log or
        /// a failed upload is only logged, so startup never waits for it.
        /// </summary>
        public static void UploadLocalLogToServer()
        {
            string logPath = Application.consoleLogPath;
            if (!File.Exists(logPath))
            {
                Debug.Log("UploadLocalLogToServer: no local log at " + logPath);
                return;
            }
            string url = HttpHelper.IsPsdEnvStaging ? FentaRoServerReportConfig.request_test_url : FentaRoServerReportConfig.request_online_url;
            // The log is still being written to, so it is read with sharing allowed, before the upload starts.
            byte[] log;
            using (FileStream stream = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                log = copy.ToArray();
            }
            string fileName = Path.GetFileName(logPath);
            Task.Run(() => Upload(url, fileName, log));
        }

        private static void Upload(string url, string fileName, byte[] log)
        {
            try
            {
                // request_pre_contentType ends with the boundary's leading dashes.
                string boundary = FentaRoServerReportConfig.request_pre_boundary + Guid.NewGuid().ToString("N").Substring(0, 16);
                MemoryStream body = new MemoryStream();
                WriteText(body, "--" + boundary + "\r\n");
                WriteText(body, "Content-Disposition: form-data; name=\"productName\"\r\n\r\n");
                WriteText(body, FentaRoServerReportConfig.app_product_name + "\r\n");
                WriteText(body, "--" + boundary + "\r\n");
                WriteText(body, "Content-Disposition: form-data; name=\"file\"; filename=\"" + fileName + "\"\r\n");
                WriteText(body, "Content-Type: text/plain\r\n\r\n");
                body.Write(log, 0, log.Length);
                WriteText(body, "\r\n--" + boundary + "--\r\n");
                Debug.Log("UploadLocalLogToServer: " + HttpHelper.PostMultipart(url, FentaRoServerReportConfig.request_method,
                    FentaRoServerReportConfig.request_pre_contentType + boundary.TrimStart('-'), FentaRoServerReportConfig.request_referer, body.ToArray()));
            }
            catch (Exception e)
            {
                Debug.LogError("UploadLocalLogToServer: log not sent: " + e.Message);
            }
        }

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
