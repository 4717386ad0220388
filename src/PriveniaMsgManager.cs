/*
 * Exchanges JSON messages with a host process, using hex event ids. Outgoing requests are
 * serialized with JsonUtility and passed to ProcessSender.DoProcessPriveniaMsg, and incoming text
 * arrives through MsgHandle. MsgHandle reads the event id first, then parses the same string again
 * as a typed wrapper. It either stores the payload in public fields or forwards the raw string to
 * other code through DoProcessCall. Account, gift, room and commodity data are kept on the scene
 * instance, and the room-gift handler reads the gift library stored by an earlier 0x40 message.
 * When AppVar.IsNewPriveniaLive is set, a heartbeat sent once a second closes the UI after
 * repeated send failures.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using System;
using BI;
using AppMain;
using CdMsg;
using Gift;
using Debug = UnityEngine.Debug;

public class PriveniaMsgManager : MonoBehaviour
{
    /// <summary>
    /// Filled on first access by a scene search. Both Instance and GetInstance share this cache.
    /// </summary>
    private static PriveniaMsgManager instance;

    public static PriveniaMsgManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<PriveniaMsgManager>();
            return instance;
        }
    }
    
    public static PriveniaMsgManager GetInstance()
    {
        if(instance == null)
            instance = FindObjectOfType<PriveniaMsgManager>();
        return instance;
    }

    [HideInInspector]
    public PriveniaLoginMessageData priveniaUser;
    [HideInInspector]
    public PriveniaRoomLiveData priveniaLiveRoom;
    [HideInInspector]
    public CommodityLib commodityLib;
    [HideInInspector]
    public PriveniaGiftLib priveniaGiftLib;

    [HideInInspector]
    public string liveId = null;
    /// <summary>
    /// Set when the heartbeat starts and again on each start-live message. The stop-live handler
    /// measures the live duration from it.
    /// </summary>
    private long lastCheckFaceTicks;
    /// <summary>
    /// Counts consecutive heartbeat sends that DoProcessPriveniaMsg reported as failed. It resets
    /// to zero on any success.
    /// </summary>
    private int noReplyTimes = 0;
    /// <summary>
    /// One instance is reused by every heartbeat iteration rather than a new one being created each
    /// second.
    /// </summary>
    WaitForSeconds forSeconds = new WaitForSeconds(1f);

    // Start is called before the first frame update
    void Start()
    {
        // The heartbeat only runs in this mode. Otherwise the component is disabled, and the gift
        // library request below is still sent in both cases.
        if(AppVar.IsNewPriveniaLive)
        {
            //候补定时检测
            StartCoroutine(ConnectBeatsCheck());
            lastCheckFaceTicks = DateTime.Now.Ticks;
        }
        else
            enabled = false;
        
        SendRequestGiftLibListMsg();
    }

    /// <summary>
    /// Loops for the component's lifetime, sending a 0x10 event each second. Example: four failed
    /// sends in a row push noReplyTimes to 4, which passes the limit of 3 and closes the UI.
    /// </summary>
    IEnumerator ConnectBeatsCheck()
    {
        while (true)
        {
            PriveniaMessage oMsg = new PriveniaMessage() { eventId = 0x10, data = new Data() };
            string jsonStr = JsonUtility.ToJson(oMsg);
            if (ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr))
                noReplyTimes = 0;
            else
            {
                noReplyTimes++;
                if (noReplyTimes > 3)
                {
                    if (AppVar.IsNewPriveniaLive)
                    {
                        if (UIProcess.GetInstance() != null)
                            UIProcess.GetInstance().Close();
                    }
                }
            }
            yield return forSeconds;
        }
    }

    //消息处理
    public void MsgHandle(string str)
    {
        // This first parse only reads eventId. Each case below parses the string again with the
        // payload type it needs.
        PriveniaEventMessage priveniaMsg = JsonUtility.FromJson<PriveniaEventMessage>(str);
        Debug.Log("MsgHandle priveniaMsg.eventId:\n" + priveniaMsg.eventId);
        switch (priveniaMsg.eventId)
        {
            //隐藏任务栏图标
            case 0x10:
                {
                    // Hides the task bar entries of both the receiving window and this app's own
                    // window.
                    WindowsTools.HideTaskBar(ProcessSender.Instance.RcvWnd);
                    WindowsTools.HideTaskBar(WindowsTools.ThisWnd);
                }
                break;
            //开始直播
            case 0x20:
                {
                    Debug.Log("PriveniaMsgHandle:\n" + str);
                    PriveniaTMessage<LiveIdData> oMsgData = JsonUtility.FromJson<PriveniaTMessage<LiveIdData>>(str);
                    // Start-live messages with an empty liveId are ignored, so liveId and the
                    // timer keep their previous values.
                    if (!string.IsNullOrEmpty(oMsgData.data.liveId))
                    {
                        liveId = oMsgData.data.liveId;
                        // Restarts the duration clock so the matching stop-live message measures
                        // from this moment.
                        lastCheckFaceTicks = DateTime.Now.Ticks;
                        BILog.Instance().LogEvent_StartLive("FENRELIN_LIVE_MATE", oMsgData.data.liveId);
                        if (AppVar.IsNewUser)
                            ProcessSender.Instance.DoProcessCall(new FunCall() { Namespace = "", className = "BackgroundCanvas", MethodName = "SetLiveToast", parameters = new FunParam[] { new FunParam() { BoolValue = false.ToString() } } });
                    }
                }
                break;
            //停止直播
            case 0x21:
                {
                    Debug.Log("PriveniaMsgHandle:\n" + str);
                    PriveniaTMessage<LiveIdData> oMsgData = JsonUtility.FromJson<PriveniaTMessage<LiveIdData>>(str);
                    if (!string.IsNullOrEmpty(oMsgData.data.liveId))
                    {
                        liveId = null;
                        // Converts elapsed ticks to milliseconds at 10,000 ticks per millisecond.
                        // Example: 36,000,000,000 ticks gives 3,600,000 ms, which is one hour.
                        var currentTicks = (DateTime.Now.Ticks - lastCheckFaceTicks) / TimeSpan.TicksPerMillisecond;
                        BILog.Instance().LogEvent_EndLive("FENRELIN_LIVE_MATE", oMsgData.data.liveId, currentTicks);
                    }
                }
                break;
            //本程序窗口显示在最前
            case 0x22:
                {
                    Debug.Log("PriveniaMsgHandle:\n" + str);
                    WindowsTools.ShowWindow(WindowsTools.ThisWnd, 1);
                    WindowsTools.SetWindowForeground(WindowsTools.ThisWnd, false);
                }
                break;
            //关闭本程序
            case 0x30:
                {
                    Debug.Log("PriveniaMsgHandle:\n" + str);
                    if (AppVar.IsNewPriveniaLive)
                    {
                        if (UIProcess.GetInstance() != null)
                            UIProcess.GetInstance().Close();
                    }
                }
                break;
            //接收账号信息
            case 0x31:
                {
                    PriveniaTMessage<PriveniaLoginMessageData> oMsgData = JsonUtility.FromJson<PriveniaTMessage<PriveniaLoginMessageData>>(str);
                    // User data is copied into Login.UserData only when the message carries a
                    // non-empty id. Otherwise the earlier values stay.
                    if (!string.IsNullOrEmpty(oMsgData.data.id))
                    {
                        Debug.Log("0x00000031: id:" + oMsgData.data.id + ",name:" + oMsgData.data.userName);
                        priveniaUser = oMsgData.data;
                        Login.UserData.Data.user.id = oMsgData.data.id;
                        Login.UserData.Data.user.name = oMsgData.data.userName;
                        Login.UserData.Data.user.avatar = oMsgData.data.headUrl;
                        Login.UserData.Data.user.stToken = oMsgData.data.zt_service_token;
                        Login.UserData.Data.user.stSecurity = oMsgData.data.zt_service_security;
                    }
                }
                break;
            //直播间礼物列表
            case 0x40:
                {
                    PriveniaTMessage<PriveniaGiftLib> oMsgData = JsonUtility.FromJson<PriveniaTMessage<PriveniaGiftLib>>(str);
                    // Kept so that later 0x42 room messages can look up gift names and prices by
                    // id.
                    priveniaGiftLib = oMsgData.data;
                    //将礼物列表数据传递到前端
                    ProcessSender.Instance.DoProcessCall(new FunCall()
                    {
                        Namespace = "Gift",
                        className = "GiftManager",
                        MethodName = "SetAllPriveniaGiftInfo",
                        parameters = new FunParam[] { new FunParam() { StringValue = str } }
                    });
                }
                break;
            //直播间礼物信息
            case 0x42:
                {
                    PriveniaTMessage<PriveniaRoomLiveData> oMsgData = JsonUtility.FromJson<PriveniaTMessage<PriveniaRoomLiveData>>(str);
                    priveniaLiveRoom = oMsgData.data;
                    // The raw message is forwarded and analytics logged only when the room update
                    // actually contains gift feeds.
                    if (priveniaLiveRoom.gift_feeds != null && priveniaLiveRoom.gift_feeds.Count > 0)
                    {
                        //将礼物数据传递到前端
                        ProcessSender.Instance.DoProcessCall(new FunCall()
                        {
                            Namespace = "Gift",
                            className = "GiftManager",
                            MethodName = "ReceivePriveniaGift",
                            parameters = new FunParam[] { new FunParam() { StringValue = str } }
                        });
                        LiveGiftConfig config;
                        // Analytics is sent only when a live config exists for the FENRELIN start
                        // type.
                        if (LiveConfigData.data.GetLiveConfigFromType((int)LiveStartType.FENRELIN, out config))
                        {
                            // One analytics event is logged per gift feed entry.
                            foreach (var priveniaGift in priveniaLiveRoom.gift_feeds)
                            {
                                // May return null. The physics flag below then falls back to the
                                // global gift drop config.
                                GiftDropConfig giftDropConfig = config.FindDropConfig(priveniaGift.gift_id);
                                // gift_id arrives as a string and is parsed to an int, both here
                                // and for the lookup in the stored gift library.
                                MessageSendGiftInfo giftInfo = new MessageSendGiftInfo()
                                {
                                    data = new MessageSendGiftItem()
                                    {
                                        giftId = int.Parse(priveniaGift.gift_id),
                                        userId = priveniaGift.user_info.user_id,
                                        liveId = liveId,
                                        batchSize = priveniaGift.batch_size,
                                    },
                                };
                                // Stays null when the stored library is empty or has no gift with
                                // this id. The event is then logged without name and price.
                                MessageGiftItem giftItem = null;
                                if (priveniaGiftLib.gifts != null && priveniaGiftLib.gifts.Count > 0)
                                {
                                    PriveniaGift item = priveniaGiftLib.gifts.Find((f) => { return f.id == giftInfo.data.giftId; });
                                    if (item != null)
                                    giftItem = new MessageGiftItem() {
                                        giftId = item.id,
                                        giftName = item.name,
                                        giftPrice = item.unitPrice
                                    };
                                }

                                BI.BILog.Instance().LogEvent_REF_SEND_GIFT(giftInfo, giftItem,
                                    config.dropEnable, giftDropConfig == null ? AppMain.GiftDropData.data.GetConfig().enablePhysics : giftDropConfig.enablePhysics);
                            }
                        }
                    }
                }
                break;
            //变更商品信息
            case 0x44:
                {
                    PriveniaTMessage<CommodityLib> data = JsonUtility.FromJson<PriveniaTMessage<CommodityLib>>(str);
                    // Only stored here. Nothing else in this handler forwards commodity data.
                    commodityLib = data.data;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sends event 0x11 with the flag written as the string "True" or "False".
    /// </summary>
    public void SendTransparencyPriveniaMsg(bool value)
    {
        Debug.Log("PriveniaMsgSend:\n" + value);
        string jsonStr = JsonUtility.ToJson(new PriveniaMessage()
        {
            eventId = 0x11,
            data = new Data() {transparency = value.ToString() }
        });
        ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr);
    }

    public void SendRequestAccountPriveniaMsg()
    {
        Debug.Log("PriveniaMsgSend SendRequestAccountPriveniaMsg\n");
        string jsonStr = JsonUtility.ToJson(new PriveniaMessage()
        {
            eventId = 0x30
        });
        ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr);
    }

    /// <summary>
    /// Wraps the given payload in event 0x23. The send result is not checked.
    /// </summary>
    public void SendDataWithPriveniaMsg(PriveniaDataMessageData data)
    {
        string jsonStr = JsonUtility.ToJson(new PriveniaDataMessage()
        {
            eventId = 0x23,
            data = data
        });
        ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr);
        Debug.Log("PriveniaMsgSend:\n" + jsonStr);
    }

    /// <summary>
    /// Loads SceneData from JSON if it is not yet in memory. It sends nothing when there is no
    /// cached scene data.
    /// </summary>
    public void SendCacheRoleInfoWithPriveniaMsg() {
        if (SceneData.data == null)
            SceneData.Json2Instance();
        SceneCache cacheData = SceneData.data.cache;
        if (cacheData != null)
        {
           // Tab index 0 is reported as a preset role, and any other tab as a user role.
           SendDataWithPriveniaMsg(new PriveniaDataMessageData
            {
                type = "image",
                id = cacheData.roleIndex,
                name = cacheData.roleName,
                roleType = cacheData.tabIndex == 0 ? "Preset" : "User"
            }); }
        }

       
    //请求商品列表
    public void SendRequestCommodityListMsg()
    {
        Debug.Log("PriveniaMsgSend SendRequestItemListMsg\n");
        string jsonStr = JsonUtility.ToJson(new PriveniaEventMessage() { eventId = 0x43 });
        ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr);
    }

    //请求上架视图
    public void SendRequestCommodityPutOnMsg(List<string> ids)
    {
        Debug.Log("PriveniaMsgSend SendRequestCommodityPutOnMsg\n");
        // The id list is serialized as commodity_ids under event 0x45.
        string jsonStr = JsonUtility.ToJson(new PriveniaTMessage<CommodityPutOnData>() { eventId = 0x45, data = new CommodityPutOnData() { commodity_ids = ids } });
        ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr);
    }

    //请求直播间礼物信息
    public void SendRequestGiftLibListMsg()
    {
        // Sends a bare event 0x30 with no payload. Start calls it on every launch.
        Debug.Log("PriveniaMsgSend SendRequestGiftLibListMsg\n");
        string jsonStr = JsonUtility.ToJson(new PriveniaEventMessage() { eventId = 0x30 });
        ProcessSender.Instance.DoProcessPriveniaMsg(jsonStr);
    }

}
