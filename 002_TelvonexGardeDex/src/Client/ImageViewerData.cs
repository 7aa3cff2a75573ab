/*
 * Pairs a locally assigned image viewer number with the add-on object it belongs to; both are
 * fixed at construction.
 */
using VideoOS.Platform.Client;

namespace Telvonex.GardeDex.Client
{
    internal class ImageViewerData
    {
        public ImageViewerData(int localImageViewerId, ImageViewerAddOn imageViewerAddon)
        {
            ImageViewerId = localImageViewerId;
            ImageViewerAddOn = imageViewerAddon;
        }

        internal int ImageViewerId { get; }

        internal ImageViewerAddOn ImageViewerAddOn { get; }
    }
}
