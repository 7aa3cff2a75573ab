/*
 * Keeps one DeviceReport per device, keyed by the platform Item, and sums their match counts for a
 * summary line.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;


namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class SearchReport
    {
        public Dictionary<Item, DeviceReport> DeviceReports { get; } = new Dictionary<Item, DeviceReport>();

        public SearchReport() { }

        public SearchReport(IEnumerable<Item> devices)
        {
            foreach (Item device in devices)
            {
                // A device equal to an earlier key replaces that entry, since the indexer assigns
                // rather than adds.
                DeviceReports[device] = new DeviceReport(device.Name);
            }
        }

        public override string ToString()
        {
            // Two devices with 3 and 4 matches give "Total matches: 7. " followed by both device
            // lines joined by " | ".
            var result = $"Total matches: {DeviceReports.Values.Sum(d => d.MatchCount)}. ";
            result += string.Join(" | ", DeviceReports.Values.Select(d => d.ToString()));
            return result;
        }
    }
}
