using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Telvonex.LoggerRegistryConfig;

using VideoOS.Platform;
using VideoOS.Platform.Live;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Reads live metadata from several devices concurrently until cancelled: the live counterpart of the
    /// playback loop in <see cref="MetadataReader"/>.
    /// </summary>
    internal class MetadataLiveReader
    {
        /// <summary>
        /// Hands each frame that arrives after the start to <paramref name="handleMetadata"/> (metadata, UTC
        /// timestamp, device, cookie), one task per device, in time order per device, until
        /// <paramref name="ct"/> is signalled. The time ranges of the search parameters are not used.
        /// </summary>
        /// <returns>Per device, the range from the start to the last frame handled</returns>
        public async Task<DataRangeCollection> StartAsync(SearchParameters searchParameters,
            Action<string, DateTime, Item, object> handleMetadata, CancellationToken ct = default)
        {
            var startTime = DateTime.UtcNow;
            var lastTimestampList = new ConcurrentDictionary<Item, DateTime>();
            var devices = searchParameters.DeviceParameters.Select(d => d.Device).Where(d => d != null).ToList();

            // As in playback, a failing handler faults its device's task, which surfaces here once every
            // device has stopped.
            await Task.WhenAll(devices.Select(device => Task.Run(() =>
                ReadMetadata(device, searchParameters.Cookie, handleMetadata, lastTimestampList, ct))));

            var result = new DataRangeCollection();
            foreach (var device in devices)
            {
                result[device] = lastTimestampList.TryGetValue(device, out var lastTimestamp)
                    ? new TimeRange(startTime, lastTimestamp)
                    : TimeRange.Empty;
            }
            return result;
        }

        private void ReadMetadata(Item device, object cookie, Action<string, DateTime, Item, object> handleMetadata,
            ConcurrentDictionary<Item, DateTime> lastTimestampList, CancellationToken ct)
        {
            // The source raises its frames on its own thread; they are handled here, on the device's task.
            var frames = new BlockingCollection<MetadataLiveContent>();
            var source = new MetadataLiveSource(device);
            source.LiveContentEvent += (sender, frame) => frames.Add(frame);
            try
            {
                source.Init();
                source.Start();
                foreach (var frame in frames.GetConsumingEnumerable(ct))
                {
                    var timestamp = frame.DateTime.ToUniversalTime();
                    handleMetadata(frame.Content.GetMetadataString(), timestamp, device, cookie);
                    lastTimestampList[device] = timestamp;
                }
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // Cancelled: the normal end of a live search.
            }
            catch (MIPException e)
            {
                // As in playback, the device is dropped and the other devices go on.
                Log.Error("Failed to retrieve live metadata from " + device.Name, e);
            }
            finally
            {
                source.Close();
            }
        }
    }
}
