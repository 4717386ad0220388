using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Job: the uninstall survey (scene Uninstall of stubs/Player/scenes.txt) against the web services' stand-in. Mono keeps
    // the registry value the panel writes under /etc/mono/registry.
    public class UninstallTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        public UninstallTests(ServerStandIn server) { m_Server = server; }
        public void Dispose() => MenuStartTests.End();

        // Cancel stores "0" and quits without a reason event; uninstall stores "1" and sends the checked reasons' labels
        // with the free text.
        [Fact]
        public void SurveySendsTheReasonsOrCancels()
        {
            Show();
            Click("Canvas/PanelUninstall/cancelBtn");
            Assert.True(Engine.QuitRequested);
            Assert.Equal("0", Registry.LocalMachine.OpenSubKey("SOFTWARE\\FentaroVirtual").GetValue("uninstall"));

            Show();
            Find("Canvas/PanelUninstall/reason2").GetComponent<Toggle>().isOn = true;
            Find("Canvas/PanelUninstall/other").GetComponent<InputField>().text = "too slow";
            Click("Canvas/PanelUninstall/uninstall");
            Assert.True(Engine.QuitRequested);
            Assert.Equal("1", Registry.LocalMachine.OpenSubKey("SOFTWARE\\FentaroVirtual").GetValue("uninstall"));
            JObject uninstall = BITests.WaitForEvent(m_Server, "UNINSTALL");
            Assert.Equal(new[] { "原因2" }, JArray.Parse((string)uninstall["params"]["reasons"]).Select(r => (string)r));
            Assert.Equal("too slow", (string)uninstall["params"]["other_reason"]);
            Assert.Single(Events(), e => (string)e["name"] == "UNINSTALL");
        }

        // Builds the scene and waits for the window report that the panel sends once the version check has answered.
        void Show()
        {
            MenuStartTests.End();
            HttpHelper.SetValidation();
            TestData.NewDataPath();
            int shown = Events().Count(e => (string)e["name"] == "UNINSTALL_WINDOW");
            var table = new Player.SceneTable(Path.Combine(m_Server.ServerDir, "..", "Player", "scenes.txt"));
            Engine.PrefabProvider = table.Prefab;
            Assert.True(table.BuildScene("Uninstall"));
            for (int i = 0; i < 1000 && Events().Count(e => (string)e["name"] == "UNINSTALL_WINDOW") == shown; i++) { Engine.Frame(); Thread.Sleep(10); }
            Assert.Equal(shown + 1, Events().Count(e => (string)e["name"] == "UNINSTALL_WINDOW"));
        }

        JObject[] Events() => BITests.Events(m_Server);

        static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            return Engine.Roots().First(r => r.name == parts[0]).transform.Find(parts[1]).gameObject;
        }

        static void Click(string path) => Find(path).GetComponent<Button>().onClick.Invoke();
    }
}
