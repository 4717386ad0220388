/*
 * Round-trips SceneData through its JSON file. Json2Instance builds the data, which is then filled
 * with a cache, a video scene and a decoration and saved by Instance2Json. The data is then
 * cleared and loaded again, and every value is checked on the reloaded object.
 */
using System.IO;
using AppMain;
using Xunit;

namespace Tests
{
    public class SceneDataTests
    {
        [Fact]
        public void SceneDataSavesAndLoadsTheCacheScenesAndDecorations()
        {
            string dir = TestData.NewDataPath();
            SceneData.Json2Instance();
            SceneData.data.cache.roleName = "tester";
            SceneData.data.cache.roleType = (int)RoleType.VRM;
            SceneData.data.scenes.Add(new Scene { name = "beach", mediaType = Scene.SceneMediaType.Video.ToString() });
            SceneData.data.downloadDecorations.Add(new DownloadDecoration(7, "dec7") { name = "lamp" });
            SceneData.Instance2Json();

            // Clearing data before loading means the asserted values come from the object read
            // back, not from the one filled in above.
            SceneData.data = null;
            SceneData.Json2Instance();

            Assert.Equal("tester", SceneData.data.cache.roleName);
            Assert.Equal((int)RoleType.VRM, SceneData.data.cache.roleType);
            // A scene whose mediaType is Video has a mediaPath ending in Scenes/<name>/back.mp4.
            Assert.EndsWith("/Scenes/beach/back.mp4", SceneData.data.FindScene("beach").mediaPath);
            Assert.Equal("lamp", SceneData.data.FindDecItem("dec7").name);
            // SceneSet.json is the file written in the data path from NewDataPath.
            Assert.True(File.Exists(Path.Combine(dir, "SceneSet.json")));
        }
    }
}
