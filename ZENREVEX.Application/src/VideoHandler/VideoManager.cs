/*
 * Converts a GDI+ bitmap into a WPF image by encoding it as BMP in memory and decoding it back.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace BrisaVo.App.VideoHandler
{
    public static class VideoManager
    {
        // Called on the camera's thread, so the image is frozen for the UI thread.
        public static BitmapImage VideoFrame(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Bmp);
                // Rewinds after Save, or the decoder would start reading at the end of the stream.
                stream.Position = 0;

                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes everything during EndInit, so the stream can be disposed when the
                // using block ends.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
