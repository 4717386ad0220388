using System;

namespace CdMsg
{
    /// <summary>
    /// Sender of a gift feed in the host live client's room message.
    /// </summary>
    [Serializable]
    public class gift_user_info
    {
        public string user_id;
    }

    /// <summary>
    /// One gift feed of the host live client's room message (PriveniaRoomLiveData.gift_feeds); the
    /// field names are the message's keys. gift_id is the gift's number as text.
    /// </summary>
    [Serializable]
    public class gift_feed
    {
        public string gift_id;
        public int batch_size;
        public int combo_count;
        public string merge_key;
        public gift_user_info user_info;
    }
}
