/*
 * Defines the forensic search filters offered in the client and read back when active filters are
 * logged. GetList builds a new list on every call, so the plugin's category and the definition's
 * lookups work on separate instances. Those instances share the same hard-coded Ids, FilterTypes
 * and option Ids, which come from the public Guid fields.
 */
using Telvonex.OptimizerCommon.Util;
using Telvonex.SearchAgents.Filters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.SearchAgents.ForensicSearch
{
    internal class ForensicSearchFilterList
    {
        /// <summary>
        /// These are fixed values, so an option built in one GetList call carries the same Id as
        /// the matching option from any other call.
        /// </summary>
        public static readonly Guid ObjectTypeHumanId      = new Guid("A1EEB1AE-7D82-4E9E-AE7E-83C3D8B869E6");
        public static readonly Guid ObjectTypeVehicleId    = new Guid("693ABFF0-2EE9-4286-BF5A-16DD84938DB9");
        public static readonly Guid ObjectTypeAnimalId     = new Guid("021A82C5-48DB-4C85-95D7-2632AD05FD1F");
        public static readonly Guid ObjectTypeFaceId       = new Guid("00E0F534-E590-4795-8038-C7BFCD33ED83");

        public static readonly Guid DayPartNightId         = new Guid("B073EDF0-1F32-4DF9-B309-C7F73572A727");
        public static readonly Guid DayPartMorningId       = new Guid("BD8EFAB1-2246-4660-98E7-DF20DA9533CB");
        public static readonly Guid DayPartAfternoonId     = new Guid("F999CB64-885E-43C2-84C5-00677BB4D143");
        public static readonly Guid DayPartEveningId       = new Guid("0B729634-D285-41E7-9681-D05415FAEBFC");

        public static readonly Guid DirectionRightId       = new Guid("5DE826CF-073C-4A78-8900-3D876479149C");
        public static readonly Guid DirectionLeftId        = new Guid("E8867A64-7F76-453C-B52F-33523ED85CC4");
        public static readonly Guid DirectionDownId        = new Guid("DF31BBE1-E9D0-4D58-BD0B-EEABB2820D90");
        public static readonly Guid DirectionUpId          = new Guid("71252884-B4BE-4FA3-8377-78E946B73B67");


        public static List<CustomSearchFilter> GetList()
        {
            // Only Human and Vehicle are offered as object types.
            var objectTypeOptions = new List<FilterOption>()
            {
                new FilterOption(ObjectTypeHumanId,     "Human"),
                new FilterOption(ObjectTypeVehicleId,   "Vehicle"),
            };

            // Four directions are offered, and because the Direction filter allows multiple
            // values, a search can combine several of them.
            var objectDirectionOptions = new List<FilterOption>()
            {
                new FilterOption(DirectionRightId,      "To the right"),
                new FilterOption(DirectionLeftId,       "To the left"),
                new FilterOption(DirectionDownId,       "Downwards"),
                new FilterOption(DirectionUpId,         "Upwards"),
            };

            // Each filter has a fixed Guid Id and a FilterType that no other filter in the list
            // uses, which GetActiveFiltersAndValues relies on for its dictionary keys. Each name
            // starts as the description of its FilterType and is numbered below.
            var searchFilterList = new List<CustomSearchFilter>()
            {
                new RegionFilter()
                {
                    Id          = new Guid("B896E1F9-C133-4C56-AA65-34BE8DE6D21C"),
                    FilterType  = SearchFilterType.Region,
                    Name        = EnumHelper.GetDescription(SearchFilterType.Region),
                    Description = string.Empty,
                },
                new SelectionFilter(objectDirectionOptions)
                {
                    Id = new Guid("03C03DD0-D47B-4171-B2E1-033DCD37DF5A"),
                    FilterType = SearchFilterType.Direction,
                    Name = EnumHelper.GetDescription(SearchFilterType.Direction),
                    Description = string.Empty,
                    AllowMultipleValues = true
                },
                new NumericRangeFilter(0, 24, 0, 24, 1)
                {
                    Id = new Guid("A73EFED9-87E4-4C51-B929-77B021805672"),
                    FilterType = SearchFilterType.TimeOfDay,
                    Name = EnumHelper.GetDescription(SearchFilterType.TimeOfDay),
                    Description = string.Empty,
                    AllowMultipleValues = true,
                },
                new NumericFilter(1, 0, 300, 1)
                {
                    Id = new Guid("A574DC35-5254-4D14-90C6-D19FA3EC3086"),
                    FilterType = SearchFilterType.MinTimeInScene,
                    Name = EnumHelper.GetDescription(SearchFilterType.MinTimeInScene),
                    Description = string.Empty,
                },
                new NumericRangeFilter(5, 100, 0, 100, 1)
                {
                    Id = new Guid("4F6962AE-35B6-4971-8C28-EC75F9C15FD5"),
                    FilterType = SearchFilterType.SwayingObjects,
                    Name = EnumHelper.GetDescription(SearchFilterType.SwayingObjects),
                    Description = string.Empty
                },
                new NumericRangeFilter(0, 100, 0, 100, 0.1)
                {
                    Id = new Guid("D40B7774-06F2-4F03-BE0B-7E18EF5F93FC"),
                    FilterType = SearchFilterType.ObjectWidth,
                    Name = EnumHelper.GetDescription(SearchFilterType.ObjectWidth),
                    Description = string.Empty,
                },
                new NumericRangeFilter(0, 100, 0, 100, 0.1)
                {
                    Id = new Guid("DBE1D345-6AF8-4CC6-9789-F69DA0E16B6C"),
                    FilterType = SearchFilterType.ObjectHeight,
                    Name = EnumHelper.GetDescription(SearchFilterType.ObjectHeight),
                    Description = string.Empty,
                },
                new NumericRangeFilter(0, 100, 0, 100, 0.1)
                {
                    Id = new Guid("CE0F4C91-F6A0-4E73-B55B-0F0B8EF238D7"),
                    FilterType = SearchFilterType.ObjectAvgSpeed,
                    Name = EnumHelper.GetDescription(SearchFilterType.ObjectAvgSpeed),
                    Description = string.Empty,
                },
                new SelectionFilter(objectTypeOptions)
                {
                    Id = new Guid("3B7FFA89-965C-4896-9C3B-BAD19179EB80"),
                    FilterType = SearchFilterType.ObjectType,
                    Name = EnumHelper.GetDescription(SearchFilterType.ObjectType),
                    Description = string.Empty,
                    AllowMultipleValues = true
                },
            };

            // Prefixes each name with its 1-based position, so the first filter becomes "1. " plus
            // its description and ObjectType, the ninth, becomes "9. ". Reordering the list
            // therefore renumbers every later filter.
            for (int index = 0; index < searchFilterList.Count(); index++)
                searchFilterList[index].Name = $"{index + 1}. {searchFilterList[index].Name}";

            // The caller gets a new list of its own, so changes to it affect no other call.
            return searchFilterList;
        }
    }
}
