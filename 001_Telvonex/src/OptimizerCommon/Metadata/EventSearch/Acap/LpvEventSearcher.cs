/*
 * Collapses repeated simple events during an event search. HandleSimpleEvent finds the Acap type
 * from the event topic and either matches an event at once or hands it to QueueItem, which holds
 * it in a per-device queue and keeps a best guess per car id. Queued events reach SendIfMatch only
 * through DequeueEvent, when a queue passes LookAhead or when StartAsync drains it after the base
 * search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using VideoOS.Platform;
using VideoOS.Platform.Search;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    internal class LpvEventSearcher : EventSearcher
    {
        private readonly List<AcapDefinition> acapList;
        /// <summary>
        /// Per device and car id, the event to send for that id, with the earliest timestamp seen.
        /// </summary>
        private Dictionary<FQID, Dictionary<int, EventQueueItem>> bestGuesses = new Dictionary<FQID, Dictionary<int, EventQueueItem>>();
        private Dictionary<FQID, Queue<EventQueueItem>> eventQueue = new Dictionary<FQID, Queue<EventQueueItem>>();
        /// <summary>
        /// Set by the first XML parse failure so later ones are not logged.
        /// </summary>
        private bool parseError;

        /// <summary>
        /// Queue length above which the oldest event is released; larger values catch repeats
        /// further apart.
        /// </summary>
        public int LookAhead { get; set; } = 20;

        public List<AcapType> AcapsFound { get; } = new List<AcapType>();

        public LpvEventSearcher(List<AcapDefinition> acapList)
        {
            this.acapList = acapList;
        }

        public override async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            // Handlers index these tables by device FQID without checking, so each searched device
            // needs entries first.
            eventQueue.Clear();
            bestGuesses.Clear();
            foreach (var device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                eventQueue[device.FQID] = new Queue<EventQueueItem>();
                bestGuesses[device.FQID] = new Dictionary<int, EventQueueItem>();
            }

            var result = await base.StartAsync(searchParameters, ct);

            // Events still held at the end would never be sent, so each queue is drained oldest
            // first.
            foreach (var device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                while (eventQueue[device.FQID].Any())
                {
                    DequeueEvent(device.FQID);
                }
            }

            return result;
        }

        protected override void HandleMetadata(string metadata, DateTime timestamp, Item device, object cookie)
        {
            try
            {
                base.HandleMetadata(metadata, timestamp, device, cookie);
            }
            catch (XmlException ex)
            {
                // Only the first failure for this instance is logged; the failed metadata is
                // skipped.
                if (!parseError)
                {
                    Log.Error("Error when parsing metadata", ex);
                }
                parseError = true;
            }
        }

        protected override void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            var queueItem = new EventQueueItem(simpleEvent, source, cookie);
            var acap = GetAcap(simpleEvent);
            if (acap == AcapType.Unknown)
            {
                return;
            }

            if (!AcapsFound.Contains(acap))
            {
                AcapsFound.Add(acap);
            }

            int carId = GetCarId(simpleEvent);
            // Vaxtor is matched at once, Alpv is queued only with a car id, both FfGroup types
            // always queue; other types are dropped.
            switch (acap)
            {
                case AcapType.Vaxtor:
                    SendIfMatch(queueItem);
                    break;
                case AcapType.Alpv:
                    if (carId > -1)
                    {
                        QueueItem(queueItem, carId);
                    }
                    else
                    {
                        SendIfMatch(queueItem);
                    }
                    break;
                case AcapType.FfGroup:
                case AcapType.FfGroupCammra:
                    QueueItem(queueItem, carId);
                    break;
            }
        }

        private void QueueItem(EventQueueItem item, int carId)
        {
            var simpleEvent = item.SimpleEvent;
            var fqid = item.Source.FQID;
            var ffGroupLp = GetFfGroupLp(simpleEvent);
            bool hasCarId = carId > -1;
            bool hasFfGroupLp = !string.IsNullOrEmpty(ffGroupLp);

            // An event with a car id is always queued; one without is queued only if its text is
            // non-empty and not already in the queue, and is otherwise dropped.
            if (hasCarId)
            {
                eventQueue[fqid].Enqueue(item);
                UpdateBestGuesses(item, carId);
            }
            else if (hasFfGroupLp && !IsLpInQueue(simpleEvent, fqid))
            {
                eventQueue[fqid].Enqueue(item);
            }

            while (eventQueue[fqid].Count > LookAhead)
            {
                DequeueEvent(fqid);
            }
        }

        private void UpdateBestGuesses(EventQueueItem queueItem, int carId)
        {
            var simpleEvent = queueItem.SimpleEvent;
            var fqid = queueItem.Source.FQID;
            // Example: car id events at 10s then 12s leave the 12s event stored with timestamp
            // 10s; a later 8s event just moves it to 8s. This edits the queued event objects
            // themselves.
            if (bestGuesses[fqid].ContainsKey(carId) &&
                bestGuesses[fqid][carId].SimpleEvent.Timestamp > simpleEvent.Timestamp)
            {
                bestGuesses[fqid][carId].SimpleEvent.Timestamp = simpleEvent.Timestamp;
            }
            else
            {
                if (bestGuesses[fqid].ContainsKey(carId))
                {
                    simpleEvent.Timestamp = bestGuesses[fqid][carId].SimpleEvent.Timestamp;
                }
                bestGuesses[fqid][carId] = queueItem;
            }
        }

        private void DequeueEvent(FQID fqid)
        {
            var item = eventQueue[fqid].Dequeue();

            var firstId = GetCarId(item.SimpleEvent);
            if (firstId > -1)
            {
                // A car id is sent only when its last queued event leaves, as the best guess
                // rather than this item; earlier events for that id send nothing.
                if (!eventQueue[fqid].Any(e => GetCarId(e.SimpleEvent) == firstId))
                {
                    SendIfMatch(bestGuesses[fqid][firstId]);
                    bestGuesses[fqid].Remove(firstId);
                }
            }
            else if (!IsLpInQueue(item.SimpleEvent, fqid))
            {
                // Sent only if no remaining queued event has the same text, an empty text
                // included.
                SendIfMatch(item);
            }
        }

        private void SendIfMatch(EventQueueItem item)
        {
            // Only the first matching rule is used, so an event yields at most one result.
            foreach (var eventRule in EventRules)
            {
                if (eventRule.Match(item.SimpleEvent))
                {
                    SendMatch(item.SimpleEvent, item.Source, eventRule, item.Cookie);
                    break;
                }
            }
        }

        private bool IsLpInQueue(SimpleEvent item, FQID fqid)
        {
            return eventQueue[fqid].Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(item));
        }

        private AcapType GetAcap(SimpleEvent simpleEvent)
        {
            // The first definition whose topic equals the event topic decides the type.
            return acapList.FirstOrDefault(a => a.EventTopic.Equals(simpleEvent.Topic))?.AcapType ?? AcapType.Unknown;
        }

        private int GetCarId(SimpleEvent simpleEvent)
        {
            // A missing carID gives -1; an unparseable one is reported to the tracker and also
            // gives -1. Callers treat any negative id as none.
            var item = simpleEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "carID");
            if (item != null)
            {
                if (int.TryParse(item.Value, out var value))
                {
                    return value;
                }

                Tracker.Instance.TrackError($"FF group carID could not be parsed: {item.Value}");
            }

            return -1;
        }

        private string GetFfGroupLp(SimpleEvent ffGroupEvent)
        {
            // Empty string when the event, its data or the text item is absent.
            return ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "text")?.Value ?? string.Empty;
        }
    }
}
