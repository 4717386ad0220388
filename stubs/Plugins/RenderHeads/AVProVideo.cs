// Stand-in for RenderHeads AVPro Video (plugin stand-in): the media player component, its event, and the UI
// graphic that shows its frames. A video player is a decoder and a renderer, which are plain stand-ins here: the
// player holds its settings and state, opens a file that exists and reports it ready on its next Update (playing
// it when asked to), and reports a file that is not there as a load error; no frames are decoded, so the display
// draws nothing of its own.
using System.Collections.Generic;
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
        RelativeToProjectFolder,
        RelativeToStreamingAssetsFolder,
        RelativeToDataFolder,
        RelativeToPersistentDataFolder,
    }

    public enum ErrorCode
    {
        None,
        LoadFailed,
        DecodeFailed,
    }

    /// <summary>
    /// The player's event: the player, what happened, and the error (None unless the event is Error).
    /// </summary>
    [System.Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
        }
    }

    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>Open m_VideoPath in Start.</summary>
        public bool m_AutoOpen = true;
        /// <summary>Play as soon as the video is ready.</summary>
        public bool m_AutoStart = true;
        public bool m_Loop;
        public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
        public string m_VideoPath;

        MediaPlayerEvent m_Events;
        readonly Queue<(MediaPlayerEvent.EventType type, ErrorCode error)> m_Pending = new Queue<(MediaPlayerEvent.EventType, ErrorCode)>();
        bool m_Open, m_Ready, m_Playing, m_Started;

        public MediaPlayerEvent Events => m_Events ?? (m_Events = new MediaPlayerEvent());

        void Start()
        {
            if (m_AutoOpen && !string.IsNullOrEmpty(m_VideoPath))
                OpenVideoFromFile(m_VideoLocation, m_VideoPath, m_AutoStart);
        }

        /// <summary>
        /// Closes any open video and opens the file; false (and an Error event with LoadFailed on the next Update)
        /// when the file is not there.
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
                Debug.LogError("[AVProVideo] Error: file not found: " + full);
                m_Pending.Enqueue((MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed));
                return false;
            }
            m_Open = true;
            m_Pending.Enqueue((MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None));
            m_Pending.Enqueue((MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None));
            return true;
        }

        /// <summary>
        /// Plays the open video; when none is ready yet, the play waits for it (m_AutoStart).
        /// </summary>
        public void Play()
        {
            if (m_Ready)
            {
                m_Playing = true;
                if (!m_Started)
                {
                    m_Started = true;
                    m_Pending.Enqueue((MediaPlayerEvent.EventType.Started, ErrorCode.None));
                    m_Pending.Enqueue((MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None));
                }
            }
            else
            {
                m_AutoStart = true;
            }
        }

        /// <summary>
        /// Pauses playback; the video stays open.
        /// </summary>
        public void Stop()
        {
            m_Playing = false;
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
            m_Pending.Clear();
            if (m_Open) Events.Invoke(this, MediaPlayerEvent.EventType.Closing, ErrorCode.None);
            m_Open = m_Ready = m_Playing = m_Started = false;
        }

        void Update()
        {
            while (m_Pending.Count > 0)
            {
                var (type, error) = m_Pending.Dequeue();
                if (type == MediaPlayerEvent.EventType.ReadyToPlay) m_Ready = true;
                Events.Invoke(this, type, error);
                if (type == MediaPlayerEvent.EventType.ReadyToPlay && m_AutoStart && m_Open) Play();
            }
        }

        static string GetFilePath(string path, FileLocation location)
        {
            if (string.IsNullOrEmpty(path)) return path;
            switch (location)
            {
                case FileLocation.RelativeToProjectFolder: return Path.GetFullPath(Path.Combine(Path.Combine(Application.dataPath, ".."), path));
                case FileLocation.RelativeToStreamingAssetsFolder: return Path.Combine(Application.streamingAssetsPath, path);
                case FileLocation.RelativeToDataFolder: return Path.Combine(Application.dataPath, path);
                case FileLocation.RelativeToPersistentDataFolder: return Path.Combine(Application.persistentDataPath, path);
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
