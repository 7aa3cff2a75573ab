using System.Collections.Generic;
using System.Linq;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// Immutable pairing of a device and the time range to search on it, with value equality.
    /// </summary>
    internal class DeviceParameters
    {
        public DeviceParameters(Item device, TimeRange timeRange)
        {
            Device = device;
            TimeRange = timeRange;
        }

        /// <summary>
        /// The ranges are joined into one, so they must touch or overlap in turn. An empty collection gives
        /// an empty range, as a live search has.
        /// </summary>
        public DeviceParameters(Item device, TimeRangeCollection timeRanges)
            : this(device, timeRanges.Aggregate(TimeRange.Empty, (sum, range) => sum + range))
        {
        }

        public Item Device { get; }
        public TimeRange TimeRange { get; }

        /// <summary>
        /// Equality goes through TimeRange.Equals, which compares From and To only, so two empty
        /// ranges with equal default times compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var parameters = obj as DeviceParameters;
            return parameters != null &&
                   EqualityComparer<Item>.Default.Equals(Device, parameters.Device) &&
                   EqualityComparer<TimeRange>.Default.Equals(TimeRange, parameters.TimeRange);
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields Equals compares, so equal instances hash alike
            // in dictionaries and sets.
            var hashCode = 1495858004;
            hashCode = hashCode * -1521134295 + EqualityComparer<Item>.Default.GetHashCode(Device);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeRange>.Default.GetHashCode(TimeRange);
            return hashCode;
        }
    }

}
