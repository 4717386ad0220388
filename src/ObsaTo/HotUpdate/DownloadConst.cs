/*
 * Path fragments and names shared by the hot-update downloads; the directory fragments start and
 * end with '/' so they can sit between a root path and a file name.
 */
using UnityEngine;

namespace ObsaTo.HotUpdate
{
    public class DownloadConst
    {
        public static readonly string DOWNLOAD_DIR = "/Download/";
        public static readonly string UPDATE_DIR = "/ResData/";

        public static readonly string UPDATE_ICON_DIR = "/IconData/";
        public static readonly string TEMPFILE_EXTENSION_NAME = ".temp";
        public static readonly string VERSION_FILE_NAME = "version";
        public static readonly int TIMEOUT_URLVERIFY = 5000;

    }
}
