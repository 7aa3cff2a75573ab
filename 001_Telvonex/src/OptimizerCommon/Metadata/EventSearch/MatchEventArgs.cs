/*
 * Carries one rule match to OnMatch handlers: the event's timestamp, the device it came from, its
 * topic, its data items, the first rule that matched and the cookie passed through from the
 * search.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class MatchEventArgs : EventArgs
    {

        public MatchEventArgs(DateTime timestamp, Item metadataItem, string eventTopic, List<SimpleItem> simpleItems, EventRule matchedRule, object cookie)
        {
            Timestamp = timestamp;
            MetadataItem = metadataItem;
            EventTopic = eventTopic;
            // Stores the event's own Data.Items list as passed in; this constructor makes no copy.
            SimpleItems = simpleItems;
            MatchedRule = matchedRule;
            Cookie = cookie;
        }
        public DateTime Timestamp { get; }
        public Item MetadataItem { get; }
        public string EventTopic { get; }
        public List<SimpleItem> SimpleItems { get; }
        public EventRule MatchedRule { get; }
        public object Cookie { get; }
    }
}
