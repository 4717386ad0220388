using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppMain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Downloads of scenes, stickers and event stickers in the menu program as it runs (MenuStartTests.Start: the
    // start-up has read the material server's list), from the stand-in's materials (stubs/Server/data/materials.json: the
    // scene 50101, the stickers 50201 and 50202, the event sticker 50301). Nothing in the code calls the download managers
    // yet: the tests call AppManager.AppSceneDownloadManager as the scene panel will, on the entries its group listing
    // leaves (an id and a name).
    public class DownloadsTests : IClassFixture<ServerStandIn>, System.IDisposable
    {
        readonly ServerStandIn m_Server;
        public DownloadsTests(ServerStandIn server) { m_Server = server; }
        public void Dispose()
        {
            MenuStartTests.End();
            ScenesManager.curIndex = -1;
            ScenesManager.curName = null;
        }

        void StartMenu()
        {
            MenuStartTests.Start(m_Server, dir => { });
            MenuStartTests.Until(() => MenuStartTests.Entered.Contains("ProcedureDefault"));
            SceneData.Json2Instance();
        }

        // Job: download a scene and choose it as the background: its Data.json names it, its picture lands in its scene
        // folder and shows behind the avatar; once downloaded, it needs no download again.
        [Fact]
        public void DownloadedSceneBecomesTheBackground()
        {
            StartMenu();
            var scenes = new List<DownloadScene> { new DownloadScene(50101, "meadow") };
            bool? done = null;
            AppManager.AppSceneDownloadManager.DownloadData(50101, scenes, (id, ok) => done = ok);
            MenuStartTests.Until(() => done != null);

            Assert.True(done.Value);
            DownloadScene meadow = scenes[0];
            Assert.Equal(Scene.SceneMediaType.Picture.ToString(), meadow.mediaType);
            Assert.False(AppManager.AppSceneDownloadManager.IsResNeedDownload(meadow));
            SceneData.data.scenes.Add(meadow);
            ScenesManager.ActiveScene("meadow");
            Assert.Equal(32, BackgroundCanvas.bkg.sprite.texture.width);
            Assert.True(BackgroundCanvas.bkg.gameObject.activeSelf);
        }

        // Job: download two stickers and an event sticker and place them: each Data.json replaces the listing's entry, the
        // front sticker lies on the fore canvas, the back one (layer -1) on the back canvas, the event sticker shows its
        // first stage.
        [Fact]
        public void DownloadedStickersArePlaced()
        {
            StartMenu();
            DecorationsManager.init();
            SceneData.data.downloadDecorations.Add(new DownloadDecoration(50201, "star"));
            SceneData.data.downloadDecorations.Add(new DownloadDecoration(50202, "ribbon"));
            SceneData.data.eventDecorations.Add(new EventDecoration(50301, "lantern"));
            var done = new Dictionary<int, bool>();
            var downloads = AppManager.AppSceneDownloadManager;
            downloads.DecorationDownloadManager.DownloadData(50201, (id, ok) => done[id] = ok);
            downloads.DecorationDownloadManager.DownloadData(50202, (id, ok) => done[id] = ok);
            downloads.EventDecorationDownloadManager.DownloadData(50301, (id, ok) => done[id] = ok);
            MenuStartTests.Until(() => done.Count == 3);

            Assert.All(done.Values, Assert.True);
            Assert.Equal(new[] { "dec-star", "dec-ribbon" }, SceneData.data.downloadDecorations.Select(d => d.id));
            Assert.Equal(50301, SceneData.data.eventDecorations.Single().GetDownloadId());
            var configs = new List<DecConfig>();
            foreach (var dec in new Decoration[] { SceneData.data.downloadDecorations[0], SceneData.data.downloadDecorations[1], SceneData.data.eventDecorations[0] })
                configs.Add(new DecConfig { decId = dec.id, layer = dec.layer, width = dec.width, height = dec.height });
            DecorationsManager.ActiveDecConfig(configs);

            Texture Shown(string canvas, DecConfig config) => GameObject.Find(canvas).transform.Find(config.id).GetComponent<RawImage>().texture;
            Assert.Equal(12, Shown("DecorationsFore", configs[0]).width);
            Assert.Equal(20, Shown("DecorationsBack", configs[1]).width);
            Assert.Equal(10, Shown("DecorationsFore", configs[2]).width);
            Assert.Equal(new Vector2(200, 80), GameObject.Find("DecorationsBack").transform.Find(configs[1].id).GetComponent<RectTransform>().sizeDelta);
        }

        // Job: an event sticker fills up: its placed config finds it among the event stickers (a plain sticker is no event),
        // and the progress from likes, comments and gifts picks the stage whose picture it shows, the last one past the end.
        [Fact]
        public void EventStickerFillsUpInStages()
        {
            TestData.NewDataPath();
            SceneData.Json2Instance();
            EventDecJson.Json2Instance();
            var lantern = new EventDecoration(9, "lantern") { modelAddress = "lantern", like = 1, comment = 2, giftFree = 5, giftToll = 10 };
            lantern.decMats.Add(new DecMats { id = 0, finish = 100 });
            lantern.decMats.Add(new DecMats { id = 1, finish = 200, mediaType = Decoration.DecMediaType.Gif.ToString() });
            SceneData.data.eventDecorations.Add(lantern);
            SceneData.data.downloadDecorations.Add(new DownloadDecoration(8, "star"));
            var config = new EventDecConfig { decId = "lantern", index = 0 };
            EventDecJson.data.configs.Add(config);

            Assert.Same(lantern, config.GetEventDec());
            Assert.Null(new EventDecConfig { decId = "star" }.GetEventDec());
            Assert.Equal(300, lantern.FinishSum);
            Assert.Equal(0, lantern.GetStageIndex(99));
            Assert.Equal(1, lantern.GetStageIndex(100));
            Assert.Equal(1, lantern.GetStageIndex(1000));
            Assert.Equal(lantern.dir + "/back1.gif", lantern.GetDecMatPath(lantern.GetStageIndex(150)));
        }

        // A download whose file does not match the server's MD5 is deleted and fetched once more from the second address;
        // when that one fails too, the user is asked, and the caller hears nothing until the retried download matches.
        [Fact]
        public void MismatchedDownloadIsFetchedOnceMoreThenRetriedByTheUser()
        {
            StartMenu();
            SceneData.data.downloadDecorations.Add(new DownloadDecoration(50202, "ribbon"));
            string served = Path.Combine(m_Server.State, "cdn", "stickers", "ribbon.zip");
            byte[] good = File.ReadAllBytes(served);
            byte[] bad = (byte[])good.Clone();
            bad[bad.Length / 2] ^= 0xff;
            File.WriteAllBytes(served, bad);
            try
            {
                bool? done = null;
                AppManager.AppSceneDownloadManager.DecorationDownloadManager.DownloadData(50202, (id, ok) => done = ok);
                MenuStartTests.Until(() => messageBox_manager.cur != null);
                Assert.Equal(2, m_Server.Requests().Count(r => r.Contains("/material/stickers/ribbon.zip")));
                Assert.Null(done);
                Assert.False(Directory.Exists(AppManager.MDManager.GetDataPath(50202)));

                File.WriteAllBytes(served, good);
                messageBox_manager.cur.GetComponent<MessageBox>().Btn1.onClick.Invoke();
                MenuStartTests.Until(() => done != null);
                Assert.True(done.Value);
                Assert.True(File.Exists(SceneData.data.downloadDecorations.Single().mediaPath));
            }
            finally { File.WriteAllBytes(served, good); }
        }
    }
}
