/*
 * Holds the distinct video objects found during one search, together with per-device statistics in
 * a SearchReport. Reset must run before AddDeviceReport or GetDeviceReport, since SearchReport is
 * null until then. Enumeration returns a snapshot sorted by birth time.
 */
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.SearchAgents.ForensicSearch
{
    /// <summary>
    /// VideoObjectCache is used to store found VideoObjects and related metadata during an ongoing search.
    /// </summary>
    internal class VideoObjectCache : IEnumerable<VideoObject>
    {
        /// <summary>
        /// A concurrent dictionary used as a set, where the byte value carries no meaning. Whether
        /// two objects count as duplicates is decided by VideoObject's own equality.
        /// </summary>
        private readonly ConcurrentDictionary<VideoObject, byte> videoObjectCollection = new ConcurrentDictionary<VideoObject, byte>();

        public SearchReport SearchReport { get; private set; }

        public int VideoObjectCount => videoObjectCollection.Count();

        /// <summary>
        /// Returns false when an equal object is already stored, and the stored object is kept.
        /// </summary>
        public bool AddIfNotExist(VideoObject videoObject) => videoObjectCollection.TryAdd(videoObject, 1);

        // Reset the collection and the search statistics
        public void Reset()
        {
            SearchReport = new SearchReport();
            videoObjectCollection.Clear();
        }

        // Collect and aggregate search statistics per device
        public void AddDeviceReport(Item device, DeviceReport deviceReport)
        {
            // A second report for the same device is merged into the first with the + operator
            // rather than replacing it.
            if (SearchReport.DeviceReports.ContainsKey(device))
                SearchReport.DeviceReports[device] += deviceReport;
            else
                SearchReport.DeviceReports[device] = deviceReport;
        }

        public DeviceReport GetDeviceReport(Item device)
        {
            // An unknown device gets an empty report named after it, and that report is not
            // stored.
            return SearchReport.DeviceReports.ContainsKey(device) ? SearchReport.DeviceReports[device] : new DeviceReport(device.Name);
        }

        #region IEnumerable<VideoObject> implementation
        public IEnumerator<VideoObject> GetEnumerator()
        {
            // Copies the keys first, so objects added during enumeration don't affect it; the copy
            // is ordered by ascending BornTimeUtc.
            var sortedResultList = videoObjectCollection.Keys.ToList();
            sortedResultList.Sort((a, b) => a.BornTimeUtc.CompareTo(b.BornTimeUtc));

            return sortedResultList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
