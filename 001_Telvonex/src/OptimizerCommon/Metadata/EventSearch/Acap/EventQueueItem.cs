/*
 * Keeps a simple event together with its source item and cookie so it can be queued and matched
 * later.
 */
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    internal class EventQueueItem
    {
        public EventQueueItem(SimpleEvent simpleEvent, Item source, object cookie)
        {
            SimpleEvent = simpleEvent;
            Source = source;
            Cookie = cookie;
        }

        public SimpleEvent SimpleEvent { get; }

        public Item Source { get; }

        public object Cookie { get; }
    }
}
