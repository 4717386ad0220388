/*
 * Takes screenshots and screen recordings. ScreenShot writes a PNG named from the current time
 * into a given folder through ScreenCapture. ScreenRecordStart fixes the resolution at 1280x720,
 * turns off window resizing, points VideoCapture at the VideoCache folder and keeps the requested
 * folder in destDir. ScreenRecordEnd turns resizing back on and stops capture if isRecording is
 * set, and that same flag stops PreviewCamState from changing the camera encoder during a
 * recording. Start removes any VideoCache folder left from an earlier run and sets the FFmpeg
 * folder on the same drive root.
 */
using System;
using Evereal.VideoCapture;
using UnityEngine;

namespace AppMain
{
    public class ScreenShotManager : MonoBehaviour
    {
        private static ScreenShotManager instance;
        public VideoCapture videoCapture;
        [HideInInspector] public static string destDir = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + "\\";
        [HideInInspector] public bool isRecording;
        private static string exeFilePath;
        /// <summary>
        /// The folder sits at the root of the drive holding the Windows folder; GetPathRoot
        /// keeps a root such as "C:\".
        /// </summary>
        private string tempDir = System.IO.Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\") +"VideoCache\\";

        /// <summary>
        /// The first call finds the component in the scene and caches it; later calls reuse the
        /// cached reference.
        /// </summary>
        public static ScreenShotManager GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ScreenShotManager>();
            }
            return instance;
        }

        private void Start()
        {
            // The whole folder is deleted recursively, so earlier files in VideoCache do not
            // survive a restart.
            var path = tempDir;
            if (System.IO.Directory.Exists(path))
            {
                System.IO.Directory.Delete(path, true);
            }
            FFmpeg.folder = System.IO.Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\") + "ffmpeg\\";
        }

        public static void ScreenShot(string path)
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // The name comes from DateTime.Now.ToString() in the current culture with '/', space
            // and ':' removed. The path is joined without a separator, so path must already end
            // with one.
            var fileName = DateTime.Now.ToString().Replace("/", "").Replace(" ", "").Replace(":", "") + ".png";
            var filePath = path + fileName;
            Debug.Log("CaptureScreenshot at:" + filePath);
            ScreenCapture.CaptureScreenshot(filePath);
            // This assignment gives CheckExe the source path of the bundled ffmpeg.exe.
            exeFilePath = FilePath.AssetsPath + "RockVR/FFmpeg/Windows/ffmpeg.exe";
        }

        public void ScreenRecordStart(string path)
        {
            var main = AppMain.GetInstance();
            main.ResolutionSetting(1280, 720);
            var processReceiver = CdMsg.ProcessReceiver.Instance;
            processReceiver.resizeable = false;
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            isRecording = true;
            // Frames go to tempDir, while destDir only keeps the folder the caller asked for.
            videoCapture.saveFolder = tempDir;
            destDir = path;
            videoCapture.StartCapture();
        }

        private void CheckExe()
        {
            FFmpeg.folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\ffmpeg\\";
            Debug.Log(FFmpeg.folder);
            // The copy happens only when FFmpeg.path is missing and the bundled exe exists, so an
            // existing copy is never overwritten.
            if (!System.IO.File.Exists(FFmpeg.path) && System.IO.File.Exists(exeFilePath))
            {
                if (!System.IO.Directory.Exists(FFmpeg.folder))
                {
                    System.IO.Directory.CreateDirectory(FFmpeg.folder);
                }
                System.IO.File.Copy(exeFilePath, FFmpeg.path);
            }
        }

        public void ScreenRecordEnd()
        {
            var processReceiver = CdMsg.ProcessReceiver.Instance;
            processReceiver.resizeable = true;
            if (isRecording)
            {
                isRecording = false;
                videoCapture.StopCapture();
            }
        }

        public void PreviewCamState(bool value)
        {
            if (!isRecording)
            {
                // The encoder flag changes only when no recording is running.
                Camera.main.GetComponent<FFmpegEncoder>().isCaptureing = value;
            }
        }

        public void ScreenResoulationRecordEnable()
        {
            // The flag is true when both sides are within 20 pixels of 1262x709. For example,
            // 1280x720 gives differences of 18 and 11, so "True" is written.
            var flag = Mathf.Abs(Screen.width - 1262) < 20 && Mathf.Abs(Screen.height - 709) < 20;
            MemoryMapper.WriteString(flag.ToString());
        }
    }
}
