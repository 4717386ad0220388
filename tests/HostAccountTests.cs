using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Login;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    // The menu started by the host live-streaming client (MenuStartTests.Start on its channel): the host's window is the
    // Win32 stand-in's (WIN32_HOST_WINDOW), which writes what it receives to a file (WIN32_HOST_MESSAGES); the host's
    // answer is sent to the program's window, as the Player's `live fentaro` command sends it.
    public class HostAccountTests : IClassFixture<ServerStandIn>, IDisposable
    {
        const string HostWindow = "PriveniaLiveForPriveniaYTechVirtualTool_7075BDC8-641D-4623-A893-F0FB31DD6A6B";
        readonly ServerStandIn m_Server;
        readonly string m_Received = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N") + ".txt");
        public HostAccountTests(ServerStandIn server) { m_Server = server; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WIN32_HOST_WINDOW", null);
            Environment.SetEnvironmentVariable("WIN32_HOST_MESSAGES", null);
            MenuStartTests.End();
            UserData.data = null;
            File.Delete(m_Received);
        }

        // Job J7: the default procedure asks the host for its account (msg_read_config); the host answers with its
        // signed-in user (msg_send_login_info), whose pass token is exchanged for the service token, and that user is saved.
        [Fact]
        public void TakesTheUserFromTheHostClient()
        {
            Environment.SetEnvironmentVariable("WIN32_HOST_WINDOW", HostWindow);
            Environment.SetEnvironmentVariable("WIN32_HOST_MESSAGES", m_Received);
            string data = MenuStartTests.Start(m_Server, dir =>
            {
                AppVar.IsFentaroLive = true;
                // An earlier user, saved by the launcher.
                File.WriteAllText(Path.Combine(dir, "UserSet.json"), @"{""user"": {""id"": ""100000001"", ""name"": ""earlier""}, ""agree"": true}");
            });
            MenuStartTests.Until(() => MenuStartTests.Entered.Contains("ProcedureDefault"));
            Assert.Contains(File.ReadAllLines(m_Received), line => line.StartsWith("3 ") && (int)JObject.Parse(line.Substring(2))["eventId"] == 0x30);

            // The host client's user, signed in with the ID service.
            LoginAPI.GetVerCode("13900007777");
            string code = Regex.Matches(File.ReadAllText(Path.Combine(m_Server.State, "server.log")), @"SMS to 13900007777: verification code (\d+)").Cast<Match>().Last().Groups[1].Value;
            JObject host = JObject.Parse(LoginAPI.LoginWithVerCode("13900007777", code));
            // The window takes the answer once LiveToolUI, which ProcedureDefault loads, holds its receiver.
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
            MenuStartTests.Command("live fentaro " + new JObject { ["eventId"] = 0x31, ["data"] = new JObject { ["id"] = host["userid"],
                ["userName"] = host["username"], ["acPassToken"] = host["acPassToken"], ["headUrl"] = host["avatar"] } }.ToString(Newtonsoft.Json.Formatting.None));

            JObject user = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(data, "UserSet.json")))["user"];
            Assert.Equal((string)host["userid"], (string)user["id"]);
            Assert.Equal((string)host["username"], (string)user["name"]);
            Assert.Equal((string)host["acPassToken"], (string)user["token"]);
            Assert.Equal((string)host["avatar"], (string)user["avatar"]);
            // The service token the stand-in gave for the host's pass token (it refuses a token it did not issue).
            Assert.NotEmpty((string)user["stToken"]);
            Assert.NotEmpty((string)user["stSecurity"]);
            Assert.Contains(m_Server.Requests(), r => r.Contains("/rest/app/token/get") && r.Contains("acPasstoken=" + host["acPassToken"]));
        }
    }
}
