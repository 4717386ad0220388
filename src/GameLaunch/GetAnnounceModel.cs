using System;

namespace GameLaunch
{
    /// <summary>
    /// The announcement service's answer: msg is "OK" when data holds the announcements.
    /// </summary>
    [Serializable]
    public class GetAnnounceModel
    {
        public string msg;
        public AnnModel data;

        /// <summary>
        /// JSON keys must match field names; missing keys leave defaults.
        /// </summary>
        public static GetAnnounceModel fromJson(string json)
        {
            return UnityEngine.JsonUtility.FromJson<GetAnnounceModel>(json);
        }
    }
}
