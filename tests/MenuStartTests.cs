using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The menu program's start as the Player builds it (scene MenuLoading of stubs/Player/scenes.txt): AppManager and its
    // managers run the procedure chain against the web services' stand-in, frame by frame. Application.streamingAssetsPath
    // is the repository's StreamingAssets folder (the packaged files).
    public class MenuStartTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        public MenuStartTests(ServerStandIn server) { m_Server = server; }
        public void Dispose() => End();

        // Job: remote config and first-run files. The test plays the installer: it leaves an archive and the list naming it.
        // This channel is not a live one: no update check. The session token, as tokens often do, holds "+", "/" and "=",
        // which the material request's form carries as they are.
        [Fact]
        public void DownloadsTheConfigAndUnpacksTheFirstRunFiles()
        {
            string zip = null, dst = null;
            int before = m_Server.Requests().Length;
            string data = Start(m_Server, dir =>
            {
                zip = Path.Combine(dir, "first-run.zip");
                dst = Path.Combine(dir, "FirstRun");
                using (var archive = new ZipArchive(File.Create(zip), ZipArchiveMode.Create))
                using (var writer = new StreamWriter(archive.CreateEntry("libs/readme.txt").Open()))
                    writer.Write("first run");
                Directory.CreateDirectory(Path.Combine(dir, "Config"));
                File.WriteAllText(Path.Combine(dir, "Config", "HandlerInitFilesJson.json"),
                    new JObject { ["fileInfos"] = new JArray(new JObject { ["srcPath"] = zip, ["dstPath"] = dst }) }.ToString());
                Login.UserData.data.user.stToken = "st+Kd/9==";
                Login.UserData.Instance2Json();
            });
            Until(() => Entered.Contains("ProcedureDefault"));

            Assert.Equal(File.ReadAllText(Path.Combine(m_Server.ServerDir, "data", "cdn", "config", "GlobalConfig", "GlobalConfig.json")),
                File.ReadAllText(Path.Combine(data, "Config", "GlobalConfig.json")));
            Assert.Equal("first run", File.ReadAllText(Path.Combine(dst, "libs", "readme.txt")));
            Assert.False(File.Exists(zip));
            Assert.Empty(JObject.Parse(File.ReadAllText(Path.Combine(data, "Config", "HandlerInitFilesJson.json")))["fileInfos"]);
            Assert.Equal(new[] { "ProcedureLaunch", "ProcedureCheckAppVersion", "ProcedureDownloadRes", "ProcedureHandlerFiles", "ProcedureDefault" }, Entered);
            Assert.DoesNotContain(m_Server.Requests().Skip(before), r => r.Contains("/rest/app/upgrade/check"));
            Assert.Contains(m_Server.Requests().Skip(before), r => r.Contains("/rest/zt/material/briefs")
                && r.Contains("\"fentaro.midground.api_st\": \"st+Kd/9==\""));
        }

        // Job: old avatar data upgraded (CustomRoleData's version steps; a role with no parameter sets is kept as it is)
        // and the last log uploaded.
        [Fact]
        public void UpgradesOldAvatarDataAndUploadsTheLog()
        {
            string marker = "menu log " + Guid.NewGuid().ToString("N");
            string data = Start(m_Server, dir =>
            {
                File.WriteAllText(Path.Combine(dir, "CustomRoleSet.json"), @"{""version"": 1, ""roles"": [{""id"": ""old"", ""version"": 1,
                    ""roleType"": 1, ""isLocal"": false, ""isCloud"": true, ""windStrength"": 0.1, ""componentList"": [],
                    ""modelParams"": [{""jawopen"": 0.3, ""flexEnabled"": true}]}, {""id"": ""bare"", ""version"": 1, ""roleType"": 1,
                    ""componentList"": [], ""modelParams"": []}]}");
                Application.s_ConsoleLogPath = Path.Combine(dir, "Logs", "Player.log");
                Directory.CreateDirectory(Path.GetDirectoryName(Application.consoleLogPath));
                File.WriteAllText(Application.consoleLogPath, marker + "\n");
            });
            string uploads = Path.Combine(m_Server.State, "uploads");
            Until(() => Entered.Contains("ProcedureHandlerFiles") && Directory.Exists(uploads)
                && Directory.GetFiles(uploads).Any(f => File.ReadAllText(f).Contains(marker)));

            JArray roles = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(data, "CustomRoleSet.json")))["roles"];
            Assert.Equal(new[] { "old", "bare" }, roles.Select(r => (string)r["id"]));
            JToken role = roles[0];
            Assert.Equal(10, (int)role["version"]);
            Assert.True((bool)role["isLocal"]);
            Assert.False((bool)role["isCloud"]);
            Assert.Equal(0.5f, (float)role["windStrength"]);
            Assert.Equal(0.9f, (float)role["modelParams"][0]["jawopen"]);
            Assert.False((bool)role["modelParams"][0]["flexEnabled"]);
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/pc-client/live/mate/file/upload"));
        }

        // Job: the whole chain on a live channel whose update check finds nothing forced, to the request for LiveToolUI.
        [Fact]
        public void ReachesTheDefaultProcedureAndLoadsLiveToolUI()
        {
            Start(m_Server, dir => AppVar.IsFentaroLive = true);
            Until(() => Loaded.Contains("LiveToolUI"));

            Assert.Equal(new[] { "ProcedureLaunch", "ProcedureCheckAppVersion", "ProcedureForceUpdate", "ProcedureDownloadRes",
                "ProcedureHandlerFiles", "ProcedureDefault" }, Entered);
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/app/upgrade/check"));
            Assert.True(AppManager.appAppManager != null, "AppManager survives the scene load");
        }

        // ---- the menu program ----

        internal static readonly List<string> Entered = new List<string>();   // procedures, as the FSM logs them
        internal static readonly List<string> Loaded = new List<string>();    // scenes the code asked to load
        static string s_DataPath;

        static void OnLog(string text, LogType type)
        {
            const string prefix = "FSM 'Procedure' enters ";
            if (text.StartsWith(prefix)) lock (Entered) Entered.Add(text.Substring(prefix.Length));
        }

        // Builds MenuLoading on a new data folder that seed fills first (the installer's or an earlier run's files).
        internal static string Start(ServerStandIn server, Action<string> seed)
        {
            End();
            // Each fixture's stand-in makes a new certificate, which Mono's store may not hold yet.
            HttpHelper.SetValidation();
            string dir = TestData.NewDataPath();
            // The launcher's login leaves its user before it starts the menu.
            Login.UserData.Json2Instance();
            Login.UserData.data.user = new Login.User { id = "423456789", name = "hana", token = "t", stToken = "st" };
            Login.UserData.Instance2Json();
            seed(dir);
            // The program's folder (dataPath): the repository's StreamingAssets linked in, and room for what the code writes
            // beside it (TalkingHeadLibSum.json).
            s_DataPath = Application.s_DataPath;
            Application.s_DataPath = dir + "-program";
            Directory.CreateDirectory(Application.dataPath);
            System.Diagnostics.Process.Start("ln", "-s \"" + Path.GetFullPath(Path.Combine(server.ServerDir, "..", "..", "StreamingAssets"))
                + "\" \"" + Application.streamingAssetsPath + "\"").WaitForExit();
            Debug.Logged += OnLog;
            var table = new Player.SceneTable(Path.Combine(server.ServerDir, "..", "Player", "scenes.txt"));
            Engine.SceneBuilder = scene => { Loaded.Add(scene); return table.BuildScene(scene); };
            Engine.PrefabProvider = table.Prefab;
            Assert.True(table.BuildScene("MenuLoading"));
            return dir;
        }

        // Destroys every object (AppManager too) and resets the statics the start leaves behind.
        internal static void End()
        {
            foreach (GameObject root in Engine.Roots().ToArray()) root.DestroyNow();
            foreach (Func<bool> handler in Application.WantsToQuitHandlers()) Application.wantsToQuit -= handler;
            Debug.Logged -= OnLog;
            if (s_DataPath != null) Application.s_DataPath = s_DataPath;
            s_DataPath = null;
            Application.s_ConsoleLogPath = null;
            Engine.QuitRequested = false;
            AppManager.appAppManager = null;
            AppMain.MaterialDBInfoData.data = null;
            // The packaged default-role list is read once per process, but each start has its own StreamingAssets.
            typeof(AppMain.DefaultDownloadRoleSetData).GetField("packageData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // AppMain's start-up loads the role stores only while RoleManager's model cache is empty (a new process).
            Roles.Reset();
            // The facade's launch registers the scene's mediators, which a new process would not have.
            var mediators = (System.Collections.IDictionary)typeof(PureMVC.Core.View).GetField("mediatorMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PureMVC.Core.View.Instance);
            foreach (string name in mediators.Keys.Cast<string>().ToArray()) PureMVC.Core.View.Instance.RemoveMediator(name);
            PureMVC.Patterns.Facade.Instance.RemoveProxy(PlayerDataProxy.NAME);
            AppVar.IsFentaroLive = AppVar.IsNewPriveniaLive = AppVar.IsNewUser = false;   // CheckNewUser only ever sets IsNewUser
            Config.GlobalOtherConfig.IsSplit = Config.GlobalOtherConfig.IsSplitMenu = false;
            lock (Entered) Entered.Clear();
            Loaded.Clear();
        }

        sealed class Roles : AppMain.RoleManager
        {
            public static void Reset() => defaultRoles.Clear();
        }

        // One line typed into the Player (its command reader), then a frame (a mouse command: its frames).
        internal static void Command(string line)
        {
            Player.Program.Run(line);
            do
            {
                if (Player.Program.s_MouseFrames.Count > 0) Player.Program.s_MouseFrames.Dequeue()();
                Engine.Frame();
            } while (Player.Program.s_MouseFrames.Count > 0);
        }

        // Runs frames until done, for at most 20 s.
        internal static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 20, "timed out; procedures: " + string.Join(", ", Entered));
                Engine.Frame();
                Thread.Sleep(10);
            }
        }
    }

    // Job: the start-up update check, against a stand-in whose version data forces an update of this version.
    public class MenuForcedUpdateTests : IClassFixture<MenuForcedUpdateTests.ForcedUpdateServer>, IDisposable
    {
        // The stand-in on a copy of stubs/Server/data whose release (1.2.0) and minVersion (1.1.0) are above the app's 1.0.0.
        public sealed class ForcedUpdateServer : ServerStandIn
        {
            public ForcedUpdateServer() : base(ForcedUpdateData()) { }

            static string ForcedUpdateData()
            {
                string copy = CopyOfData();
                string versionsFile = Path.Combine(copy, "versions.json");
                JObject versions = JObject.Parse(File.ReadAllText(versionsFile));
                versions["products"]["FENTARO_APP.LIVE.PC"]["minVersion"] = "1.1.0";
                versions["products"]["FENTARO_APP.LIVE.PC"]["release"]["version"] = "1.2.0";
                File.WriteAllText(versionsFile, versions.ToString());
                return copy;
            }
        }

        readonly ServerStandIn m_Server;
        public MenuForcedUpdateTests(ForcedUpdateServer server) { m_Server = server; }
        public void Dispose() => MenuStartTests.End();

        // ProcedureForceUpdate quits through AppManager.QuitGame; LoadingSceneUI's wantsToQuit handler refuses, so the
        // program stays in ProcedureForceUpdate and downloads nothing.
        [Fact]
        public void ForcedUpdateQuitsBeforeTheDownloads()
        {
            bool quitAsked = false;
            MenuStartTests.Start(m_Server, dir =>
            {
                AppVar.IsNewPriveniaLive = true;
                Application.wantsToQuit += () => { quitAsked = true; return true; };
            });
            MenuStartTests.Until(() => quitAsked);
            float asked = Time.time;
            MenuStartTests.Until(() => Time.time > asked + 0.5f);

            Assert.Equal(new[] { "ProcedureLaunch", "ProcedureCheckAppVersion", "ProcedureForceUpdate" }, MenuStartTests.Entered);
            Assert.False(Engine.QuitRequested);
            Assert.DoesNotContain(m_Server.Requests(), r => r.Contains("/rest/zt/material/"));
        }
    }
}
