/*
 * Splits an image into Unity textures, one for each frame in its first frame dimension. Each frame
 * is drawn onto a bitmap, encoded as PNG, and loaded into a Texture2D.
 */
using System.Collections.Generic;

namespace GiftDrop {

    public class GifTools {
        public static List<UnityEngine.Texture2D> Gif2Texture2DList(System.Drawing.Image image) {
            List<UnityEngine.Texture2D> list = new List<UnityEngine.Texture2D>();
            // A null image yields an empty list rather than an error.
            if (image != null) {
                System.Drawing.Imaging.FrameDimension objDimension = new System.Drawing.Imaging.FrameDimension(image.FrameDimensionsList[0]);
                //获取帧数(gif图片可能包含多帧，其它格式图片一般只有一帧)
                int count = image.GetFrameCount(objDimension);
                for (int i = 0; i < count; i++) {
                    image.SelectActiveFrame(objDimension, i);
                    // Each frame is drawn at full image size from the top-left, so the bitmap
                    // matches the frame's canvas.
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image.Width, image.Height);
                    using (System.Drawing.Graphics gg =
                                    System.Drawing.Graphics.FromImage(bitmap)) {
                        gg.DrawImage(image, System.Drawing.Point.Empty);
                    }
                    UnityEngine.Texture2D tex = new UnityEngine.Texture2D(bitmap.Width, bitmap.Height, UnityEngine.TextureFormat.ARGB32, true);
                    // LoadImage decodes the PNG bytes and resizes the texture to the image,
                    // replacing the size set above.
                    tex.LoadImage(Bitmap2Byte(bitmap));
                    list.Add(tex);
                }
            }
            return list;
        }
        /// <summary>
        /// Bitmap转换为byte[]
        /// </summary>
        public static byte[] Bitmap2Byte(System.Drawing.Bitmap bitmap) {
            using (System.IO.MemoryStream stream=new System.IO.MemoryStream()) {
                 bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                byte[] data = new byte[stream.Length];
                // Rewinds to the start because Save leaves the stream position at the end.
                stream.Seek(0,0);
                stream.Read(data, 0, System.Convert.ToInt32(stream.Length));
                return data;
            }
        }
    }
}
