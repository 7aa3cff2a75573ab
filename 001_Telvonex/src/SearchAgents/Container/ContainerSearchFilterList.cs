/*
 * Builds the seven search filters shown for container searches: six free-text filters and one
 * selection filter for the validation level. Every filter gets a fixed Guid Id, a filter type, a
 * display name from that type's enum description and a help text. The filter types match the field
 * mappings declared in ContainerAcapList, which is how each filter reaches its event field. Every
 * call builds fresh objects with the same Ids, so callers can compare filters across calls by Id.
 */
using Telvonex.OptimizerCommon.Util;
using Telvonex.SearchAgents.Filters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.SearchAgents.Container
{
    class ContainerSearchFilterList
    {
        public static List<CustomSearchFilter> GetList()
        {
            // Each option pairs a fixed Guid with a label and the raw value "1", "2" or "3". These
            // are the codes ContainerAcapList's converter turns into the same labels. Selection is
            // tracked by the Guid, so changing one would stop a stored selection from matching its
            // option.
            List<FilterOption> ConfidenceTypes = new List<FilterOption>
            {
                new StringFilterOption(new Guid("7B50632A-ECC3-431D-98CC-2D8994931746"), "Unverified", "1"),
                new StringFilterOption(new Guid("D3C291C3-53FB-42F3-A7B3-802243A36E32"), "Owner verified", "2"),
                new StringFilterOption(new Guid("6EA9D7C3-870D-4313-91BB-6F0C0C40C76A"), "Owner and control digit verified", "3"),
            };

            // Each country becomes a string option that reuses the country's own Id, shows its
            // ToString text and carries its Code as the value.
            List<FilterOption> CountryTypes = CountryList.GetList().Select(c => new StringFilterOption(c.Id, c.ToString(), c.Code)).ToList<FilterOption>();

            // The list order is the order in which the filters are returned to the caller.
            return new List<CustomSearchFilter>
            {
                new TextSearchFilter()
                {
                    // The Id is a literal, not generated, so this filter keeps the same identity
                    // on every call to GetList.
                    Id = new Guid("69EB2A50-8A13-46F6-A176-7321D29EE0DF"),
                    FilterType = SearchFilterType.ContainerCode,
                    Name = EnumHelper.GetDescription(SearchFilterType.ContainerCode),
                    Description = "Full container code"
                },
                new TextSearchFilter()
                {
                    Id = new Guid("4067B8F0-095C-4BEA-9A96-996CC95AF42B"),
                    FilterType = SearchFilterType.Owner,
                    Name = EnumHelper.GetDescription(SearchFilterType.Owner),
                    Description = "Description of the container owner code. Is usually the name of the company that owns the container."
                },
                new TextSearchFilter()
                {
                    Id = new Guid("1AF19148-758F-42F0-802F-17A82FA47505"),
                    FilterType = SearchFilterType.OwnerCode,
                    Name = EnumHelper.GetDescription(SearchFilterType.OwnerCode),
                    Description = "Owner section of the container code"
                },
                new TextSearchFilter()
                {
                    Id = new Guid("1689AFC8-9923-4A74-8122-75B2371B8F3F"),
                    FilterType = SearchFilterType.Size,
                    Name = EnumHelper.GetDescription(SearchFilterType.Size),
                    Description = "Description and type of the container (size and kind)"
                },
                new TextSearchFilter()
                {
                    Id = new Guid("50F7A8A5-A7EE-47CE-801A-E25705CDCEFC"),
                    FilterType = SearchFilterType.SizeCode,
                    Name = EnumHelper.GetDescription(SearchFilterType.SizeCode),
                    Description = "Size section of the container code"
                },
                new TextSearchFilter()
                {
                    Id = new Guid("961D06DC-58B3-4911-993A-2EE315E4A775"),
                    FilterType = SearchFilterType.CityCountry,
                    Name = EnumHelper.GetDescription(SearchFilterType.CityCountry),
                    Description = "City or country for the container"
                },
                new SelectionFilter(ConfidenceTypes)
                {
                    Id = new Guid("B03F3564-D674-4D69-AC21-2B5810DDDA80"),
                    FilterType = SearchFilterType.Validation,
                    Name = EnumHelper.GetDescription(SearchFilterType.Validation),
                    Description = "Confidence correction type",
                    DefaultSelection = ConfidenceTypes
                }
            };
        }
    }
}
