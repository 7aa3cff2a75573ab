/*
 * Checks whether an ACAP definition supports the active filters, finds the metadata key for a
 * filter type, and turns the chosen filter values into the strings that a given AcapType searches
 * for.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Metadata
{
    public class FilterService : IFilterService
    {
        public bool IsAcapCompatible(AcapDefinition acap, List<CustomSearchFilter> activeFilters)
        {
            // Each active filter needs a definition with the same filter type, and an empty filter
            // list is always compatible.
            return activeFilters.All(f => acap.FilterDefinitions.Any(af => f.FilterType == (af as ExtendedAcapFilterDefinition).FilterType));
        }

        public string GetMetadataKey(AcapDefinition acap, SearchFilterType type)
        {
            // First throws when no definition has this type, so callers should check the ACAP with
            // IsAcapCompatible before asking for a key.
            return acap.FilterDefinitions.First(f => (f as ExtendedAcapFilterDefinition).FilterType == type).MetadataKey;
        }

        public List<string> GetFilterStringValues(SearchCriteria searchCriteria, CustomSearchFilter filter, AcapType acap)
        {
            var filterValues = searchCriteria.GetFilterValues(filter);
            var filterValue = filterValues?.FirstOrDefault();

            // A text filter gives a one-item list with its text, even when that text is empty.
            if (filterValue is StringFilterValue textFilter)
            {
                return new List<string> { textFilter.Text };
            }

            // A selection filter with no value gives an empty list.
            if (filter is SelectionFilter selectionFilter && filterValue != null)
            {
                var optionIds = ((SelectionFilterValue)filterValue).SelectedIds;
                // Each selected option becomes one string, in the order GetSelectedOptions returns
                // them.
                return selectionFilter.GetSelectedOptions(optionIds).Select(o => GetStringFromOption(o, acap)).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// A string option gives its value, a multi-ACAP option gives its entry for this AcapType,
        /// and any other option gives its description. The dictionary indexer throws if the option
        /// has no entry for that AcapType.
        /// </summary>
        private string GetStringFromOption(FilterOption option, AcapType acap)
        {
            if (option is StringFilterOption stringOption)
            {
                return stringOption.Value;
            }

            if (option is MultiAcapFilterOption multiAcapOption)
            {
                return multiAcapOption.Values[acap];
            }

            return option.Description;
        }
    }
}
