/*
 * Maps each device item to the time range its metadata search actually covered.
 */
using System.Collections.Generic;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal class DataRangeCollection : Dictionary<Item, TimeRange>
    {
        public DataRangeCollection() : base() 
        { 
        }
    }
}
