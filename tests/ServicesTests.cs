/*
 * Sends the start-up config request through HttpHelper and pumps engine frames until the callback
 * fires. It checks that the answer succeeded and that its data equals one products entry of the
 * ServerStandIn fixture's startup_config.json. It also checks that the server logged the expected
 * path.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServicesTests : IClassFixture<ServerStandIn>
    {
        readonly ServerStandIn m_Server;
        public ServicesTests(ServerStandIn server) { m_Server = server; }

        // The start-up config request that ProcedureDownloadRes makes, answered from the stand-in's data file.
        [Fact]
        public void StartUpConfigComesFromTheServer()
        {
            TestData.NewDataPath();
            // A Loom object is put in the scene before HttpHelper is used.
            new GameObject("Loom").AddComponent<Loom>();
            HttpHelper.SetValidation();
            HttpHelper.HttpRsp rsp = null;

            HttpHelper.GetAppStartUpConfig(o => rsp = (HttpHelper.HttpRsp)o);
            // The loop allows up to 500 frames with a 10 ms sleep each, and stops as soon as the
            // callback has set rsp.
            for (int i = 0; i < 500 && rsp == null; i++) { Engine.Frame(); System.Threading.Thread.Sleep(10); }

            Assert.True(rsp.succ);
            JToken expected = JObject.Parse(File.ReadAllText(Path.Combine(m_Server.ServerDir, "data", "startup_config.json")));
            JToken data = JObject.Parse(rsp.data)["data"];
            // JToken.DeepEquals compares the whole data token with that products entry, not just a
            // few of its fields.
            Assert.True(JToken.DeepEquals(expected["products"]["FENTARO_APP.LIVE.PC"], data));
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/pc-client/live/mate/startUpConfig"));
        }
    }
}
