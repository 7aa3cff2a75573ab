/*
 * Decides whether active filters fit an Acap definition, maps filter types to metadata keys and
 * extracts a filter's string values from search criteria.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Metadata
{
    public interface IFilterService
    {
        bool IsAcapCompatible(AcapDefinition acap, List<CustomSearchFilter> activeFilters);

        string GetMetadataKey(AcapDefinition acap, SearchFilterType type);

        List<string> GetFilterStringValues(SearchCriteria searchCriteria, CustomSearchFilter filter,
            AcapType acap);
    }
}
