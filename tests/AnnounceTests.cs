using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppMain;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Announcements, the new-user guide and the new-feature popup. The launcher's announcements run from its
    // scene (LoginAnnounceView in Launcher); in the menu, LiveToolUI's AppMain begins the guide at the end of its start-up
    // (CheckNewUser, the facade's launch, GuideManager.Init), and PanelAnnounceMediator shows the announcements the guide
    // asks for. A known user is one with a saved scene whose tool toast was shown (SettingSet's isShowedToolToast).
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
            string data = Launch(m_Server, KnownUser);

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
            Launch(m_Server, dir => { KnownUser(dir); File.WriteAllText(Path.Combine(dir, "SceneSet.json"), saved); });
            Assert.Equal(2, Find(Anno + "content").transform.childCount);
            Assert.False(Find(Anno.TrimEnd('/')).activeSelf);
        }

        // Job J51, a new user (a first start): each guide of the packaged data in turn opens its tab; finishing one (no
        // code calls FinishGuide: through its class) begins the next (the effect guide, id 5, turns the effect toggle on),
        // a stale finish is ignored, and after the last the announcements come. The steps done are kept in GuideSet.json.
        [Fact]
        public void NewUserIsGuidedThroughEachGuide()
        {
            string data = Launch(m_Server);
            Assert.True(AppVar.IsNewUser);
            List<NewPlayerGuide> guides = GuideData.data.guides.ToList();
            Assert.True(guides.Count >= 2);
            Toggle[] tabs = Find("UIRoot/PanelTopMenu").GetComponent<PanelTopMenuView>().toggles;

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

        // Job J50: the scene's new-feature tip opens the new-feature window (typed clicks); once closed it stays hidden
        // at the next start.
        [Fact]
        public void NewFeatureTipShowsOnce()
        {
            string data = Launch(m_Server);
            GameObject tip = Find("UIRoot/newFeatureTip");
            Assert.True(tip.activeSelf);

            MenuStartTests.Command("click UIRoot/newFeatureTip/readFeature");
            Assert.True(Find("UIRoot/PanelWindow/newFeature").activeSelf);
            MenuStartTests.Command("click UIRoot/newFeatureTip/closeTip");
            Assert.False(tip.activeSelf);
            string saved = File.ReadAllText(Path.Combine(data, "OtherDataSet.json"));
            Assert.Contains("\"boolValue\": true", saved);

            End();
            Launch(m_Server, dir => File.WriteAllText(Path.Combine(dir, "OtherDataSet.json"), saved));
            Assert.False(Find("UIRoot/newFeatureTip").activeSelf);
        }

        // ---- the parts ----

        static readonly List<KeyValuePair<string, object>> Heard = new List<KeyValuePair<string, object>>();

        // The menu to LiveToolUI on a new data folder (seed fills it first), whose AppMain runs the start-up to the guide;
        // the listener hears the guide from its start.
        static string Launch(ServerStandIn server, Action<string> seed = null)
        {
            End();
            string data = MenuStartTests.Start(server, dir => { Facade.Instance.RegisterMediator(new Listener()); seed?.Invoke(dir); });
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI") && Engine.Roots().Any(r => r.name == "UIRoot"));
            for (int i = 0; i < 5; i++) Engine.Frame();
            return data;
        }

        // An earlier run's files of a known user: a saved scene, and the tool toast shown.
        static void KnownUser(string dir)
        {
            File.WriteAllText(Path.Combine(dir, "SceneSet.json"), JsonUtility.ToJson(new SceneSet { cache = new SceneCache() }));
            SettingData.Json2Instance();
            SettingData.IsShowedToolToast = true;
        }


        static void End()
        {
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
            LoginTests.Launcher(m_Server);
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
            LoginTests.Launcher(m_Server);
            MenuStartTests.Until(() => m_Server.Requests().Skip(before).Any(r => r.Contains("/live/mate/announce")));
            Engine.Frame();

            GameObject panel = Engine.Roots().First(r => r.name == "Canvas").transform.Find("LoginAnnounce").gameObject;
            Assert.Equal(0, panel.transform.Find("content").childCount);
            Assert.False(panel.transform.Find("objError").gameObject.activeSelf);
        }
    }
}
