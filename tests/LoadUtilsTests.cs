/*
 * Writes a 3-by-2 PNG with System.Drawing, with a red top-left and a blue bottom-right pixel. It
 * then checks that LoadUtils.loadTexture returns a texture of that size with the pixels in
 * bottom-up row order, and null for a path that does not exist.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Tests
{
    public class LoadUtilsTests
    {
        [Fact]
        public void LoadTextureReadsAPngWithItsSizeAndPixels()
        {
            string path = Path.Combine(TestData.NewDataPath(), "icon.png");
            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(0, 0, System.Drawing.Color.Red);      // top left
                bitmap.SetPixel(2, 1, System.Drawing.Color.Blue);     // bottom right
                bitmap.Save(path, ImageFormat.Png);
            }

            UnityEngine.Texture2D texture = LoadUtils.loadTexture(path, false);

            Assert.Equal(3, texture.width);
            Assert.Equal(2, texture.height);
            // Index is row times width plus x: the red top-left is bottom-up row 1, so 1*3+0 = 3,
            // and the blue (2,1) becomes row 0, so 0*3+2 = 2.
            Assert.Equal(new UnityEngine.Color32(255, 0, 0, 255), texture.GetPixels32()[3]);  // Unity's rows start at the bottom
            Assert.Equal(new UnityEngine.Color32(0, 0, 255, 255), texture.GetPixels32()[2]);
            Assert.Null(LoadUtils.loadTexture(path + ".missing", false));
        }
    }
}
