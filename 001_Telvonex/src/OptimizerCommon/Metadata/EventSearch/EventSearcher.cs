using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Telvonex.OptimizerCommon.Metadata.Source;
using VideoOS.Platform;


namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    /// <summary>
    /// An instance of this class is used to match xml to a defined pattern.
    /// </summary>
    internal class EventSearcher : MetadataReader
    {
        private SearchReport searchReport;
        private readonly MetadataLiveReader liveReader;

        public EventSearcher()
        {
        }

        /// <summary>
        /// Searches the live metadata that arrives from now on, until cancelled, instead of recorded metadata.
        /// </summary>
        public EventSearcher(MetadataLiveReader liveReader)
        {
            this.liveReader = liveReader;
        }

        public virtual IList<EventRule> EventRules { get; set; } = new List<EventRule>();

        public virtual event MatchEventHandler OnMatch;

        public virtual async new System.Threading.Tasks.Task<SearchReport> StartAsync(SearchParameters searchParameters,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Create a SearchReport with one DeviceReport per device
            searchReport = new SearchReport(searchParameters.DeviceParameters.Select(d => d.Device));

            DataRangeCollection dataRanges = liveReader != null
                ? await liveReader.StartAsync(searchParameters, HandleMetadata, ct)
                : await base.StartAsync(searchParameters, ct);

            foreach (KeyValuePair<Item, TimeRange> item in dataRanges)
            {
                searchReport.DeviceReports[item.Key].DataRange = item.Value;
            }

            // Return the populated SearchReport
            return searchReport;
        }

        /// <summary>
        /// Parses <paramref name="metadata"/> and invokes <see cref="OnMatch"/> when a <see cref="SimpleEvent"/>
        /// in the metadata matches any of the <see cref="EventRules"/>.
        /// </summary>
        protected override void HandleMetadata(string metadata, DateTime timestamp,
            Item device, object cookie)
        {
            DeviceReport deviceReport = searchReport.DeviceReports[device];
            deviceReport.PacketCount++;

            if (EventRules == null)
            {
                // Checked after PacketCount has been raised, so the failing packet is still
                // counted.
                throw new Exception("No event rules set");
            }

            XNamespace xmlns = "http://docs.oasis-open.org/wsn/b-2";
            XNamespace tns1 = "http://www.onvif.org/ver10/schema";

            try
            {
                StringReader sr = new StringReader(metadata);
                XElement xmlTree = XElement.Load(sr);

                IEnumerable<XElement> notifications =
                        from el in xmlTree.Descendants(xmlns + "NotificationMessage")
                        select el;

                foreach (XElement eventElement in notifications)
                {
                    // First throws InvalidOperationException if a notification lacks Topic or
                    // Message, and so does Deserialize for a message of another shape; both are
                    // caught below as parse errors.
                    string topic = eventElement.Descendants(xmlns + "Topic").First().Value;
                    XElement message = eventElement.Descendants(tns1 + "Message").First();
                    XmlSerializer messageSerializer = new XmlSerializer(typeof(SimpleEvent));
                    SimpleEvent simpleEvent = (SimpleEvent)messageSerializer.Deserialize(message.CreateReader());
                    simpleEvent.Topic = topic;

                    deviceReport = searchReport.DeviceReports[device];
                    deviceReport.EventCount++;

                    HandleSimpleEvent(simpleEvent, device, cookie);
                }

                // Counted once per packet, not once per VideoAnalytics element as
                // VideoObjectReader counts it.
                if (xmlTree.Descendants(tns1 + "VideoAnalytics").Any())
                {
                    deviceReport = searchReport.DeviceReports[device];
                    deviceReport.AnalyticsCount++;
                }

            }
            catch (Exception exception) when (exception is XmlException || exception is InvalidOperationException)
            {
                deviceReport = searchReport.DeviceReports[device];

                deviceReport.ErrorCount++;
                if (deviceReport.ErrorCount == 1)
                {
                    Log.Warn("At least one parse error occurred: " + exception.Message + " (data: \"" + metadata.Substring(0, Math.Min(100, metadata.Length)) + "...\")");
                }
            }
        }

        /// <summary>
        /// Checks if the simpleEvent matches any of the <see cref="EventRules"/>. If a match is found
        /// <see cref="OnMatch"/> is invoked.
        /// </summary>
        protected virtual void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            // Rules are tried in list order and only the first match is reported, so one event
            // raises at most one OnMatch.
            foreach (EventRule rule in EventRules)
            {
                if (rule.Match(simpleEvent))
                {
                    SendMatch(simpleEvent, source, rule, cookie);
                    break;
                }
            }
        }

        /// <summary>
        /// Invokes the <see cref="OnMatch"/> event handler.
        /// </summary>
        /// <param name="simpleEvent">The <see cref="SimpleEvent"/> that matched a <see cref="EventRule"/>.</param>
        /// <param name="matchedRule">The matching <see cref="EventRule"/>.</param>
        protected void SendMatch(SimpleEvent simpleEvent, Item source, EventRule matchedRule, object cookie)
        {
            // Throws NullReferenceException if the event has no Data element.
            searchReport.DeviceReports[source].MatchCount++;
            OnMatch?.Invoke(this, new MatchEventArgs(
                                                        simpleEvent.Timestamp,
                                                        source, simpleEvent.Topic,
                                                        simpleEvent.Data.Items,
                                                        matchedRule,
                                                        cookie));
        }
    }
}
