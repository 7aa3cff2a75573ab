/*
 * Pairs a search filter type with the metadata key that holds its value in ACAP results, with an
 * optional converter that rewrites the raw string for display.
 */
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;

namespace Telvonex.SearchAgents.Metadata
{
    public class ExtendedAcapFilterDefinition : IAcapFilterDefinition
    {
        private IFilterValueConverter converter;

        public ExtendedAcapFilterDefinition(SearchFilterType filterType, string metadataKey, IFilterValueConverter converter = null)
        {
            FilterType = filterType;
            MetadataKey = metadataKey;
            this.converter = converter;
        }

        public SearchFilterType FilterType { get; private set; }
        public string MetadataKey { get; private set; }

        /// <summary>
        /// Without a converter the raw metadata string is returned unchanged.
        /// </summary>
        public string GetValue(string value)
        {
            if (converter != null)
            {
                return converter.GetValue(value);
            }

            return value;
        }
    }
}
