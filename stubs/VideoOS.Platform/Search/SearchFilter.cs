// Stand-in for the host SDK (not the real SDK): search filters, their categories and the criteria the host sets.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// A filter the user can set in a search; its values are held by the SearchCriteria.
    /// </summary>
    public abstract class SearchFilter
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool MultipleValuesAllowed { get; protected set; }

        public abstract FilterValueBase CreateValue();

        public abstract void ResetValue(FilterValueBase value);

        public abstract FilterConfigurationBase GetFilterConfiguration();

        public virtual string GetDisplayValue(FilterValueBase value)
        {
            return value?.ToString() ?? "";
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A group of filters that a search agent offers.
    /// </summary>
    public abstract class SearchFilterCategory
    {
        protected SearchFilterCategory(string name, Image icon, IEnumerable<SearchFilter> filters)
        {
            Name = name;
            Icon = icon;
            Filters = filters?.ToList() ?? new List<SearchFilter>();
        }

        public string Name { get; }

        public Image Icon { get; }

        public IReadOnlyList<SearchFilter> Filters { get; protected set; }
    }

    /// <summary>
    /// The filter values of a search, by filter Id.
    /// </summary>
    public class SearchCriteria
    {
        private readonly Dictionary<Guid, List<FilterValueBase>> values = new Dictionary<Guid, List<FilterValueBase>>();

        /// <summary>
        /// The values set for the filter (empty if none).
        /// </summary>
        public IReadOnlyCollection<FilterValueBase> GetFilterValues(SearchFilter filter)
        {
            lock (values)
            {
                return values.TryGetValue(filter.Id, out var list) ? list.ToList().AsReadOnly() : new ReadOnlyCollection<FilterValueBase>(new List<FilterValueBase>());
            }
        }

        /// <summary>
        /// The host: sets the values of a filter (none or null clears it).
        /// </summary>
        public void SetFilterValues(SearchFilter filter, IEnumerable<FilterValueBase> filterValues)
        {
            var list = filterValues?.ToList() ?? new List<FilterValueBase>();
            if (list.Count > 1 && !filter.MultipleValuesAllowed)
            {
                throw new ArgumentException("Filter " + filter.Name + " takes one value");
            }

            lock (values)
            {
                if (list.Count == 0)
                {
                    values.Remove(filter.Id);
                }
                else
                {
                    values[filter.Id] = list;
                }
            }
        }
    }
}
