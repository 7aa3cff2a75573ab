using System;
using System.IO;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Util.Reports;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// Writes a search report document from video search results to a caller-supplied stream,
    /// reporting progress as a double while it works.
    /// </summary>
    interface ISearchReportService
    {
        /// <summary>
        /// Perform the task of creating a search report.
        /// Will use the settings of <param name="videoSearchReport">videoSearchReport</param> to configure the generation.
        /// </summary>
        /// <param name="videoSearchReport">A video search report containing the search results with associated meta data</param>
        /// <param name="outputStream">The stream to write the finished document to</param>
        /// <param name="progress">A object to report progress back to the caller</param>
        Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress);
    }
}
