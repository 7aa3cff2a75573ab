// Stand-in for the host SDK (not the real SDK): categories of search filters, with the standard licence plate filter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search.FilterCategories
{
    public class OtherSearchFilterCategory : SearchFilterCategory
    {
        public OtherSearchFilterCategory(string name, Image icon, IEnumerable<SearchFilter> filters)
            : base(name, icon, filters)
        {
        }
    }

    /// <summary>
    /// Vehicle filters: the chosen standard filters first, then the additional ones.
    /// </summary>
    public class VehicleSearchFilterCategory : SearchFilterCategory
    {
        [Flags]
        public enum StandardSearchFilters
        {
            None = 0,
            LicensePlate = 1,
        }

        public VehicleSearchFilterCategory(string name, Image icon, StandardSearchFilters standardFilters, IEnumerable<SearchFilter> additionalFilters)
            : base(name, icon, StandardFilters(standardFilters).Concat(additionalFilters ?? Enumerable.Empty<SearchFilter>()))
        {
        }

        /// <summary>
        /// The values of the standard licence plate filter in the criteria.
        /// </summary>
        public static IEnumerable<LicensePlateFilterValue> GetLicensePlateFilterValue(SearchCriteria criteria)
        {
            return criteria?.GetFilterValues(LicensePlateSearchFilter.Instance).OfType<LicensePlateFilterValue>().ToList();
        }

        private static IEnumerable<SearchFilter> StandardFilters(StandardSearchFilters standardFilters)
        {
            if (standardFilters.HasFlag(StandardSearchFilters.LicensePlate))
            {
                yield return LicensePlateSearchFilter.Instance;
            }
        }
    }

    /// <summary>
    /// The host's own licence plate filter (one text).
    /// </summary>
    internal class LicensePlateSearchFilter : SearchFilter
    {
        public static readonly LicensePlateSearchFilter Instance = new LicensePlateSearchFilter();

        private LicensePlateSearchFilter()
        {
            Id = new Guid("5a1f0f2e-2c0b-4f57-9b7d-0f1c7a0e2001");
            Name = "License plate";
            Description = "Licence plate text";
        }

        public override FilterValueBase CreateValue()
        {
            return new LicensePlateFilterValue { LicensePlate = "" };
        }

        public override void ResetValue(FilterValueBase value)
        {
            ((LicensePlateFilterValue)value).LicensePlate = "";
        }

        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new TextBoxFilterConfiguration { Watermark = "License plate" };
        }
    }
}
