using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibMMD.Model;
using PelsaNia;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Face capture: the view's PelsaNiaHandler, started as AppMain.StartUp starts it (Init, then Inited), after
    // the menu's start-up (MenuStartTests.Start: AppManager, the downloaded config). Face frames come from the capture
    // stand-in's FACE_CAPTURE_FRAMES file, audio from the microphone stand-in's MIC_WAV.
    public class FaceCaptureTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        readonly List<string> m_Calls = new List<string>();   // the cross-process calls, as ProcessSender hands them on
        public FaceCaptureTests(ServerStandIn server) { m_Server = server; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FACE_CAPTURE_FRAMES", null);
            Environment.SetEnvironmentVariable("MIC_WAV", null);
            MenuStartTests.End();
        }

        // Job: face frames from the camera drive the avatar: an MMD model's mouth morph opens and its head bone turns.
        [Fact]
        public void FaceFramesDriveTheAvatar()
        {
            PelsaNiaHandler handler = StartCapture("rect=0.3,0.2,0.4,0.5 yaw=0.4 jawOpen=0.8", "rect=0.3,0.2,0.4,0.5 yaw=0.4 jawOpen=0.9");
            Frames(60);
            Assert.True(handler.HasFace);
            Assert.True(handler.CurFace.expressions[(int)VCFExpressionIndex.jawOpen] > 0.5f);

            var model = new MmdModel
            {
                Vertices = new[] { new Vertex(), new Vertex() },
                Bones = new[] { new Bone { Name = "首" } },
                Morphs = new[] { new Morph { Name = "あ", Type = Morph.MorphType.MorphTypeVertex,
                    MorphDatas = new Morph.MorphData[] { new Morph.VertexMorph { VertexIndex = 1, Offset = new Vector3(0, -1, 0) } } } },
            };
            var drive = new GameObject("mmd").AddComponent<MmdDrive>();
            drive.Init(model);
            var offsets = new Vector3[2];
            drive.CalculateMorphVertexOffset(model, offsets);
            Assert.Equal(Vector3.zero, offsets[0]);
            Assert.True(offsets[1].y < -0.5f);
            Assert.NotEqual(Quaternion.identity, drive.GetBonePoseImage(model)[0]);
        }

        // Job: the camera list and preview: the names go to the menu's CameraHelper, each frame's image to the shared store.
        [Fact]
        public void CameraNamesAndPreviewReachTheMenu()
        {
            Environment.SetEnvironmentVariable("FACE_CAPTURE_CAMERAS", "Front;Desk");
            try { StartCapture(); }
            finally { Environment.SetEnvironmentVariable("FACE_CAPTURE_CAMERAS", null); }
            Frames(10);
            Assert.Contains(m_Calls, c => c.StartsWith("Call\nCameraHelper\nSetCamNames\n") && c.Contains("Front$/$,$_Desk"));
            var image = new FaceImage();
            MemoryMapper.Read(ref image);
            Assert.Equal(320, image.width);
            Assert.Equal(240, image.height);
        }

        // Job: face-detection tips: frames without a face make the view tell the menu that no face is found; for a known
        // user the top menu's tip shows it once the announcements are closed (a typed click, as the Player reads it).
        [Fact]
        public void NoFaceFramesSayNoFaceIsFound()
        {
            PelsaNiaHandler handler = StartCapture(dir =>
            {
                var settings = new AppMain.SettingSet(AppMain.SettingSet.curVersion);
                settings.setting.isShowedToolToast = true;
                File.WriteAllText(Path.Combine(dir, "SettingSet.json"), JsonUtility.ToJson(settings));
                File.WriteAllText(Path.Combine(dir, "SceneSet.json"), JsonUtility.ToJson(new AppMain.SceneSet { cache = new AppMain.SceneCache() }));
            }, "face=0");
            Frames(200);
            Assert.False(handler.HasFace);
            Assert.Contains(m_Calls, c => c.StartsWith("Call\nCameraHelper\nSetFaceFullMessage\n") && c.Contains("\"False\""));

            MenuStartTests.Command("click UIRoot/PanelAnnounce/objContent/btnClose");
            Assert.True(GameObject.Find("UIRoot/PanelTopMenu/tip").activeSelf);
            Assert.Equal("目前无法检测到人脸，请检查摄像头", GameObject.Find("UIRoot/PanelTopMenu/tip/Text").GetComponent<UnityEngine.UI.Text>().text);
        }

        // Job: lip sync from the microphone: with no face in view (and the lip-sync marker file in place), the voice in
        // the microphone's WAV opens the mouth; silence leaves it closed.
        [Fact]
        public void MicrophoneVoiceMovesTheMouthWithoutAFace()
        {
            string wav = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N") + ".wav");
            WriteWav(wav, 16000, 3, i => (short)(Math.Sin(2 * Math.PI * 220 * i / 16000.0) * 16000));
            Environment.SetEnvironmentVariable("MIC_WAV", wav);
            PelsaNiaHandler handler = StartCapture("face=0");
            Directory.CreateDirectory(Path.Combine(FilePath.DataPath, "Config"));
            File.WriteAllText(Path.Combine(FilePath.DataPath, "Config", "LipSync.txt"), "");
            Frames(150);
            Assert.True(LipSync.LipSyncHandler.GetInstance().m_DriveEnable);
            Assert.True(handler.CurFace.expressions[(int)VCFExpressionIndex.jawOpen] > 0.1f);
        }

        static void WriteWav(string path, int rate, int seconds, Func<int, short> sample)
        {
            int n = rate * seconds;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
                for (int i = 0; i < n; i++) w.Write(sample(i));
            }
        }

        // Job: replay a recorded capture file (the MCN panel's file, picked in the open dialog; its play and stop buttons reach
        // the view's PelsaNiaHandler through the receiver), then back to the camera.
        [Fact]
        public void ReplaysACaptureFile()
        {
            PelsaNiaHandler handler = StartCapture();
            string record = Path.Combine(Application.persistentDataPath, "record.txt");
            File.WriteAllLines(record, Enumerable.Repeat("rect=0.3,0.2,0.4,0.5 eyeBlinkLeft=1 jawOpen=1", 40));
            Environment.SetEnvironmentVariable("WIN32_OPEN_FILE", record);
            try
            {
                var view = new GameObject("Panel_mcn").AddComponent<PanelMcnView>();
                view.btnSelectFile = new GameObject("btnSelectFile").AddComponent<UnityEngine.UI.Button>();
                view.inputFile = new GameObject("inputFile").AddComponent<UnityEngine.UI.InputField>();
                view.btnPlay = new GameObject("btnPlay").AddComponent<UnityEngine.UI.Button>();
                view.btnStop = new GameObject("btnStop").AddComponent<UnityEngine.UI.Button>();
                new PanelMcnMediator(view.gameObject);
                view.btnSelectFile.onClick.Invoke();
                Assert.Equal("record.txt", view.inputFile.text.TrimEnd('\0'));
                view.btnPlay.onClick.Invoke();
                Frames(30);
                Assert.True(handler.CurFace.expressions[(int)VCFExpressionIndex.jawOpen] > 0.5f);
                view.btnStop.onClick.Invoke();
            }
            finally { Environment.SetEnvironmentVariable("WIN32_OPEN_FILE", null); }
            Assert.StartsWith("CallPelsaNia\nPelsaNiaHandler\nPlayMcnData\n", m_Calls.Last(c => c.Contains("PlayMcnData")));
            Frames(60);
            Assert.True(handler.CurFace.expressions[(int)VCFExpressionIndex.jawOpen] < 0.2f);
        }

        // Job: body tracking follows the body-capture install state: on only when the body-capture files are installed.
        [Fact]
        public void BodyTrackingNeedsTheInstalledBodyCapture()
        {
            PelsaNiaHandler handler = StartCapture();
            handler.SetBodyDetect(true);
            Assert.False(handler.UseBody);

            AppMain.DlcFilesJson.Data.mocapDlc.dlcState = AppMain.DlcState.Installed.ToString();
            AppMain.DlcFilesJson.Data.mocapDlc.version = Config.GlobalConfigData.GlobalConfig().mocapData.version;
            handler.SetBodyDetect(true);
            Assert.True(handler.UseBody);
            handler.SetBodyDetect(false);
            Assert.False(handler.UseBody);
        }

        // ---- the view's capture ----

        // The menu's start into LiveToolUI, whose AppMain starts the view's PelsaNiaHandler; the camera's frames are set
        // before, the cross-process calls are heard from the start on.
        PelsaNiaHandler StartCapture(params string[] frames) => StartCapture(dir => { }, frames);

        // The same after seed has filled the data folder (an earlier run's files).
        PelsaNiaHandler StartCapture(Action<string> seed, params string[] frames)
        {
            MenuStartTests.Start(m_Server, dir =>
            {
                seed(dir);
                if (frames.Length == 0) return;
                File.WriteAllLines(Path.Combine(dir, "frames.txt"), frames);
                Environment.SetEnvironmentVariable("FACE_CAPTURE_FRAMES", Path.Combine(dir, "frames.txt"));
            });
            CdMsg.ProcessSender.Instance.OnSendMsg += (msg, source) => m_Calls.Add(msg);
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
            Engine.Frame();
            return PelsaNiaHandler.GetInstance();
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++) { Engine.Frame(); System.Threading.Thread.Sleep(5); }
        }
    }
}
