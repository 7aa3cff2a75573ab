/*
 * Runs a container-event metadata search over the chosen devices and time range. Search collects
 * the filters that have values in SearchCriteria and builds event rules from them through the
 * filter service. It stores those rules on the shared EventSearcher and then blocks until
 * StartAsync finishes. Matches arrive through EventSearcher_OnMatch, which turns each one into a
 * result with a hashed id and a ten-second window. After a search that was not cancelled, the
 * report drives telemetry and a warning notification; errors are tracked and raised as search
 * errors rather than thrown.
 */
namespace Telvonex.SearchAgents.Container
{
    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.Metadata;
    using Telvonex.OptimizerCommon.Metadata.EventSearch;
    using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
    using Telvonex.OptimizerCommon.Tracking;
    using Telvonex.OptimizerCommon.UI.Elements;
    using Telvonex.OptimizerCommon.Util;
    using Telvonex.SearchAgents.Filters;
    using Telvonex.SearchAgents.Metadata;
    using Telvonex.SearchAgents.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using VideoOS.Platform;
    using VideoOS.Platform.Search;

    public class ContainerAgentSearchDefinition : SearchDefinition, IDisposable
    {
        /// <summary>
        /// Decides, for each acap definition, whether it fits the active filters, which metadata
        /// key a filter type maps to, and which string values a filter yields.
        /// </summary>
        private IFilterService filterService = new FilterService();
        /// <summary>
        /// Shows configuration warnings; it is hidden in Close and disposed in Dispose.
        /// </summary>
        private readonly SmartClientNotification notification;
        /// <summary>
        /// One searcher serves every search on this definition, and SetSearchFilter replaces its
        /// EventRules each time.
        /// </summary>
        private readonly EventSearcher eventSearcher;

        public ContainerAgentSearchDefinition(SearchScope searchScope)
            : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            eventSearcher = new EventSearcher();
            // Subscribed once here, so matches from every search go through the same handler.
            eventSearcher.OnMatch += EventSearcher_OnMatch;
        }

        /// <summary>
        /// Hides the notification before the base close so a warning from this definition does not
        /// stay on screen.
        /// </summary>
        public override void Close()
        {
            notification.Hide();
            base.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The notification is the only thing released; with disposing false nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                notification.Dispose();
            }
        }

        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
            try
            {
                var timeRange = new TimeRange(from, to);
                var searchParameters = new SearchParameters(DeviceItem.GetMetadataDevices(items), timeRange, false, sessionId);
                var activeFilters = ContainerSearchFilterList.GetList()
                                                .Where(filter => SearchCriteria.GetFilterValues(filter).Any()).ToList();
                var logInfo = GetLogInfo(activeFilters);
                Log.Info($"New container search: [{timeRange}] Active filters: {logInfo}");

                // Must come before StartAsync, because the searcher reads the EventRules that this
                // call replaces.
                SetSearchFilter(activeFilters);

                // Result blocks this thread until the search ends, and any fault in the task
                // arrives wrapped in an AggregateException, which the catch below unwraps.
                var report = eventSearcher.StartAsync(searchParameters, cancellationToken).Result;
                // A cancelled search skips telemetry and the configuration check; its partial
                // report is only logged at debug level.
                if (!cancellationToken.IsCancellationRequested)
                {
                    TrackSearch(timeRange, report, activeFilters);
                    Log.Info($"Container search complete. {report}");

                    CheckForConfigurationProblemsAsync(report).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {report}");
                }
            }
            catch (Exception ex)
            {
                // Flatten merges nested aggregates and InnerException takes the first one, so the
                // underlying cause is tracked and reported instead of the wrapper.
                if (ex is AggregateException e)
                {
                    ex = e.Flatten().InnerException;
                }
                Tracker.Instance.TrackError("Metadata Search Error", ex);
                FireErrorOccurredEvent(sessionId, new OptimizerSearchError(ex));
            }
        }

        /// <summary>
        /// For each acap definition that fits the active filters, this adds one rule with a
        /// condition for each filter that yields values for that acap type. A filter that yields no
        /// values for that acap type is left out of its rule. If no definition fits, the searcher
        /// gets an empty rule list.
        /// </summary>
        private void SetSearchFilter(List<CustomSearchFilter> activeFilters)
        {
            var eventRules = new List<EventRule>();
            foreach (var acap in ContainerAcapList.GetList())
            {
                if (filterService.IsAcapCompatible(acap, activeFilters))
                {
                    var conditions = new List<Condition>();
                    foreach (var filter in activeFilters)
                    {
                        var metadataKey = filterService.GetMetadataKey(acap, filter.FilterType);
                        var values = filterService.GetFilterStringValues(SearchCriteria, filter, acap.AcapType);
                        if (values.Any())
                        {
                            conditions.Add(new Condition(metadataKey, values, true, true));
                        }
                    }

                    eventRules.Add(new EventRule("Container", acap.EventTopic, null, conditions));
                }
            }
            eventSearcher.EventRules = eventRules;
        }

        /// <summary>
        /// Maps each filter name to the display text of its first value only. ToDictionary throws
        /// on a duplicate name, so active filter names must be distinct. First is safe here because
        /// active filters were chosen for having values.
        /// </summary>
        private Dictionary<string, string> GetActiveFilterInfo(List<CustomSearchFilter> activeFilters)
        {
            return activeFilters.ToDictionary(filter => filter.Name,
                            filter => filter.GetDisplayValue(SearchCriteria.GetFilterValues(filter).First()));
        }

        private string GetLogInfo(List<CustomSearchFilter> activeFilters)
        {
            var dict = GetActiveFilterInfo(activeFilters);
            // For filters A=x and B=y this returns "<A = x> <B = y>".
            return !dict.Any() ? "<none>" : string.Join(" ", dict.Select(f => "<" + f.Key + " = " + f.Value + ">"));
        }

        private Guid MakeResultId(Item item, DateTime triggerTime, string resultString)
        {
            // The key joins the device object id, the trigger time in round-trip "o" format and
            // the result string. Two matches that differ in any of these give different input
            // strings.
            return HashUtil.GetGuid($"ContainerRecognition:{item.FQID.ObjectId}:{triggerTime:o}:{resultString}");
        }

        /// <summary>
        /// Everything here runs synchronously and a completed task is returned. An empty
        /// DeviceReports gives the no-metadata warning, and any device with AnalyticsCount above
        /// zero gives the analytics warning. The two cases cannot both hold, because Any is false
        /// on an empty set. With no warning, any earlier notification is hidden.
        /// </summary>
        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            var warning = string.Empty;

            if (searchReport.DeviceReports.Count == 0)
            {
                warning = Resources.DevicesHaveNoMetadata;
            }
            if (searchReport.DeviceReports.Any(d => d.Value.AnalyticsCount > 0))
            {
                warning = Resources.WarningAnalyticsOn;
            }

            if (!string.IsNullOrEmpty(warning))
            {
                notification.Show("Container recognition: " + warning, VideoOS.Platform.Messaging.SmartClientMessageDataType.Warning);
            }
            else
            {
                notification.Hide();
            }

            return Task.CompletedTask;
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;
            // The title and the id both come from the "ContainerCode" simple item.
            var resultString = e.SimpleItems.FirstOrDefault(i => i.Name == "ContainerCode").Value;
            var guid = MakeResultId(e.MetadataItem, triggerTime, resultString);
            // Finds the definition whose EventTopic equals the event's topic, or null if none
            // does.
            var eventDefinition = ContainerAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));
            // The playback window spans five seconds on each side of the trigger. A trigger at t
            // gives the range t−5s to t+5s.
            var searchResult = new AcapSearchResultData(guid, e.SimpleItems, eventDefinition)
            {
                Title = resultString,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };
            // Each match is sent as its own one-element batch, under the Guid carried in the
            // event's Cookie.
            FireSearchResultsReadyEvent((Guid)e.Cookie, new[] { searchResult });
        }

        /// <summary>
        /// The JSON is built by joining strings, so filters A=x and B=y give {"A":"x","B":"y"}. The
        /// metrics are the match count summed over all devices, the device count and the range
        /// length in days. The catch keeps a telemetry failure from turning into a search error.
        /// </summary>
        private void TrackSearch(TimeRange timeRange, SearchReport searchReport, List<CustomSearchFilter> activeFilters)
        {
            try
            {
                var dict = GetActiveFilterInfo(activeFilters);
                var filtersJson = "{";
                filtersJson += string.Join(",", dict.Select(f => "\"" + f.Key + "\":\"" + f.Value + "\""));
                filtersJson += "}";
                Tracker.Instance.TrackEvent("Container Search",
                    new Dictionary<string, string> { { "Filters", filtersJson } },
                    new Dictionary<string, double> {
                        { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                        { "DeviceCount", searchReport.DeviceReports.Count },
                        { "TimeRangeDays", timeRange.Duration.TotalDays }
                    });
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Container Search Tracking Error", e);
            }
        }
    }
}
