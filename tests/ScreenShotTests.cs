using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using AppMain;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Screenshots, recording and batch drive. The screenshot button and the record switch run from the menu's
    // start (LiveToolUI, typed into the Player): PanelScreenShotMediator's calls reach the scene's ScreenShotManager
    // through its ProcessReceiver. The jobs with no entry in the code (batch drive, debug recorder, FFmpegUtility) make the
    // view's objects as the scene holds them: the main camera, AppMain (a split process not started, so its Awake launches
    // nothing), FaceBuildManager, the receiver and ScreenShotManager with its VideoCapture. ScreenShotManager's Start
    // points FFmpeg.folder at the system drive's ffmpeg folder (C:\ffmpeg\, here /ffmpeg/), where the start script links
    // Debian's ffmpeg; FfmpegLink links it the same way. The debug recorder runs the ffmpeg that the program's
    // StreamingAssets hold (RockVR's, the start script's link to stubs/Plugins/RockVR/ffmpeg).
    public class ScreenShotTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        readonly List<string> m_Calls = new List<string>();   // the cross-process calls, as ProcessSender hands them on
        readonly string m_Dir = TestData.NewDataPath();

        public ScreenShotTests(ServerStandIn server)
        {
            m_Server = server;
            new GameObject("ProcessSender").AddComponent<CdMsg.ProcessSender>().OnSendMsg += (msg, source) => m_Calls.Add(msg);
        }

        public void Dispose()
        {
            PlayerCall("ReleaseKeys");
            MenuStartTests.End();
            Evereal.VideoCapture.FFmpeg.folder = null;
            if (m_ProgramPath != null) Application.s_DataPath = m_ProgramPath;
            Environment.SetEnvironmentVariable("MIC_WAV", null);
            if (File.Exists(RecorderWav)) File.Delete(RecorderWav);
        }

        // Job J39: take screenshots: the panel's button asks the view for a shot into the settings' folder; each is a PNG
        // of the screen's size there (two a second apart: shots in the same second share a name, as the code says).
        [Fact]
        public void ScreenshotsArePngsOfTheScreenInTheSettingsFolder()
        {
            StartToScreenShotTab();
            string shots = Path.Combine(m_Dir, "shots");
            SettingData.ScreenShotPath = shots + "\\";
            MenuStartTests.Command("click " + Shot + "btnScreenShot");
            string first = DateTime.Now.ToString();
            while (DateTime.Now.ToString() == first) System.Threading.Thread.Sleep(50);
            MenuStartTests.Command("click " + Shot + "btnScreenShot");

            string[] files = Directory.GetFiles(shots, "*.png");
            Assert.Equal(2, files.Length);
            foreach (string file in files)
            {
                byte[] png = File.ReadAllBytes(file);
                Assert.Equal(Screen.width, BigEndian(png, 16));
                Assert.Equal(Screen.height, BigEndian(png, 20));
            }
        }

        // Job J43: record a video and stop: the record switch starts a recording into the settings' folder (the window is
        // fixed and may not be resized meanwhile); a second start while it runs is refused by the capture, so the first
        // goes on; switching off ends it. ffmpeg writes one video of the screen's size, in the capture folder the code
        // gives the capture (ScreenShotManager's tempDir, /VideoCache/ here).
        [Fact]
        public void RecordingWritesAVideoThatFfmpegReadsBack()
        {
            StartToScreenShotTab();
            ScreenShotManager manager = ScreenShotManager.GetInstance();
            SettingData.RecordPath = Path.Combine(m_Dir, "videos") + "\\";
            MenuStartTests.Command("toggle " + Shot + "tgRecord on");
            Assert.True(manager.isRecording);
            Assert.False(CdMsg.ProcessReceiver.Instance.resizeable);
            Assert.True(Directory.Exists(SettingData.RecordPath));
            Frames(0.5);
            manager.ScreenRecordStart(SettingData.RecordPath);   // on the manager: the switch, already on, sends nothing
            Frames(0.5);

            MenuStartTests.Command("toggle " + Shot + "tgRecord off");
            Assert.False(manager.isRecording);
            Assert.True(CdMsg.ProcessReceiver.Instance.resizeable);

            string video = WaitForVideo("/VideoCache");
            Assert.Equal(Screen.width + "x" + Screen.height + " h264", Probe(video));
        }

        // Job J44: batch drive: the models named by id are driven in turn by each WAV file of a folder (lip sync from the
        // file's audio) and each drive is recorded by FFRecorder into OutputPath/<model name>/<file name>.mp4; the menu is
        // told when all are done.
        [Fact]
        public void BatchDriveRecordsTheModelForEachWavFile()
        {
            View();
            new GameObject("LipSync").AddComponent<LipSync.LipSyncHandler>();
            string wavs = Path.Combine(m_Dir, "wavs");
            Directory.CreateDirectory(wavs);
            WriteWav(Path.Combine(wavs, "hello.wav"), 0.5);
            WriteWav(Path.Combine(wavs, "bye.wav"), 0.5);
            File.WriteAllText(Path.Combine(wavs, "notes.txt"), "not audio");
            SceneData.Json2Instance();   // the stores the view's start-up loads
            RoleTransJson.init();
            Live2DRoleData.Json2Instance();
            string model = Path.Combine(m_Dir, "kiri");
            Directory.CreateDirectory(model);
            File.WriteAllBytes(Path.Combine(model, "kiri.moc3"), new byte[16]);
            File.WriteAllText(Path.Combine(model, "kiri.model3.json"), "{\"Version\":3,\"FileReferences\":{\"Moc\":\"kiri.moc3\"}}");
            Live2DRoleData.data.roles.Add(new Live2DRole { id = "l2d-1", name = "kiri", json = Path.Combine(model, "kiri.model3.json") });
            Live2DRoleData.Instance2Json();

            string output = Path.Combine(m_Dir, "out") + "/";
            var batch = new GameObject("MultiModelManager").AddComponent<MultiModelManager>();
            batch.StartBatchModelDrive(Newtonsoft.Json.JsonConvert.SerializeObject(new MultiModelData
                { AudioPath = wavs, OutputPath = output, ModelsId = new List<string> { "Live2D:l2d-1:False" } }));
            MenuStartTests.Until(() => m_Calls.Contains("Call\nBackgroundCanvas\nMultiModelEndMessage\n"));
            Assert.Equal("kiri", SceneData.data.cache.roleName);

            // The end message goes out as the last recording stops; ffmpeg finishes that file a moment later.
            string[] videos = { Path.Combine(output, "kiri", "bye.mp4"), Path.Combine(output, "kiri", "hello.mp4") };
            MenuStartTests.Until(() => videos.All(v => File.Exists(v) && Probe(v) != ""));
            Assert.All(videos, v => Assert.Equal(Screen.width + "x" + Screen.height + " h264", Probe(v)));
            Assert.Equal(2, Directory.GetFiles(Path.Combine(output, "kiri")).Length);
        }

        // Job J66: record the microphone with the debug recorder's keys: A starts the program's packaged ffmpeg (RockVR's)
        // on the first microphone, S asks it to stop ("q"), and ffmpeg finishes the WAV the code names
        // (E:\中文路径测试\temp1.wav, a folder the developer made: /中文路径测试/ here). The microphone is the stand-in's
        // WAV, looped in real time: the recording is its samples over and over, for as long as the keys held it open.
        [Fact]
        public void DebugRecorderKeysRecordTheMicrophoneToAWav()
        {
            string mic = Path.Combine(m_Dir, "mic.wav");
            WriteWav(mic, 0.5);
            Environment.SetEnvironmentVariable("MIC_WAV", mic);
            PackagedPrograms();
            Directory.CreateDirectory(Path.GetDirectoryName(RecorderWav));
            if (File.Exists(RecorderWav)) File.Delete(RecorderWav);
            new GameObject("AudioRecordTest").AddComponent<Assets.scripts.Debug.AudioRecordTest>();
            Engine.Frame();

            Key("A");
            Frames(1.5);
            Key("S");

            short[] recorded = null;
            MenuStartTests.Until(() => (recorded = Samples(RecorderWav)) != null);
            short[] spoken = Samples(mic);
            Assert.True(recorded.Length > 2 * spoken.Length, recorded.Length + " samples: shorter than the time between the keys");
            Assert.Equal(Enumerable.Range(0, recorded.Length).Select(i => spoken[i % spoken.Length]), recorded);
        }

        // Job J70: convert a video with FFmpegUtility (no caller: through its class, with the ffmpeg folder the view's
        // ScreenShotManager sets): a video becomes a HAP video with alpha (tag Hap5) of the same size and frames; the call
        // blocks until the output stops growing, then reports true.
        [Fact]
        public void FfmpegUtilityConvertsAVideoToHapWithAlpha()
        {
            View();
            string mov = Path.Combine(m_Dir, "clip.mov"), hap = Path.Combine(m_Dir, "clip-hap.mov");
            Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=size=64x48:rate=10:duration=1 -c:v qtrle -pix_fmt argb \"" + mov + "\"")
                { UseShellExecute = false }).WaitForExit();

            bool? ended = null;
            Assert.True(FFmpegUtility.ConvertMovHapCmd(mov, hap, ok => ended = ok));
            Assert.True(ended);
            Assert.Equal("64x48 hap", Probe(hap));
            Assert.Equal("Hap5,10", Ffprobe(hap, "codec_tag_string,nb_read_frames", "-count_frames"));
        }

        static void WriteWav(string path, double seconds)
        {
            int rate = 16000, n = (int)(rate * seconds);
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
                for (int i = 0; i < n; i++) w.Write((short)(Math.Sin(2 * Math.PI * 220 * i / rate) * 12000));
            }
        }

        // ---- the debug recorder ----

        // The WAV the debug recorder writes (E:\中文路径测试\temp1.wav, as the ffmpeg stand-in reads a Windows path).
        const string RecorderWav = "/中文路径测试/temp1.wav";
        string m_ProgramPath;

        // The program's folder as the start script lays it out: its packaged StreamingAssets hold RockVR's ffmpeg, the
        // stand-in program that reads the microphone.
        void PackagedPrograms()
        {
            m_ProgramPath = Application.s_DataPath;
            Application.s_DataPath = m_Dir + "-program";
            string rockVR = Path.Combine(Application.streamingAssetsPath, "RockVR", "FFmpeg", "Windows");
            Directory.CreateDirectory(rockVR);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "Plugins", "RockVR", "ffmpeg"))) root = Path.GetDirectoryName(root);
            Process.Start("ln", "-sf \"" + Path.Combine(root, "stubs", "Plugins", "RockVR", "ffmpeg") + "\" \"" + Path.Combine(rockVR, "ffmpeg.exe") + "\"").WaitForExit();
        }

        // The 16-bit samples of a finished WAV; null while it is missing or its data chunk's size is not yet written.
        static short[] Samples(string path)
        {
            if (!File.Exists(path)) return null;
            byte[] b = File.ReadAllBytes(path);
            for (int at = 12; at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4))
            {
                uint size = BitConverter.ToUInt32(b, at + 4);
                if (System.Text.Encoding.ASCII.GetString(b, at, 4) != "data") continue;
                if (at + 8 + size > b.Length) return null;
                var samples = new short[size / 2];
                Buffer.BlockCopy(b, at + 8, samples, 0, samples.Length * 2);
                return samples;
            }
            return null;
        }

        // The Player's `key` command: its keys go down (Windows' keyboard, then Unity's) for one frame, then up for one.
        static void Key(string keys)
        {
            PlayerCall("Run", "key " + keys);
            Engine.Frame();
            PlayerCall("ReleaseKeys");
            Engine.Frame();
        }

        static void PlayerCall(string method, params object[] args)
        {
            typeof(Player.Program).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        // ---- the menu's panel and the view's objects ----

        const string Shot = "UIRoot/PanelSettings/Panel_display_screenShot/";

        // The menu's start to LiveToolUI, then the settings page and its screenshot tab, as the user clicks them.
        void StartToScreenShotTab()
        {
            FfmpegLink();
            MenuStartTests.Start(m_Server, dir => { });
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
            for (int i = 0; i < 5; i++) Engine.Frame();
            MenuStartTests.Command("toggle UIRoot/PanelTopMenu/tgSettings on");
            MenuStartTests.Command("toggle UIRoot/PanelSettings/tgScreenShot on");
        }

        static void FfmpegLink()
        {
            if (!File.Exists("/ffmpeg/ffmpeg.exe"))
            {
                Directory.CreateDirectory("/ffmpeg");
                Process.Start("ln", "-sf " + Which("ffmpeg") + " /ffmpeg/ffmpeg.exe").WaitForExit();
            }
        }

        ScreenShotManager View()
        {
            FfmpegLink();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var main = new GameObject("AppMain");
            main.SetActive(false);
            main.AddComponent<AppMain.AppMain>().IsSplit = true;
            main.SetActive(true);
            Config.GlobalOtherConfig.IsSplit = false;   // one process: the calls reach OnSendMsg
            var faceBuild = new GameObject("FaceBuild");
            faceBuild.AddComponent<Camera>();
            faceBuild.AddComponent<FaceBuildManager>().faceBuildCanvas = new GameObject("FaceBuildCanvas");
            new GameObject("ProcessReceiver").AddComponent<CdMsg.ProcessReceiver>();
            var shot = new GameObject("ScreenShotManager");
            ScreenShotManager manager = shot.AddComponent<ScreenShotManager>();
            manager.videoCapture = shot.AddComponent<Evereal.VideoCapture.VideoCapture>();
            Engine.Frame();
            return manager;
        }

        static void Frames(double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds) { Engine.Frame(); System.Threading.Thread.Sleep(10); }
        }

        // The one video in folder once ffmpeg has finished it (a moment after the stop, on a worker thread).
        static string WaitForVideo(string folder)
        {
            MenuStartTests.Until(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0 && Probe(Directory.GetFiles(folder)[0]) != "");
            return Directory.GetFiles(folder).Single();
        }

        // "WxH codec" of a file's video stream, as ffprobe reads it back; "" when it reads none.
        internal static string Probe(string file)
        {
            string[] f = Ffprobe(file, "width,height,codec_name").Split(',');
            return f.Length == 3 ? f[1] + "x" + f[2] + " " + f[0] : "";
        }

        // The given entries of a file's video stream, as ffprobe reads them back (comma-separated, in ffprobe's order).
        static string Ffprobe(string file, string entries, string options = "")
        {
            var p = Process.Start(new ProcessStartInfo("ffprobe", "-v error " + options + " -select_streams v:0 -show_entries stream=" + entries + " -of csv=p=0 \"" + file + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return output;
        }

        static string Which(string program)
        {
            var p = Process.Start(new ProcessStartInfo("sh", "-c \"command -v " + program + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string path = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return path;
        }

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
    }
}
