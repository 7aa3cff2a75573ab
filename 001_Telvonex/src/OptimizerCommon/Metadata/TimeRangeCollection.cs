using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// The time ranges to search on a device; an empty collection means no stored range (live metadata).
    /// </summary>
    internal class TimeRangeCollection : List<TimeRange>
    {
        public TimeRangeCollection() : base()
        {
        }
    }
}
