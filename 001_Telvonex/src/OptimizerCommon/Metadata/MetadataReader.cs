using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.LoggerRegistryConfig;

using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Reads metadata from several devices in a concurrent manner
    /// </summary>
    internal abstract class MetadataReader
    {
        /// <summary>
        /// The most recent timestamp handled per device; it is written concurrently by the
        /// per-device reader tasks.
        /// </summary>
        private ConcurrentDictionary<Item, DateTime> lastTimestampList;

        /// <summary>
        /// Handles a piece of metadata read from a unique device
        /// </summary>
        /// <param name="metadata">The received metadata</param>
        /// <param name="timestamp">The timestamp of the metadata</param>
        /// <param name="device">The device from where the metadata was read</param>
        /// <param name="cookie">A cookie from searchParameters</param>
        protected abstract void HandleMetadata(string metadata, DateTime timestamp, Item device, object cookie);

        /// <summary>
        /// Reads all metadata concurrently from a set number of devices
        /// </summary>
        /// <param name="searchParameters">Search parameters</param>
        /// <param name="ct">A cancellation token</param>
        /// <returns>The real available data range(s)</returns>
        /// <remarks>
        /// The search parameters specifies a list of devices, time ranges and cookie.
        /// When a piece of metadata has been received <see cref="MetadataReader.HandleMetadata"/> 
        /// is invoked. In case <paramref name="ct"/> is signalled, the method will stop reading metadata as soon as possible
        /// </remarks>
        public virtual async Task<DataRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            // Recreated on each call, so running StartAsync twice at the same time on one reader
            // would mix their results.
            lastTimestampList = new ConcurrentDictionary<Item, DateTime>();

            var tasks = new List<Task>();
            // Devices with an empty range or a null device get no task; CalculateDataRanges
            // later reports the empty ones as empty and leaves the null ones out.
            foreach (var deviceParameters in searchParameters.DeviceParameters
                                                .Where(d => !d.TimeRange.IsEmpty))
            {
                if (deviceParameters.Device != null)
                {
                    tasks.Add(ReadMetadataAsync(deviceParameters, searchParameters.AscendingOrder, searchParameters.Cookie, ct));
                }
            }

            // Cancellation does not fault the tasks; they stop early, and the ranges returned then
            // cover only what was read.
            await Task.WhenAll(tasks);

            // Runs only after every reader has finished, so the timestamp map is no longer being
            // written.
            return CalculateDataRanges(searchParameters);
        }

        /// <summary>
        /// Returns a Task object holding the thread in which the metadata is being read from a 
        /// unique device
        /// </summary>
        /// <param name="deviceParameters">Device parameters</param>
        /// <param name="ascendingOrder">Sets the search direction</param>
        /// <param name="cookie">a cookie from searchParameters</param>
        /// <param name="ct">A cancellation token</param>
        /// <returns>Task object</returns>
        private Task ReadMetadataAsync(DeviceParameters deviceParameters, bool ascendingOrder, object cookie, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var currentDevice = deviceParameters.Device;
                MetadataPlaybackSource source = null;
                try
                {
                    // One playback source per device and task; sources are not shared between
                    // threads, and each is closed when its task ends.
                    source = new MetadataPlaybackSource(currentDevice);
                    source.Init();

                    if (ascendingOrder)
                    {
                        var frame = source.GetNext(deviceParameters.TimeRange.From);
                        while (!ct.IsCancellationRequested &&
                            frame != null)
                        {
                            var timestamp = frame.DateTime.ToUniversalTime();
                            // Both sides are compared in UTC so a Local range can be checked
                            // against frame times.
                            if (timestamp > deviceParameters.TimeRange.To.ToUniversalTime())
                            {
                                break;
                            }

                            var payload = frame.Content.GetMetadataString();
                            HandleMetadata(payload, timestamp, currentDevice, cookie);

                            // Updated after HandleMetadata succeeds, so the reported range ends at
                            // the last frame that was fully handled.
                            lastTimestampList[currentDevice] = timestamp;

                            frame = source.GetNext();
                        };
                    }
                    else
                    {
                        // A descending search starts at the frame at or before the range end and
                        // walks back until it passes From.
                        var frame = source.GetAtOrBefore(deviceParameters.TimeRange.To);
                        while (!ct.IsCancellationRequested &&
                            frame != null)
                        {
                            var timestamp = frame.DateTime.ToUniversalTime();
                            if (timestamp < deviceParameters.TimeRange.From.ToUniversalTime())
                            {
                                break;
                            }

                            var payload = frame.Content.GetMetadataString();
                            HandleMetadata(payload, timestamp, currentDevice, cookie);

                            lastTimestampList[currentDevice] = timestamp;

                            frame = source.GetPrevious();
                        };
                    }
                }
                catch (MIPException e)
                {
                    // Only MIP exceptions are logged and swallowed; that device then keeps
                    // whatever range it reached, while other exceptions fault the task and surface
                    // from WhenAll.
                    Log.Error("Failed to retrieve metadata from " + currentDevice.Name, e);
                }
                finally
                {
                    source?.Close();
                }
            });
        }

        /// <summary>
        /// A range is reported per requested device: from the requested start up to the last frame
        /// read, or back from the end when descending.
        /// </summary>
        private DataRangeCollection CalculateDataRanges(SearchParameters searchParameters)
        {
            var result = new DataRangeCollection();

            foreach (var parameters in searchParameters.DeviceParameters.Where(d => d.Device != null))
            {
                TimeRange timeRange;
                // A device that produced no frames, or was skipped as empty, gets TimeRange.Empty.
                if (lastTimestampList.ContainsKey(parameters.Device))
                {
                    var lastTimestamp = lastTimestampList[parameters.Device];
                    if (searchParameters.AscendingOrder)
                    {
                        // If only one frame was read at exactly From, this range has zero length
                        // and is therefore empty.
                        timeRange = new TimeRange(parameters.TimeRange.From, lastTimestamp);
                    }
                    else
                    {
                        timeRange = new TimeRange(lastTimestamp, parameters.TimeRange.To);
                    }
                }
                else
                {
                    timeRange = TimeRange.Empty;
                }
                result[parameters.Device] = timeRange;
            };

            return result;
        }
    }

    /// <summary>
    /// Represents parameters specifying the search for metadata
    /// </summary>
    internal class SearchParameters
    {
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="deviceParameterList">The device parameters</param>
        /// <param name="ascendingOrder">Sets the search direction</param>
        /// <param name="cookie">A client cookie</param>
        /// <remarks>
        /// The order of the metadata within the specified time period is ascending if <paramref name="ascendingOrder"/>
        /// is true and descending if <paramref name="ascendingOrder"/> is false.
        /// The client cookie is never used directly!
        /// </remarks>
        public SearchParameters(List<DeviceParameters> deviceParameterList, bool ascendingOrder, object cookie)
        {
            DeviceParameters = deviceParameterList;
            AscendingOrder = ascendingOrder;
            Cookie = cookie;
        }

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="deviceList">Device list</param>
        /// <param name="timeRange">The time range to search for metadata</param>
        /// <param name="ascendingOrder">Sets the search direction</param>
        /// <param name="cookie">A client cookie</param>
        /// <remarks>
        /// The order of the metadata within the specified time period is ascending if <paramref name="ascendingOrder"/>
        /// is true and descending if <paramref name="ascendingOrder"/> is false.
        /// The client cookie is never used directly!
        /// </remarks>
        public SearchParameters(List<Item> deviceList, TimeRange timeRange, bool ascendingOrder, object cookie = null)
        {
            // Every device shares the same TimeRange instance, which is acceptable because
            // TimeRange is immutable.
            DeviceParameters = new List<DeviceParameters>();
            deviceList.ForEach(d => DeviceParameters.Add(new DeviceParameters(d, timeRange)));
            AscendingOrder = ascendingOrder;
            Cookie = cookie;
        }

        /// <summary>
        /// Gets the collection of device parameters
        /// </summary>
        public List<DeviceParameters> DeviceParameters { get; }
        /// <summary>
        /// Gets the search direction
        /// </summary>
        public bool AscendingOrder { get; }
        /// <summary>
        /// Gets the client cookie
        /// </summary>
        public object Cookie { get; }
    }
}
