/*
 * Builds a multi-select list filter from a fixed set of options. The options feed both the list
 * configuration used for editing and the lookups that turn selected Guids back into options or
 * display text. DefaultSelection is the state a value takes when it is created or reset.
 * CreateValue goes through ResetValue, so every new value starts with the default selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.SearchAgents.Filters
{
    public class SelectionFilter : CustomSearchFilter
    {
        /// <summary>
        /// Options whose Ids become the selected Ids on reset; an empty list leaves a reset value
        /// with nothing selected.
        /// </summary>
        public List<FilterOption> DefaultSelection { get; set; } = new List<FilterOption>();
        protected List<FilterOption> Options { get; private set; } = new List<FilterOption>();

        public SelectionFilter(List<FilterOption> options)
        {
            AllowMultipleValues = true;
            // The caller's list is kept by reference, replacing the empty initial list.
            Options = options;
        }

        public virtual List<FilterOption> GetSelectedOptions(IReadOnlyCollection<Guid> selectedGuids)
        {
            // Results keep the order of Options, not of selectedGuids, and Guids that match no
            // option are dropped.
            return Options.Where(o => selectedGuids.Contains(o.Id)).ToList();
        }

        public override FilterValueBase CreateValue()
        {
            FilterValueBase value = new SelectionFilterValue();
            ResetValue(value);

            return value;
        }

        public override void ResetValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue filterValue))
            {
                throw new ArgumentException(
                    @"Does not match expected type: " + typeof(SelectionFilterValue).Name,
                    nameof(value));
            }

            filterValue.SetSelectedIds(DefaultSelection.Select(s => s.Id));
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            var configuration = new ListSelectionFilterConfiguration();
            foreach (var option in Options)
            {
                configuration.Items.Add(option.Id, option.Description);
            }

            return configuration;
        }

        public override string GetDisplayValue(FilterValueBase value)
        {
            if (!(value is SelectionFilterValue filterValue))
            {
                throw new ArgumentException(
                    @"Does not match expected type: " + typeof(SelectionFilterValue).Name,
                    nameof(value));
            }

            // Joins the descriptions of the selected options in option order; for example, options
            // Red and Blue give "Red, Blue".
            var descriptions = Options.Where(o => filterValue.SelectedIds.Contains(o.Id)).Select(v => v.Description);
            var combinedStringValue = string.Join(", ", descriptions);
            // Text of up to 39 characters is shown as it is; at 40 or more the base class supplies
            // the display text.
            if (combinedStringValue.Length < 40)
            {
                return combinedStringValue;
            }

            return base.GetDisplayValue(value);
        }
    }
}
