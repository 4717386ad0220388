using System.Collections.Generic;
using AppMain;
using UnityEngine;

namespace Gift
{
    /// <summary>
    /// The live-room gifts manager, a child of AppManager. The other process reaches it by its class name
    /// ("GiftManager") through FunCall: the host live clients' gift lists and gifts arrive here as the raw message
    /// text, and each gift drops onto the avatar (GiftDropHandler) and plays the expression and motion chosen for it
    /// (GiftReleHandler).
    /// </summary>
    public class GiftManager : MonoBehaviour
    {
        private static GiftManager instance;

        /// <summary>
        /// The first client's room gifts by gift id, from its last gift list.
        /// </summary>
        public Dictionary<int, MessageGiftItem> giftList = new Dictionary<int, MessageGiftItem>();

        public static GiftManager GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GiftManager>();
            }
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// The first client's gift list (msg_gift_liseners_list): kept by id, and stored as the gift list of that
        /// platform's live config (made when the platform has none yet) and in the drop settings' cache.
        /// </summary>
        public void SetAllGiftInfo(string str)
        {
            MessageAllGiftInfo info = JsonUtility.FromJson<MessageAllGiftInfo>(str);
            giftList.Clear();
            foreach (MessageGiftItem item in info.data.giftList)
            {
                giftList[item.giftId] = item;
            }
            SetLiveGiftList((int)LiveStartType.FENTARO, info.data.giftList);
            GiftDropData.Update(info.data);
        }

        /// <summary>
        /// The second client's gift library (event 0x40), stored as the gift list of that platform's live config.
        /// </summary>
        public void SetAllPriveniaGiftInfo(string str)
        {
            PriveniaTMessage<PriveniaGiftLib> message = JsonUtility.FromJson<PriveniaTMessage<PriveniaGiftLib>>(str);
            List<MessageGiftItem> items = new List<MessageGiftItem>();
            foreach (PriveniaGift gift in message.data.gifts)
            {
                items.Add(new MessageGiftItem { giftId = gift.id, giftName = gift.name, giftPrice = gift.unitPrice });
            }
            SetLiveGiftList((int)LiveStartType.FENRELIN, items.ToArray());
        }

        private void SetLiveGiftList(int liveType, MessageGiftItem[] gifts)
        {
            if (!LiveConfigData.data.GetLiveConfigFromType(liveType, out LiveGiftConfig config))
            {
                config = new LiveGiftConfig { liveType = liveType };
                LiveConfigData.data.configs.Add(config);
            }
            config.liveGiftList = gifts;
            LiveConfigData.SaveDataAndSync();
        }

        /// <summary>
        /// A gift sent in the first client's room (msg_gift): it drops, then triggers its expression and motion.
        /// </summary>
        public void ReceiveGift(string str)
        {
            MessageSendGiftInfo giftInfo = JsonUtility.FromJson<MessageSendGiftInfo>(str);
            string giftName = giftList.TryGetValue(giftInfo.data.giftId, out MessageGiftItem item) ? item.giftName : giftInfo.data.giftId.ToString();
            GiftDrop.GiftDropHandler.GetInstance().DropGift(giftInfo, giftName);
            PlayRele(giftInfo.data.giftId);
        }

        /// <summary>
        /// The gifts of the second client's room message (event 0x42): each drops and triggers its expression and
        /// motion.
        /// </summary>
        public void ReceivePriveniaGift(string str)
        {
            PriveniaTMessage<PriveniaRoomLiveData> message = JsonUtility.FromJson<PriveniaTMessage<PriveniaRoomLiveData>>(str);
            foreach (CdMsg.gift_feed feed in message.data.gift_feeds)
            {
                GiftDrop.GiftDropHandler.GetInstance().DropPriveniaGift(feed);
                PlayRele(int.Parse(feed.gift_id));
            }
        }

        /// <summary>
        /// Plays the gift's expression and motion when triggers are on for the platform and the gift, and they were
        /// chosen for the role on show. A clip still playing is not cut off by a gift.
        /// </summary>
        private void PlayRele(int giftId)
        {
            LiveGiftConfig config = LiveConfigData.data.GetCurLiveConfig();
            if (config == null || !config.releEnable)
            {
                return;
            }
            GiftReleConfig rele = config.FindReleConfig(giftId);
            if (rele == null || !rele.enable || rele.roleId != SceneData.data.cache.roleIndex)
            {
                return;
            }
            GiftReleHandler.PlayMedia(rele.expId, rele.expType, false);
            GiftReleHandler.PlayMedia(rele.actionId, rele.actionType, false);
        }
    }
}
