using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Tests
{
    // Job J8: one launcher copy at a time (ProcessHandle in scene Launcher of stubs/Player/scenes.txt), which keeps the helper
    // program (the setting LOCKED_EXE, here a name of this test's own) running and stops it when it quits. The launchers
    // are real processes of the start script, each with a new home folder (Application.persistentDataPath and Mono's
    // certificate store), so with no saved login; the script's build keeps this machine's NuGet and dotnet folders.
    // The one-process menu's close is tested here too: AppMain's quit ends its process.
    public class ProcessHandleTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        readonly string m_Helper = "helper-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly List<(Process process, List<string> output)> m_Launchers = new List<(Process, List<string>)>();
        readonly List<string> m_Homes = new List<string>();

        public ProcessHandleTests(ServerStandIn server) { m_Server = server; }

        [Fact]
        public void SecondLauncherQuitsAndTheFirstStopsTheHelper()
        {
            var first = Start();
            first.process.StandardInput.WriteLine("tree");
            Until(() => Has(first, "end of tree") == 1, 300);   // the start script builds the Player first
            Assert.Single(Process.GetProcessesByName(m_Helper));

            var second = Start();
            Assert.True(second.process.WaitForExit(120000), "the second launcher did not quit");
            Assert.Equal(1, Has(second, "Error: Has Instance exist"));
            Assert.Single(Process.GetProcessesByName(m_Helper));

            first.process.StandardInput.WriteLine("tree");
            Until(() => Has(first, "end of tree") == 2);
            Assert.Equal(2, Has(first, "ProcessHandle [ProcessHandle]"));
            first.process.StandardInput.WriteLine("quit");
            Assert.True(first.process.WaitForExit(10000), "the launcher did not quit");
            Until(() => Process.GetProcessesByName(m_Helper).Length == 0);
        }

        // Job: the menu's close (the Player's quit, as the window's close button) runs AppMain's quit, which saves the scene
        // cache and the framing the mouse gave the avatar (RoleTransSet.json), then ends the process.
        [Fact]
        public void ClosingTheMenuSavesTheFramingAndEndsIt()
        {
            string data = null;
            var menu = Start("menu true", home =>
            {
                data = Path.Combine(home, ".config", "unity3d", "DefaultCompany", "FentaroVirtual");
                Directory.CreateDirectory(data);
                File.WriteAllText(Path.Combine(data, "UserSet.json"), @"{""user"": {""id"": ""423456789"", ""name"": ""hana"", ""token"": ""t"", ""stToken"": ""st""}}");
            });
            menu.process.StandardInput.WriteLine("frames 300");
            menu.process.StandardInput.WriteLine("tree");
            Until(() => Has(menu, "end of tree") == 1, 300);
            lock (menu.output) Assert.Contains(menu.output, l => l.StartsWith("avatar-c(Clone)"));
            menu.process.StandardInput.WriteLine("mouse drag 1 640 360 700 360");
            menu.process.StandardInput.WriteLine("quit");
            Assert.True(menu.process.WaitForExit(20000), "the menu did not end");

            var saved = UnityEngine.JsonUtility.FromJson<AppMain.RoleTransSet>(File.ReadAllText(Path.Combine(data, "RoleTransSet.json")));
            AppMain.RoleTrans framing = saved.roleTranss.Single(t => t.id == "2");
            Assert.NotEqual(180f, framing.playerAng.y, 1);   // orbited from the default 3D framing
        }

        (Process process, List<string> output) Start(string args = "launcher", Action<string> seed = null)
        {
            string home = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            m_Homes.Add(home);
            seed?.Invoke(home);
            var info = new ProcessStartInfo("bash", "\"" + Path.Combine(m_Server.ServerDir, "..", "Player", "start") + "\" " + args)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            info.EnvironmentVariables["HOME"] = home;
            info.EnvironmentVariables["DOTNET_CLI_HOME"] = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            info.EnvironmentVariables["LOCKED_EXE"] = m_Helper;
            var launcher = (process: new Process { StartInfo = info }, output: new List<string>());
            launcher.process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (launcher.output) launcher.output.Add(e.Data); };
            launcher.process.ErrorDataReceived += (s, e) => { };
            launcher.process.Start();
            launcher.process.BeginOutputReadLine();
            launcher.process.BeginErrorReadLine();
            m_Launchers.Add(launcher);
            return launcher;
        }

        static int Has((Process process, List<string> output) launcher, string line)
        {
            lock (launcher.output) return launcher.output.Count(l => l == line);
        }

        // Waits until done, for at most the given seconds.
        static void Until(Func<bool> done, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            foreach (var (process, _) in m_Launchers)
                if (!process.HasExited) { process.Kill(); process.WaitForExit(5000); }
            foreach (Process helper in Process.GetProcessesByName(m_Helper)) helper.Kill();
            File.Delete(Path.Combine(m_Server.ServerDir, "..", "..", ".run", m_Helper));
            foreach (string home in m_Homes) Directory.Delete(home, true);
        }
    }
}
