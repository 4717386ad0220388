// Stand-in for RockVR Video Capture's path settings (plugin stand-in): where the plugin's ffmpeg program sits in
// the packaged StreamingAssets. The start script lays the program there (stubs/Plugins/RockVR/ffmpeg, Debian's
// ffmpeg behind the DirectShow microphone stand-in).
using UnityEngine;

namespace RockVR.Video
{
    public static class PathConfig
    {
        public static string ffmpegPath
        {
            get { return Application.streamingAssetsPath + "/RockVR/FFmpeg/Windows/ffmpeg.exe"; }
        }
    }
}
