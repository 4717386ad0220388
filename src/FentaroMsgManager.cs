/*
 * Carries JSON messages between the host live client and this app. MsgHandle is the entry point:
 * its first call starts a heartbeat coroutine and a live timer, and every call reads eventId and
 * dispatches on it. Handled events log BI live start and end, exchange tokens and save user data
 * on login, show the window, close the UI, and forward gift messages to Gift.GiftManager through
 * ProcessSender. The Send methods serialise a PriveniaMessage and pass it to
 * DoProcessFentaroLiveMsg.
 */
using UnityEngine;
using CdMsg;
using System.Collections.Generic;
using Gift;
using System.Collections;
using System;
using System.Linq;
using BI;

public class FentaroMsgManager : MonoBehaviour
{
    private static FentaroMsgManager instance;
    public static FentaroMsgManager GetInstance()
    {
        return Instance;
    }
    /// <summary>
    /// Found lazily with FindObjectOfType and cached; null when no active instance is loaded, and
    /// once the cached object is destroyed the next call searches again.
    /// </summary>
    public static FentaroMsgManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<FentaroMsgManager>();
            }
            return instance;
        }
    }
    /// <summary>
    /// One WaitForSeconds is reused on every loop of the heartbeat. It runs on scaled time, so with
    /// Time.timeScale at 0 the beats stop.
    /// </summary>
    private WaitForSeconds forSeconds = new WaitForSeconds(1f);
    /// <summary>
    /// Makes MsgHandle start the heartbeat coroutine only once; nothing shown sets it back to
    /// false.
    /// </summary>
    private bool isConnectBeats;
    /// <summary>
    /// Lets msg_hide_change send the role-type check at most once, and only after scene data with a
    /// cache exists; until then each such message tries again.
    /// </summary>
    private bool isSendValidGiftInfo;

    /// <summary>
    /// Sends a heartbeat every second for as long as the object lives. After more than three failed
    /// sends in a row, which is the fourth failure, the fentaro UI is closed. Any successful send
    /// resets the counter.
    /// </summary>
    System.Collections.IEnumerator ConnectBeatsCheck()
    {
        while (true)
        {
            // The beat message never changes, so it is serialised on the first pass and the cached
            // string is reused after that.
            if (string.IsNullOrEmpty(acMsgStr))
            {
                PriveniaMessage message = new PriveniaMessage
                {
                    eventId = (int)AcMessageType.msg_beats,
                    data = new Data
                    {
                    }
                };
                acMsgStr = JsonUtility.ToJson(message);
            }
            bool isok = ProcessSender.Instance.DoProcessFentaroLiveMsg(acMsgStr);

            if (isok)
            {
                noReplyTimes = 0;
            }
            else 
            {
                noReplyTimes++;
                // The counter keeps growing while sends fail, so from the fourth failure on, Close
                // is called again on every failed beat, once a second, until a send succeeds.
                if (noReplyTimes > 3 && AppVar.IsFentaroLive && UIProcess.GetInstance() != null)
                {
                    UIProcess.GetInstance().Close();
                }
            }
            yield return forSeconds;
        }
    }
    /// <summary>
    /// DateTime ticks (100 ns units) marking the start of the current live; set on the first
    /// message and again on each msg_query_change that carries a liveId.
    /// </summary>
    private long lastCheckFaceTicks;
    private int noReplyTimes;
    private string acMsgStr;
    /// <summary>
    /// Latest gift list from msg_gift_liseners_list. It is used only to look up a gift's details
    /// when a sent gift is logged, and is null until that message arrives.
    /// </summary>
    private MessageAllGiftInfo messageAllGift;

    public void MsgHandle(string str)
    {
        if (!isConnectBeats)
        {
            StartCoroutine(ConnectBeatsCheck());
            lastCheckFaceTicks = DateTime.Now.Ticks;
            isConnectBeats = true;
        }
        int eventId = JsonUtility.FromJson<PriveniaEventMessage>(str).eventId;
        // For msg_send_login_info only the event is logged, not the body, which carries the user
        // id and pass token.
        Debug.Log("MsgHandle AcLivemsg." + (eventId == (int)AcMessageType.msg_send_login_info ? "" : str));
        Debug.Log("MsgHandle AcLivemsg.eventId:" + eventId);
        switch (eventId)
        {
            case (int)AcMessageType.msg_hide_change:
                if (!isSendValidGiftInfo && AppMain.SceneData.data!= null && AppMain.SceneData.data.cache != null)
                {
                    isSendValidGiftInfo = true;
                    // The cached roleType number is cast to AppMain.RoleType and checked against
                    // the global config. The result goes back to the host as msg_valid_role_type.
                    bool valid = Config.GlobalConfigData.GlobalConfig().ValidRoleType((AppMain.RoleType)AppMain.SceneData.data.cache.roleType);
                    SendValidRoleTypeFentaroMsg(valid);
                }
                break;
            case (int)AcMessageType.msg_query_change:
                {
                    var message = JsonUtility.FromJson<PriveniaMessage>(str);
                    Debug.Log("AcMsgHandle:\n" + str);
                    if (!string.IsNullOrEmpty(message.data.liveId))
                    {
                        lastCheckFaceTicks = DateTime.Now.Ticks;
                        BI.BILog.Instance().LogEvent_StartLive("FENTARO_LIVE_MATE", message.data.liveId);
                    };
                }
                break;
            case (int)AcMessageType.msg_end_query_change:
                {
                    Debug.Log("AcMsgHandle:\n" + str);
                    var message = JsonUtility.FromJson<PriveniaMessage>(str);
                    if (!string.IsNullOrEmpty(message.data.liveId))
                    {
                        var endTime = System.DateTime.Now;
                        var startTime = endTime.Ticks;
                        // Dividing ticks by 10000 gives milliseconds: a live started 90 s ago
                        // spans 900,000,000 ticks and is logged as 90,000. With no earlier
                        // msg_query_change, the span is measured from the first message this
                        // object handled.
                        long spendtime = (startTime - lastCheckFaceTicks) / 10000;
                        BI.BILog.Instance().LogEvent_EndLive("FENTARO_LIVE_MATE", message.data.liveId, spendtime);
                    };
                }
                break;
            case (int)AcMessageType.msg_show_window:
                Debug.Log("AcMsgHandle:\n" + str);
                WindowsTools.ShowWindow(WindowsTools.ThisWnd, 1);
                WindowsTools.SetWindowForeground(WindowsTools.ThisWnd, false);
                break;
            case (int)AcMessageType.msg_read_config:
                Debug.Log("AcMsgHandle:\n" + str);
                if (AppVar.IsFentaroLive && UIProcess.GetInstance() != null)
                {
                    UIProcess.GetInstance().Close();
                };
                break;
            case (int)AcMessageType.msg_send_login_info:
                {
                    var message = JsonUtility.FromJson<PriveniaLoginMessage>(str);
                    if (!string.IsNullOrEmpty(message.data.id))
                    {
                        Debug.Log("0x00000031: " +
                            "id:" + message.data.id +
                            ",name:" + message.data.userName);
                        // TokenTranslate takes the user id, the pass token and this device's
                        // unique identifier and returns stToken and stSecurity through out
                        // parameters. When it returns false, nothing is stored and only a log line
                        // is written.
                        HttpHelper.SetValidation();
                        string stToken, stSecurity;
                        bool isLogin = HttpHelper.TokenTranslate(message.data.id, message.data.acPassToken, SystemInfo.deviceUniqueIdentifier
                            , out stToken, out stSecurity);
                        if (isLogin)
                        {
                            // Json2Instance runs before the field writes and Instance2Json after
                            // them, so the assignments land on the UserData.Data that
                            // Instance2Json then writes.
                            Login.UserData.Json2Instance();
                            Login.UserData.Data.user.id = message.data.id;
                            Login.UserData.Data.user.name = message.data.userName;
                            Login.UserData.Data.user.token = message.data.acPassToken;
                            Login.UserData.Data.user.stToken = stToken;
                            Login.UserData.Data.user.stSecurity = stSecurity;
                            Login.UserData.Data.user.avatar = message.data.headUrl;
                            Login.UserData.Instance2Json();
                            if (ObjUser.GetInstance() != null)
                            {
                                ObjUser.GetInstance().RefreshLoginUser();
                            }
                        }
                        else
                        {
                            Debug.Log("stToken: IsNullOrEmpty");
                        }
                    }
                }
                break;
            case (int)AcMessageType.msg_gift_liseners_list:
                // The raw JSON is forwarded unchanged. The target is named only by strings, so
                // renaming the gift manager or its methods is not caught by the compiler here.
                ProcessSender.Instance.DoProcessCall(
                new CdMsg.FunCall()
                {
                    Namespace = "Gift",
                    className = "GiftManager",
                    MethodName = "SetAllGiftInfo",
                    parameters = new FunParam[]{
                    new FunParam(){
                            StringValue = str
                        }
                    }
                });
                messageAllGift = JsonUtility.FromJson< MessageAllGiftInfo>(str);
                break;
            case (int)AcMessageType.msg_gift:
                Debug.Log("Fentaro gift msg:\n" + str);
                MessageSendGiftInfo giftInfo= JsonUtility.FromJson<MessageSendGiftInfo>(str);
                ProcessSender.Instance.DoProcessCall(
                new CdMsg.FunCall()
                {
                    Namespace = "Gift",
                    className = "GiftManager",
                    MethodName = "ReceiveGift",
                    parameters = new FunParam[]{
                    new FunParam(){
                            StringValue = str
                        }
                    }
                });
                // The gift is forwarded to ReceiveGift either way; BI logging happens only when a
                // live config of type 0 is found.
                if (AppMain.LiveConfigData.data.GetLiveConfigFromType(0, out var liveConfig))
                {
                    AppMain.GiftDropConfig dropconfig = liveConfig.FindDropConfig(giftInfo.data.giftId);
                    MessageGiftItem giftItem = null;
                    if (messageAllGift != null && messageAllGift.data != null && messageAllGift.data.giftList!= null)
                    {
                        // giftItem stays null when no gift list has arrived yet or the giftId is
                        // not in it, and the BI call then gets null.
                        giftItem = messageAllGift.data.giftList.FirstOrDefault((g) => g.giftId == giftInfo.data.giftId);
                    }
                    // The physics flag comes from the gift's drop config when one exists,
                    // otherwise from the global GiftDropData default.
                    BI.BILog.Instance().LogEvent_REF_SEND_GIFT(giftInfo, giftItem ,liveConfig.dropEnable, dropconfig == null ? AppMain.GiftDropData.data.GetConfig().enablePhysics : dropconfig.enablePhysics);

                }
                break;
            default:
                break;
        }
    }
    public void SendTransparencyFentaroMsg(bool value)
    {
        Debug.Log("SendTransparencyFentaroMsg:\n" + value.ToString());
        // bool.ToString yields "True" or "False", so transparency is sent as one of those two
        // strings.
        string sendStr = JsonUtility.ToJson(new PriveniaMessage
        {
            eventId = (int)AcMessageType.msg_change_alpha,
            data = new Data
            {
                transparency = value.ToString()
            }
        });

        ProcessSender.Instance.DoProcessFentaroLiveMsg(sendStr);
    }
    public void SendValidRoleTypeFentaroMsg(bool value)
    {
        Debug.Log("SendValidRoleTypeFentaroMsg:\n" + value.ToString());
        string sendStr = JsonUtility.ToJson(new PriveniaMessage
        {
            eventId = (int)AcMessageType.msg_valid_role_type,
            data = new Data
            {
                actorEnableGift = value
            }
        });

        ProcessSender.Instance.DoProcessFentaroLiveMsg(sendStr);
    }
    /// <summary>
    /// Sends msg_read_config with no data. When the host sends the same event back, the fentaro UI is
    /// closed.
    /// </summary>
    public void SendRequestAccountFentaroMsg()
    {
        Debug.Log("FentaroLiveMsgSend SendRequestAccountFentaroMsg\n");
        string sendStr = JsonUtility.ToJson(new PriveniaMessage
        {
            eventId = (int)AcMessageType.msg_read_config,
        });

        ProcessSender.Instance.DoProcessFentaroLiveMsg(sendStr);
    }
}
