using System.Drawing;
using System.Drawing.Imaging;

namespace Telvonex.OptimizerCommon.UI.Util
{
    internal static class ImageManipulator
    {
        /// <summary>
        /// A new image of the same size in which every pixel has the given color and keeps its own
        /// transparency, so an icon takes the theme's text color. No image gives null.
        /// </summary>
        public static Image Colorize(Image image, Color color)
        {
            if (image == null)
            {
                return null;
            }

            var result = new Bitmap(image.Width, image.Height);
            var matrix = new ColorMatrix(new[]
            {
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new float[] { color.R / 255f, color.G / 255f, color.B / 255f, 0, 1 },
            });
            using (var attributes = new ImageAttributes())
            using (var graphics = Graphics.FromImage(result))
            {
                attributes.SetColorMatrix(matrix);
                graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }

            return result;
        }
    }
}
