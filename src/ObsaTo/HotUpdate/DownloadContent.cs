/*
 * Holds the per-download state for AsyncHttpDownload: the read buffer, the HTTP response and a
 * temp file named after the target plus ".temp". The constructor creates the directory if needed
 * and always starts an empty temp file. Close releases the file and the response and, when state
 * is Finish, replaces any existing target file with the temp file.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

namespace ObsaTo.HotUpdate
{
    public class DownloadContent
    {
        public enum EDownloadState
        {
            Downloading,
            Finish,
            Failed,
        }
        /// <summary>
        /// AsyncHttpDownload sets this to Finish or Failed before calling Close, and Close acts on
        /// it.
        /// </summary>
        public EDownloadState state;
        public HttpWebResponse webResponse = null;
        public byte[] byteBuffer = null;
        /// <summary>
        /// Also the maximum length passed to each BeginRead.
        /// </summary>
        public const int BYTE_BUFFER_SIZE = 1024;
        public FileStream fileStream = null;
        public DateTime lastModifiedTime = DateTime.MinValue;
        private const int FILE_LAST_MODIFIED_SIZE = 32;
        /// <summary>
        /// Byte offset for a range request; it is always 0 here, since OpenFile discards any
        /// earlier temp file.
        /// </summary>
        public long lastTimeFinishLength = 0;
        private string downloadFileName;
        private string tempFileName;
        private string downloadDirectoryPath;
        /// <summary>
        /// downloadPath is concatenated directly with the file names, so it needs a trailing
        /// separator.
        /// </summary>
        public DownloadContent(string downloadPath, string downloadFileName)
        {
            this.downloadFileName = downloadFileName;
            this.downloadDirectoryPath = downloadPath;
            if(!Directory.Exists(downloadDirectoryPath))
            {
                Directory.CreateDirectory(downloadDirectoryPath);
            }
            tempFileName = downloadFileName+DownloadConst.TEMPFILE_EXTENSION_NAME;
            state = EDownloadState.Downloading;
            byteBuffer = new byte[BYTE_BUFFER_SIZE];
            OpenFile();
        }

        private void OpenFile()
        {
            var writePath = downloadDirectoryPath + tempFileName;
            if (!File.Exists(writePath))
            {
                fileStream = new FileStream(writePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                lastModifiedTime = DateTime.MinValue;
                lastTimeFinishLength = 0;
            }
            else
            {
                // An existing temp file is deleted and recreated, so both branches leave an empty
                // file and nothing carries over from an earlier attempt.
                File.Delete(writePath);
                fileStream = new FileStream(writePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                lastModifiedTime = DateTime.MinValue;
                lastTimeFinishLength = 0;
            }
        }

        private void WriteLastModified(DateTime lastModified)
        {
            if (fileStream == null)
                return;
        }

        private void ReadLastModified()
        {
            if (fileStream != null && fileStream.Length > FILE_LAST_MODIFIED_SIZE)
            {
                lastModifiedTime = DateTime.MinValue;
                return;
            }
        }

        private void CloseFile(DateTime lastModified)
        {
            if (state == EDownloadState.Failed)
            {
                WriteLastModified(lastModified);
            }

            // The stream is closed before the move so the file is no longer held open.
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream = null;
            }

            if (state == EDownloadState.Finish)
            {
                string fileName = this.downloadDirectoryPath + this.downloadFileName;
                string srcTempFile = this.downloadDirectoryPath + this.tempFileName;
               
                // Any previous target file is removed first because File.Move fails when the
                // destination exists.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                File.Move(srcTempFile, fileName);
            }
        }

        /// <summary>
        /// Closes the temporary file even while webResponse is null, so nothing stays open if the
        /// download fails before any response arrives.
        /// </summary>
        public void Close()
        {
            if (webResponse != null)
            {
                // The response's LastModified value is used only when the download failed, where
                // CloseFile hands it to WriteLastModified.
                CloseFile(webResponse.LastModified);
                webResponse.GetResponseStream().Close();
                webResponse.Close();
            }
            else
            {
                CloseFile(DateTime.MinValue);
            }
        }
    }
}
