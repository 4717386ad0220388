using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppMain;
using Gift;
using GiftDrop;
using Login;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Gifts after the menu's start-up (MenuStartTests.Start: AppManager with its GiftManager, the downloaded
    // config) into LiveToolUI, whose AppMain (IsSplit false) loads the stores and brings up the default avatar: the host
    // live client's messages are sent to the program's window as the Player's `live` command sends them, whose
    // ProcessReceiver hands them to FentaroMsgManager/PriveniaMsgManager; their cross-process calls reach their classes
    // through that ProcessReceiver at once, and are recorded from ProcessSender.OnSendMsg.
    public class GiftTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        readonly List<string> m_Calls = new List<string>();
        public GiftTests(ServerStandIn server) { m_Server = server; }

        public void Dispose()
        {
            // The start-up's motion icons and the test's clips: the next start-up loads them again.
            ActionManager.clips3d.Clear();
            ActionManager.clips3dIcon.Clear();
            RoleManager.roleCurrent = null;
            Environment.SetEnvironmentVariable("WIN32_OPEN_FILE", null);
            MenuStartTests.End();
        }

        const string GiftList = @"{""eventId"": 64, ""data"": {""giftList"": [{""giftId"": 1, ""giftName"": ""棒棒糖"", ""giftPrice"": 1, ""payWalletType"": 1}, "
            + @"{""giftId"": 3, ""giftName"": ""火箭"", ""giftPrice"": 100, ""payWalletType"": 1}]}}";

        static string Gift(int id, string user, string head) => new JObject { ["eventId"] = 0x42, ["data"] = new JObject {
            ["giftId"] = id, ["batchSize"] = 1, ["comboKey"] = "combo", ["liveId"] = "room", ["userId"] = user, ["userHeadUrl"] = head } }.ToString(Newtonsoft.Json.Formatting.None);

        // Job J52: the room's gift list, then two gifts: a picture drops onto the avatar for the first; the second also
        // drops its sender's GIF head picture (its first frame). The role gets its colliders.
        [Fact]
        public void GiftsFromTheRoomDropOntoTheAvatar()
        {
            StartView();
            GiftDropHandler drop = DropHandler();
            string head = Path.Combine(FilePath.DataPath, "head.gif");
            using (var gif = new System.Drawing.Bitmap(12, 6)) gif.Save(head, System.Drawing.Imaging.ImageFormat.Gif);
            // A picture the user gave the gift, kept as the drop panel keeps one (raw.png in its own folder).
            var picture = new GiftDropTexture(Guid.NewGuid().ToString());
            Directory.CreateDirectory(picture.dir);
            File.WriteAllBytes(picture.filePath, new Texture2D(8, 8).EncodeToPNG());

            Live("fentaro", GiftList);
            LiveGiftConfig live = LiveConfigData.data.GetCurLiveConfig();
            var candy = new GiftDropConfig(live.liveGiftList[0]) { dropNum = 3 };
            candy.textures[0] = picture;
            var rocket = new GiftDropConfig(live.liveGiftList[1]) { dropNum = 30, dropUserIcon = true };
            rocket.textures[0] = candy.textures[0];
            live.dropConfigs.AddRange(new[] { candy, rocket });

            Live("fentaro", Gift(1, "u1", "https://images.example/avatar/u1.png"));
            Live("fentaro", Gift(3, "u2", head));
            MenuStartTests.Until(() => drop.m_container.childCount == 33);

            Assert.NotNull(RoleManager.roleCurrent.GetComponent<RoleCollider>());
            Transform[] drops = Enumerable.Range(0, 33).Select(i => drop.m_container.GetChild(i)).ToArray();
            Assert.Contains(drops, d => d.name == head);
            Assert.Equal(12, drops.First(d => d.name == head).GetComponentInChildren<SpriteRenderer>().sprite.texture.width);
            Assert.True(drops.Count(d => d.name == candy.textures[0].guid) >= 3);
            Assert.Equal(8, drops.First(d => d.name == candy.textures[0].guid).GetComponent<SpriteRenderer>().sprite.texture.width);
        }

        // A gift that the room's gift list lacks: the drop looks it up by id and throws, as the code says (the receiver
        // logs it); nothing drops.
        [Fact]
        public void AGiftMissingFromTheGiftListThrows()
        {
            StartView();
            GiftDropHandler drop = DropHandler();
            Live("fentaro", GiftList);
            var exceptions = new List<string>();
            Action<string, LogType> onLog = (text, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Debug.Logged += onLog;
            try { Live("fentaro", Gift(9, "u1", "https://images.example/avatar/u1.png")); }
            finally { Debug.Logged -= onLog; }
            Assert.Contains(exceptions, e => e.Contains("KeyNotFoundException") && e.Contains("GiftManager.ReceiveGift"));
            Engine.Frame();
            Assert.Equal(0, drop.m_container.childCount);
        }

        // Job J53: configure a gift's drop in its panel (its picture replaced by one picked in the open dialog, the threshold)
        // and preview it:
        // the preview call carries the setting, which drops the picture.
        [Fact]
        public void ConfigureAGiftDropAndPreviewIt()
        {
            StartView();
            GiftDropHandler drop = DropHandler();
            Live("fentaro", GiftList);
            PanelGiftView panel = GiftPanel();
            Facade.Instance.SendNotification("show_gift", true);

            panel.transGiftListContent.Find("1").GetComponent<GiftSettingObj>().btnDrop.onClick.Invoke();
            var dropView = UnityEngine.Object.FindObjectOfType<PanelGiftDropView>();
            Assert.True(dropView.gameObject.activeSelf);
            Assert.Equal("棒棒糖", dropView.m_textGiftName.text);
            string picture = Path.Combine(FilePath.DataPath, "star.png");
            File.WriteAllBytes(picture, new Texture2D(10, 10).EncodeToPNG());
            Environment.SetEnvironmentVariable("WIN32_OPEN_FILE", picture);
            // The gift's first picture (a live gift has none of its own yet) is replaced by the one picked, then the
            // threshold is typed.
            var first = dropView.m_textureContent.GetChild(0).gameObject;
            EventListener.Get(first).onEnter(null);
            EventListener.Get(first).onLeftClick(null);
            dropView.m_inputFieldThreshold.inputField.text = "5";

            GiftDropConfig setting = LiveConfigData.data.GetCurLiveConfig().FindDropConfig(1);
            Assert.Equal(5, setting.triggerThreshold);
            Assert.Contains("\"triggerThreshold\": 5", File.ReadAllText(Path.Combine(FilePath.DataPath, "LiveConfigSet.json")));
            Assert.False(setting.textures[0].isDefault);
            Assert.True(File.Exists(setting.textures[0].filePath));
            dropView.m_btnPreview.onClick.Invoke();
            Assert.StartsWith("CallGiftDrop\nGiftDropHandler\nDropGift\n", m_Calls.Last());
            string star = setting.textures[0].guid;
            MenuStartTests.Until(() => drop.m_container.childCount > 0);
            Assert.Equal(star, drop.m_container.GetChild(0).name);
        }

        // Job J54: a gift triggers the motion chosen for it in the trigger panel (the choice previews it), on the role it
        // was chosen for; the motion plays once.
        [Fact]
        public void AGiftTriggersItsMotion()
        {
            StartView();
            // The role on show (the default avatar) as a 3D role with its Animator. The start-up loaded the motions' icons
            // from the packaged bundles; their clips, which the stand-in's bundles (pictures only) lack, one per icon.
            SceneData.data.cache.roleType = (int)RoleType.VRM;
            RoleManager.roleCurrent.AddComponent<Animator>();
            ActionManager.clips3d.AddRange(ActionManager.clips3dIcon.Select(icon => new AnimationClip { name = icon.name }));
            int waving = Array.IndexOf(ActionManager.actionNames, "Waving");
            Live("fentaro", GiftList);
            PanelGiftView panel = GiftPanel();
            Facade.Instance.SendNotification("show_gift", true);
            // Chosen earlier for this role: the first motion.
            GiftReleConfig choice = LiveConfigData.data.GetCurLiveConfig().FindReleConfig(3);
            choice.SetValue("0", HotKeyType.Action.ToString(), false);
            panel.transGiftListContent.Find("3").GetComponent<GiftSettingObj>().btnRele.onClick.Invoke();

            var rele = UnityEngine.Object.FindObjectOfType<PanelGiftReleView>();
            rele.btnSelAction.onClick.Invoke();
            GameObject wave = rele.panelAction.content.Cast<Transform>().First(t => t.GetComponentInChildren<InputField>().text == "挥手").gameObject;
            EventListener.Get(wave).onLeftClick(null);
            Assert.StartsWith("CallAppMain\nGiftReleHandler\nPlayMedia\n", m_Calls.Last());
            Assert.Equal(waving.ToString(), choice.actionId);
            Assert.Equal("挥手", rele.tgObjAction.GetComponentInChildren<InputField>().text);
            Assert.Equal(SceneData.data.cache.roleIndex, choice.roleId);
            // The preview played it once: the (empty) clip ends at the next frame.
            var worker = RoleManager.roleCurrent.GetComponent<SingleAnimationWorker>();
            Assert.Equal(waving, worker.ClipIndex);
            Engine.Frame();
            Assert.False(worker.IsPlaying);

            Live("fentaro", Gift(3, "u1", "https://images.example/avatar/u1.png"));
            Assert.Equal(waving, worker.ClipIndex);
            Assert.Equal("Waving", worker.Clip.name);
        }

        // Job J55: choose the platform (none configured: no gifts listed), then the first platform with the host's gift
        // list; fetching the room's gift list (the refresh button's handler) brings the room id and the room's gifts.
        [Fact]
        public void ChoosePlatformAndRoomAndFetchTheGiftList()
        {
            StartView();
            Live("fentaro", GiftList);
            PanelGiftView panel = GiftPanel();
            Facade.Instance.SendNotification("show_gift", true);
            Func<string[]> rows = () => panel.transGiftListContent.GetComponentsInChildren<GiftSettingObj>().Select(r => r.name).ToArray();
            Assert.Equal(new[] { "1", "3" }, rows());

            panel.dpdLivePlat.value = 1;
            Assert.Equal(1, LiveConfigData.data.curLiveType);
            Assert.Empty(rows());
            panel.dpdLivePlat.value = 0;
            Assert.Equal(new[] { "1", "3" }, rows());

            panel.btnRefreshGiftList.onClick.Invoke();
            Assert.StartsWith("live", panel.inputLiveRoomId.text);
            Assert.Equal(panel.inputLiveRoomId.text, LiveConfigData.data.curLiveId);
            Assert.Equal(new[] { "1", "2", "3" }, rows());
            JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(FilePath.DataPath, "LiveConfigSet.json")));
            Assert.Equal(3, saved["configs"][0]["dropConfigs"].Count());
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/zt/live/web/gift/list"));
        }

        // Job J56: the gift catalogue download: the material server's gift group (the stand-in's gift 50401, a data.json and
        // a blank picture) is listed and downloaded, copied under Gift/<id>, and its gifts join the saved catalogue under that
        // id, which the other processes are told to reload. A gift id the material server lacks is not in its listing, so the
        // download manager reports it up to date (success, nothing downloaded); it has no folder (没有礼物): its callback hears
        // that success, and nothing is copied or added to the catalogue.
        [Fact]
        public void TheGiftCatalogueDownloads()
        {
            StartView();
            AppManager.GiftDownloadManager.UpdateDownloadGift();
            MenuStartTests.Until(() => GiftItemDataSet.GetGiftItem(50401) != null);
            Assert.True(File.Exists(Path.Combine(FilePath.DataPath, "Gift", "50401", "candy.png")));
            Assert.Contains("\"assetId\": 50401", File.ReadAllText(Path.Combine(FilePath.DataPath, "GiftItem.json")));
            Assert.Contains("CallGift\nGiftItemDataSet\nJson2Instance\n", m_Calls.Last());

            (int id, bool ok)? missing = null;
            AppManager.GiftDownloadManager.DownloadRes(50499, (id, ok) => missing = (id, ok));
            MenuStartTests.Until(() => missing != null);
            Assert.Equal((50499, true), missing.Value);
            Assert.Single(GiftItemDataSet.itemDataList.data);
            Assert.False(Directory.Exists(Path.Combine(FilePath.DataPath, "Gift", "50499")));
        }

        // Job J57: the host client's status: its first message starts the heartbeats; with no host window to answer, the
        // fourth missed heartbeat closes the program (the scene's UIProcess) when it runs for that client.
        [Fact]
        public void FourMissedHeartbeatsCloseTheProgram()
        {
            bool quit = false;
            StartView(() => Application.wantsToQuit += () => { quit = true; return false; });
            AppMain.AppMain.GetInstance().IsSplit = true;   // its quit (AppQuit) would end the test host's process
            AppVar.IsFentaroLive = true;
            Live("fentaro", @"{""eventId"": 34, ""data"": {}}");
            float start = Time.time;
            MenuStartTests.Until(() => quit);
            Assert.True(Time.time - start > 2.5f, "closed after " + (Time.time - start) + " s");
        }

        // Job J58: the partner client's shop items: the list it sends (0x44) is kept.
        [Fact]
        public void PartnerShopItems()
        {
            StartView();
            var partner = PriveniaMsgManager.Instance;
            CommodityLib before = partner.commodityLib;
            Live("privenia", @"{""eventId"": 68, ""data"": {}}");
            Assert.NotSame(before, partner.commodityLib);
        }

        // ---- the program ----

        void StartView(Action seed = null)
        {
            MenuStartTests.Start(m_Server, dir =>
            {
                UserData.Json2Instance();
                UserData.data.user = new User { id = "623456789", name = "yui", stToken = "st", avatar = "https://images.example/avatar/623456789.png" };
                UserData.Instance2Json();
                seed?.Invoke();
            });
            // AppMain's start-up: its stores, and the default avatar on show.
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI") && RoleManager.roleCurrent != null);
            CdMsg.ProcessSender.Instance.OnSendMsg += (msg, source) => m_Calls.Add(msg);
        }

        // The host live client's message, as the Player's `live` command sends it to the program's window between frames.
        static void Live(string client, string json) => Player.Program.Run("live " + client + " " + json);

        // The view's gift drop as the scene holds it (GiftDropHandler: its container and the two drop templates, a picture
        // and a head picture on a child).
        static GiftDropHandler DropHandler() => GiftDropHandler.GetInstance();

        // The gift panel under the UI root as the scene holds it (its drop and trigger sub-panels bound by name), whose
        // mediator the facade's launch registered.
        static PanelGiftView GiftPanel() => GameObject.Find("UIRoot/PanelGift").GetComponent<PanelGiftView>();
    }
}
