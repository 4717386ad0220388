using System;
using System.Collections.Generic;
using CdMsg;

// JSON messages exchanged with the host live client through ProcessSender (FentaroMsgManager,
// PriveniaMsgManager). They are read and written with JsonUtility, so class fields are the message
// keys and must keep these names.

/// <summary>
/// The part every message has: which event it is.
/// </summary>
[Serializable]
public class PriveniaEventMessage
{
    public int eventId;
}

/// <summary>
/// A message whose data has the type T.
/// </summary>
[Serializable]
public class PriveniaTMessage<T> : PriveniaEventMessage
{
    public T data;
}

/// <summary>
/// Data of the plain messages: transparency on/off as "True"/"False", whether the role can take
/// gifts, and the live id of the live start/end events.
/// </summary>
[Serializable]
public class Data
{
    public string transparency;
    public bool actorEnableGift;
    public string liveId;
}

[Serializable]
public class PriveniaMessage : PriveniaTMessage<Data>
{
}

/// <summary>
/// The current role sent to the host: type "image", the role's id and name, and roleType "Preset" or
/// "User".
/// </summary>
[Serializable]
public class PriveniaDataMessageData
{
    public string type;
    public string id;
    public string name;
    public string roleType;
}

[Serializable]
public class PriveniaDataMessage : PriveniaTMessage<PriveniaDataMessageData>
{
}

/// <summary>
/// The host's account: the user and the tokens for the maker's services (zt_service_token and
/// zt_service_security from one host, acPassToken to exchange from the other).
/// </summary>
[Serializable]
public class PriveniaLoginMessageData
{
    public string id;
    public string userName;
    public string headUrl;
    public string acPassToken;
    public string zt_service_token;
    public string zt_service_security;
}

[Serializable]
public class PriveniaLoginMessage : PriveniaTMessage<PriveniaLoginMessageData>
{
}

[Serializable]
public class LiveIdData
{
    public string liveId;
}

/// <summary>
/// The room's news: the gifts just sent.
/// </summary>
[Serializable]
public class PriveniaRoomLiveData
{
    public List<gift_feed> gift_feeds = new List<gift_feed>();
}

/// <summary>
/// One gift of the room's gift library; unitPrice is the price of one.
/// </summary>
[Serializable]
public class PriveniaGift
{
    public int id;
    public string name;
    public int unitPrice;
}

[Serializable]
public class PriveniaGiftLib
{
    public List<PriveniaGift> gifts = new List<PriveniaGift>();
}

/// <summary>
/// The room's commodity list (event 0x44). PriveniaMsgManager keeps the latest one; nothing reads
/// its fields, so none are declared.
/// </summary>
[Serializable]
public class CommodityLib
{
}

/// <summary>
/// The commodities to put on view (event 0x45).
/// </summary>
[Serializable]
public class CommodityPutOnData
{
    public List<string> commodity_ids = new List<string>();
}

/// <summary>
/// Event ids of the messages with the first host live client (FentaroMsgManager). The values follow
/// the second client's ids that PriveniaMsgManager writes out (0x10 heartbeat in both directions,
/// 0x11 transparency, 0x20/0x21 live start/end, 0x22 show window, 0x23 role info, 0x30 account request
/// and close, 0x31 account, 0x40 gift list, 0x42 gifts sent), the same events under other names.
/// </summary>
public enum AcMessageType
{
    msg_beats = 0x10,
    msg_hide_change = 0x10,
    msg_change_alpha = 0x11,
    msg_query_change = 0x20,
    msg_end_query_change = 0x21,
    msg_show_window = 0x22,
    msg_valid_role_type = 0x23,
    msg_read_config = 0x30,
    msg_send_login_info = 0x31,
    msg_gift_liseners_list = 0x40,
    msg_gift = 0x42,
}
