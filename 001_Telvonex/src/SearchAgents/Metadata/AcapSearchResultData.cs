/*
 * A search result whose properties are built on request from its metadata items. The ACAP
 * definition's extended filter definitions choose which items appear, how each is labelled and how
 * its value is converted.
 */
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Metadata
{
    public class AcapSearchResultData : SearchResultData
    {
        private List<SimpleItem> simpleItems;
        private AcapDefinition acap;

        public AcapSearchResultData(Guid id, List<SimpleItem> simpleItems, AcapDefinition acap) : base(id)
        {
            this.simpleItems = simpleItems;
            this.acap = acap;
        }

        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            var properties = new Collection<ResultProperty>();
            // With no ACAP or no filter definitions the result has no properties, and definitions
            // of any other type are skipped.
            var filters = acap?.FilterDefinitions?.OfType<ExtendedAcapFilterDefinition>();
            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    // The first item whose name equals the filter's metadata key is used; when
                    // there is none, that property is left out.
                    var metaData = simpleItems.FirstOrDefault(i => i.Name.Equals(filter.MetadataKey));
                    if (metaData != null)
                    {
                        // The label is the filter type's description, and the value goes through
                        // the definition's optional converter.
                        properties.Add(new ResultProperty(filter.FilterType.GetDescription(), filter.GetValue(metaData.Value)));
                    }
                }
            }

            // The properties are computed at once and returned as an already completed task.
            return Task.FromResult((ICollection<ResultProperty>)properties);
        }
    }
}
