/*
 * Connects the app to a native messaging library and a REST backend. InitData picks the production
 * or staging base URL and fetches the full gift catalogue, which it passes to another component
 * through CdMsg. It then requests the user's live session and stores the live id, first ticket and
 * enter-room attachment. StartLink configures the native library, initialises it with the current
 * user's credentials and registers ServerMessageHandle, and the static isLink flag records the
 * result. Each Send*Msg method builds a protobuf message that SendMsg wraps and sends as Base64,
 * while incoming messages are decoded, parsed by type and raised as PureMVC notifications.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using Google.Protobuf;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;

public class KLink : MonoBehaviour
{
    private string stagingUrl = "http://api-staging.example/";
    private string prodUrl = "https://api.example/";
    /// <summary>
    /// LiveId, Ticket and EnterRoomAttach are set by GetUserLiveIdStr from a successful startPlay
    /// response and stay unchanged when that call fails early.
    /// </summary>
    private string LiveId;
    private string Ticket;
    private string EnterRoomAttach;

    /// <summary>
    /// InitData chooses this base URL, and every REST helper prepends it to its path, so the
    /// helpers need InitData to have run first.
    /// </summary>
    private string url;

    /// <summary>
    /// Cache filled lazily by GetInstance.
    /// </summary>
    private static KLink instance;

    /// <summary>
    /// Passed by reference to klink_config, so the order and types of its fields form the layout
    /// that the native side reads.
    /// </summary>
    public struct klink_set
    {
        public string kpn;
        public string kpf;
        public string sub_biz;
        public bool logEnable;
        public string logPath;
        public string domain;
        public string ip;
        public string port;
    };

    /// <summary>
    /// domain, ip and port are comma-joined from the static arrays below; for example, the three ip
    /// entries become one string with two commas. Static fields are initialised before any
    /// instance, so those arrays are already set when this initializer runs.
    /// </summary>
    private klink_set set = new klink_set()
    {
        kpn = "FENTARO_APP.LIVE.PC",
        kpf = "WINDOWS_PC",
        sub_biz = "mainApp",
        logEnable = true,
        logPath = "D://klink_log",
        domain = string.Join(",", domain),
        ip = string.Join(",", ip),
        port = string.Join(",", port),
    };

    /// <summary>
    /// Library name shared by every DllImport in this class.
    /// </summary>
    private const string STR_KLINK_SDK = "klink_interface";

    /// <summary>
    /// Command and SubBiz are handed to klink_init by StartLink.
    /// </summary>
    static string Command = "FaceAssistant.Virtual.CsCmd";
    static string SubBiz = "mainApp";
    static string[] domain = new String[] { "link.example", };
    static string[] ip = new String[] { "203.0.113.10", "203.0.113.11", "203.0.113.12", };
    static string[] port = new String[] { "80", "443", "14000", };

    /// <summary>
    /// Appends timestamped entries to a text file placed beside Unity's player log; StartLink,
    /// SendMsg, the senders and ServerMessageHandle all trace through it.
    /// </summary>
    public class Logger
    {
        private static string fullPath;
        private static bool init = false;
        private static bool enable = true;
        private static readonly object sync = new object();
        /// <summary>
        /// Builds the path by replacing Player.log in Unity's console log path with klinkLog.txt
        /// and creates an empty file if none exists. It runs once, inside the lock taken by Log.
        /// </summary>
        private static void Init()
        {
            fullPath = Application.consoleLogPath.Replace("Player.log", "klinkLog.txt");

            if (!File.Exists(fullPath))
            {
                FileStream fs = File.Create(fullPath); fs.Close();
            }

            init = true;
        }

        /// <summary>
        /// Each entry is a separator line, the current time and the text. The lock serialises the
        /// lazy Init and the appends across callers, and if the file is gone when checked, the
        /// entry is silently dropped.
        /// </summary>
        public static void Log(string text)
        {
            if (!enable)
            {
                return;
            }
            lock (sync)
            {
                if (!init)
                {
                    Init();
                }

                if (File.Exists(fullPath))
                {
                    using (StreamWriter sw = File.AppendText(fullPath))
                    {
                        sw.WriteLine("******************************************************************************************");
                        sw.WriteLine(System.DateTime.Now);
                        sw.WriteLine(text);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true, meaning production, unless a Staging.txt file exists under FilePath.DataPath.
    /// </summary>
    private static bool CheckLoginReleaseEnv()
    {
        return !File.Exists(FilePath.DataPath + "/Staging.txt");
    }

    public void InitData()
    {
        // url has to be set before the requests below, because each one builds its address from
        // it.
        url = CheckLoginReleaseEnv() ? prodUrl : stagingUrl;
        // Loads the user data that both requests read from Login.UserData.Data.
        Login.UserData.Json2Instance();
        var gitStr = GetAllGiftStr();
        // The gift text goes to GiftManager.SetAllGiftInfo as its only string parameter, even when
        // the fetch failed and the text is null or empty.
        CdMsg.ProcessSender.Instance.DoProcessCall(new CdMsg.FunCall()
        {
            Namespace = "Gift",
            className = "GiftManager",
            MethodName = "SetAllGiftInfo",
            parameters = new CdMsg.FunParam[]
            {
                new CdMsg.FunParam()
                {
                    StringValue = gitStr,
                }
            },
        });
        // The returned live id is discarded; what matters is the LiveId, Ticket and
        // EnterRoomAttach fields this call fills.
        GetUserLiveIdStr();
    }

    /// <summary>
    /// Posts form fields to the gift/all endpoint and returns the raw body unparsed. It returns
    /// null when there is no response or the body is empty, and an empty string when an exception
    /// is caught.
    /// </summary>
    private string GetAllGiftStr()
    {
        string str;
        try
        {
            string reqUrl = url + "/rest/zt/live/web/gift/all";
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("kpn", "FENTARO_APP");
            dic.Add("subBiz", "mainApp");
            dic.Add("kpf", "WINDOWS_PC");
            dic.Add("visitorId", Login.UserData.Data.user.id);
            var headers = new Dictionary<string, string>();
            var resp = HttpHelper.CreatePostHttpResponse(reqUrl, dic, "https://www.site.example/", headers);
            if (resp == null)
            {
                return null;
            }
            str = HttpHelper.GetResponseString(resp);
            if (String.IsNullOrEmpty(str))
            {
                Debug.Log("错误");
                return null;
            }
            return str;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return "";
        }
    }

    /// <summary>
    /// Requests startPlay with the user's id, device id and token. It returns null when there is no
    /// response, the body is empty or result is not "1", and an empty string on any exception, such
    /// as a missing JSON key.
    /// </summary>
    private string GetUserLiveIdStr()
    {
        string str;
        try
        {
            string reqUrl = url + "/rest/zt/live/web/startPlay";
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("kpn", "FENTARO_APP");
            dic.Add("subBiz", "mainApp");
            dic.Add("kpf", "WINDOWS_PC");
            dic.Add("userId", Login.UserData.Data.user.id);
            dic.Add("did", SystemInfo.deviceUniqueIdentifier);
            dic.Add("fentaro.midground.api_st", Login.UserData.Data.user.stToken);
            dic.Add("visitorId", Login.UserData.Data.user.id);
            dic.Add("authorId", Login.UserData.Data.user.id);
            var headers = new Dictionary<string, string>();
            var resp = HttpHelper.CreatePostHttpResponse(reqUrl, dic, "https://www.site.example/", headers);
            if (resp == null)
            {
                return null;
            }
            str = HttpHelper.GetResponseString(resp);
            if (String.IsNullOrEmpty(str))
            {
                Debug.Log("错误");
                return null;
            }
            JObject data = JsonConvert.DeserializeObject<JObject>(str);
            // The backend signals success with result "1"; any other value logs error_msg and
            // returns before any field is changed.
            if (data["result"].ToString() != "1")
            {
                Debug.Log("获取错误：" + data["error_msg"].ToString());
                return null;
            }
            LiveId = data["data"]["liveId"].ToString();
            string[] tickets = data["data"]["availableTickets"].ToObject<string[]>();
            // Only the first available ticket is kept. An empty array throws here and is caught
            // below, by which point LiveId has already been stored.
            Ticket = tickets[0];
            EnterRoomAttach = data["data"]["enterRoomAttach"].ToString();
            return data["data"]["liveId"].ToString();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return "";
        }
    }

    /// <summary>
    /// Works like GetUserLiveIdStr but for one room's gift list. It returns true and sets giftStr
    /// to the giftList JSON text only when result is "1"; in every other case giftStr stays empty
    /// and false is returned.
    /// </summary>
    private bool GetUserGiftStr(string liveId, out string giftStr)
    {
        giftStr = "";
        string str;
        try
        {
            string reqUrl = url + "/rest/zt/live/web/gift/list";
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("kpn", "FENTARO_APP");
            dic.Add("subBiz", "mainApp");
            dic.Add("kpf", "WINDOWS_PC");
            dic.Add("userId", Login.UserData.Data.user.id);
            dic.Add("did", SystemInfo.deviceUniqueIdentifier);
            dic.Add("fentaro.midground.api_st", Login.UserData.Data.user.stToken);
            dic.Add("visitorId", Login.UserData.Data.user.id);
            dic.Add("liveId", liveId);
            var headers = new Dictionary<string, string>();
            var resp = HttpHelper.CreatePostHttpResponse(reqUrl, dic, "https://www.site.example/", headers);
            if (resp == null)
            {
                return false;
            }
            str = HttpHelper.GetResponseString(resp);
            if (String.IsNullOrEmpty(str))
            {
                Debug.Log("错误");
                return false;
            }
            JObject data = JsonConvert.DeserializeObject<JObject>(str);
            if (data["result"].ToString() != "1")
            {
                Debug.Log("获取错误：" + data["error_msg"].ToString());
                return false;
            }
            giftStr = data["data"]["giftList"].ToString();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }
    }

    /// <summary>
    /// Searches the scene for a KLink on first use. Unity's null check also treats a destroyed
    /// instance as null, so a later call searches again, and the method returns null when no KLink
    /// exists.
    /// </summary>
    public static KLink GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<KLink>();
        }
        return instance;
    }

    /*
     *  WinDll导出函数
     *  1  klink_config
     *  2  klink_init
     *  3  klink_close
     *  4  send_request_data
     *  5  register_server_message
    */


    #region WinDll Method
    [DllImport(STR_KLINK_SDK)]
    static extern void klink_config(ref klink_set set);

    /// <summary>
    /// Receives the user id, token and security string along with the static Command and SubBiz.
    /// </summary>
    [DllImport(STR_KLINK_SDK)]
    static extern void klink_init(string uid, string service_token, string service_security, string command, string subbiz);

    /// <summary>
    /// Takes the Base64 text that SendMsg builds.
    /// </summary>
    [DllImport(STR_KLINK_SDK)]
    static extern void send_request_data(string request);

    [DllImport(STR_KLINK_SDK)]
    static extern void klink_close();

    // call back --
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    delegate void ServerMessageCallback(IntPtr buf, int size);
    /// <summary>
    /// Native code calls the registered function with a buffer pointer and that buffer's byte
    /// count.
    /// </summary>
    [DllImport(STR_KLINK_SDK)]
    static extern void register_server_message(
    [MarshalAs(UnmanagedType.FunctionPtr)] ServerMessageCallback callbackPointer);
    #endregion

    /// <summary>
    /// Shared by all instances. It is set true only after config, init and callback registration
    /// all return without throwing, and it is cleared by LinkBreak or by a failed StartLink.
    /// </summary>
    static bool isLink = false;

    /// <summary>
    /// Holding the delegate in a static field keeps it from being garbage-collected while native
    /// code can still call through the pointer made from it.
    /// </summary>
    static ServerMessageCallback serverMessageCallback;

    /// <summary>
    /// Returns true at once when already linked. Any exception is logged and leaves isLink false,
    /// including a missing library or entry point, which surfaces as an exception on the first
    /// native call; the next SendMsg then tries again.
    /// </summary>
    public bool StartLink()
    {
        if (isLink)
        {
            return true;
        }

        try
        {
            Logger.Log("StartLink");
            // Config is applied before init, and the message handler is registered only after init
            // returns.
            klink_config(ref set);
            Logger.Log("klink_config");

            string uid = Login.UserData.CurUser().id;
            Logger.Log("uid:" + uid);
            string service_token = Login.UserData.CurUser().stToken;
            string service_security = Login.UserData.CurUser().stSecurity;

            klink_init(uid, service_token, service_security, Command, SubBiz);
            Logger.Log("klink_init");
            serverMessageCallback = ServerMessageHandle;
            register_server_message(serverMessageCallback);
            Logger.Log("register_server_message");

            isLink = true;
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            isLink = false;
        }
        return isLink;
    }

    /// <summary>
    /// Closes only an open link and clears the flag, so a later SendMsg reconnects through
    /// StartLink.
    /// </summary>
    public void LinkBreak()
    {
        if (isLink)
        {
            klink_close();
            isLink = false;
            Logger.Log("klink_close");
        }
    }

    /// <summary>
    /// Shared final step of every Send*Msg method. It starts the link if needed, wraps the payload
    /// with its type name and room id in a VirtualCsCmd, and passes the serialized bytes as Base64
    /// text. It returns false when the link cannot be started or sending throws; true only means
    /// the native call returned.
    /// </summary>
    bool SendMsg(string roomId, string cmdType, ByteString payload)
    {
        try
        {
            if (!isLink) { StartLink(); }
            if (!isLink)
            {
                Logger.Log("Klink send msg error:连接未建立");
                return false;
            }

            var command = new Virtual.Klink.VirtualCsCmd
            {
                CmdType = cmdType,
                Payload = payload,
                RoomId = roomId
            };
            Logger.Log("Send:" + command.ToString());
            send_request_data(command.ToByteString().ToBase64());

            return true;
        }
        catch (Exception ex)
        {
            Logger.Log("Klink send msg error:" + ex);
            return false;
        }
    }

    /// <summary>
    /// In every sender, the cmdType string passed to SendMsg equals the class name of the protobuf
    /// message being sent. The exception handler covers failures while building or serialising the
    /// message.
    /// </summary>
    public bool SendEnterRoomMsg(string roomId, bool isOwner)
    {
        try
        {
            var res = new Virtual.Klink.VirtualCsEnterRoom
            {
                User = GetVirtualUser(),
                IsAnchor = isOwner,
                RoomId = roomId,
            };
            Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
            ByteString payload = res.ToByteString();

            return SendMsg(roomId, "VirtualCsEnterRoom", payload);
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            return false;
        }
    }

    /// <summary>
    /// Unlike the other senders, this one has no try/catch, so an exception while building the
    /// payload reaches the caller; failures inside SendMsg still come back as false.
    /// </summary>
    public bool SendHeartBeatMsg(string roomId, bool isOwner)
    {
        var res = new Virtual.Klink.VirtualCsHeartbeat
        {
            ClientTimestampMs = HttpHelper.CalTimestamp().ToString(),
            IsAnchor = isOwner,
        };
        Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
        ByteString payload = res.ToByteString();

        return SendMsg(roomId, "VirtualCsHeartbeat", payload);
    }

    public bool SendLeaveRoomMsg(string roomId, bool isOwner)
    {
        try
        {
            var res = new Virtual.Klink.VirtualCsLeaveRoom
            {
                User = GetVirtualUser(),
                IsAnchor = isOwner,
                RoomId = roomId,
            };
            Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
            ByteString payload = res.ToByteString();

            return SendMsg(roomId, "VirtualCsLeaveRoom", payload);
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            return false;
        }
    }

    public bool SendMultLinkInvitationMsg(string roomId, bool isOwner, string inviteId)
    {
        try
        {
            var res = new Virtual.Klink.VirtualCsLinkageInvitation
            {
                User = GetVirtualUser(),
                IsAnchor = isOwner,
                RoomId = roomId,
                InviteesId = inviteId,
            };
            Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
            ByteString payload = res.ToByteString();

            return SendMsg(roomId, "VirtualCsLinkageInvitation", payload);
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            return false;
        }
    }

    /// <summary>
    /// Sends a reply to an invitation: result goes into ResType and ownerId into AnchorId.
    /// </summary>
    public bool SendMultLinkInvitationBackMsg(string roomId, Virtual.Klink.VirtualLinkageResType result, string ownerId)
    {
        try
        {
            var res = new Virtual.Klink.VirtualCsLinkageInvitationRes
            {
                User = GetVirtualUser(),
                RoomId = roomId,
                ResType = result,
                AnchorId = ownerId,
            };
            Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
            ByteString payload = res.ToByteString();

            return SendMsg(roomId, "VirtualCsLinkageInvitationRes", payload);
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            return false;
        }
    }

    /// <summary>
    /// receiver is placed in InviteesId, next to the room id and the video room id being shared.
    /// </summary>
    public bool SendMultLinkRoomInfoMsg(string receiver, string roomId, string videoRoomId)
    {
        try
        {
            var res = new Virtual.Klink.VirtualCsVideoRoomInfoSync
            {
                User = GetVirtualUser(),
                RoomId = roomId,
                VideoRoomId = videoRoomId,
                InviteesId = receiver,
            };
            Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
            ByteString payload = res.ToByteString();

            return SendMsg(roomId, "VirtualCsVideoRoomInfoSync", payload);
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            return false;
        }
    }

    /// <summary>
    /// status is cast straight to VirtualLinkageUserStatus, so any int is accepted. A null
    /// link_users array throws in the loop and makes the method return false.
    /// </summary>
    public bool SendVideoRoomUserStatusMsg(string roomId, string[] link_users, int status)
    {
        try
        {
            var res = new Virtual.Klink.VirtualCsVideoRoomUserStatusSync
            {
                RoomId = roomId,
                Status = (Virtual.Klink.VirtualLinkageUserStatus)status,
            };
            foreach (var user in link_users)
            {
                res.LinkUsers.Add(user);
            }
            Logger.Log("Send:[" + res.GetType() + "]" + res.ToString());
            ByteString payload = res.ToByteString();

            return SendMsg(roomId, "VirtualCsVideoRoomUserStatusSync", payload);
        }
        catch (Exception ex)
        {
            Logger.Log("Klink error:" + ex);
            return false;
        }
    }

    /// <summary>
    /// Built fresh for each message from Login.UserData's current user.
    /// </summary>
    Virtual.Common.VirtualUser GetVirtualUser()
    {
        var virtualUser = new Virtual.Common.VirtualUser
        {
            UserId = Login.UserData.CurUserID(),
            NickName = Login.UserData.CurUser().name,
            HeadUrl = Login.UserData.CurUser().avatar
        };
        return virtualUser;
    }

    /// <summary>
    /// Called when native code delivers a message. The size bytes are copied out of the native
    /// buffer, read as text with the system default encoding, Base64-decoded and parsed as a
    /// VirtualScMessage, whose payload is gunzipped when it is flagged Gzip. The MessageType string
    /// selects the parser, and types not listed are ignored. Each parsed message is queued through
    /// Loom.QueueOnMainThread to its Notify_ method, and any failure is logged and the message
    /// dropped.
    /// </summary>
    static void ServerMessageHandle(IntPtr intPtr, int size)
    {
        try
        {
            Logger.Log("ServerMessageHandle size:" + size);
            byte[] data = new byte[size];
            // Copying into a managed array first means the decoding below no longer touches the
            // native buffer.
            Marshal.Copy(intPtr, data, 0, size);
            data = Convert.FromBase64String(System.Text.Encoding.Default.GetString(data));
            var response = Virtual.Klink.VirtualScMessage.Parser.ParseFrom(data);
            if (response != null)
            {
                var payload = response.Payload.ToByteArray(); ;
                if (response.CompressionType == Virtual.Klink.VirtualScMessage.Types.CompressionType.Gzip)
                {
                    payload = ZipUtils.Decompress(payload);
                }
                Logger.Log("ServerMessageHandle:" + response.MessageType);
                switch (response.MessageType)
                {
                    case "VirtualScEnterRoomMessage":
                        {
                            var sendMsg = Virtual.Klink.VirtualScEnterRoomMessage.Parser.ParseFrom(payload);
                            Loom.QueueOnMainThread(Notify_VirtualScEnterRoomMessage, sendMsg);
                            Logger.Log("Receive:[" + sendMsg.GetType() + "]" + sendMsg.ToString());
                            break;
                        }
                    case "VirtualScLeaveRoomMessage":
                        {
                            var sendMsg = Virtual.Klink.VirtualScLeaveRoomMessage.Parser.ParseFrom(payload);
                            Loom.QueueOnMainThread(Notify_VirtualScLeaveRoomMessage, sendMsg);
                            Logger.Log("Receive:[" + sendMsg.GetType() + "]" + sendMsg.ToString());
                            break;
                        }
                    case "VirtualScLinkageInvitationMessage":
                        {
                            var sendMsg = Virtual.Klink.VirtualScLinkageInvitationMessage.Parser.ParseFrom(payload);
                            Loom.QueueOnMainThread(Notify_VirtualScLinkageInvitationMessage, sendMsg);
                            Logger.Log("Receive:[" + sendMsg.GetType() + "]" + sendMsg.ToString());
                            break;
                        }
                    case "VirtualScLinkageInvitationResMessage":
                        {
                            var sendMsg = Virtual.Klink.VirtualScLinkageInvitationResMessage.Parser.ParseFrom(payload);
                            Loom.QueueOnMainThread(Notify_VirtualScLinkageInvitationResMessage, sendMsg);
                            Logger.Log("Receive:[" + sendMsg.GetType() + "]" + sendMsg.ToString());
                            break;
                        }
                    case "VirtualScVideoRoomInfoSyncMessage":
                        {
                            var sendMsg = Virtual.Klink.VirtualScVideoRoomInfoSyncMessage.Parser.ParseFrom(payload);
                            Loom.QueueOnMainThread(Notify_VirtualScVideoRoomInfoSyncMessage, sendMsg);
                            Logger.Log("Receive:[" + sendMsg.GetType() + "]" + sendMsg.ToString());
                            break;
                        }
                    case "VirtualCsVideoRoomUserStatusSyncMessage":
                        {
                            var sendMsg = Virtual.Klink.VirtualCsVideoRoomUserStatusSyncMessage.Parser.ParseFrom(payload);
                            Loom.QueueOnMainThread(Notify_VirtualCsVideoRoomUserStatusSyncMessage, sendMsg);
                            Logger.Log("Receive:[" + sendMsg.GetType() + "]" + sendMsg.ToString());
                            break;
                        }
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log("ServerMessageHandle error:\n" + e);
        }
    }

    /// <summary>
    /// Each Notify_ method raises a PureMVC notification through Facade.Instance, with the parsed
    /// message as its body.
    /// </summary>
    static void Notify_VirtualScEnterRoomMessage(object obj)
    {
        Facade.Instance.SendNotification("msg_playerEnterRoom", obj);
    }
    static void Notify_VirtualScLeaveRoomMessage(object obj)
    {
        Facade.Instance.SendNotification("msg_playerLeaveRoom", obj);
    }

    static void Notify_VirtualScLinkageInvitationMessage(object obj)
    {
        Facade.Instance.SendNotification("msg_multLinkInvitation", obj);
    }

    static void Notify_VirtualScLinkageInvitationResMessage(object obj)
    {
        Facade.Instance.SendNotification("msg_multLinkInvitationRsu", obj);
    }

    static void Notify_VirtualScVideoRoomInfoSyncMessage(object obj)
    {
        Facade.Instance.SendNotification("msg_multLinkRoomInfo", obj);
    }
    static void Notify_VirtualCsVideoRoomUserStatusSyncMessage(object obj)
    {
        Facade.Instance.SendNotification("msg_multLinkUserStatus", obj);
    }
}
