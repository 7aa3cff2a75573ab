using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// Everything a search report document is made from.
    /// </summary>
    internal class VideoSearchReport
    {
        public VideoSearchReport(string title, string reportName, string notes, DateTime createdUtc, string userName, ReportSettings settings, List<VideoSearchItem> items)
        {
            Title = title;
            ReportName = reportName;
            Notes = notes;
            CreatedUtc = createdUtc;
            UserName = userName;
            Settings = settings;
            Items = items;
        }

        public string Title { get; }

        public string ReportName { get; }

        public string Notes { get; }

        public DateTime CreatedUtc { get; }

        /// <summary>
        /// The user who created the report, or null when unknown
        /// </summary>
        public string UserName { get; }

        public ReportSettings Settings { get; }

        public List<VideoSearchItem> Items { get; }
    }
}
