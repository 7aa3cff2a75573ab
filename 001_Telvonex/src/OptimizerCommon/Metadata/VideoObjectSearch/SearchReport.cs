/*
 * Keeps one DeviceReport per device item, each starting empty and named after its device, and
 * prints them all joined by " | ".
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal class SearchReport
    {
        private Dictionary<Item, DeviceReport> deviceReports = new Dictionary<Item, DeviceReport>();
        public Dictionary<Item, DeviceReport> DeviceReports => deviceReports;

        public SearchReport() {}
        /// <summary>
        /// A device listed twice keeps a single entry holding a fresh empty report.
        /// </summary>
        public SearchReport(IEnumerable<Item> devices)
        {
            foreach (var device in devices)
            {
                deviceReports[device] = new DeviceReport(device.Name);
            }
        }

        public override string ToString()
        {
            return string.Join(" | ", DeviceReports.Values.Select(d => d.ToString()));
        }
    }
}
