using System;
using System.IO;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// Writes a search report as a PDF document.
    /// </summary>
    internal class PdfSearchReportService : ISearchReportService
    {
        public Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress)
        {
            throw new NotImplementedException();
        }
    }
}
