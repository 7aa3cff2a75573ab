using System.Drawing;
using System.IO;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Reads the images embedded in one folder of the OptimizerCommon code, e.g. "UI.Controls.Snapshot.Icons".
    /// </summary>
    internal class OptimizerCommonResource
    {
        private readonly string resourceFolder;

        public OptimizerCommonResource(string resourceFolder)
        {
            this.resourceFolder = resourceFolder;
        }

        /// <summary>
        /// Loads the embedded "Telvonex.OptimizerCommon.{folder}.{name}.png" as a new bitmap that does not hold the
        /// resource stream.
        /// </summary>
        public Image GetImage(string name)
        {
            using (Stream stream = typeof(OptimizerCommonResource).Assembly.GetManifestResourceStream($"Telvonex.OptimizerCommon.{resourceFolder}.{name}.png"))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
