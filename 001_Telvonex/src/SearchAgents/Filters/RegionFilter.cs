/*
 * Search filter for regions marked on camera images. CreateValue makes a
 * RegionSelectionFilterValue and resets it through ResetValue, and the configuration object
 * carries no settings of its own.
 */
using System;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Filter for regions marked on the cameras' images; a new value has no region.
    /// </summary>
    public class RegionFilter : CustomSearchFilter
    {
        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new RegionSelectionFilterValue();
            ResetValue(value);

            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            // Null or another value type throws ArgumentException.
            if (!(value is RegionSelectionFilterValue filterValue))
            {
                throw new ArgumentException(
                    @"Does not match expected type: " + typeof(RegionSelectionFilterValue).Name,
                    nameof(value));
            }

            // Empties the existing selection list in place, leaving no region selected while
            // keeping the same collection.
            filterValue.Selections.Clear();
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new RegionSelectionFilterConfiguration();
        }
    }
}
