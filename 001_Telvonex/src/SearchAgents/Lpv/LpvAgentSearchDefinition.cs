/*
 * Runs license plate searches against metadata devices for the VideoOS search framework and turns
 * each metadata match into a search result. Search collects the custom filters that have values.
 * SetLprFilter turns them and the license plate value into one event rule per compatible ACAP, and
 * Search then blocks on the shared LpvEventSearcher. Matches arrive through the searcher's OnMatch
 * event, which the constructor wires to EventSearcher_OnMatch, so the rules must be set before the
 * search starts. After a search that was not cancelled, usage is tracked and a notification warns
 * about missing metadata or enabled analytics. Errors are reported to the session instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.SearchAgents.Metadata;
using Telvonex.SearchAgents.Properties;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvAgentSearchDefinition : VideoOS.Platform.Search.SearchDefinition, IDisposable
    {
        /// <summary>
        /// Shown or hidden by CheckForConfigurationProblemsAsync, hidden again on Close, and
        /// disposed in Dispose(true).
        /// </summary>
        private readonly SmartClientNotification notification;

        /// <summary>
        /// One searcher serves every search of this definition: SetLprFilter replaces its
        /// EventRules before each run, and TrackSearch reads its AcapsFound afterwards.
        /// </summary>
        private readonly Telvonex.OptimizerCommon.Metadata.EventSearch.Acap.LpvEventSearcher eventSearcher;

        private IFilterService filterService = new Telvonex.SearchAgents.Metadata.FilterService();

        // ----- [ Init ] -----
        public LpvAgentSearchDefinition(VideoOS.Platform.Search.SearchScope searchScope)
            : base(searchScope)
        {
            notification = new SmartClientNotification(this);

            eventSearcher = new Telvonex.OptimizerCommon.Metadata.EventSearch.Acap.LpvEventSearcher(LpvAcapList.GetList());
            // Subscribed once here, so every match from any later search becomes a result through
            // EventSearcher_OnMatch.
            eventSearcher.OnMatch += EventSearcher_OnMatch;
        }

        public override void Close()
        {
            notification.Hide();
            base.Close();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                notification.Dispose();
            }
        }

        // ----- [ Search ] -----
        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<VideoOS.Platform.Item> items, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                var searchInterval = new OptimizerCommon.Metadata.TimeRange(from, to);
                // Only the metadata devices derived from the selected items are searched, and
                // sessionId goes into the request together with the time range.
                var request = new OptimizerCommon.Metadata.SearchParameters(DeviceItem.GetMetadataDevices(items), searchInterval, false, sessionId);

                // ----- Custom filters -----
                var activeFilters = CustomLpvSearchFilterList.GetList()
                    .Where(filter => SearchCriteria.GetFilterValues(filter).Any())
                    .ToList();
                // activeFilters holds only the custom filters for which the criteria has at least
                // one value, and the same list drives logging, the event rules and tracking.
                var logInfo = this.GetLogInfo(activeFilters);
                Log.Info($"New vehicle search: [{searchInterval}] Active filters: {logInfo}");

                SetLprFilter(activeFilters);

                // ----- Search -----
                var report = eventSearcher.StartAsync(request, cancellationToken).Result;
                // The Result call above blocks this thread until the search finishes and wraps any
                // failure in an AggregateException. A cancelled search only logs its partial
                // report, so tracking and the configuration check run only for completed searches.
                if (cancellationToken.IsCancellationRequested == false)
                {
                    TrackSearch(searchInterval, report, activeFilters);
                    Log.Info($"Vehicle search complete (centralized). {report}");

                    // The returned task is passed to Track under a named operation instead of
                    // being awaited.
                    CheckForConfigurationProblemsAsync(report).Track(OptimizerCommon.Tracking.Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {report}");
                }
            }
            catch (Exception exception)
            {
                if (exception is AggregateException aggregateException)
                {
                    // Flatten collapses nested AggregateExceptions, and InnerException then gives
                    // the first underlying failure, so the tracked and reported error is the
                    // actual cause.
                    exception = aggregateException.Flatten().InnerException;
                }

                OptimizerCommon.Tracking.Tracker.Instance.TrackError("LPV Search Error", exception);

                // The error goes to the session's listeners instead of propagating out of Search.
                FireErrorOccurredEvent(sessionId, new OptimizerSearchError(exception));
            }
        }

        /// <summary>
        /// Builds one "LPR" event rule per ACAP that is compatible with the active filters. Each
        /// rule's conditions are the license plate condition, when a plate was entered, plus one
        /// condition per filter that yields values for that ACAP. An ACAP skipped here gets no
        /// rule.
        /// </summary>
        private void SetLprFilter(List<Filters.CustomSearchFilter> activeFilters)
        {
            var eventRules = new List<OptimizerCommon.Metadata.EventSearch.EventRule>();

            var licensePlate = this.GetLpValue();

            foreach (var acap in LpvAcapList.GetList())
            {
                if (!filterService.IsAcapCompatible(acap, activeFilters))
                    continue;

                var conditions = new List<OptimizerCommon.Metadata.EventSearch.Condition>();

                if (!string.IsNullOrEmpty(licensePlate))
                {
                    // Metadata keys are looked up per ACAP, so the same filter type can map to a
                    // different key for each one.
                    var lpcKey = filterService.GetMetadataKey(acap, Filters.SearchFilterType.LicensePlate);
                    conditions.Add(new OptimizerCommon.Metadata.EventSearch.Condition(lpcKey, licensePlate, true, true));
                }

                // Each custom filter OR'ed with others
                foreach (var filter in activeFilters)
                {
                    var key = filterService.GetMetadataKey(acap, filter.FilterType);
                    // Values are converted for this ACAP type, and a filter that yields no values
                    // adds no condition.
                    var value = filterService.GetFilterStringValues(this.SearchCriteria, filter, acap.AcapType);
                    if (value.Any())
                        conditions.Add(new OptimizerCommon.Metadata.EventSearch.Condition(key, value, true, true));
                }

                // The rule is added even with an empty condition list, which happens when no plate
                // and no filter values apply to this ACAP.
                eventRules.Add(new OptimizerCommon.Metadata.EventSearch.EventRule("LPR", acap.EventTopic, null, conditions));
            }

            // Replaces any rules left from a previous search on the shared searcher.
            eventSearcher.EventRules = eventRules;
        }

        /// <summary>
        /// Returns the first license plate filter value from the criteria, or an empty string when
        /// there is none.
        /// </summary>
        private string GetLpValue()
        {
            var lpFilterValue = VideoOS.Platform.Search.FilterCategories.VehicleSearchFilterCategory.GetLicensePlateFilterValue(this.SearchCriteria)
                    ?.FirstOrDefault();

            return lpFilterValue?.LicensePlate ?? "";
        }

        /// <summary>
        /// Maps each active filter name to the display text of its first value, then adds the plate
        /// under "License plate". Filter names must be distinct, because ToDictionary throws
        /// ArgumentException on a duplicate key.
        /// </summary>
        private Dictionary<string, string> GetActiveFilterInfo(List<Telvonex.SearchAgents.Filters.CustomSearchFilter> activeFilters)
        {
            var licensePlate = this.GetLpValue();

            var activeFilterInfo = activeFilters.ToDictionary(filter => filter.Name,
                filter => filter.GetDisplayValue(SearchCriteria.GetFilterValues(filter).First()));

            if (!string.IsNullOrEmpty(licensePlate))
                activeFilterInfo["License plate"] = licensePlate;

            return activeFilterInfo;
        }

        private string GetLogInfo(List<Telvonex.SearchAgents.Filters.CustomSearchFilter> activeFilters)
        {
            var activeFilterInfo = GetActiveFilterInfo(activeFilters);

            if (!activeFilterInfo.Any())
                return "<none>";

            return string.Join(" ", activeFilterInfo.Select(f => $"<{f.Key} = {f.Value}>"));
        }

        /// <summary>
        /// The string joins the device object id, the trigger time in round-trip "o" format and the
        /// plate text, so the same match on the same device always gives GetGuid the same input.
        /// </summary>
        private Guid MakeResultId(VideoOS.Platform.Item item, DateTime triggerTime, string resultString)
        {
            return OptimizerCommon.Util.HashUtil.GetGuid($"TelvonexLPV:{item.FQID.ObjectId}:{triggerTime:o}:{resultString}");
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. No device reports means the devices
        /// have no metadata, and any device reporting analytics gives the analytics warning. The
        /// two cases exclude each other, since Any is false on an empty set. With no problem, the
        /// notification is hidden, which clears a warning left from an earlier search.
        /// </summary>
        private System.Threading.Tasks.Task CheckForConfigurationProblemsAsync(OptimizerCommon.Metadata.EventSearch.SearchReport searchReport)
        {
            var message = string.Empty;

            if (searchReport.DeviceReports.Count == 0)
                message = Resources.DevicesHaveNoMetadata;

            if (searchReport.DeviceReports.Any(d => d.Value.AnalyticsCount > 0))
                message = Resources.WarningAnalyticsOn;

            if (!string.IsNullOrEmpty(message))
            {
                notification.Show($"TELVONEX Optimizer license plate search: {message}", VideoOS.Platform.Messaging.SmartClientMessageDataType.ClickEnabledNormalBackground);
            }
            else
            {
                notification.Hide();
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Turns one match into a search result. The ACAP definition is found by event topic and is
        /// null if no listed ACAP has that topic.
        /// </summary>
        private void EventSearcher_OnMatch(object sender, OptimizerCommon.Metadata.EventSearch.MatchEventArgs e)
        {
            var triggerTime = e.Timestamp;
            var lpValue = this.GetLicensePlateValue(e);

            var resultId = MakeResultId(e.MetadataItem, triggerTime, lpValue);
            var acapDefinition = LpvAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(e.EventTopic));
            // The result window spans five seconds on either side of the trigger; a trigger at
            // 12:00:00 gives 11:59:55 to 12:00:05. The result is attached to the first camera
            // related to the metadata device.
            var searchResult = new Telvonex.SearchAgents.Metadata.AcapSearchResultData(resultId, e.SimpleItems, acapDefinition)
            {
                Title = lpValue,
                Item = DeviceItem.GetFirstRelatedCamera(e.MetadataItem),
                RelatedItems = null,
                BeginTime = triggerTime - TimeSpan.FromSeconds(5),
                TriggerTime = triggerTime,
                EndTime = triggerTime + TimeSpan.FromSeconds(5)
            };
            // e.Cookie must hold a Guid, because the cast throws InvalidCastException otherwise,
            // and it is used as the session id for this result.
            this.FireSearchResultsReadyEvent((Guid)e.Cookie, new List<VideoOS.Platform.Search.SearchResultData> { searchResult });
        }

        /// <summary>
        /// Collects the metadata keys of every license plate filter definition across all listed
        /// ACAPs. Returns the value of the first simple item whose name matches one of those keys,
        /// or null when none match.
        /// </summary>
        private string GetLicensePlateValue(OptimizerCommon.Metadata.EventSearch.MatchEventArgs e)
        {
            var activeAcaps = LpvAcapList.GetList();

            var lpFilterKey = activeAcaps.SelectMany(a => a.FilterDefinitions)
                ?.Where(f =>
                {
                    return f is Telvonex.SearchAgents.Metadata.ExtendedAcapFilterDefinition filter
                        ? filter.FilterType == Filters.SearchFilterType.LicensePlate
                        : false;
                })
                ?.Select(lp => lp.MetadataKey);

            return e.SimpleItems.FirstOrDefault(i => lpFilterKey.Contains(i.Name))?.Value;
        }


        /// <summary>
        /// Sends one usage event, with the filters and found ACAPs as JSON-like strings and the
        /// counts as metrics; for example, filter Color=Red and one ACAP named X give
        /// {"Color":"Red"} and ["X"].
        /// </summary>
        private void TrackSearch(OptimizerCommon.Metadata.TimeRange timeRange, OptimizerCommon.Metadata.EventSearch.SearchReport searchReport, List<Filters.CustomSearchFilter> activeFilters)
        {
            try
            {
                var activeFilterInfo = this.GetActiveFilterInfo(activeFilters);
                var filtersJson = "{" + string.Join(",", activeFilterInfo.Select(f => $"\"{f.Key}\":\"{f.Value}\"")) + "}";

                var acapJson = "[" + string.Join(",", eventSearcher.AcapsFound.Select(a => $"\"{a}\"")) + "]";

                OptimizerCommon.Tracking.Tracker.Instance.TrackEvent("Vehicle Search (centralized)",
                    new Dictionary<string, string> { { "Filters", filtersJson }, { "Acaps", acapJson } },
                    new Dictionary<string, double> {
                        { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                        { "DeviceCount", searchReport.DeviceReports.Count },
                        { "TimeRangeDays", timeRange.Duration.TotalDays },
                    });
            }
            catch (Exception exception)
            {
                // Tracking failures are recorded and swallowed, so a finished search is never
                // reported as failed because of tracking.
                OptimizerCommon.Tracking.Tracker.Instance.TrackError("Vehicle Search Tracking Error", exception);
            }
        }
    }
}
