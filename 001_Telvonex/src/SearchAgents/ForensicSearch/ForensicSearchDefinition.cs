/*
 * Runs one forensic metadata search per call and streams matches back to the search framework.
 * Search turns the input into SearchParameters and blocks on VideoObjectSearcher until it finishes
 * or is cancelled. Only for searches that were not cancelled does it then record telemetry and
 * warn when the device reports show missing metadata or analytics. Matches arrive separately
 * through the searcher's OnMatch event, and each becomes a ForensicSearchResultData with a
 * hash-based id. The notification is shared across searches: it is hidden when a search starts and
 * on Close, and disposed through Dispose.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;

namespace Telvonex.SearchAgents.ForensicSearch
{
    public class ForensicSearchDefinition : SearchDefinition, IDisposable
    {
        private readonly SmartClientNotification notification;
        private readonly VideoObjectSearcher videoObjectSearcher;

        /// <summary>
        /// Subscribing once here means every search run by this instance delivers its matches
        /// through VideoObjectSearcher_OnMatch.
        /// </summary>
        public ForensicSearchDefinition(SearchScope searchScope) : base(searchScope)
        {
            notification = new SmartClientNotification(this);
            videoObjectSearcher = new VideoObjectSearcher();
            videoObjectSearcher.OnMatch += VideoObjectSearcher_OnMatch;
        }

        public override void Close()
        {
            notification.Hide();
            base.Close();
        }


        #region IDisposable implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                notification.Dispose();
        }
        #endregion

        protected override void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken ct)
        {
            SearchInput searchInput = new SearchInput(sessionId, from, to, items);
            Search(searchInput, ct);
        }

        protected override void Search(SearchInput searchInput, CancellationToken ct)
        {
            try
            {
                // Clears the warning from a previous search so it isn't shown alongside this one.
                notification.Hide();

                // Only the two descending sort orders request newest-first; every other order
                // passes true for ascending through !descendingOrder.
                var descendingOrder = searchInput.SortOrder == SearchSortOrder.StartTimeDescending || searchInput.SortOrder == SearchSortOrder.EndTimeDescending;

                var timeRange = new TimeRange(searchInput.From, searchInput.To);
                var searchParameters = new SearchParameters(DeviceItem.GetMetadataDevices(searchInput.Items), timeRange, !descendingOrder, searchInput.SessionId);
                
                Log.Info($"New forensic search: [{timeRange}] Active filters: {GetActiveFiltersString()}");

                // Blocking on Result keeps this method synchronous, and a failure inside the task
                // surfaces as an AggregateException that the catch block unwraps.
                var searchReport = videoObjectSearcher.StartAsync(searchParameters, SearchCriteria, ct).Result;
                // A cancelled search is neither tracked nor checked for configuration problems;
                // its partial report is only logged at debug level.
                if (!ct.IsCancellationRequested)
                {
                    TrackSearch(timeRange, searchReport, videoObjectSearcher.MatchCount);

                    Log.Info($"Forensic search complete. Total matches: {videoObjectSearcher.MatchCount} " + $"{searchReport}");
                    CheckForConfigurationProblemsAsync(searchReport).Track(Tracker.Instance, "Check For Metadata Configuration Problems");
                }
                else
                {
                    Log.Debug($"Intermediate search report: {searchReport}");
                }
            }
            catch (Exception ex)
            {
                // Flattening collapses nested AggregateExceptions, so the first real cause is
                // tracked and reported to the client instead of the wrapper.
                var aggregateException = ex as AggregateException;
                if (aggregateException != null)
                    ex = aggregateException.Flatten().InnerException;

                Tracker.Instance.TrackError("Metadata Search Error", ex);
                FireErrorOccurredEvent(searchInput.SessionId, new OptimizerSearchError(ex));
            }
        }

        private string GetActiveFiltersString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (var kvp in GetActiveFiltersAndValues())
                builder.Append($"<{kvp.Key} = {kvp.Value}>");

            return (builder.Length > 0) ? builder.ToString() : "<none>";
        }

        /// <summary>
        /// Returns the active filter values in the current search criteria.
        /// </summary>
        private IDictionary<SearchFilterType, string> GetActiveFiltersAndValues()
        {
            var activeFilters = new Dictionary<SearchFilterType, string>();


            // The filter list is rebuilt on each call, and only filters holding at least one value
            // in SearchCriteria are kept. The keys can't collide because every filter has a
            // different FilterType; a duplicate would make Add throw.
            foreach (var filter in ForensicSearchFilterList.GetList())
            {
                var filterValues = SearchCriteria.GetFilterValues(filter);
                if (filterValues.Any())
                    activeFilters.Add(filter.FilterType, string.Join(" | ", filterValues.Select(v => filter.GetDisplayValue(v))));
            }

            return activeFilters;
        }

        private void TrackSearch(TimeRange timeRange, SearchReport searchReport, int matchCount)
        {
            try
            {
                var activeFiltersJson = "{";
                activeFiltersJson += string.Join(",", GetActiveFiltersAndValues().Select(f => $"\"{f.Key}\":\"{f.Value}\""));
                activeFiltersJson += "}";

                // ObjectsPerHour averages each device's objects per hour of data and counts a
                // device with an empty data range as 0. For example, 600 objects over 2 hours plus
                // one empty device gives (300 + 0) / 2 = 150. ObjectsPerMatch divides all objects
                // by the match count, and is 0 when nothing matched.
                Tracker.Instance.TrackEvent("Forensic Search",
                    properties: new Dictionary<string, string>
                    {
                        {"IsAnalytics", searchReport.DeviceReports.Any(d => d.Value.AnalyticsCount > 0).ToString()},
                        {"Filters", activeFiltersJson}
                    },
                    metrics: new Dictionary<string, double>
                    {
                        {"DeviceCount", searchReport.DeviceReports.Count},
                        {"TimeRangeDays", timeRange.Duration.TotalDays},
                        {"ObjectsPerHour", searchReport.DeviceReports.Select(d => (d.Value.DataRange.Duration.Ticks > 0) ? d.Value.ObjectCount / d.Value.DataRange.Duration.TotalHours : 0).DefaultIfEmpty().Average()},
                        {"ObjectsPerMatch", (matchCount > 0) ? searchReport.DeviceReports.Sum(d => d.Value.ObjectCount) / matchCount : 0}
                    }
                );
            }
            catch (Exception ex)
            {
                // Telemetry errors stop here, so they don't reach the search's own error
                // reporting.
                Tracker.Instance.TrackError("Forensic Search Tracking Error", ex);
            }
        }

        /// <summary>
        /// Makes a GUID based on a VMS item ID and a date. The same item and date will always produce the same GUID, 
        /// while different item/date combinations have collision risk similar to pure guid generation.
        /// </summary>
        private Guid MakeResultId(SourceObjectId sourceObjectId, DateTime triggerTime)
        {
            // The "s" format drops fractions of a second, so the same object with trigger times in
            // the same second gets the same id, and repeating a search yields the same ids.
            return HashUtil.GetGuid($"ForensicSearch:{sourceObjectId}:{triggerTime:s}");
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. With no device reports it shows the
        /// no-metadata warning; otherwise, if any one device lacks analytics, it shows the
        /// missing-analytics warning; if neither applies, it shows nothing.
        /// </summary>
        private Task CheckForConfigurationProblemsAsync(SearchReport searchReport)
        {
            var warning = string.Empty;
            if (searchReport.DeviceReports.Count == 0)
                warning = Resources.DevicesHaveNoMetadata;
            else if (searchReport.DeviceReports.Any(d => d.Value.AnalyticsCount == 0))
                warning = Resources.WarningAnalyticsMissing;

            if (!string.IsNullOrEmpty(warning))
                notification.Show($"Forensic search: {warning}", SmartClientMessageDataType.Warning);

            return Task.CompletedTask;
        }

        private void VideoObjectSearcher_OnMatch(object sender, VideoObjectFoundEventArgs e)
        {
            var triggerTime = e.VideoObject.BornTimeUtc;
            var searchResultData = new ForensicSearchResultData(MakeResultId(e.VideoObject.Id, triggerTime), e.VideoObject);
            // The event cookie is unboxed as a Guid to name the session, so a cookie of any other
            // type makes the cast throw. Each match is delivered on its own as a one-element
            // batch.
            FireSearchResultsReadyEvent((Guid) e.Cookie, new[] { searchResultData });
        }
    }
}
