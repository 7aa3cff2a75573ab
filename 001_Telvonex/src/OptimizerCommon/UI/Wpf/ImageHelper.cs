/*
 * Turns a GDI+ bitmap into a WPF image by saving it as PNG into memory and decoding it from there.
 */
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telvonex.OptimizerCommon.UI.Wpf
{
    internal static class ImageHelper
    {
        /// <summary>
        /// A frozen WPF image with the bitmap's pixels, for an Image control's Source.
        /// </summary>
        public static ImageSource ToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            var image = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Position = 0;
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the image outlives the
                // stream's disposal.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }

            // Freezing makes the image read-only and usable from other threads.
            image.Freeze();
            return image;
        }
    }
}
