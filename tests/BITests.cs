/*
 * Checks that BI reports reach the log collector of the ServerStandIn fixture, which the whole
 * class shares. The test builds a BIManager under an AppManager object, then polls the collector's
 * JSON-lines file between engine frames until each expected event appears. Events reads the whole
 * file again on each call, so WaitForEvent sees a report as soon as it has been appended. When the
 * file does not exist yet, Events returns an empty array.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BI;
using Login;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BITests : IClassFixture<ServerStandIn>
    {
        readonly ServerStandIn m_Server;
        public BITests(ServerStandIn server) { m_Server = server; }

        // The events the stand-in's log collector has recorded.
        internal static JObject[] Events(ServerStandIn server) => File.Exists(Path.Combine(server.State, "bi-events.jsonl"))
            ? File.ReadAllLines(Path.Combine(server.State, "bi-events.jsonl")).Select(JObject.Parse).ToArray()
            : new JObject[0];

        // Runs frames until the collector has an event of that name.
        internal static JObject WaitForEvent(ServerStandIn server, string name)
        {
            // 1000 passes, each with a 10 ms sleep, bound the wait to about ten seconds plus frame
            // time before the timeout is thrown.
            for (int i = 0; i < 1000; i++)
            {
                JObject e = Events(server).FirstOrDefault(x => (string)x["name"] == name);
                if (e != null) return e;
                // Advancing a frame between reads gives the engine's components a chance to act,
                // so reports can go out while the loop waits.
                Engine.Frame();
                Thread.Sleep(10);
            }
            throw new TimeoutException("no " + name + " report reached the collector");
        }

        // BIManager sends the launch report when it starts (logged out: the default user id), and a LogEvent_* call
        // reaches the collector with its parameters and the signed-in user's id.
        [Fact]
        public void LaunchReportAndEventReachTheCollector()
        {
            string dir = TestData.NewDataPath();
            UserData.Json2Instance();
            HttpHelper.SetValidation();
            GameObject app = new GameObject("AppManager");
            // The BIManager is parented under an object named AppManager before any report is
            // awaited.
            new GameObject("BIManager").AddComponent<BIManager>().transform.SetParent(app.transform);

            JObject launch = WaitForEvent(m_Server, "launch_event");
            Assert.Equal("LAUNCHER", (string)launch["params"]["source"]);
            Assert.Equal("COLD", (string)launch["params"]["mode"]);
            Assert.Equal(BIConfig.default_userId, (string)launch["user_id"]);

            // The user is set only after the launch report has arrived, so the next event shows
            // that later reports carry the signed-in id, 4242, rather than the default.
            UserData.data.user = new User { id = "4242", loginType = "Fentaro" };
            BILog.Instance().LogEvent_Uninstall("[\"不好用\"]", "其他原因", "");
            JObject uninstall = WaitForEvent(m_Server, "UNINSTALL");
            Assert.Equal("USER_OPERATION", (string)uninstall["type"]);
            Assert.Equal("CLICK", (string)uninstall["operation_type"]);
            Assert.Equal("[\"不好用\"]", (string)uninstall["params"]["reasons"]);
            Assert.Equal("其他原因", (string)uninstall["params"]["other_reason"]);
            Assert.Equal("4242", (string)uninstall["user_id"]);
            // increment_id rises by exactly one from launch to uninstall, so no other report was
            // numbered between the two.
            Assert.Equal((long)launch["increment_id"] + 1, (long)uninstall["increment_id"]);
            Assert.True(File.Exists(Path.Combine(dir, "Bi.json")));

            // The extra frame after Destroy lets the removal of the app objects take effect before
            // the test ends.
            UnityEngine.Object.Destroy(app);
            Engine.Frame();
        }
    }
}
