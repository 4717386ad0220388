// Stand-in for Evereal VideoCapture's FFmpeg locator (plugin stand-in): the folder that holds the ffmpeg program
// and the program's path in it. The program itself is Debian's ffmpeg, laid where the folder points (the start
// script links it there); the scripts set the folder themselves.
using System.IO;
using UnityEngine;

namespace Evereal.VideoCapture
{
    public static class FFmpeg
    {
        static string s_Folder;

        /// <summary>
        /// The folder of the ffmpeg program, with its trailing separator; until set, the plugin's own copy under
        /// StreamingAssets.
        /// </summary>
        public static string folder
        {
            get { return s_Folder ?? Application.streamingAssetsPath + "/Evereal/FFmpeg/Windows/"; }
            set { s_Folder = value; }
        }

        /// <summary>
        /// The program in the folder (the folder's text and the file name, joined as written).
        /// </summary>
        public static string path
        {
            get { return folder + "ffmpeg.exe"; }
        }

        public static bool IsExist()
        {
            return File.Exists(path);
        }
    }
}
