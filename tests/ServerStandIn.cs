using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    // Starts the web services' stand-in (stubs/Server) on this machine's ports 80 and 443 with a fresh state folder,
    // trusts its certificate in Mono's store, and stops it at the end. The host names must point here (.ci/run
    // and the start script run stubs/Server/use-hosts).
    public class ServerStandIn : IDisposable
    {
        public readonly string State = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
        readonly Process m_Process;

        public ServerStandIn() : this(null) { }

        // Serves the data folder dataDir (the server's --data), or stubs/Server/data when it is null.
        protected ServerStandIn(string dataDir)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "server.py"))) dir = Path.GetDirectoryName(dir);
            ServerDir = Path.Combine(dir, "stubs", "Server");
            if (!File.ReadAllText("/etc/hosts").Contains("api.example"))
                throw new InvalidOperationException("the service host names do not point here: run stubs/Server/use-hosts");
            m_Process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(ServerDir, "server.py") + "\" --state \"" + State + "\" --data \"" + (dataDir ?? Path.Combine(ServerDir, "data")) + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            string line;
            while ((line = m_Process.StandardOutput.ReadLine()) != null && line.Trim() != "ready") { }
            if (line == null) throw new InvalidOperationException("the server stand-in did not start");
            m_Process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
            Process.Start(new ProcessStartInfo("cert-sync", "--quiet --user \"" + Path.Combine(State, "tls", "server.crt") + "\"") { UseShellExecute = false }).WaitForExit();
        }

        public string ServerDir { get; }

        // A copy of stubs/Server/data in a new folder, for a stand-in on other data (the server's --data).
        protected static string CopyOfData()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "Server", "server.py"))) dir = Path.GetDirectoryName(dir);
            string data = Path.Combine(dir, "stubs", "Server", "data");
            string copy = Path.Combine(Path.GetTempPath(), "server-data-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, file.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }

        public string[] Requests() => File.Exists(Path.Combine(State, "requests.jsonl")) ? File.ReadAllLines(Path.Combine(State, "requests.jsonl")) : new string[0];

        public void Dispose()
        {
            if (!m_Process.HasExited) { Process.Start("kill", m_Process.Id.ToString()).WaitForExit(); m_Process.WaitForExit(5000); }
        }
    }
}
