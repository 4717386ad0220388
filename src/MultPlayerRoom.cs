using System.Collections.Generic;
using System.Linq;
using CdMsg;
using MultPlayer;
using MultPlayer.Toast;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Virtual.Klink;

/// <summary>
/// The room panel once a room is created or joined: the members' rows, the room's push messages (enter, leave,
/// invitation and its answer, the video room to join, the co-streamers' status), the co-streaming video room
/// (MultPlayerHttp) and its heartbeats (MultPlayerHelper), and leaving the room.
/// A class that also names its member types (MultPlayerRoom.Player, MultPlayerRoom.LinkPlayer), which other files
/// import with `using static MultPlayerRoom;`.
/// </summary>
public class MultPlayerRoom : MonoBehaviour
{
    /// <summary>A room member.</summary>
    public class Player
    {
        public string userId;
        public string name;
        public string iconUrl;
        public bool isOwner;
        public Sprite sprite;
    }

    /// <summary>A member who co-streams (in the video room).</summary>
    public class LinkPlayer
    {
        public Player player;
    }

    /// <summary>The owner's icon, kept for the whole room once loaded.</summary>
    public static Sprite ownerSpriteCache;

    public Text textRoomId;
    public Text textPsw;
    public Button btnExit;
    public Button btnEdit;
    public Transform playerContent;
    public Transform linkContent;
    public MultPlayerEdit edit;
    public MultPlayerToast toast;

    public string roomId { get; private set; }
    public string psw { get; private set; }
    public bool isOwner { get; private set; }
    /// <summary>The co-streaming video room's number, once created or received.</summary>
    public string videoRoomId { get; private set; }

    public readonly List<Player> players = new List<Player>();
    public readonly List<LinkPlayer> linkPlayers = new List<LinkPlayer>();
    private readonly Dictionary<string, MultPlayerObj> playerObjs = new Dictionary<string, MultPlayerObj>();
    private readonly Dictionary<string, MultPlayerLinkObj> linkObjs = new Dictionary<string, MultPlayerLinkObj>();
    /// <summary>Invitations received and not yet answered, the oldest first.</summary>
    private readonly List<VirtualScLinkageInvitationMessage> invitations = new List<VirtualScLinkageInvitationMessage>();
    private bool linked;

    private void Awake()
    {
        btnExit.onClick.AddListener(LeaveRoom);
        btnEdit.onClick.AddListener(() => edit.InitPanel(linkPlayers));
    }

    public void InitPanel(string roomId, string psw, bool isOwner)
    {
        InitPanel(roomId, psw, isOwner, true);
    }

    /// <summary>
    /// Shows the room with the local user as its first member. With link false (the debug room) no message is
    /// sent: the room is only shown.
    /// </summary>
    public void InitPanel(string roomId, string psw, bool isOwner, bool link)
    {
        ClearRoom();
        this.roomId = roomId;
        this.psw = psw;
        this.isOwner = isOwner;
        textRoomId.text = roomId;
        textPsw.text = psw;
        gameObject.SetActive(true);

        var user = Login.UserData.CurUser();
        AddPlayer(new Player { userId = Login.UserData.CurUserID(), name = user.name, iconUrl = user.avatar, isOwner = isOwner });

        if (link)
        {
            KLink.GetInstance().SendEnterRoomMsg(roomId, isOwner);
            MultPlayerHelper.GetInstance().StartKlinkHeartBeat(roomId, Login.UserData.CurUserID(), psw, isOwner);
        }
    }

    /// <summary>Leaves the room: the video room first if co-streaming, then the room and the push link.</summary>
    public void LeaveRoom()
    {
        if (string.IsNullOrEmpty(roomId))
        {
            return;
        }
        if (linked)
        {
            EndLink();
        }
        KLink.GetInstance().SendLeaveRoomMsg(roomId, isOwner);
        MultPlayerHelper.GetInstance().EndKlinkHeartBeat();
        KLink.GetInstance().LinkBreak();
        ClearRoom();
        roomId = null;
        gameObject.SetActive(false);
    }

    private void ClearRoom()
    {
        foreach (var obj in playerObjs.Values) Destroy(obj.gameObject);
        foreach (var obj in linkObjs.Values) Destroy(obj.gameObject);
        playerObjs.Clear();
        linkObjs.Clear();
        players.Clear();
        linkPlayers.Clear();
        invitations.Clear();
        ownerSpriteCache = null;
        videoRoomId = null;
        linked = false;
    }

    private Player FindPlayer(string userId)
    {
        return players.FirstOrDefault(p => p.userId == userId);
    }

    private void AddPlayer(Player player)
    {
        players.Add(player);
        var go = UILoadManager.get("SubPrefab/MultPlayerObj");
        go.name = player.userId;
        go.transform.SetParent(playerContent, false);
        var obj = go.GetComponent<MultPlayerObj>();
        // Only the owner invites, and not himself.
        obj.Init(player, isOwner, () => Invite(player.userId));
        playerObjs[player.userId] = obj;
    }

    private void Invite(string userId)
    {
        if (KLink.GetInstance().SendMultLinkInvitationMsg(roomId, isOwner, userId))
        {
            playerObjs[userId].SetPlayerState(MultPlayerObj.StateType.Inviting);
        }
    }

    #region push messages

    public void Notify_VirtualScEnterRoomMessage(VirtualScEnterRoomMessage msg)
    {
        if (msg.RoomId != roomId || FindPlayer(msg.User.UserId) != null)
        {
            return;
        }
        AddPlayer(new Player { userId = msg.User.UserId, name = msg.User.NickName, iconUrl = msg.User.HeadUrl, isOwner = msg.IsAnchor });
        // A newcomer learns who is here: the members already in the room answer with their own enter message.
        KLink.GetInstance().SendEnterRoomMsg(roomId, isOwner);
    }

    public void Notify_VirtualScLeaveRoomMessage(VirtualScLeaveRoomMessage msg)
    {
        var player = FindPlayer(msg.User.UserId);
        if (msg.RoomId != roomId || player == null)
        {
            return;
        }
        // The owner closes the room: everyone leaves with him.
        if (player.isOwner)
        {
            AppManager.Toast.NormalToast("房主已关闭房间", 2);
            LeaveRoom();
            return;
        }
        if (linkPlayers.Any(l => l.player == player))
        {
            EndLink();
        }
        players.Remove(player);
        Destroy(playerObjs[player.userId].gameObject);
        playerObjs.Remove(player.userId);
    }

    public void Notify_VirtualScLinkageInvitationMessage(VirtualScLinkageInvitationMessage msg)
    {
        if (msg.RoomId != roomId || msg.InviteesId != Login.UserData.CurUserID())
        {
            return;
        }
        invitations.Add(msg);
        messageBox_manager.getDoubleButton("同屏互动", msg.User.NickName + " 邀请你同屏互动", "接受", "拒绝",
            () => { messageBox_manager.Close(); OnSelectInvation(0); },
            () => { messageBox_manager.Close(); OnSelectInvation(1); }, true);
    }

    /// <summary>
    /// The answer to the oldest invitation: 0 accepts, any other index refuses.
    /// </summary>
    public void OnSelectInvation(int index)
    {
        if (invitations.Count == 0)
        {
            return;
        }
        var invitation = invitations[0];
        invitations.RemoveAt(0);
        var res = index == 0 ? VirtualLinkageResType.Accept : VirtualLinkageResType.Refuse;
        KLink.GetInstance().SendMultLinkInvitationBackMsg(roomId, res, invitation.User.UserId);
    }

    public void Notify_VirtualScLinkageInvitationResMessage(VirtualScLinkageInvitationResMessage msg)
    {
        MultPlayerObj obj;
        if (msg.RoomId != roomId || !isOwner || !playerObjs.TryGetValue(msg.User.UserId, out obj))
        {
            return;
        }
        if (msg.ResType != VirtualLinkageResType.Accept)
        {
            obj.SetPlayerState(MultPlayerObj.StateType.Normal);
            AppManager.Toast.NormalToast(msg.User.NickName + " 拒绝了同屏邀请", 2);
            return;
        }
        obj.SetPlayerState(MultPlayerObj.StateType.CreateLink);
        // The owner opens the video room and tells the invitee its number.
        string invitee = msg.User.UserId;
        MultPlayerHttp.CreateRoom(Login.UserData.CurUserID(), psw, rsp => Loom.QueueOnMainThread(o =>
        {
            string number = RoomNumber((HttpHelper.HttpRsp)o);
            if (number == null)
            {
                obj.SetPlayerState(MultPlayerObj.StateType.Normal);
                AppManager.Toast.NormalToast("同屏连接失败", 2);
                return;
            }
            videoRoomId = number;
            KLink.GetInstance().SendMultLinkRoomInfoMsg(invitee, roomId, videoRoomId);
            MultPlayerHelper.GetInstance().StartHeartBeat(videoRoomId, Login.UserData.CurUserID(), psw, true);
        }, rsp));
    }

    public void Notify_VirtualScVideoRoomInfoSyncMessage(VirtualScVideoRoomInfoSyncMessage msg)
    {
        if (msg.RoomId != roomId || msg.InviteesId != Login.UserData.CurUserID())
        {
            return;
        }
        string anchor = msg.User.UserId;
        string number = msg.VideoRoomId;
        MultPlayerHttp.EnterRoom(Login.UserData.CurUserID(), number, psw, rsp => Loom.QueueOnMainThread(o =>
        {
            if (RoomNumber((HttpHelper.HttpRsp)o) == null)
            {
                AppManager.Toast.NormalToast("同屏连接失败", 2);
                return;
            }
            videoRoomId = number;
            MultPlayerHelper.GetInstance().StartHeartBeat(videoRoomId, Login.UserData.CurUserID(), psw, false);
            // Both ends of the link are now in the video room: everyone in the room learns it.
            KLink.GetInstance().SendVideoRoomUserStatusMsg(roomId, new[] { anchor, Login.UserData.CurUserID() },
                (int)VirtualLinkageUserStatus.Linking);
        }, rsp));
    }

    public void Notify_VirtualCsVideoRoomUserStatusSyncMessage(VirtualCsVideoRoomUserStatusSyncMessage msg)
    {
        if (msg.RoomId != roomId)
        {
            return;
        }
        if (msg.Status == VirtualLinkageUserStatus.Linking)
        {
            foreach (var userId in msg.LinkUsers)
            {
                var player = FindPlayer(userId);
                if (player == null || linkPlayers.Any(l => l.player == player)) continue;
                AddLinkPlayer(new LinkPlayer { player = player });
            }
            if (linkPlayers.Any(l => l.player.userId == Login.UserData.CurUserID()))
            {
                linked = true;
                MultPlayerHelper.MutlLinking = true;
                edit.EnterMultMode();
            }
        }
        else if (msg.Status == VirtualLinkageUserStatus.Unlink && linked)
        {
            CloseLink();
        }
    }

    #endregion

    private void AddLinkPlayer(LinkPlayer linkPlayer)
    {
        linkPlayers.Add(linkPlayer);
        playerObjs[linkPlayer.player.userId].SetPlayerState(MultPlayerObj.StateType.MultLinking, true);
        var go = UILoadManager.get("SubPrefab/MultPlayerLinkObj");
        go.name = linkPlayer.player.userId;
        go.transform.SetParent(linkContent, false);
        var obj = go.GetComponent<MultPlayerLinkObj>();
        string userId = linkPlayer.player.userId;
        obj.Init(linkPlayer, isOwner, muted => SetMute(userId, muted));
        linkObjs[userId] = obj;
    }

    /// <summary>Mutes or unmutes a co-streamer: the local user's own microphone, or the remote one's sound.</summary>
    private void SetMute(string userId, bool muted)
    {
        if (userId == Login.UserData.CurUserID())
        {
            AudioSettingHelper.GetInstance().SetMicDeviceState(muted);
        }
        else
        {
            AudioSettingHelper.GetInstance().SetAudioDeviceState(muted);
        }
    }

    /// <summary>Ends co-streaming from this side: everyone in the room learns it.</summary>
    private void EndLink()
    {
        KLink.GetInstance().SendVideoRoomUserStatusMsg(roomId, linkPlayers.Select(l => l.player.userId).ToArray(),
            (int)VirtualLinkageUserStatus.Unlink);
        CloseLink();
    }

    private void CloseLink()
    {
        MultPlayerHttp.ExitRoom(Login.UserData.CurUserID(), videoRoomId, psw, rsp => { });
        MultPlayerHelper.GetInstance().EndHeartBeat();
        foreach (var obj in linkObjs.Values) Destroy(obj.gameObject);
        linkObjs.Clear();
        linkPlayers.Clear();
        foreach (var obj in playerObjs.Values) obj.SetPlayerState(isOwner ? MultPlayerObj.StateType.Normal : MultPlayerObj.StateType.None);
        videoRoomId = null;
        linked = false;
        MultPlayerHelper.MutlLinking = false;
        edit.CloseMultMode();
    }

    /// <summary>The video room's number from the room service's answer, or null when it failed.</summary>
    private static string RoomNumber(HttpHelper.HttpRsp rsp)
    {
        if (!rsp.succ)
        {
            return null;
        }
        JObject res = JsonConvert.DeserializeObject<JObject>(rsp.data);
        if (res["code"].ToString() != "0")
        {
            MultPlayerLog.log("MultPlayer room error:" + MultPlayerHttp.GetErrorCodeString(res["code"].ToString()));
            return null;
        }
        return res["roomnum"].ToString();
    }

    #region from the view

    /// <summary>
    /// A co-streamer's stream on the view started (true) or stopped (false): its row shows it.
    /// </summary>
    public void MultLinkPlayerMsg(string userId, bool linking)
    {
        MultPlayerObj obj;
        if (playerObjs.TryGetValue(userId, out obj))
        {
            obj.SetPlayerState(linking ? MultPlayerObj.StateType.MultLinking : MultPlayerObj.StateType.CreateLink, true);
        }
    }

    /// <summary>A co-streamer was moved one layer up or down on the view.</summary>
    public void RemotePlayerLayerChange(string userId, bool isUp)
    {
        edit.SetEditObjLayer(userId, isUp);
    }

    public void LinkPlayerMuteState(string userId, bool isMuted)
    {
        MultPlayerLinkObj obj;
        if (linkObjs.TryGetValue(userId, out obj))
        {
            obj.SetMuteUI(isMuted);
        }
    }

    #endregion
}
