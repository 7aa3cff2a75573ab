namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// How a search report is generated.
    /// </summary>
    internal class ReportSettings
    {
        public ReportSettings(bool highQualityImages)
        {
            HighQualityImages = highQualityImages;
        }

        /// <summary>
        /// True to put the snapshots into the document at full resolution
        /// </summary>
        public bool HighQualityImages { get; }
    }
}
