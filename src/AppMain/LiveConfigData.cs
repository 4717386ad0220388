using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The live platform a gift config belongs to; the value is LiveGiftConfig.liveType and the index of
/// the gift panel's platform choice (0 for the first host client, 1 for the second).
/// </summary>
public enum LiveStartType
{
    FENTARO = 0,
    FENRELIN = 1,
}

namespace AppMain
{
    /// <summary>
    /// Gift settings of one live platform: whether gifts drop, and the drop settings per gift id.
    /// </summary>
    [Serializable]
    public class LiveGiftConfig
    {
        public int liveType;
        /// <summary>
        /// The platform's room id, restored when the platform is chosen again.
        /// </summary>
        public string liveId;
        /// <summary>
        /// The room's gifts as the platform last sent them; null until a list has arrived.
        /// </summary>
        public Gift.MessageGiftItem[] liveGiftList;
        public bool dropEnable = true;
        public bool releEnable = true;
        public List<GiftDropConfig> dropConfigs = new List<GiftDropConfig>();
        public List<GiftReleConfig> releConfigs = new List<GiftReleConfig>();

        /// <summary>
        /// The trigger settings of the gift, or null when it has none.
        /// </summary>
        public GiftReleConfig FindReleConfig(int giftId)
        {
            return releConfigs.Find(f => f.id == giftId);
        }

        /// <summary>
        /// Whether the room's gift list holds the gift; false while there is no list.
        /// </summary>
        public bool ExistGiftId(int giftId)
        {
            return liveGiftList != null && Array.Exists(liveGiftList, f => f.giftId == giftId);
        }

        /// <summary>
        /// The drop settings of the gift, or null when it has none.
        /// </summary>
        public GiftDropConfig FindDropConfig(int giftId)
        {
            return dropConfigs.Find(f => f.id == giftId);
        }

        /// <summary>
        /// The same for a gift id written as text; text that is not a number finds nothing.
        /// </summary>
        public GiftDropConfig FindDropConfig(string giftId)
        {
            return int.TryParse(giftId, out int id) ? FindDropConfig(id) : null;
        }
    }

    [Serializable]
    public class LiveConfigSet
    {
        /// <summary>
        /// The chosen platform (a LiveStartType value) and its room id.
        /// </summary>
        public int curLiveType;
        public string curLiveId;
        public List<LiveGiftConfig> configs = new List<LiveGiftConfig>();

        /// <summary>
        /// The config of the chosen platform, or null when it has none.
        /// </summary>
        public LiveGiftConfig GetCurLiveConfig()
        {
            GetLiveConfigFromType(curLiveType, out LiveGiftConfig config);
            return config;
        }

        /// <summary>
        /// The config of the platform (a LiveStartType value); false with null when there is none.
        /// </summary>
        public bool GetLiveConfigFromType(int liveType, out LiveGiftConfig config)
        {
            config = configs.Find(f => f.liveType == liveType);
            return config != null;
        }
    }

    /// <summary>
    /// Store of the live platforms' gift settings, kept in LiveConfigSet.json under the data path.
    /// </summary>
    public class LiveConfigData
    {
        public static LiveConfigSet data;

        /// <summary>
        /// A missing or unreadable file gives an empty set, with no platform config.
        /// </summary>
        public static void Json2Instance()
        {
            try
            {
                string path = FilePath.DataPath + "/LiveConfigSet.json";
                data = File.Exists(path) ? JsonUtility.FromJson<LiveConfigSet>(File.ReadAllText(path)) : null;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                data = null;
            }
            if (data == null)
            {
                data = new LiveConfigSet();
            }
        }

        public static void Instance2Json()
        {
            try
            {
                File.WriteAllText(FilePath.DataPath + "/LiveConfigSet.json", JsonUtility.ToJson(data, true), System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        /// <summary>
        /// Saves, then has the other program reload the file.
        /// </summary>
        public static void SaveDataAndSync()
        {
            Instance2Json();
            CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
            {
                Namespace = "AppMain",
                className = "LiveConfigData",
                MethodName = "Json2Instance",
            });
        }
    }
}
