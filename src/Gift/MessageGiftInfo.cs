using System;
using System.Collections.Generic;

namespace Gift
{
    // JSON messages of the host live client about gifts (parsed with JsonUtility, so the field names
    // are the message's keys).

    /// <summary>
    /// One gift of the room's gift list.
    /// </summary>
    [Serializable]
    public class MessageGiftItem
    {
        public int giftId;
        public string giftName;
        public int giftPrice;
        /// <summary>
        /// The wallet the gift is paid from; 2 is a free gift.
        /// </summary>
        public int payWalletType;
    }

    [Serializable]
    public class MessageGiftData
    {
        public MessageGiftItem[] giftList = new MessageGiftItem[0];
    }

    /// <summary>
    /// The gift-list message (msg_gift_liseners_list): {eventId, data {giftList}}.
    /// </summary>
    [Serializable]
    public class MessageAllGiftInfo
    {
        public int eventId;
        public MessageGiftData data;
    }

    /// <summary>
    /// One gift sent in the room: which gift, how many, by whom. comboKey groups the sends of one
    /// combo.
    /// </summary>
    [Serializable]
    public class MessageSendGiftItem
    {
        public int giftId;
        public int batchSize;
        public string comboKey;
        public string liveId;
        public string userId;
        public string userHeadUrl;
    }

    /// <summary>
    /// The gift message (msg_gift): {eventId, data {giftId, batchSize, ...}}.
    /// </summary>
    [Serializable]
    public class MessageSendGiftInfo
    {
        public int eventId;
        public MessageSendGiftItem data;
    }
}
