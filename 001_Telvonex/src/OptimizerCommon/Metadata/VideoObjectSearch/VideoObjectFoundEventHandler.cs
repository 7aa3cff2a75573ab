/*
 * Delegate type for events that deliver a VideoObjectFoundEventArgs with their sender.
 */
namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal delegate void VideoObjectFoundEventHandler(object sender, VideoObjectFoundEventArgs e);
}
