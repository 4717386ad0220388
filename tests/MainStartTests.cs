using System;
using System.IO;
using System.Linq;
using AppMain;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The program's main start: the menu's procedures as the Player builds them, into LiveToolUI, whose AppMain
    // (IsSplit false) runs the start-up, the facade's launch and the default avatar; the cross-process calls reach their
    // classes through the scene's ProcessReceiver; the user's typed commands go through the Player's command reader.
    public class MainStartTests : IClassFixture<ServerStandIn>, IDisposable
    {
        readonly ServerStandIn m_Server;
        public MainStartTests(ServerStandIn server) { m_Server = server; }

        sealed class Roles : RoleManager
        {
            public static void Reset() => defaultRoles.Clear();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WIN32_FOLDER", null);
            Environment.SetEnvironmentVariable("FACE_CAPTURE_FRAMES", null);
            Player.Program.ReleaseKeys();
            RoleManager.DestroyCurRole();
            RoleManager.roleCurrent = null;
            RoleManager.CurRole = null;
            Roles.Reset();
            MenuStartTests.End();
        }

        // Job: the start command reaches LiveToolUI with AppMain; the first start brings up the packaged default avatar
        // (AppMain's InitDefaultRole sends RoleManager.ActiveDefaultByIndex 2, which the receiver calls); a typed click on
        // the talking-head picker's folder button shows the folder's first portrait as the avatar, one on its next
        // button the second.
        [Fact]
        public void StartsIntoTheMainSceneAndSwitchesTheAvatarByAClick()
        {
            Start(dir => { });
            Assert.True(AppMain.AppMain.GetInstance().Inited);
            Assert.IsType<MyFacade>(PureMVC.Patterns.Facade.Instance);
            GameObject avatar = GameObject.Find("avatar-c(Clone)");
            Assert.NotNull(avatar);
            Assert.Equal("avatar-c", RoleManager.CurRole.name);

            string folder = Path.Combine(Application.persistentDataPath, "portraits");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "a.png"), new Texture2D(16, 16).EncodeToPNG());
            File.WriteAllBytes(Path.Combine(folder, "b.png"), new Texture2D(24, 24).EncodeToPNG());
            Environment.SetEnvironmentVariable("WIN32_FOLDER", folder);
            MenuStartTests.Command("click UIRoot/PanelTalkingHeadSelect/openPathButton");
            Assert.True(avatar == null, "the default avatar is gone");
            Assert.Equal("Canvas-TalkingHead", RoleManager.roleCurrent.transform.parent.name);
            Assert.Equal(16, RoleManager.roleCurrent.GetComponentInChildren<TalkHeadRawImg>().texture.width);
            Assert.Equal((int)RoleType.TALKINGHEAD, SceneData.data.cache.roleType);

            MenuStartTests.Command("click UIRoot/PanelTalkingHeadSelect/nextButton");
            Assert.Equal(24, RoleManager.roleCurrent.GetComponentInChildren<TalkHeadRawImg>().texture.width);
            Assert.Equal("2/2", GameObject.Find("UIRoot/PanelTalkingHeadSelect/progressText").GetComponent<UnityEngine.UI.Text>().text);
        }

        // Job: a new start brings back the avatar of the last run (its scene cache), not the default one.
        [Fact]
        public void ANewStartBringsBackTheLastAvatar()
        {
            Start(dir => File.WriteAllText(Path.Combine(dir, "SceneSet.json"),
                JsonUtility.ToJson(new SceneSet { cache = new SceneCache { roleType = (int)RoleType.Default, roleIndex = "1" } })));
            Assert.NotNull(GameObject.Find("avatar-b(Clone)"));
            Assert.Null(GameObject.Find("avatar-c(Clone)"));
            Assert.Equal("1", SceneData.data.cache.roleIndex);
        }

        // Job: the view's camera with the Player's mouse: a right drag orbits the default avatar, a left drag pans, the
        // wheel zooms (ViewInteractive); the framing is kept per avatar and comes back when it is shown again.
        [Fact]
        public void TheMouseOrbitsPansAndZoomsTheView()
        {
            Start(dir => { });
            Transform cam = ViewInteractive.GetInstance().vCam.transform;
            Vector3 start = cam.position;
            MenuStartTests.Command("mouse drag 1 640 360 700 360");
            Assert.Equal(start.magnitude, cam.position.magnitude, 3);
            Assert.NotEqual(start, cam.position);
            Vector3 orbited = cam.position;
            MenuStartTests.Command("mouse drag 0 640 360 640 460");
            Assert.True(cam.position.y < orbited.y, "dragging up moves the camera down");
            Vector3 panned = cam.position;
            MenuStartTests.Command("mouse wheel -0.1");
            Assert.NotEqual(panned.z, cam.position.z);
            Vector3 zoomed = cam.position;
            MenuStartTests.Command("mouse wheel -1");
            Assert.Equal(zoomed, cam.position);     // a notch that would take the camera past the avatar leaves it

            Vector3 framed = cam.position;
            RoleManager.ActiveDefaultByIndex(1);
            Engine.Frame(); Engine.Frame();
            Assert.NotEqual(framed, cam.position);
            RoleManager.ActiveDefaultByIndex(2);
            Engine.Frame(); Engine.Frame();
            Assert.Equal(framed, cam.position);
        }

        // Job: from the start, face frames (FACE_CAPTURE_FRAMES) drive the packaged default avatar's face (the bundle's
        // DefaultRoleDrive and face mesh), and an Expression hotkey saved in HotKeySet.json shows a packaged expression.
        [Fact]
        public void FaceFramesAndAnExpressionHotKeyDriveTheDefaultAvatar()
        {
            Start(dir =>
            {
                File.WriteAllText(Path.Combine(dir, "frames.txt"), "jawOpen=0.8");
                Environment.SetEnvironmentVariable("FACE_CAPTURE_FRAMES", Path.Combine(dir, "frames.txt"));
                File.WriteAllText(Path.Combine(dir, "HotKeySet.json"),
                    "{\"models2\": [{\"keycode1\": 18, \"keycode2\": 66, \"type\": \"Expression\", \"mapId\": \"browInnerUp\"}]}");
            });
            var face = GameObject.Find("avatar-c(Clone)/Face").GetComponent<SkinnedMeshRenderer>();
            float Weight(string shape) => face.GetBlendShapeWeight(Enumerable.Range(0, face.sharedMesh.blendShapeCount).First(i => face.sharedMesh.GetBlendShapeName(i) == shape));
            MenuStartTests.Until(() => Weight("jawOpen") > 50);

            WindowsTools.SetWindowForeground(WindowsTools.ThisWnd, false);   // an earlier test may have minimised it
            MenuStartTests.Command("key LeftAlt+B");
            Assert.Equal(100, Weight("browInnerUp"));
            Assert.Equal(0, Weight("jawOpen"));
        }

        void Start(Action<string> seed)
        {
            MenuStartTests.Start(m_Server, seed);
            MenuStartTests.Until(() => MenuStartTests.Loaded.Contains("LiveToolUI"));
            for (int i = 0; i < 5; i++) Engine.Frame();
        }
    }
}
