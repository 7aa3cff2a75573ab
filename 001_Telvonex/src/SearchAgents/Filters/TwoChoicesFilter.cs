/*
 * Narrows SelectionFilter to exactly two options, of which at most one can be selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    public class TwoChoicesFilter : SelectionFilter
    {
        public TwoChoicesFilter(FilterOption optionA, FilterOption optionB) : base(new List<FilterOption>{optionA, optionB})
        {
            AllowMultipleValues = false;
        }

        public override List<FilterOption> GetSelectedOptions(IReadOnlyCollection<Guid> selectedGuids)
        {
            // Only a single selected Guid counts. Zero Guids or two Guids give an empty list,
            // which stands for the default, and a Guid that matches neither option also gives an
            // empty list.
            if (selectedGuids.Count == 1)
            {
                return Options.Where(o => o.Id == selectedGuids.First()).ToList();
            }

            return new List<FilterOption>(); // No values selected, i.e. default value
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            var configuration = new ListSelectionFilterConfiguration();
            // Lists the two options in constructor order, A first and then B.
            foreach (var option in Options)
            {
                configuration.Items.Add(option.Id, option.Description);
            }

            return configuration;
        }
    }
}
