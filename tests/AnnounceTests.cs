using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppMain;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Announcements, the new-user guide and the new-feature popup (issue 21). The launcher's announcements run from its
    // scene (LoginAnnounceView in Launcher); in the menu, the guide is begun by AppMain's start-up (GuideManager.Init after
    // the facade's launch), which the scene does not run yet: Launch plays it from its stores, CheckNewUser's answer
    // (AppVar.IsNewUser) and MyFacade's launch, whose PanelAnnounceMediator shows the announcements the guide asks for.
    public class AnnounceTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        public AnnounceTests(ServerStandIn server) { m_Server = server; }
        public void Dispose() => End();

        const string Anno = "UIRoot/PanelAnnounce/objContent/";

        // Job J14, launcher: the login screen lists the stand-in's announcements (data/announce.json), one row each.
        [Fact]
        public void LauncherListsTheAnnouncements()
        {
            StartLauncher();
            Transform content = Find("Canvas/LoginAnnounce/content").transform;
            MenuStartTests.Until(() => content.childCount > 0);

            Assert.Equal(Titles(m_Server), Rows(content));
            Assert.False(Find("Canvas/LoginAnnounce/objError").activeSelf);
        }

        // Jobs J14 (menu) and J51 for a known user: the guide has no step for them, so it goes to the first tab and asks
        // for the announcements; the new version's cards open once, its version is kept as read, and closing the panel
        // shows the title bar's toast. The next start shows nothing by itself.
        [Fact]
        public void KnownUserGetsTheAnnouncementsOnceAndNoGuide()
        {
            string data = Launch(m_Server, newUser: false);
            GuideManager.Instance.Init();

            Assert.DoesNotContain(Heard, h => h.Key == "show_guide");
            Assert.Equal(new[] { "switch_topMenuTab 0:0", "init_announce " }, Heard.Select(h => h.Key + " " + h.Value));
            Assert.Equal(Titles(m_Server), Rows(Find(Anno + "content").transform));
            Assert.True(Find(Anno.TrimEnd('/')).activeSelf);
            Assert.Equal(3, SceneData.data.cache.annoVer);
            Assert.True(SceneData.data.cache.annoVerRead);

            Click(Anno + "btnClose");
            Assert.False(Find(Anno.TrimEnd('/')).activeSelf);
            Assert.True(Find("UIRoot/PanelTop/announceToast").activeSelf);

            string saved = File.ReadAllText(Path.Combine(data, "SceneSet.json"));
            End();
            Launch(m_Server, newUser: false, seed: dir => File.WriteAllText(Path.Combine(dir, "SceneSet.json"), saved));
            GuideManager.Instance.Init();
            Assert.Equal(2, Find(Anno + "content").transform.childCount);
            Assert.False(Find(Anno.TrimEnd('/')).activeSelf);
        }

        // Job J51, a new user: each guide of the packaged data in turn opens its tab; finishing one begins the next (the
        // effect guide, id 5, turns the effect toggle on), a stale finish is ignored, and after the last the
        // announcements come. The steps done are kept in GuideSet.json.
        [Fact]
        public void NewUserIsGuidedThroughEachGuide()
        {
            string data = Launch(m_Server, newUser: true);
            List<NewPlayerGuide> guides = GuideData.data.guides.ToList();
            Assert.True(guides.Count >= 2);
            Toggle[] tabs = Find("UIRoot/PanelTopMenu").GetComponent<PanelTopMenuView>().toggles;

            GuideManager.Instance.Init();
            foreach (NewPlayerGuide guide in guides)
            {
                Assert.Equal(guide.id, GuideManager.Instance.CurNewPlayerGuide.id);
                Assert.True(tabs[guide.triggerTopMenuIndex].isOn);
                Assert.Equal(new KeyValuePair<string, object>("show_guide", true), Heard.Last());
                GuideManager.Instance.FinishGuide(guides[0].id - 1);
                Assert.Equal(guide.id, GuideManager.Instance.CurNewPlayerGuide.id);
                GuideManager.Instance.FinishGuide(guide.id);
            }

            Assert.Null(GuideManager.Instance.CurNewPlayerGuide);
            Assert.Equal(guides.Select(g => g.triggerTopMenuIndex + ":" + g.triggerLeftIndex).Concat(new[] { "0:0" }),
                Heard.Where(h => h.Key == "switch_topMenuTab").Select(h => (string)h.Value));
            Assert.Equal(guides.Count(g => g.id == 5), Heard.Count(h => h.Key == "set_effect_toggle"));
            Assert.Equal("init_announce", Heard.Last(h => h.Key != "set_effect_toggle").Key);
            Assert.Equal(Titles(m_Server), Rows(Find(Anno + "content").transform));
            Assert.Equal(guides.Select(g => g.id), JObject.Parse(File.ReadAllText(Path.Combine(data, "GuideSet.json")))["finishedIds"].Select(t => (int)t));
        }

        // Job J50: the new-feature tip opens the new-feature window; once closed it stays hidden at the next start.
        [Fact]
        public void NewFeatureTipShowsOnce()
        {
            string data = Launch(m_Server, newUser: false);
            GameObject tip = NewFeatureTip();
            Assert.True(tip.activeSelf);

            LeftClick(tip.transform.Find("readFeature").gameObject);
            Assert.True(Find("UIRoot/PanelWindow/newFeature").activeSelf);
            LeftClick(tip.transform.Find("closeTip").gameObject);
            Assert.False(tip.activeSelf);
            Assert.Contains("\"boolValue\": true", File.ReadAllText(Path.Combine(data, "OtherDataSet.json")));

            OtherData.data = null;
            Assert.False(NewFeatureTip().activeSelf);
        }

        // ---- the parts ----

        static readonly List<KeyValuePair<string, object>> Heard = new List<KeyValuePair<string, object>>();
        static readonly string[] Mediators = { UIRootMediator.NAME, PanelTopMediator.NAME, PanelTopMenuMediator.NAME, PanelWindowMediator.NAME,
            PanelSettingsMediator.NAME, PanelFaceSettingMediator.NAME, PanelScreenShotMediator.NAME, PanelBaseSettingMediator.NAME,
            PanelUserSettingMediator.NAME, PanelAnnounceMediator.NAME, Listener.NAME };

        // The menu to LiveToolUI on a new data folder, then AppMain's start-up as far as the guide: its stores, whether the
        // user is new (CheckNewUser's answer), the facade's launch. Each ProcessSender call goes in process (IsSplit false).
        static string Launch(ServerStandIn server, bool newUser, Action<string> seed = null)
        {
            End();
            string data = MenuStartTests.Start(server, seed ?? (dir => { }));
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI") && Engine.Roots().Any(r => r.name == "UIRoot"));
            Engine.Frame();
            SettingData.Json2Instance();
            SceneData.Json2Instance();
            GuideData.Json2Instance();
            AppVar.IsNewUser = newUser;
            MyFacade.GetInstance().Launch();
            Facade.Instance.RegisterMediator(new Listener());
            return data;
        }

        static void End()
        {
            foreach (string name in Mediators) Facade.Instance.RemoveMediator(name);
            Facade.Instance.RemoveProxy(PlayerDataProxy.NAME);
            typeof(GuideManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            AppVar.IsNewUser = false;
            GuideData.data = null;
            OtherData.data = null;
            Heard.Clear();
            MenuStartTests.End();
        }

        // The launcher's first scene, as LoginTests builds it, on a new data folder (no saved user: the login screen).
        void StartLauncher()
        {
            End();
            HttpHelper.SetValidation();
            TestData.NewDataPath();
            Login.UserData.Json2Instance();
            var table = new Player.SceneTable(Path.Combine(m_Server.ServerDir, "..", "Player", "scenes.txt"));
            Engine.SceneBuilder = table.BuildScene;
            Engine.PrefabProvider = table.Prefab;
            Assert.True(table.BuildScene("Launcher"));
        }

        // The new-feature tip as the inspector sets it up (enabled; readFeature's hover and normal looks; its close mark),
        // started at the next frame.
        static GameObject NewFeatureTip()
        {
            var tip = new GameObject("newFeatureTip");
            tip.SetActive(false);
            var read = new GameObject("readFeature");
            read.transform.SetParent(tip.transform);
            new GameObject("hover").transform.SetParent(read.transform);
            new GameObject("normal").transform.SetParent(read.transform);
            var close = new GameObject("closeTip");
            close.transform.SetParent(tip.transform);
            var feature = tip.AddComponent<PanelNewFeature>();
            feature.readFeature = read;
            feature.closeTip = close;
            typeof(PanelNewFeature).GetField("enableNewFeatureTip", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(feature, true);
            tip.SetActive(true);
            Engine.Frame();
            return tip;
        }

        static string[] Titles(ServerStandIn server) =>
            JObject.Parse(File.ReadAllText(Path.Combine(server.ServerDir, "data", "announce.json")))["announcements"].Select(a => (string)a["title"]).ToArray();

        static string[] Rows(Transform content) =>
            content.Cast<Transform>().Select(row => row.GetComponent<AnnounceObj>().textTitle.text).ToArray();

        static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = Engine.Roots().FirstOrDefault(r => r.name == parts[0]);
            return parts.Length == 1 || root == null ? root : root.transform.Find(parts[1])?.gameObject;
        }

        static void Click(string path) => Find(path).GetComponent<Button>().onClick.Invoke();

        static void LeftClick(GameObject go) =>
            go.GetComponent<EventListener>().OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });

        // Hears what the guide sends, as the views of the program would.
        sealed class Listener : Mediator
        {
            public new const string NAME = "AnnounceTests.Listener";
            public Listener() : base(NAME) { }
            public override IList<string> ListNotificationInterests() =>
                new List<string> { "show_guide", "switch_topMenuTab", "set_effect_toggle", "init_announce" };
            public override void HandleNotification(PureMVC.Interfaces.INotification notification) =>
                Heard.Add(new KeyValuePair<string, object>(notification.Name, notification.Body));
        }
    }

    // Job J14 with no announcements: the stand-in answers the empty list as it is; the launcher shows no rows and no
    // error, as the code ends on an answer that is OK with data.
    public class AnnounceEmptyTests : IClassFixture<AnnounceEmptyTests.EmptyServer>, IDisposable
    {
        // The stand-in on a copy of stubs/Server/data whose announce.json lists nothing.
        public sealed class EmptyServer : ServerStandIn
        {
            public EmptyServer() : base(EmptyData()) { }

            static string EmptyData()
            {
                string copy = CopyOfData();
                string announce = Path.Combine(copy, "announce.json");
                JObject list = JObject.Parse(File.ReadAllText(announce));
                list["announcements"] = new JArray();
                File.WriteAllText(announce, list.ToString());
                return copy;
            }
        }

        readonly ServerStandIn m_Server;
        public AnnounceEmptyTests(EmptyServer server) { m_Server = server; }
        public void Dispose() => MenuStartTests.End();

        [Fact]
        public void LauncherShowsNoRowsAndNoError()
        {
            MenuStartTests.End();   // an earlier test's launcher may still stand
            int before = m_Server.Requests().Length;
            HttpHelper.SetValidation();
            TestData.NewDataPath();
            Login.UserData.Json2Instance();
            var table = new Player.SceneTable(Path.Combine(m_Server.ServerDir, "..", "Player", "scenes.txt"));
            Engine.SceneBuilder = table.BuildScene;
            Engine.PrefabProvider = table.Prefab;
            Assert.True(table.BuildScene("Launcher"));
            MenuStartTests.Until(() => m_Server.Requests().Skip(before).Any(r => r.Contains("/live/mate/announce")));
            Engine.Frame();

            GameObject panel = Engine.Roots().First(r => r.name == "Canvas").transform.Find("LoginAnnounce").gameObject;
            Assert.Equal(0, panel.transform.Find("content").childCount);
            Assert.False(panel.transform.Find("objError").gameObject.activeSelf);
        }
    }
}
