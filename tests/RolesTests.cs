/*
 * Exercises role and scene features in the running menu program against the ServerStandIn
 * fixture's services. One test restores picture and video scenes. Another fetches a batch of
 * talking-head portraits and keeps one. A third takes a cloud model through upload, download and
 * removal. Tests that start the program wait until ProcedureDefault has been entered before
 * acting, and each polls with MenuStartTests.Until for callbacks, notifications or requests the
 * server logged.
 */
using System.IO;
using System.Linq;
using AppMain;
using Login;
using Xunit;

namespace Tests
{
    // Roles in the menu program as it runs (MenuStartTests.Start: AppManager with its toasts), against the web
    // services' stand-in.
    public class RolesTests : IClassFixture<ServerStandIn>, System.IDisposable
    {
        readonly ServerStandIn m_Server;
        public RolesTests(ServerStandIn server) { m_Server = server; }
        public void Dispose() => MenuStartTests.End();

        // Job: restore the saved scene: a picture scene shows its picture behind the avatar; a video scene plays its video,
        // which hides the picture once it is ready.
        [Fact]
        public void SavedSceneShowsItsPictureOrVideo()
        {
            TestData.NewDataPath();
            // The scene table is read from scenes.txt in the Player folder beside ServerDir. Its
            // Prefab method becomes the engine's PrefabProvider, so scene prefabs can be created.
            var table = new Player.SceneTable(Path.Combine(m_Server.ServerDir, "..", "Player", "scenes.txt"));
            UnityEngine.Engine.PrefabProvider = table.Prefab;
            SceneData.Json2Instance();
            var beach = new Scene { name = "beach" };
            var film = new Scene { name = "film", mediaType = Scene.SceneMediaType.Video.ToString() };
            SceneData.data.scenes.Add(beach);
            SceneData.data.scenes.Add(film);
            Directory.CreateDirectory(beach.dir);
            File.WriteAllBytes(beach.mediaPath, new UnityEngine.Texture2D(8, 4).EncodeToPNG());
            Directory.CreateDirectory(film.dir);
            // The video file is 16 zero bytes: the test only checks which path is handed to the
            // player.
            File.WriteAllBytes(film.mediaPath, new byte[16]);

            // curIndex is static, so it is reset to -1 before the first activation to keep an
            // earlier test's value from carrying over.
            ScenesManager.curIndex = -1;
            ScenesManager.ActiveScene(0);
            Assert.Equal("beach", ScenesManager.curName);
            Assert.Equal(8, BackgroundCanvas.bkg.sprite.texture.width);
            Assert.True(BackgroundCanvas.bkg.gameObject.activeSelf);
            Assert.False(BackgroundCanvas.disPlayer.gameObject.activeSelf);

            ScenesManager.ActiveScene("film");
            // One frame runs before the video asserts, since the picture is hidden only once the
            // video is ready.
            UnityEngine.Engine.Frame();
            Assert.True(BackgroundCanvas.disPlayer.gameObject.activeSelf);
            Assert.Equal(film.mediaPath, BackgroundCanvas.mediaPlayer.m_VideoPath);
            Assert.False(BackgroundCanvas.bkg.gameObject.activeSelf);
        }

        // Job: talking-head portraits: the talking-head manager asks the generation service for a batch, downloads each
        // portrait and announces it to the page (UPDATE_TALKINGHEAD_ROLE_ICON); one is kept as the user's role and the
        // service is told which.
        [Fact]
        public void TalkingHeadPortraitsAreFetchedAndOneIsKept()
        {
            // The setup callback writes a signed-in user before the program starts, so its
            // requests carry that user's id and token.
            MenuStartTests.Start(m_Server, dir =>
            {
                UserData.Json2Instance();
                UserData.data.user = new User { id = "523456789", name = "ivy", stToken = "st" };
                UserData.Instance2Json();
            });
            MenuStartTests.Until(() => MenuStartTests.Entered.Contains("ProcedureDefault"));
            // The listener also subscribes to DOWNLOAD_TALKINGHEAD_ROLES, and HandleNotification
            // fails the test if that notification ever arrives.
            var page = new Listener("UPDATE_TALKINGHEAD_ROLE_ICON", "DOWNLOAD_TALKINGHEAD_ROLES");
            PureMVC.Patterns.Facade.Instance.RegisterMediator(page);
            try
            {
                AppManager.TalkingHead.DownloadTalkingHeadRoles(3);
                MenuStartTests.Until(() => page.Bodies.Count == 3);
            }
            finally { PureMVC.Patterns.Facade.Instance.RemoveMediator(page.MediatorName); }
            // Portraits may arrive in any order, so they are sorted by index before the check that
            // they are exactly 0, 1 and 2.
            var items = page.Bodies.Cast<TalkingHeadRequestRoleItem>().OrderBy(i => i.index).ToList();
            Assert.Equal(new[] { 0, 1, 2 }, items.Select(i => i.index));
            Assert.All(items, i => Assert.True(File.Exists(i.GetDownloadPath())));

            TalkingHeadRole role = AppManager.TalkingHead.CreateJsonData(items[1]);
            Assert.True(File.Exists(role.icon));
            // The kept role is passed by its id, and the test waits for a /talkingHead/select
            // request to show up in the server's request log.
            AppManager.TalkingHead.SelectTalkingHeadRoles(new System.Collections.Generic.List<int> { items[1].id });
            MenuStartTests.Until(() => m_Server.Requests().Any(r => r.Contains("/talkingHead/select")));
        }

        // Records the notifications a page listens to.
        sealed class Listener : PureMVC.Patterns.Mediator
        {
            readonly string[] m_Names;
            public readonly System.Collections.Generic.List<object> Bodies = new System.Collections.Generic.List<object>();
            public Listener(params string[] names) : base("TestListener", null) { m_Names = names; }
            public override System.Collections.Generic.IList<string> ListNotificationInterests() => m_Names;
            public override void HandleNotification(PureMVC.Interfaces.INotification notification)
            {
                Assert.NotEqual("DOWNLOAD_TALKINGHEAD_ROLES", notification.Name);
                Bodies.Add(notification.Body);
            }
        }

        // Job: upload a model to the cloud, download it back, remove it. Removing it again is refused by the server.
        [Fact]
        public void UploadDownloadAndRemoveACloudModel()
        {
            MenuStartTests.Start(m_Server, dir =>
            {
                UserData.Json2Instance();
                UserData.data.user = new User { id = "323456789", name = "gina", stToken = "st" };
                UserData.Instance2Json();
            });
            MenuStartTests.Until(() => MenuStartTests.Entered.Contains("ProcedureDefault"));
            var role = new VRMRole { id = "vrm-1", modelAddress = "vrm-1", name = "mine" };
            Directory.CreateDirectory(role.GetDir());
            File.WriteAllText(Path.Combine(role.GetDir(), "model.vrm"), "glTF model");
            role.icon = Path.Combine(role.GetDir(), "icon.png");
            File.WriteAllBytes(role.icon, new UnityEngine.Texture2D(4, 4).EncodeToPNG());

            // The callbacks set done or failed, and each Until polls for either one, so a failure
            // ends the wait instead of hanging it.
            BaseRoleJson done = null;
            bool failed = false;
            CloudRoleHelper.UploadModelToCloud(role, r => done = r, r => failed = true);
            MenuStartTests.Until(() => done != null || failed);
            Assert.False(failed);
            Assert.True(role.isCloud);

            // The local folder is deleted so that the file read back below can only come from the
            // download.
            Directory.Delete(role.GetDir(), true);
            done = null;
            CloudRoleHelper.DownlaodModel(role, r => done = r, r => failed = true);
            MenuStartTests.Until(() => done != null || failed);
            Assert.False(failed);
            Assert.Equal("glTF model", File.ReadAllText(Path.Combine(done.GetDir(), "model.vrm")));
            Assert.Equal("mine", done.name);

            done = null;
            CloudRoleHelper.RemoveModelFromCloud(role, r => done = r, r => failed = true);
            MenuStartTests.Until(() => done != null || failed);
            Assert.False(role.isCloud);
            // The second removal must fail: its success callback only clears done, and the wait
            // finishes only once failed is set.
            CloudRoleHelper.RemoveModelFromCloud(role, r => done = null, r => failed = true);
            MenuStartTests.Until(() => failed);
        }
    }
}
