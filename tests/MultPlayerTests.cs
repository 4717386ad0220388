using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using AppMain;
using CloudInteractive.XRLinkSDK;
using Google.Protobuf;
using MultPlayer;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using Virtual.Klink;
using Xunit;

namespace Tests
{
    // Multiplayer rooms: the menu starts to LiveToolUI (MenuStartTests.Start), whose UI root holds the room
    // panel (PanelMultPlayerView, its room and the push link object, stubs/Player/scenes.txt), and the facade's launch
    // registers PanelMultPlayerMediator. The other member of a room is the test itself (Peer): it calls the rooms'
    // stand-in and the push link's routes (stubs/Server) as a second program would. The program's push link goes
    // through the klink_interface stand-in (stubs/Win32) to link.example.
    public class MultPlayerTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        public MultPlayerTests(ServerStandIn server) { m_Server = server; }
        public void Dispose() => End();

        const string Host = "1001";
        const string Panel = "UIRoot/PanelMultPlayer";

        // Job J59: create a room: the password dialog, the room request, the room panel with the user's own row, the
        // push link's enter message.
        [Fact]
        public void CreatesARoom()
        {
            Launch(m_Server);
            string roomId = CreateRoomInProgram("1234");

            Assert.Equal("1234", Room.textPsw.text);
            Assert.Equal(1, Room.playerContent.childCount);
            Assert.True(Room.playerContent.GetChild(0).GetComponent<MultPlayerObj>().objHostSignal.activeSelf);
            Assert.Contains(m_Server.Requests(), r => r.Contains("/CreateBnsRoom") && r.Contains("\"password\": \"1234\""));
            Assert.Contains(m_Server.Requests(), r => r.Contains("/klink/send"));
            Assert.Contains("创建成功", Toasts());
        }

        // Job J60: join a room another program made, as its second member: the owner's row comes from its answer.
        [Fact]
        public void JoinsARoomAsSecondMember()
        {
            Launch(m_Server);
            var owner = new Peer("9001");
            string roomId = owner.CreateRoom("5678");
            owner.Send("VirtualCsEnterRoom", roomId, new VirtualCsEnterRoom { User = owner.User, IsAnchor = true, RoomId = roomId });

            JoinInProgram(roomId, "5678");
            MenuStartTests.Until(() => Room.gameObject.activeSelf);
            Assert.Contains("加入成功", Toasts());
            Assert.True(Room.toast.prompt.activeSelf);
            var enter = owner.WaitFor("VirtualScEnterRoomMessage", VirtualScEnterRoomMessage.Parser);
            Assert.Equal(Host, enter.User.UserId);
            Assert.False(enter.IsAnchor);

            // The owner's side answers a newcomer with its own enter message, as MultPlayerRoom does.
            owner.Send("VirtualCsEnterRoom", roomId, new VirtualCsEnterRoom { User = owner.User, IsAnchor = true, RoomId = roomId });
            MenuStartTests.Until(() => Room.playerContent.childCount == 2);
            Assert.True(Room.playerContent.Find("9001").GetComponent<MultPlayerObj>().objHostSignal.activeSelf);
        }

        // Job J60, the case the room service checks: an empty room number is refused and said so; no room opens.
        [Fact]
        public void JoiningWithAnEmptyRoomNumberSaysSo()
        {
            Launch(m_Server);
            JoinInProgram("", "5678");
            MenuStartTests.Until(() => Toasts().Contains("请输入房间号"));
            Assert.False(Room.gameObject.activeSelf);
        }

        // Job J61: room events: a member enters, is invited, accepts; the owner opens the video room and the member
        // enters it; both co-stream, with the video room's heartbeats; the member leaves and co-streaming ends.
        [Fact]
        public void InviteAcceptHeartbeatAndLeave()
        {
            Launch(m_Server);
            var (roomId, peer) = LinkWithPeer();

            Assert.Equal(2, Room.linkContent.childCount);
            Assert.True(MultPlayerHelper.MutlLinking);
            Assert.Contains(Calls, c => c.StartsWith("AppMain\nViewInteractive\nSetMultPlayerInterabled\n") && c.Contains("False"));
            MenuStartTests.Until(() => m_Server.Requests().Count(r => r.Contains("/Heartbeat")) >= 2);

            peer.Send("VirtualCsLeaveRoom", roomId, new VirtualCsLeaveRoom { User = peer.User, RoomId = roomId });
            MenuStartTests.Until(() => Room.playerContent.childCount == 1);
            Assert.False(MultPlayerHelper.MutlLinking);
            Assert.Equal(0, Room.linkContent.childCount);
            Assert.Contains(m_Server.Requests(), r => r.Contains("/ExitRoom"));
            Assert.Contains(Calls, c => c.StartsWith("AppMain\nViewInteractive\nSetMultPlayerInterabled\n") && c.Contains("True"));
        }

        // Job J62: arrange the co-streamers: the editor lists them, editing one and its layer go to the view's
        // MultPlayerManager by name (called here as the receiver will), and so does the stream quality.
        [Fact]
        public void ArrangesCoStreamers()
        {
            Launch(m_Server);
            var (roomId, peer) = LinkWithPeer();
            Room.btnEdit.onClick.Invoke();
            Engine.Frame();
            Transform rows = Room.edit.content;
            Assert.Equal(new[] { Host, peer.Id }, Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).name));

            rows.Find(peer.Id).GetComponent<MultPlayerEditObj>().tg.isOn = true;
            Assert.Contains("MultPlayer\nMultPlayerManager\nEditRemotePlayer\n[{\"StringValue\":\"" + peer.Id + "\"", Calls.Last());
            MultPlayerManager.GetInstance().EditRemotePlayer(peer.Id, true);
            Assert.Equal(peer.Id, MultPlayerManager.GetInstance().editRemote);

            // The view moved the co-streamer up: its row follows.
            Facade.Instance.SendNotification("set_playerLayer", peer.Id + ":true");
            Assert.Equal(0, rows.Find(peer.Id).GetSiblingIndex());

            Room.edit.dpDefinition.value = 1;
            Assert.Contains(Calls, c => c.StartsWith("MultPlayer\nMultPlayerManager\nOnSetDefinition\n") && c.Contains("\"IntValue\":\"1\""));
            MultPlayerManager.GetInstance().OnSetDefinition(1);
            Assert.Equal(1, MultPlayerManager.GetInstance().definition);

            Room.edit.btnExitEdit.onClick.Invoke();
            Assert.Contains(Calls, c => c.StartsWith("MultPlayer\nMultPlayerManager\nEditRemotePlayer\n") && c.Contains("False"));
            Assert.False(Room.edit.gameObject.activeSelf);
        }

        // Job J63: stream face data to peers: the co-streamer's face (blend shape weights and head rotation) packed into
        // the message sent to the others. No code calls it yet: through its class.
        [Fact]
        public void PacksFaceDataForPeers()
        {
            var mesh = new Mesh();
            mesh.AddBlendShapeFrame("jawOpen", 100, new Vector3[0], null, null);
            mesh.AddBlendShapeFrame("blink", 100, new Vector3[0], null, null);
            var role = new GameObject("role");
            var face = new GameObject("face");
            face.transform.SetParent(role.transform, false);
            var smr = face.AddComponent<SkinnedMeshRenderer>();
            smr.sharedMesh = mesh;
            smr.SetBlendShapeWeight(0, 40);
            smr.SetBlendShapeWeight(1, 75);
            var sender = role.AddComponent<MultPlayerDriverDataSender>();
            sender.init(RoleType.MMD);
            Engine.Frame();

            var info = new PelsaNia.KsFaceInfo { track_id = 3, pitch = 10, yaw = -5, head_rot = new Quaternion(0, 0.6f, 0, 0.8f) };
            FaceProto sent = FaceProto.Parser.ParseFrom(sender.GetFaceSendData(ref info).ToByteArray());
            Assert.Equal(new[] { 40f, 75f }, sent.Expressions);
            Assert.Equal(new[] { 0f, 0.6f, 0f, 0.8f }, sent.HeadRot);
            Assert.Equal(3, sent.TrackId);
            Assert.Equal(-5f, sent.Yaw);
            role.DestroyNow();
        }

        // Job J64: choose audio devices (from the XRLink stand-in's device setting) and mute: while co-streaming the
        // choice also goes to the view's MultPlayerManager by name; a co-streamer row's mute switch mutes the microphone.
        [Fact]
        public void ChoosesAudioDevicesAndMutes()
        {
            Launch(m_Server);
            Environment.SetEnvironmentVariable("XRLINK_PLAYBACK_DEVICES", "Speakers,Headphones");
            var (roomId, peer) = LinkWithPeer();
            var audio = AudioSettingHelper.GetInstance();

            Assert.Equal(new[] { "Speakers", "Headphones" }, audio.GetAudioPlaybackDeviceArray().Select(d => d.devices_id));
            audio.SetPlaybackDevice(1);
            Assert.Contains(Calls, c => c.StartsWith("MultPlayer\nMultPlayerManager\nSetPlaybackDevice\n") && c.Contains("Headphones"));
            audio.SetPlaybackDevice(5);   // past the list: nothing
            Assert.Single(Calls, c => c.StartsWith("MultPlayer\nMultPlayerManager\nSetPlaybackDevice\n"));

            Room.linkContent.Find(Host).GetComponent<MultPlayerLinkObj>().tgMute.isOn = true;
            Assert.True(audio.GetMicDeviceState());
            Assert.False(audio.GetAudioDeviceState());
            Assert.False(Room.linkContent.Find(Host).GetComponent<MultPlayerLinkObj>().imgMicMask.gameObject.activeSelf);
        }

        // ---- the program and its other member ----

        static readonly List<string> Calls = new List<string>();   // ProcessSender calls: "Namespace\nclass\nmethod\nparams"

        static MultPlayerRoom Room => Find(Panel).GetComponent<PanelMultPlayerView>().multPlayerRoom;

        static void OnCall(string msg, CdMsg.MsgSource source) => Calls.Add(msg.Substring(CdMsg.MsgType.Call.ToString().Length));

        // The menu to LiveToolUI (AppMain's start-up runs the facade's launch), signed in, with a role chosen (a room
        // needs one); the room panel shown.
        static void Launch(ServerStandIn server)
        {
            End();
            MenuStartTests.Start(server, dir =>
            {
                Login.UserData.Json2Instance();
                Login.UserData.data.user = new Login.User { id = Host, name = "host", avatar = "https://images.example/avatar/" + Host + ".png", stToken = "st" };
                Login.UserData.Instance2Json();
            });
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI") && Engine.Roots().Any(r => r.name == "UIRoot"));
            Engine.Frame();
            SceneData.data.cache.roleIndex = "default-1";
            SceneData.data.cache.tabIndex = 0;
            CdMsg.ProcessSender.Instance.OnSendMsg += OnCall;
            Facade.Instance.SendNotification("show_multPlayer", true);
            Assert.True(Find(Panel).activeSelf);
        }

        static void End()
        {
            KLink.GetInstance()?.LinkBreak();
            Calls.Clear();
            messageBox_manager.cur = null;
            MultPlayerHelper.MutlLinking = false;
            XRLinkSDK.XRLinkSDKSystemSetRecordingDeviceMute(false);
            XRLinkSDK.XRLinkSDKSystemSetPlaybackDeviceMute(false);
            Environment.SetEnvironmentVariable("XRLINK_PLAYBACK_DEVICES", null);
            MenuStartTests.End();
        }

        // The create button, the password, the confirm button; the room's number once the room panel shows.
        static string CreateRoomInProgram(string password)
        {
            Find(Panel).GetComponent<PanelMultPlayerView>().btnCreateRoom.onClick.Invoke();
            InputField[] fields = messageBox_manager.cur.GetComponentsInChildren<InputField>();
            fields[0].text = password;
            messageBox_manager.cur.GetComponent<MessageBox>().Btn1.onClick.Invoke();
            MenuStartTests.Until(() => Room.gameObject.activeSelf);
            Assert.False(string.IsNullOrEmpty(Room.textRoomId.text));
            return Room.textRoomId.text;
        }

        static void JoinInProgram(string roomId, string password)
        {
            Find(Panel).GetComponent<PanelMultPlayerView>().btnJoinRoom.onClick.Invoke();
            InputField[] fields = messageBox_manager.cur.GetComponentsInChildren<InputField>();
            fields[0].text = roomId;
            fields[1].text = password;
            messageBox_manager.cur.GetComponent<MessageBox>().Btn1.onClick.Invoke();
        }

        // The program creates a room, a peer joins it, is invited, accepts and enters the video room: both co-stream.
        static (string, Peer) LinkWithPeer()
        {
            string roomId = CreateRoomInProgram("1234");
            var peer = new Peer("p" + Guid.NewGuid().ToString("N").Substring(0, 8));   // a new member each time
            Assert.Contains("\"code\": 0", peer.Rooms("/JoinBnsRoom", "roomId=" + roomId + "&password=1234"));
            peer.Send("VirtualCsEnterRoom", roomId, new VirtualCsEnterRoom { User = peer.User, RoomId = roomId });
            MenuStartTests.Until(() => Room.playerContent.childCount == 2);

            var row = Room.playerContent.Find(peer.Id).GetComponent<MultPlayerObj>();
            row.btnInvite.onClick.Invoke();
            Assert.Equal(MultPlayerObj.StateType.Inviting, row.curState);
            var invitation = peer.WaitFor("VirtualScLinkageInvitationMessage", VirtualScLinkageInvitationMessage.Parser);
            Assert.Equal(peer.Id, invitation.InviteesId);
            peer.Send("VirtualCsLinkageInvitationRes", roomId, new VirtualCsLinkageInvitationRes
            { User = peer.User, RoomId = roomId, ResType = VirtualLinkageResType.Accept, AnchorId = invitation.User.UserId });

            var info = peer.WaitFor("VirtualScVideoRoomInfoSyncMessage", VirtualScVideoRoomInfoSyncMessage.Parser);
            Assert.Contains("\"code\": 0", peer.Rooms("/EnterRoom?action=EnterRoom&signature=s",
                new JObject { ["action"] = "EnterRoom", ["membername"] = peer.Id, ["roomnum"] = info.VideoRoomId, ["password"] = "1234" }.ToString(), "application/json"));
            var status = new VirtualCsVideoRoomUserStatusSync { RoomId = roomId, Status = VirtualLinkageUserStatus.Linking };
            status.LinkUsers.Add(new[] { Host, peer.Id });
            peer.Send("VirtualCsVideoRoomUserStatusSync", roomId, status);
            MenuStartTests.Until(() => Room.linkContent.childCount == 2 && MultPlayerHelper.MutlLinking);
            return (roomId, peer);
        }

        static List<string> Toasts()
        {
            Engine.Frame();
            Transform toasts = Find("UIRoot/PanelWindow/panelToast/root").transform;
            return Enumerable.Range(0, toasts.childCount).Select(i => toasts.GetChild(i).Find("Text").GetComponent<Text>().text).ToList();
        }

        static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = Engine.Roots().FirstOrDefault(r => r.name == parts[0]);
            return parts.Length == 1 || root == null ? root : root.transform.Find(parts[1])?.gameObject;
        }

        // The room's other member, as a second program: the rooms' routes and the push link's, by HTTP.
        sealed class Peer
        {
            public readonly string Id;
            public readonly Virtual.Common.VirtualUser User;
            readonly List<VirtualScMessage> m_Pushes = new List<VirtualScMessage>();

            public Peer(string id)
            {
                Id = id;
                User = new Virtual.Common.VirtualUser { UserId = id, NickName = "peer" + id };
                Post("http://link.example/klink/init", "uid=" + id, "application/x-www-form-urlencoded");
            }

            public string CreateRoom(string password) => (string)JObject.Parse(Rooms("/CreateBnsRoom", "password=" + password))["data"]["room"]["roomId"];

            public string Rooms(string path, string body, string type = "application/x-www-form-urlencoded")
                => Post("https://rooms.example" + path, type == "application/json" ? body : "userId=" + Id + "&" + body, type);

            public void Send(string cmdType, string roomId, IMessage payload)
            {
                var cmd = new VirtualCsCmd { CmdType = cmdType, RoomId = roomId, Payload = payload.ToByteString() };
                Post("http://link.example/klink/send?uid=" + Id, cmd.ToByteString().ToBase64(), "text/plain");
            }

            // Runs the program's frames until a push of that type reaches this member.
            public T WaitFor<T>(string type, MessageParser<T> parser) where T : IMessage<T>
            {
                VirtualScMessage found = null;
                MenuStartTests.Until(() =>
                {
                    foreach (string line in Post("http://link.example/klink/poll?uid=" + Id, null, null, "GET").Split('\n').Where(l => l.Length > 0))
                        m_Pushes.Add(VirtualScMessage.Parser.ParseFrom(Convert.FromBase64String(line)));
                    found = m_Pushes.FirstOrDefault(m => m.MessageType == type);
                    return found != null;
                });
                m_Pushes.Remove(found);
                return parser.ParseFrom(found.Payload);
            }

            static string Post(string url, string body, string type, string method = "POST")
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                if (body != null)
                {
                    request.ContentType = type;
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    using (Stream s = request.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream())) return reader.ReadToEnd();
            }
        }
    }
}
