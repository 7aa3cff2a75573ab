/*
 * Holds the counters one search keeps for one device, the time span of data read for it, and a
 * one-line summary for logs.
 */
using VideoOS.Platform;


namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class DeviceReport
    {
        public DeviceReport(string deviceName)
        {
            DeviceName = deviceName;
            // Stays TimeRange.Empty until the searcher sets the range returned for this device.
            DataRange = TimeRange.Empty;
        }

        public string DeviceName { get; }

        public TimeRange DataRange { get; set; }

        public int MatchCount { get; set; }

        public int PacketCount { get; set; }

        public int EventCount { get; set; }

        public int ErrorCount { get; set; }

        public int AnalyticsCount { get; set; }

        public override string ToString()
        {
            string result = $"{DeviceName} [{DataRange}] - ";
            result += $"Matches: {MatchCount} Packets: {PacketCount} Events: {EventCount} ";
            result += $"Errors: {ErrorCount} Analytics: {AnalyticsCount}";
            return result;
        }
    }
}
