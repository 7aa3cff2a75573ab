using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// One search result in a report: its title, time, camera and properties, and the snapshots chosen for it.
    /// </summary>
    internal class VideoSearchItem
    {
        public VideoSearchItem(string title, DateTime timestamp, Item camera, Dictionary<string, string> fields)
        {
            Title = title;
            Timestamp = timestamp;
            Camera = camera;
            Fields = fields;
        }

        public string Title { get; }

        /// <summary>
        /// The time of the result in UTC
        /// </summary>
        public DateTime Timestamp { get; }

        public Item Camera { get; }

        /// <summary>
        /// The result's properties, value by title
        /// </summary>
        public Dictionary<string, string> Fields { get; }

        public List<Image> Snapshots { get; } = new List<Image>();
    }
}
