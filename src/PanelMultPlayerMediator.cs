/*
 * Runs the multiplayer room entry panel. The create and join buttons first check that the current
 * model may be used in a shared room, then open input dialogs. Each dialog calls KLink.StartLink
 * and then an HTTP create or join request, and the response opens the room on View.multPlayerRoom.
 * Room id and password are cached so the response handler and create retries can reuse them. Room
 * and link notifications are cast to their message types and forwarded to multPlayerRoom, and
 * several string notifications are split on ':' into an id and a flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Login;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Virtual.Klink;
using static HttpHelper;

public class PanelMultPlayerMediator : Mediator
{
    public new const string NAME = "PanelMultPlayerMediator";
    private PanelMultPlayerView View;

    /// <summary>
    /// Room id and password of the current request: create clears the id, and join sets both from
    /// the dialog.
    /// </summary>
    private string roomIdCache;
    private string pswCache;

    /// <summary>
    /// Counts failed create transports; it is reset on a server reply and whenever the panel is
    /// shown.
    /// </summary>
    private int retry;
    /// <summary>
    /// Because of retry++ &lt; 2, a failing create is sent at most three times in total.
    /// </summary>
    private readonly int reTryTimes = 2;

    public PanelMultPlayerMediator(object viewComponent)
        : base("PanelMultPlayerMediator", viewComponent)
    {
        // The view component must be a GameObject with a PanelMultPlayerView; the buttons are
        // wired once here.
        this.View = ((GameObject)ViewComponent).GetComponent<PanelMultPlayerView>();
        this.View.btnCreateRoom.onClick.AddListener(ClickCreateRoom);
        this.View.btnJoinRoom.onClick.AddListener(ClickJoinRoom);
    }

    #region override methods

    public override void HandleNotification(PureMVC.Interfaces.INotification notification)
    {
        switch (notification.Name)
        {
            case "show_multPlayer":
                bool isShow = (bool)notification.Body;
                if (isShow)
                {
                    // The two show-button BI events are logged only when the panel was hidden
                    // before.
                    if (!View.gameObject.activeInHierarchy)
                    {
                        BI.BILog.Instance().LogEvent_Show_OPEN_ROOM_BUTTON(true, true);
                        BI.BILog.Instance().LogEvent_Show_OPEN_ROOM_BUTTON(true, false);
                    }
                    // Opening the panel gives create requests a fresh retry budget.
                    retry = 0;
                }
                View.gameObject.SetActive(isShow);
                break;
            case "msg_playerEnterRoom":
                // Each msg_ case casts the body to the named type, so a wrong body type throws
                // before anything is forwarded.
                VirtualScEnterRoomMessage enterMsg = (VirtualScEnterRoomMessage)notification.Body;
                View.multPlayerRoom.Notify_VirtualScEnterRoomMessage(enterMsg);
                break;
            case "msg_playerLeaveRoom":
                VirtualScLeaveRoomMessage leaveMsg = (VirtualScLeaveRoomMessage)notification.Body;
                View.multPlayerRoom.Notify_VirtualScLeaveRoomMessage(leaveMsg);
                break;
            case "msg_multLinkInvitation":
                VirtualScLinkageInvitationMessage invMsg = (VirtualScLinkageInvitationMessage)notification.Body;
                View.multPlayerRoom.Notify_VirtualScLinkageInvitationMessage(invMsg);
                break;
            case "msg_multLinkInvitationRsu":
                VirtualScLinkageInvitationResMessage invResMsg = (VirtualScLinkageInvitationResMessage)notification.Body;
                View.multPlayerRoom.Notify_VirtualScLinkageInvitationResMessage(invResMsg);
                break;
            case "msg_multLinkRoomInfo":
                VirtualScVideoRoomInfoSyncMessage roomInfo = (VirtualScVideoRoomInfoSyncMessage)notification.Body;
                View.multPlayerRoom.Notify_VirtualScVideoRoomInfoSyncMessage(roomInfo);
                break;
            case "msg_multLinkUserStatus":
                VirtualCsVideoRoomUserStatusSyncMessage statusInfo = (VirtualCsVideoRoomUserStatusSyncMessage)notification.Body;
                View.multPlayerRoom.Notify_VirtualCsVideoRoomUserStatusSyncMessage(statusInfo);
                break;
            case "endEdit_remotePlayer":
                string info = (string)notification.Body;
                View.multPlayerRoom.edit.EndEdit(info);
                break;
            case "set_playerEvent":
                string msg = (string)notification.Body;
                // The body has the form "id:flag", so "u12:true" gives id "u12" and dance true.
                // bool.Parse accepts only true or false, ignoring case, and throws on anything
                // else.
                string[] data = msg.Split(':');
                string id = data[0];
                bool dance = bool.Parse(data[1]);
                View.multPlayerRoom.MultLinkPlayerMsg(id, dance);
                break;
            case "select_invationEvent":
                int index = (int)notification.Body;
                View.multPlayerRoom.OnSelectInvation(index);
                break;
            case "set_playerLayer":
                string msg0 = (string)notification.Body;
                string[] data0 = msg0.Split(':');
                string id0 = data0[0];
                bool isLayer = bool.Parse(data0[1]);
                View.multPlayerRoom.RemotePlayerLayerChange(id0, isLayer);
                break;
            case "set_playerMuteState":
                string msg1 = (string)notification.Body;
                string[] data1 = msg1.Split(':');
                // This body has three fields: the id is the second and the flag the third, so
                // "m:u12:false" gives id "u12" and isMuted false.
                string id1 = data1[1];
                bool isMuted = bool.Parse(data1[2]);
                View.multPlayerRoom.LinkPlayerMuteState(id1, isMuted);
                break;
            case "switch_roomClose":
                // Subscribed, but no action is taken.
                break;
        }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> lstrNames = new List<string>();
        lstrNames.Add("show_multPlayer");
        lstrNames.Add("endEdit_remotePlayer");
        lstrNames.Add("set_playerEvent");
        lstrNames.Add("msg_playerEnterRoom");
        lstrNames.Add("msg_playerLeaveRoom");
        lstrNames.Add("msg_multLinkInvitation");
        lstrNames.Add("msg_multLinkInvitationRsu");
        lstrNames.Add("msg_multLinkRoomInfo");
        lstrNames.Add("msg_multLinkUserStatus");
        lstrNames.Add("select_invationEvent");
        lstrNames.Add("switch_roomClose");
        lstrNames.Add("set_playerLayer");
        lstrNames.Add("set_playerMuteState");
        return lstrNames;
    }

    public override void OnRegister()
    {
    }

    public override void OnRemove()
    {
    }

    #endregion

    #region methods

    private void ClickCreateRoom()
    {
        // Returns early when the model check fails; CheckModel has already shown its dialog.
        if (!CheckModel())
            return;
        string title = "创建房间";
        List<string> texts = new List<string>();
        texts.Add("设置密码");
        messageBox_manager.getInputLine(title, texts, "确认创建", "取消创建", strs =>
        {
            messageBox_manager.Close();
            CreateRoom(strs);
        }, strs =>
        {
            messageBox_manager.Close();
            BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(true, false, false);
        });
        // Reads the dialog just opened through messageBox_manager.cur, so this must run right
        // after getInputLine. The single field is the password, limited to 8 characters.
        InputField[] fields = messageBox_manager.cur.GetComponentsInChildren<InputField>();
        messageBox_manager.cur.GetComponent<RectTransform>().sizeDelta = new Vector2(256, 146);
        fields[0].characterLimit = 8;
        BI.BILog.Instance().LogEvent_OPEN_ROOM_BUTTON(true, true);
        BI.BILog.Instance().LogEvent_Show_ROOM_POP_BUTTON(true);
    }

    private void CreateRoom(List<string> strs)
    {
        // An empty password only shows a toast; the dialog is already closed.
        if (string.IsNullOrEmpty(strs[0]))
        {
            AppManager.Toast.NormalToast("请输入密码", 2);
            return;
        }
        // The cached password lets retries resend it without reopening the dialog.
        roomIdCache = "";
        pswCache = strs[0];
        CreateRequest();
    }

    private void CreateRequest()
    {
        // The HTTP request goes out only when the long connection starts. The loading mask then
        // goes up and is lowered in the callback.
        if (KLink.GetInstance().StartLink())
        {
            string name = Login.UserData.CurUser().name;
            string avatar = Login.UserData.CurUser().avatar;
            HttpHelper.CreateBnsRoom(pswCache, name, avatar, CreateRoomCallBackMainThread);
            PureMVC.Patterns.Facade.Instance.SendNotification("mask_windowLoading", true);
        }
        else
        {
            Debug.Log("创建房间失败：长连接信息发送失败");
            AppManager.Toast.NormalToast("连接消息发送失败", 2);
            BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(true, true, false);
        }
    }

    private void CreateRoomCallBackMainThread(object obj)
    {
        // The mask is lowered first on every path; a retry raises it again if the link starts.
        PureMVC.Patterns.Facade.Instance.SendNotification("mask_windowLoading", false);
        HttpRsp i_HttpRsp = (HttpRsp)obj;
        string toast = "创建失败";
        if (i_HttpRsp.succ)
        {
            JObject jRes2 = JsonConvert.DeserializeObject<JObject>(i_HttpRsp.data);
            string code = jRes2["code"].ToString();
            // Codes "0" and "200" both count as success; any other code shows the server's msg as
            // the toast.
            if (code == "0" || code == "200")
            {
                // The room id comes from data.room.roomId in the reply, and the password is the
                // cached one.
                string roomid = jRes2["data"]["room"]["roomId"].ToString();
                string password = pswCache;
                View.multPlayerRoom.InitPanel(roomid, password, true);
                toast = "创建成功";

                BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(true, true, true);
            }
            else
            {
                Debug.Log("创建房间失败：" + jRes2["msg"].ToString());
                toast = jRes2["msg"].ToString();
                BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(true, true, false);
            }
            retry = 0;
        }
        else
        {
            // On transport failure, retry values 0 and 1 resend. The third failure falls through
            // to the "创建失败" toast and leaves retry at 3 until the panel is shown again or a reply
            // arrives.
            if (retry++ < reTryTimes)
            {
                CreateRequest();
                return;
            }
        }
        // Reached on every server reply and on the final failure; a retry returns before this
        // point.
        AppManager.Toast.NormalToast(toast, 2);
    }

    private void ClickJoinRoom()
    {
        if (!CheckModel())
            return;
        string title = "加入房间";
        List<string> texts = new List<string>();
        texts.Add("房间号");
        texts.Add("密码");
        messageBox_manager.getInputLine(title, texts, "确认加入", "取消加入", strs =>
        {
            messageBox_manager.Close();
            JoinRoom(strs);
        }, strs =>
        {
            messageBox_manager.Close();
            BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(false, false, false);
        });
        // fields[0] is the room id and fields[1] the password, in the order of texts above.
        InputField[] fields = messageBox_manager.cur.GetComponentsInChildren<InputField>();
        fields[0].placeholder.GetComponent<Text>().text = "请输入房间号";
        fields[1].placeholder.GetComponent<Text>().text = "请输入房间密码";
        fields[1].characterLimit = 8;
        BI.BILog.Instance().LogEvent_OPEN_ROOM_BUTTON(true, false);
        BI.BILog.Instance().LogEvent_Show_ROOM_POP_BUTTON(false);
    }

    private void JoinRoom(List<string> strs)
    {
        roomIdCache = strs[0];
        pswCache = strs[1];
        // A room id starting with "debug" skips the server: "debug42" becomes "42" and the room
        // panel opens with an extra false argument. Replace removes every occurrence of "debug" in
        // the id.
        if (roomIdCache.StartsWith("debug"))
        {
            roomIdCache = roomIdCache.Replace("debug", "");
            View.multPlayerRoom.InitPanel(roomIdCache, pswCache, false, false);
            return;
        }
        if (KLink.GetInstance().StartLink())
        {
            string name = Login.UserData.CurUser().name;
            string avatar = Login.UserData.CurUser().avatar;
            // strs and the caches hold the same values here, because the debug branch has already
            // returned.
            HttpHelper.JoinBnsRoom(strs[0], strs[1], name, avatar, JoinRoomCallBackMainThread);
            PureMVC.Patterns.Facade.Instance.SendNotification("mask_windowLoading", true);
        }
        else
        {
            UnityEngine.Debug.Log("创建房间失败：长连接信息发送失败");
            AppManager.Toast.NormalToast("连接消息发送失败", 2);
            BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(false, true, false);
        }
    }

    private void JoinRoomCallBack(HttpRsp resResult)
    {
        Loom.QueueOnMainThread(JoinRoomCallBackMainThread, resResult);
    }

    private void JoinRoomCallBackMainThread(object obj)
    {
        PureMVC.Patterns.Facade.Instance.SendNotification("mask_windowLoading", false);
        HttpRsp i_HttpRsp = (HttpRsp)obj;
        string toast = "加入失败";
        // Join has no retry; a transport failure shows "加入失败" directly.
        if (i_HttpRsp.succ)
        {
            JObject jRes2 = JsonConvert.DeserializeObject<JObject>(i_HttpRsp.data);
            string code = jRes2["code"].ToString();
            if (code == "0" || code == "200")
            {
                // Uses the cached id and password, since the reply's room data is not read.
                View.multPlayerRoom.InitPanel(roomIdCache, pswCache, false);
                toast = "加入成功";

                // On success the room's own prompt is shown as well as the toast below.
                View.multPlayerRoom.toast.ShowPrompt();

                BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(false, true, true);
            }
            else
            {
                Debug.Log("加入房间失败：" + jRes2["msg"].ToString());
                toast = jRes2["msg"].ToString();
                BI.BILog.Instance().LogEvent_ROOM_POP_BUTTON(false, true, false);
            }
            retry = 0;
        }
        AppManager.Toast.NormalToast(toast, 2);
    }

    private bool CheckModel()
    {
        // When the model is not allowed, this returns false and opens an explanation dialog.
        bool canMult=CheckMultModelEnable();
        if (!canMult)
        {
            messageBox_manager.getDoubleButton("同屏互动",
                "当前模型暂不支持同屏互动，请前往「角色」tab，右键点击模型上传至云端", "确认关闭", "我再想想", () =>
                    {
                        messageBox_manager.Close();
                        // Confirm sends the user to the role tab's upload list so the model can be
                        // uploaded.
                        PureMVC.Patterns.Facade.Instance.SendNotification("show_role", true);
                        PureMVC.Patterns.Facade.Instance.SendNotification("show_uploadrole", true);
                        PureMVC.Patterns.Facade.Instance.SendNotification("show_myUploadRole", true);
                        PureMVC.Patterns.Facade.Instance.SendNotification("switch_topMenuTab", "0:0");
                    },
                   () =>
                   {
                       messageBox_manager.Close();
                   }, true);
            PureMVC.Patterns.Facade.Instance.SendNotification("mask_window", true);
            // Swaps the image colours of the dialog's two buttons through a temporary copy.
            var btn2Color = messageBox_manager.cur.GetComponent<MessageBox>().Btn1.GetComponent<Image>().color;
            messageBox_manager.cur.GetComponent<MessageBox>().Btn1.GetComponent<Image>().color = messageBox_manager.cur.GetComponent<MessageBox>().Btn2.GetComponent<Image>().color;
            messageBox_manager.cur.GetComponent<MessageBox>().Btn2.GetComponent<Image>().color = btn2Color;
        }
        return canMult;
    }

    /// <summary>
    /// 模型限制是否能同屏互动
    /// </summary>
    /// <returns></returns>
    private bool CheckMultModelEnable()
    {
        int roleType = AppMain.SceneData.data.cache.roleType;
        string _roleIndex = AppMain.SceneData.data.cache.roleIndex;
        int roleTabIndex = AppMain.SceneData.data.cache.tabIndex;
        // Checked in order: no role index gives false, tab 0 gives true for any type, and type -1
        // gives false. Types 1, 5 and 6 look in CustomRoleData, 2 in Live2DRoleData, and 3 and 4
        // in VRMRoleData, and the found role's isCloud decides. A role that is not found, or any
        // other type, gives false.
        if (string.IsNullOrEmpty(_roleIndex)) return false;
        if (roleTabIndex == 0) return true;
        if (roleType == -1) return false;
        if (roleType == 1
            || roleType == 5
            || roleType == 6)
        {
            AppMain.CustomRole role;
            if (AppMain.CustomRoleData.data.FindRole(_roleIndex, out role))
            {
                return role.isCloud;
            }
            return false;
        }
        if (roleType == 2)
        {
            AppMain.Live2DRole live2dR = AppMain.Live2DRoleData.data.FindItem(_roleIndex);
            if (live2dR != null)
            {
                return live2dR.isCloud;
            }
        }
        if (roleType == 3
            || roleType == 4)
        {
            AppMain.VRMRole vrmR = AppMain.VRMRoleData.data.FindItem(_roleIndex);
            if (vrmR != null)
            {
                return vrmR.isCloud;
            }
        }
        return false;
    }

    #endregion
}
