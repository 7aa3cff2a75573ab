/*
 * Runs a forensic search over video objects from several metadata devices and reuses what earlier
 * searches already found. StartAsync first replays the cached objects through the filter checks.
 * It then starts one VideoObjectReader per device, covering only the part of that device's time
 * range the cache does not yet hold, and awaits all of them. Each object a reader reports is added
 * to the shared cache and, if it is new, tested against the current criteria; a match raises
 * OnMatch and increments MatchCount. The cache, the selected search source, the criteria and the
 * camera map are shared by every reader callback, and StartAsync sets them before any reader
 * starts.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.Analytics;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using VideoObjectSearch = Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.ForensicSearch
{
    /// <summary>
    /// Search video object files in multi-threaded way
    /// </summary>
    internal class VideoObjectSearcher
    {
        /// <summary>
        /// Smallest net movement along one axis, between the first and last trail point, that
        /// counts as travel in a direction; a movement of exactly 0.2 gives no direction on that
        /// axis.
        /// </summary>
        private const double TravelDirectionThreshold = 0.2;
        /// <summary>
        /// Kept across StartAsync calls and cleared only when the device set or sort order changes,
        /// so a repeated search reads only time not yet cached.
        /// </summary>
        private readonly VideoObjectCache videoObjectCache = new VideoObjectCache();
        private SearchParameters searchParameters;
        private SearchCriteria searchCriteria;
        /// <summary>
        /// Maps each metadata device to its first related camera; the Region filter uses it to keep
        /// only the region selections drawn on that object's camera.
        /// </summary>
        private Dictionary<Item, Item> metadataToCameraMap = new Dictionary<Item, Item>();
        /// <summary>
        /// Source of the first new object taken into the cache; IsMatch rejects objects from any
        /// other source. It is empty after a reset until a reader reports a new object.
        /// </summary>
        private string selectedSearchSource;
        public event VideoObjectSearch.VideoObjectFoundEventHandler OnMatch;

        /// <summary>
        /// Written with Interlocked from several reader threads and set back to 0 at the start of
        /// each search.
        /// </summary>
        private int matchCount;

        public int MatchCount => matchCount;

        public async Task<VideoObjectSearch.SearchReport> StartAsync(SearchParameters searchParameters, SearchCriteria searchCriteria, CancellationToken ct)
        {
            // IsParametersEqual returns false when there is no previous search, so the first call
            // also resets the cache.
            if (!IsParametersEqual(this.searchParameters, searchParameters))
            {
                videoObjectCache.Reset();
                selectedSearchSource = string.Empty;
            }

            this.searchParameters = searchParameters;
            this.searchCriteria = searchCriteria;

            // ToDictionary throws if the same device appears twice in the device parameters.
            metadataToCameraMap = searchParameters.DeviceParameters.ToDictionary(d => d.Device, d => DeviceItem.GetFirstRelatedCamera(d.Device));
            matchCount = 0;

            // Cached objects are tested and reported before any reader starts, and this step
            // finishes before the readers are created.
            await SearchCacheAsync(searchParameters.AscendingOrder, searchParameters.Cookie, ct);

            var taskList = new List<Task<VideoObjectSearch.SearchReport>>();
            foreach (var deviceParameters in searchParameters.DeviceParameters)
            {
                // Each device gets its own reader, so OnObjectFound can be raised from several
                // readers at the same time.
                var videoObjectReader = new VideoObjectReader();
                videoObjectReader.OnObjectFound += VideoObjectReader_OnObjectFound;

                var deviceReport = videoObjectCache.GetDeviceReport(deviceParameters.Device);
                // The cached data range is subtracted from the requested time range, so the reader
                // covers only the time the cache is missing for this device.
                var sp = new SearchParameters(new List<Item> { deviceParameters.Device }, deviceParameters.TimeRange - deviceReport.DataRange, searchParameters.AscendingOrder, searchParameters.Cookie);
                taskList.Add(videoObjectReader.StartAsync(sp, ct));
            }
            // If any reader fails, the exception comes out here and the cache update below does
            // not run.
            await Task.WhenAll(taskList);

            // Store device report in cache
            foreach (var pair in taskList.SelectMany(t => t.Result.DeviceReports))
            {
                videoObjectCache.AddDeviceReport(pair.Key, pair.Value);
            }

            // The report comes from the whole cache, so it includes both the replayed part and the
            // newly read part.
            return videoObjectCache.SearchReport;
        }

        private Task SearchCacheAsync(bool ascendingOrder, object cookie, CancellationToken ct)
        {
            // With nothing cached there is nothing to replay, and no thread-pool task is started.
            if (videoObjectCache.VideoObjectCount == 0)
            {
                return Task.CompletedTask;
            }

            return Task.Run(() =>
            {
                // A descending search walks the cache in reverse, so replayed objects arrive in
                // the requested order.
                var list = ascendingOrder ? videoObjectCache : videoObjectCache.Reverse();
                foreach (var videoObject in list)
                {
                    // A cancellation during the loop ends the replay quietly. If the token is
                    // already cancelled before Task.Run starts, the task is cancelled and awaiting
                    // it throws.
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }

                    HandleNewObject(videoObject, cookie);
                }
            }, ct);
        }

        /// <summary>
        /// Used both for replayed cache entries and for new objects from readers; the cookie is
        /// passed on unchanged to OnMatch listeners.
        /// </summary>
        private void HandleNewObject(VideoObject videoObject, object cookie)
        {
            if (IsMatch(videoObject))
            {
                // Readers of several devices raise matches at once, so the count is raised atomically.
                Interlocked.Increment(ref matchCount);
                OnMatch?.Invoke(this, new VideoObjectSearch.VideoObjectFoundEventArgs(videoObject, cookie));
            }
        }

        /// <summary>
        /// Check if this object match the selected filter values
        /// </summary>
        private bool IsMatch(VideoObject videoObject)
        {
            // Ignore any objects that originate from another search source
            if (videoObject.Id.Source != selectedSearchSource)
            {
                return false;
            }

            // Every filter in the list must pass, and the first one that fails rejects the object.
            // A filter with no chosen value uses the value from CreateValue.
            foreach (var filter in ForensicSearchFilterList.GetList())
            {
                var filterValues = searchCriteria.GetFilterValues(filter);

                // No filter value = search everything for this filter
                if (!filterValues.Any())
                {
                    filterValues = new List<FilterValueBase> { filter.CreateValue() }.AsReadOnly();
                }

                switch (filter.FilterType)
                {
                    case SearchFilterType.TimeOfDay:
                        // Hours are compared in local time, so the range means the local time of
                        // day of the highlight moment.
                        if (!MatchTimeOfDayFilter((DoubleRangeFilterValue)filterValues.First(), videoObject.HighlightTimeUtc.ToLocalTime()))
                        {
                            return false;
                        }
                        break;
                    case SearchFilterType.MinTimeInScene:
                        // Age in seconds must be at least the minimum; equal values pass.
                        if (videoObject.Age.TotalSeconds < ((DoubleFilterValue)filterValues.First()).Value)
                        {
                            return false;
                        }
                        break;
                    case SearchFilterType.ObjectWidth:
                        // MaxSize is scaled by 100 to compare with the percent range; for example,
                        // a width of 0.25 becomes 25, which passes a range of 10 to 50.
                        if (100 * videoObject.MaxSize.X < ((DoubleRangeFilterValue)filterValues.First()).Low ||
                            100 * videoObject.MaxSize.X > ((DoubleRangeFilterValue)filterValues.First()).High)
                        {
                            return false;
                        }
                        break;
                    case SearchFilterType.ObjectHeight:
                        if (100 * videoObject.MaxSize.Y < ((DoubleRangeFilterValue)filterValues.First()).Low ||
                            100 * videoObject.MaxSize.Y > ((DoubleRangeFilterValue)filterValues.First()).High)
                        {
                            return false;
                        }
                        break;
                    case SearchFilterType.ObjectAvgSpeed:
                        // Scaled by 100 in the same way as width and height before the range
                        // check.
                        var averageSpeed = 100 * videoObject.AverageSpeed;
                        if (averageSpeed < ((DoubleRangeFilterValue)filterValues.First()).Low ||
                            averageSpeed > ((DoubleRangeFilterValue)filterValues.First()).High)
                        {
                            return false;
                        }
                        break;

                    case SearchFilterType.SwayingObjects:
                        var swayingRange = (DoubleRangeFilterValue)filterValues.First();
                        // Look at width and height. If both are below the low range or both above the high range, ignore this VideoObject.
                        var swayingX = 100 * videoObject.InnerHabitat.Width;
                        var swayingY = 100 * videoObject.InnerHabitat.Height;
                        // Rejected only when both sides are out on the same side; with a range of
                        // 10 to 50, a width of 5 and a height of 20 still passes.
                        if ((swayingX < swayingRange.Low && swayingY < swayingRange.Low) || (swayingX > swayingRange.High && swayingY > swayingRange.High))
                        {
                            return false;
                        }
                        break;
                    case SearchFilterType.ObjectType:
                        var objectTypeFilter = ((SelectionFilterValue)filterValues.First()).SelectedIds;
                        // An empty selection accepts every object type.
                        if (objectTypeFilter.Any())
                        {
                            var objectTypeIds = GetObjectClassIds(videoObject);
                            // Any: the object passes if its class id is one of the selected ones.
                            if (!objectTypeFilter.Any(s => objectTypeIds.Contains(s)))
                            {
                                return false;
                            }
                        }
                        break;
                    case SearchFilterType.Region:
                        // The object's device must be a key in the camera map. When no selection
                        // is on this camera the object passes, and otherwise every selection on it
                        // must match the motion mask.
                        var regionSelections = ((RegionSelectionFilterValue)filterValues.First()).Selections.Where(r => r.Item.FQID.Equals(metadataToCameraMap[videoObject.Id.Device].FQID));
                        foreach (var selection in regionSelections)
                        {
                            if (!videoObject.MotionMask.IsMatchingRegionSelection(selection))
                            {
                                return false;
                            }
                        }
                        break;
                    case SearchFilterType.Direction:
                        var objectDirectionFilter = ((SelectionFilterValue)filterValues.First()).SelectedIds;
                        if (objectDirectionFilter.Any())
                        {
                            var objectDirectionIds = GetObjectDirectionIds(videoObject);
                            // All: every selected direction must be present, so choosing Right and
                            // Up keeps only objects that moved both right and up.
                            if (!objectDirectionFilter.All(s => objectDirectionIds.Contains(s)))
                            {
                                return false;
                            }
                        }
                        break;

                    default:
                        // A filter type without a case here stops the whole search with an
                        // exception instead of being skipped.
                        throw new ArgumentException($"Unsupported filter: {filter}");
                }
            }

            return true;
        }

        /// <summary>
        /// Compares whole hours against a range that may wrap past midnight. With low 22 and high
        /// 6, high becomes 30: an hour of 23 passes, 3 becomes 27 and passes, and 12 becomes 36 and
        /// fails. The upper bound is exclusive, and 21:59 counts as hour 21.
        /// </summary>
        private bool MatchTimeOfDayFilter(DoubleRangeFilterValue doubleRangeFilterValue, DateTime time)
        {
            var low = doubleRangeFilterValue.Low;
            var high = doubleRangeFilterValue.High;
            var hours = time.TimeOfDay.Hours;
            if (high < low)
            {
                high += 24;
                if(hours < low)
                {
                    hours += 24;
                }
            }
            return hours >= low && hours < high;
        }

        private List<Guid> GetObjectDirectionIds(VideoObject videoObject)
        {
            var result = new List<Guid>();

            // Only the first and last trail points count, so a path that goes out and back gives
            // no direction; a change in x from 0.1 to 0.5 is 0.4 and gives Right.
            var x = videoObject.Trail.Last().X - videoObject.Trail.First().X;
            var y = videoObject.Trail.Last().Y - videoObject.Trail.First().Y;

            if (x > TravelDirectionThreshold)
            {
                result.Add(ForensicSearchFilterList.DirectionRightId);
            }
            else if (x < -TravelDirectionThreshold)
            {
                result.Add(ForensicSearchFilterList.DirectionLeftId);
            }

            // A rising y maps to Down and a falling y maps to Up.
            if (y > TravelDirectionThreshold)
            {
                result.Add(ForensicSearchFilterList.DirectionDownId);
            }
            else if (y < -TravelDirectionThreshold)
            {
                result.Add(ForensicSearchFilterList.DirectionUpId);
            }

            return result;
        }

        private List<Guid> GetObjectClassIds(VideoObject videoObject)
        {
            var result = new List<Guid>();
            // Only the best guess is used. Both the Vehical and Vehicle values map to the vehicle
            // id, and any other class gives an empty list, which never passes a non-empty type
            // selection.
            switch (videoObject.ClassTypeCollection.GetBestGuess())
            {
                case ClassType.Human:
                    result.Add(ForensicSearchFilterList.ObjectTypeHumanId);
                    break;
                case ClassType.Vehical:
                case ClassType.Vehicle:
                    result.Add(ForensicSearchFilterList.ObjectTypeVehicleId);
                    break;
                case ClassType.Face:
                    result.Add(ForensicSearchFilterList.ObjectTypeFaceId);
                    break;
                case ClassType.Animal:
                    result.Add(ForensicSearchFilterList.ObjectTypeAnimalId);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only the sort order and the set of device parameters, as compared by Except, are
        /// checked; the cookie is not. A null on either side counts as different.
        /// </summary>
        private bool IsParametersEqual(SearchParameters s1, SearchParameters s2)
        {
            if ((s1 == null) || (s2 == null))
                return false;

            if (s1.AscendingOrder != s2.AscendingOrder)
                return false;

            var added = s1.DeviceParameters.Except(s2.DeviceParameters).ToList();
            var removed = s2.DeviceParameters.Except(s1.DeviceParameters).ToList();
            return !added.Any() && !removed.Any();
        }

        private void VideoObjectReader_OnObjectFound(object sender, VideoObjectSearch.VideoObjectFoundEventArgs e)
        {
            // AddIfNotExist is true only for the first copy of an object, so an object read twice
            // is tested and reported once; later copies are only logged.
            if (videoObjectCache.AddIfNotExist(e.VideoObject))
            {
                // Readers of several devices may get here at once; the lock lets only the first one
                // fix the search source.
                lock (videoObjectCache)
                {
                    if (string.IsNullOrEmpty(selectedSearchSource))
                    {
                        selectedSearchSource = e.VideoObject.Id.Source;
                    }
                }
                HandleNewObject(e.VideoObject, e.Cookie);
            }
            else
            {
                LoggerRegistryConfig.Log.Debug($"Object already in cache: {e.VideoObject.Id}@{e.VideoObject.BornTimeUtc.ToLocalTime()}");
            }
        }
    }
}
