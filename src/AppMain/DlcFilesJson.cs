using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// Steps of an add-on's life. DlcFileState keeps the name as a string (DlcState.X.ToString()),
    /// so the saved file reads "Downloaded" rather than a number.
    /// </summary>
    public enum DlcState
    {
        None,
        Downloading,
        Downloaded,
        Installing,
        Installed,
        Done,
    }

    /// <summary>
    /// One add-on's state and the config version it was fetched for (GlobalConfig's
    /// talkingHeadData.version / mocapData.version).
    /// </summary>
    [Serializable]
    public class DlcFileState
    {
        public string dlcState = DlcState.None.ToString();
        public int version;
    }

    [Serializable]
    public class DlcFiles
    {
        public DlcFileState mocapDlc = new DlcFileState();
        public DlcFileState talkingHeadDlc = new DlcFileState();
    }

    /// <summary>
    /// Store of the add-ons' states (the body-capture libraries and the talking-head libraries), kept
    /// in DlcFiles.json under the data path. Data loads the file on first use.
    /// </summary>
    public static class DlcFilesJson
    {
        private static DlcFiles data;

        private static string GetFilePath() { return FilePath.DataPath + "/DlcFiles.json"; }

        public static DlcFiles Data
        {
            get
            {
                if (data == null)
                {
                    Json2Instance();
                }
                return data;
            }
        }

        /// <summary>
        /// A missing or unreadable file gives a fresh record with both add-ons at None.
        /// </summary>
        public static void Json2Instance()
        {
            try
            {
                string path = GetFilePath();
                data = File.Exists(path) ? JsonUtility.FromJson<DlcFiles>(File.ReadAllText(path)) : null;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                data = null;
            }
            if (data == null)
            {
                data = new DlcFiles();
            }
        }

        private static void Instance2Json()
        {
            try
            {
                File.WriteAllText(GetFilePath(), JsonUtility.ToJson(Data, true), Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Records the talking-head add-on's state and saves the file; its version is left as it is.
        /// </summary>
        public static void SaveTalkingHeadState(DlcState state)
        {
            Data.talkingHeadDlc.dlcState = state.ToString();
            Instance2Json();
        }
    }
}
