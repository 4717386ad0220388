// Stand-in for RenderHeads AVPro Video (plugin stand-in): the media player component, its event, and the UI
// graphic that shows its frames. A video player is a decoder and a renderer, which are plain stand-ins here: the
// player holds its settings, opens a file that exists and reports it ready to play on its next Update, and logs a
// file that is not there; no frames are decoded, so playing and stopping change nothing and the display draws
// nothing of its own.
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    /// <summary>
    /// What a video path is relative to.
    /// </summary>
    public enum FileLocation
    {
        AbsolutePathOrURL,
        RelativeToStreamingAssetsFolder,
    }

    public enum ErrorCode
    {
        None,
    }

    /// <summary>
    /// The player's event: the player, what happened, and the error (None: a file that is not there is only logged).
    /// </summary>
    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            ReadyToPlay,
        }
    }

    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>Open m_VideoPath in Start.</summary>
        public bool m_AutoOpen = true;
        /// <summary>Play as soon as the video is ready (held only: nothing is played).</summary>
        public bool m_AutoStart = true;
        public bool m_Loop;
        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;

        MediaPlayerEvent m_Events;
        bool m_Pending;

        public MediaPlayerEvent Events => m_Events ?? (m_Events = new MediaPlayerEvent());

        void Start()
        {
            if (m_AutoOpen && !string.IsNullOrEmpty(m_VideoPath))
                OpenVideoFromFile(m_VideoLocation, m_VideoPath, m_AutoStart);
        }

        /// <summary>
        /// Closes any open video and opens the file; false when the file is not there.
        /// </summary>
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            CloseVideo();
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            string full = GetFilePath(path, location);
            if (string.IsNullOrEmpty(path) || !File.Exists(full))
            {
                Debug.LogError("[AVProVideo] no video file at " + full);
                return false;
            }
            m_Pending = true;
            return true;
        }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Closes the video and releases the player.
        /// </summary>
        public void OnClose()
        {
            CloseVideo();
        }

        void CloseVideo()
        {
            m_Pending = false;
        }

        void Update()
        {
            if (!m_Pending) return;
            m_Pending = false;
            Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
        }

        static string GetFilePath(string path, FileLocation location)
        {
            if (string.IsNullOrEmpty(path)) return path;
            switch (location)
            {
                case FileLocation.RelativeToStreamingAssetsFolder: return Path.Combine(Application.streamingAssetsPath, path);
                default: return path;
            }
        }
    }

    /// <summary>
    /// The UI graphic that shows a media player's frames, fitted to its rect by _scaleMode.
    /// </summary>
    public class DisplayUGUI : MaskableGraphic
    {
        public ScaleMode _scaleMode = ScaleMode.ScaleToFit;

        public MediaPlayer CurrentMediaPlayer { get; set; }
    }
}
