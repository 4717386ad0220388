/*
 * Restores saved stickers through DecorationsManager. Two downloaded decorations are seeded with
 * PNG media, and the scene cache gets two configs. init then ActiveDecConfig rebuild them under
 * the canvas for their layer, and ShowDecConfigs hides or shows them as a group while a hidden
 * config stays hidden either way.
 */
using System.Collections.Generic;
using System.IO;
using AppMain;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DecorationsTests : System.IDisposable
    {
        /// <summary>
        /// Dispose runs MenuStartTests.End after the test, the same teardown RolesTests uses.
        /// </summary>
        public void Dispose() => MenuStartTests.End();

        // Job: restore the saved decorations: the scene cache's stickers come back at their place and size on the canvas of
        // their layer, a hidden one stays hidden; the face-build editor hides them all while it is open.
        [Fact]
        public void SavedStickersAreRestoredAndCanBeHidden()
        {
            TestData.NewDataPath();
            SceneData.Json2Instance();
            var lamp = new DownloadDecoration(7, "dec7") { modelAddress = "lamp" };
            var star = new DownloadDecoration(8, "dec8") { modelAddress = "star" };
            SceneData.data.downloadDecorations.Add(lamp);
            SceneData.data.downloadDecorations.Add(star);
            foreach (var dec in new[] { lamp, star })
            {
                // Each decoration's media is a 6-by-3 PNG, so the restored RawImage's texture
                // width can be checked against 6.
                Directory.CreateDirectory(dec.dir);
                File.WriteAllBytes(dec.mediaPath, new Texture2D(6, 3).EncodeToPNG());
            }
            // Layer 1 is looked for under DecorationsFore and layer -1 under DecorationsBack. The
            // objects are found by each config's id, not by its decId.
            var shown = new DecConfig { decId = "dec7", layer = 1, width = 120, height = 60, pos = new Vector3(-200, 100, 0), scale = new Vector3(2, 2, 1) };
            var hidden = new DecConfig { decId = "dec8", layer = -1, width = 50, height = 50, isHide = true };
            SceneData.data.cache.decConfigs = new List<DecConfig> { shown, hidden };

            DecorationsManager.init();
            DecorationsManager.ActiveDecConfig(SceneData.data.cache.decConfigs);

            var lampObj = GameObject.Find("DecorationsFore").transform.Find(shown.id).GetComponent<RectTransform>();
            var starObj = GameObject.Find("DecorationsBack").transform.Find(hidden.id);
            Assert.True(lampObj.gameObject.activeInHierarchy);
            Assert.Equal(new Vector2(-200, 100), lampObj.anchoredPosition);
            Assert.Equal(new Vector2(120, 60), lampObj.sizeDelta);
            Assert.Equal(new Vector3(2, 2, 1), lampObj.localScale);
            Assert.Equal(6, lampObj.GetComponent<RawImage>().texture.width);
            Assert.False(starObj.gameObject.activeInHierarchy);

            DecorationsManager.ShowDecConfigs(false);
            Assert.False(lampObj.gameObject.activeInHierarchy);
            // Showing the group again brings back the visible sticker, but the config marked
            // isHide must still be inactive.
            DecorationsManager.ShowDecConfigs(true);
            Assert.True(lampObj.gameObject.activeInHierarchy);
            Assert.False(starObj.gameObject.activeInHierarchy);
        }
    }
}
