/*
 * Delegate type for events that deliver a MatchEventArgs with their sender.
 */
namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal delegate void MatchEventHandler(object sender, MatchEventArgs e);

}
