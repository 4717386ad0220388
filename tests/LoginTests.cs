using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Login;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The launcher as the Player builds it (scene Launcher of stubs/Player/scenes.txt), driven frame by frame against the
    // web services' stand-in. Each test stops the start-up panel before it would start the other programs and end this
    // process, except the one that lets it start them (from stand-in programs in a folder laid out as the install).
    public class LoginTests : IClassFixture<ServerStandIn>
    {
        readonly ServerStandIn m_Server;
        public LoginTests(ServerStandIn server) { m_Server = server; }

        [Fact]
        public void UserDataSavesAndLoadsTheLogin()
        {
            string dir = TestData.NewDataPath();
            UserData.Json2Instance();
            UserData.data.user = new User { id = "42", name = "tester", stToken = "st", stSecurity = "sec", loginTime = "2026-12-01 10:00:00", version = 1 };
            UserData.data.auto = true;
            UserData.Instance2Json();

            UserData.data = null;
            Assert.Equal("42", UserData.CurUserID());
            Assert.Equal("tester", UserData.Data.user.name);
            Assert.Equal("sec", UserData.data.user.stSecurity);
            Assert.True(UserData.data.auto);
            Assert.True(File.Exists(Path.Combine(dir, "UserSet.json")));
        }

        // Job: log in with phone and SMS code. An empty phone is refused by the screen, a wrong code by the server.
        [Fact]
        public void PhoneAndSmsCodeLogIn()
        {
            string dir = StartLauncher();
            Until(() => Active("Canvas/LoginVerCode"));

            Click("Canvas/LoginVerCode/btnGetVerCode");
            Assert.Equal("请输入正确的手机号", TextOf("Canvas/MsgBox/textError"));

            Type("Canvas/LoginVerCode/inputAccount", "13900002222");
            Click("Canvas/LoginVerCode/btnGetVerCode");
            string code = Regex.Matches(File.ReadAllText(Path.Combine(m_Server.State, "server.log")), @"SMS to 13900002222: verification code (\d+)").Cast<Match>().Last().Groups[1].Value;
            Find("Canvas/LoginVerCode/tgUserAgreement").GetComponent<Toggle>().isOn = true;

            Type("Canvas/LoginVerCode/inputVer1", code == "000000" ? "111111" : "000000");
            Click("Canvas/LoginVerCode/btnLogin");
            Assert.Equal("验证码错误", TextOf("Canvas/MsgBox/textError"));

            Type("Canvas/LoginVerCode/inputVer1", code);
            Click("Canvas/LoginVerCode/btnLogin");
            Until(() => Active("Canvas/LoginStartUp"));
            StopStartUp();

            Assert.Equal("用户2222", TextOf("Canvas/LoginStartUp/textUserName"));
            AssertServedAvatar();
            JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(dir, "UserSet.json")));
            Assert.Equal("13900002222", (string)saved["user"]["account"]);
            Assert.False(string.IsNullOrEmpty((string)saved["user"]["stSecurity"]));
        }

        // Job: log in by the portal's QR code; the stand-in's phone scans it.
        [Fact]
        public void PortalQrCodeLogIn()
        {
            QrLogIn("Canvas/LoginVerCode/btnQRCode", "Canvas/LoginQRCode", "carol");
        }

        // Job: log in by the partner's OAuth QR code; the code it hands back signs in at the portal.
        [Fact]
        public void PartnerQrCodeLogIn()
        {
            QrLogIn("Canvas/LoginVerCode/btnPriveniaQRCode", "Canvas/LoginPriveniaQRCode", "dave");
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/app/login/sns/code"));
        }

        void QrLogIn(string button, string panel, string account)
        {
            StartLauncher();
            Until(() => Active("Canvas/LoginVerCode"));
            Click(button);
            Assert.True(Active(panel));
            Find(panel + "/tgUserAgreement").GetComponent<Toggle>().isOn = true;
            Until(() => Find(panel + "/imgQR").GetComponent<Image>().sprite != null);

            string token = Regex.Matches(File.ReadAllText(Path.Combine(m_Server.State, "server.log")), @"QR code (\w+) \(\w+\), scan it").Cast<Match>().Last().Groups[1].Value;
            var scan = (HttpWebRequest)WebRequest.Create("http://scan.portal.example/stand-in/scan?token=" + token + "&account=" + account);
            scan.Method = "POST";
            scan.ContentLength = 0;
            using (scan.GetResponse()) { }

            Until(() => Active("Canvas/LoginStartUp"));
            StopStartUp();
            Assert.Equal(account, TextOf("Canvas/LoginStartUp/textUserName"));
            AssertServedAvatar();
            Assert.Equal(account, UserData.data.user.name);
            Assert.False(string.IsNullOrEmpty(UserData.data.user.stToken));
        }

        // Job: auto-login with a saved user: no sign-in request, straight to the start-up panel. A login 15 days old or
        // more is not used: the SMS screen comes instead.
        [Fact]
        public void AutoLoginWithSavedUser()
        {
            TestData.NewDataPath();
            UserData.Json2Instance();
            UserData.data.user = new User { id = "123456789", name = "erin", account = "13700003333", token = "t", stToken = "st", stSecurity = "sec",
                avatar = "https://images.example/avatar/123456789.png", loginTime = DateTime.Now.AddDays(-15).ToString(), loginType = "Fentaro", version = 1 };
            UserData.data.auto = true;
            UserData.Instance2Json();
            StartLauncher(keepData: true);
            Until(() => Active("Canvas/LoginVerCode") || Active("Canvas/LoginStartUp"));
            bool autoLoggedIn = Active("Canvas/LoginStartUp");
            StopStartUp();
            Assert.False(autoLoggedIn);

            UserData.data.user.loginTime = DateTime.Now.AddDays(-2).ToString();
            UserData.Instance2Json();
            int before = m_Server.Requests().Length;
            StartLauncher(keepData: true);

            Until(() => Active("Canvas/LoginStartUp"));
            StopStartUp();
            Assert.Equal("erin", TextOf("Canvas/LoginStartUp/textUserName"));
            Assert.False(Active("Canvas/LoginVerCode"));
            string[] requests = m_Server.Requests().Skip(before).ToArray();
            Assert.Contains(requests, r => r.Contains("/avatar/123456789.png"));
            Assert.DoesNotContain(requests, r => r.Contains("/rest/app/login/"));
        }

        // Job: open the agreement, privacy and help pages. Under Mono, Process.Start(url) looks the URL up as a program on
        // PATH; a folder on PATH holding programs named after the release pages plays the browser and records each open.
        [Fact]
        public void AgreementAndHelpPagesOpenTheirUrls()
        {
            StartLauncher();
            Until(() => Active("Canvas/LoginVerCode"));
            string browser = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
            string opened = Path.Combine(browser, "opened.txt");
            string[] urls = { "https://www.portal.example/faceprivacy", "https://www.portal.example/faceprivacy#page=privacy", "https://www.portal.example/face-catcher#help" };
            foreach (string url in urls)
            {
                string page = Path.Combine(browser, url.Replace("://", ":/"));
                Directory.CreateDirectory(Path.GetDirectoryName(page));
                File.WriteAllText(page, "#!/bin/sh\necho '" + url + "' >> '" + opened + "'\n");
                Process.Start("chmod", "+x \"" + page + "\"").WaitForExit();
            }
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
            try
            {
                Click("Canvas/LoginVerCode/btnProtocol");
                Click("Canvas/LoginVerCode/btnProtocol2");
                Click("Canvas/LoginVerCode/btnHelp");
                for (int i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 3); i++) Thread.Sleep(50);
            }
            finally { Environment.SetEnvironmentVariable("PATH", path); }
            Assert.Equal(urls.OrderBy(u => u), File.ReadAllLines(opened).OrderBy(u => u));
        }

        // Job: start the view and the menu after login. The launcher's data folder is in a folder laid out as the install:
        // FentaRoVirtualView/FentaRoVirtualView.exe and FentaRoVirtualMenu/FentaRoVirtualMenu.exe beside it, here programs
        // that record how they were started. The start-up panel is stopped once it has started them, before it ends the
        // process.
        [Fact]
        public void StartsTheViewAndMenuProgramsAfterLogin()
        {
            string install = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
            string started = Path.Combine(install, "started.txt");
            foreach (string name in new[] { AppVar.MainName, AppVar.UIName })
            {
                string exe = Path.Combine(install, name, name + ".exe");
                Directory.CreateDirectory(Path.GetDirectoryName(exe));
                File.WriteAllText(exe, "#!/bin/sh\necho \"" + name + " $*\" >> '" + started + "'\n");
                Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
            }
            string dataPath = Application.s_DataPath;
            Application.s_DataPath = Path.Combine(install, AppVar.LauncherName + "_Data");
            Directory.CreateDirectory(Application.dataPath);
            // LoginStartUp goes to "<data folder>..\\..\\", which Windows and Mono with MONO_IOMAP=all (as the start script
            // runs it) read as the install folder; without MONO_IOMAP, a folder named "<data folder>.." makes it the same.
            Directory.CreateDirectory(Application.dataPath + "..");
            try
            {
                TestData.NewDataPath();
                UserData.Json2Instance();
                UserData.data.user = new User { id = "223456789", name = "frank", stSecurity = "sec", avatar = "https://images.example/avatar/223456789.png", loginTime = DateTime.Now.ToString() };
                UserData.data.auto = true;
                StartLauncher(keepData: true);
                Until(() => Active("Canvas/LoginStartUp"));
                float startUp = Time.time;
                // ProcessStart waits 0.5 s, starts both programs, and ends the process 0.5 s later.
                Until(() => Time.time >= startUp + 0.5f);
                StopStartUp();
            }
            finally { Application.s_DataPath = dataPath; }
            for (int i = 0; i < 100 && (!File.Exists(started) || File.ReadAllLines(started).Length < 2); i++) Thread.Sleep(50);
            Assert.Equal(new[] { AppVar.MainName + " true", AppVar.UIName + " true" }, File.ReadAllLines(started).OrderBy(l => l != AppVar.MainName + " true"));
        }

        // ---- the launcher ----

        string StartLauncher(bool keepData = false) => Launcher(m_Server, keepData);

        // The launcher's first scene, on a new data folder (no saved user: the login screen) unless keepData.
        internal static string Launcher(ServerStandIn server, bool keepData = false)
        {
            foreach (GameObject root in Engine.Roots().ToArray()) root.DestroyNow();
            // Each fixture's stand-in makes a new certificate, which Mono's store may not hold yet.
            HttpHelper.SetValidation();
            string dir = keepData ? Application.persistentDataPath : TestData.NewDataPath();
            if (!keepData) UserData.Json2Instance();
            var table = new Player.SceneTable(Path.Combine(server.ServerDir, "..", "Player", "scenes.txt"));
            Engine.SceneBuilder = table.BuildScene;
            Engine.PrefabProvider = table.Prefab;
            Assert.True(table.BuildScene("Launcher"));
            return dir;
        }

        // Runs frames until done, for at most 20 s.
        static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out");
                Engine.Frame();
                Thread.Sleep(10);
            }
        }

        // Ends the start-up panel's coroutines, which would start the other programs and end this process.
        static void StopStartUp() => Find("Canvas/LoginStartUp").SetActive(false);

        static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = Engine.Roots().First(r => r.name == parts[0]);
            return root.transform.Find(parts[1]).gameObject;
        }

        static bool Active(string path) => Find(path).activeInHierarchy;

        // The start-up panel shows the avatar that the stand-in served: a 64x64 picture.
        static void AssertServedAvatar()
        {
            Sprite avatar = Find("Canvas/LoginStartUp/imgAvatar").GetComponent<Image>().sprite;
            Assert.Equal(64, avatar.texture.width);
            Assert.Equal(64, avatar.texture.height);
        }

        static string TextOf(string path) => Find(path).GetComponent<Text>().text;

        static void Click(string path)
        {
            Button button = Find(path).GetComponent<Button>();
            Assert.True(button.interactable && button.gameObject.activeInHierarchy, path);
            button.onClick.Invoke();
        }

        static void Type(string path, string text)
        {
            InputField field = Find(path).GetComponent<InputField>();
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
    }
}
