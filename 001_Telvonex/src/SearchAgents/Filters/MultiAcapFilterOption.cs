/*
 * A filter option that stores one search string per AcapType, so a single choice in the list can
 * stand for a different value on each kind of ACAP.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using System;
using System.Collections.Generic;

namespace Telvonex.SearchAgents.Filters
{
    public class MultiAcapFilterOption : FilterOption
    {
        public MultiAcapFilterOption(Guid id, string description, Dictionary<AcapType, string> searchValues) : base(id, description)
        {
            Values = searchValues;
        }

        public Dictionary<AcapType, string> Values { get; private set; }
    }
}
