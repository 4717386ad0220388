// Stand-in for Evereal VideoCapture's capture component (plugin stand-in): StartCapture records the screen into a
// new video file in saveFolder, named after the start time, through the FFmpegEncoder of the main camera (one is
// added to this object when the main camera has none); StopCapture ends it, and the file is complete once ffmpeg
// has finished it (a moment later, on a worker thread). Starting while a capture runs is refused with a warning,
// as is stopping when none runs.
using System;
using System.IO;
using UnityEngine;

namespace Evereal.VideoCapture
{
    public class VideoCapture : MonoBehaviour
    {
        /// <summary>
        /// The folder the videos are written to (created when missing).
        /// </summary>
        public string saveFolder;

        FFmpegEncoder m_Encoder;

        FFmpegEncoder Encoder()
        {
            Camera cam = Camera.main;
            FFmpegEncoder e = cam != null ? cam.GetComponent<FFmpegEncoder>() : null;
            if (e == null) e = GetComponent<FFmpegEncoder>() ?? gameObject.AddComponent<FFmpegEncoder>();
            return e;
        }

        public void StartCapture()
        {
            if (m_Encoder != null && m_Encoder.IsEncoding)
            {
                Debug.LogWarning("[VideoCapture] a recording runs already");
                return;
            }
            string folder = string.IsNullOrEmpty(saveFolder) ? Directory.GetCurrentDirectory() : saveFolder;
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "capture_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + ".mp4");
            m_Encoder = Encoder();
            if (!m_Encoder.StartEncode(file)) m_Encoder = null;
        }

        public void StopCapture()
        {
            if (m_Encoder == null || !m_Encoder.IsEncoding)
            {
                Debug.LogWarning("[VideoCapture] no recording to stop");
                return;
            }
            m_Encoder.StopEncode();
        }
    }
}
