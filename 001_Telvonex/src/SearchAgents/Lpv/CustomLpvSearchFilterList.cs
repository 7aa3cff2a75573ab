/*
 * Defines the six vehicle search filters: country, color, brand, model, vehicle type and
 * direction. Each has a fixed Guid Id and a SearchFilterType, which LpvAcapList maps to a metadata
 * key for each acap type. Country and direction use MultiAcapFilterOption, which holds a separate
 * value for each AcapType because the acaps spell the same choice differently. Brand options carry
 * one lowercased value, and color, model and vehicle type take free text.
 */
namespace Telvonex.SearchAgents.Lpv
{
    using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
    using Telvonex.SearchAgents.Filters;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class CustomLpvSearchFilterList
    {
        /// <summary>
        /// A new list of filter objects is returned on each call, and the fixed Ids keep each
        /// filter identifiable across calls.
        /// </summary>
        public static List<CustomSearchFilter> GetList()
        {
            //------------- Direction ------------
            var movingCloserValues = new Dictionary<AcapType, string>
            {
                {AcapType.FfGroupCammra, "in" },
                {AcapType.Vaxtor, "1" }
            };
            var movingAwayValues = new Dictionary<AcapType, string>
            {
                {AcapType.FfGroupCammra, "out" },
                {AcapType.Vaxtor, "-1" }
            };
            // Fixed ids for the two direction options passed to the TwoChoicesFilter below.
            var carMovingCloser = Guid.Parse("233F0D98-734A-4B13-9126-4BAFE7B5D03A");
            var carMovingAway = Guid.Parse("AA598381-3093-424C-B2DA-85E09AEFC33F");


            // Each country becomes an option that uses its Id, shows its ToString text, and sends
            // Code for FfGroupCammra and Name for Vaxtor. Selecting one country can therefore give
            // a different string for each acap.
            var countryList = CountryList.GetList().Select(c =>
                new MultiAcapFilterOption(c.Id, c.ToString(),
                        new Dictionary<AcapType, string>()
                            {
                                { AcapType.FfGroupCammra, c.Code},
                                { AcapType.Vaxtor, c.Name}
                            }
            ) as FilterOption).ToList();

            // Each brand keeps its hashed Guid as the option id. A name "Xy Z" is shown as is and
            // sent as "xy z", because ToLower uses the current culture.
            var carBrandList = CarBrandList.GetList().Select(c =>
               new StringFilterOption(c.Key, c.Value, c.Value.ToLower()) as FilterOption).ToList();

            // The filters appear in this order; only the two tag filters get a drop-down of fixed
            // options.
            return new List<CustomSearchFilter>
            {
                new TagFilter(countryList)
                {
                    Id = Guid.Parse("6436679F-AC47-436D-8084-F0185D2B4BA2"),
                    FilterType = SearchFilterType.Country,
                    Name="Country",
                    Description = "Country where license plate is registered",
                    Watermark = "Enter a country...",
                    DropDownButtonEnabled = true
                },

                new TextSearchFilter ()
                {
                    Id = Guid.Parse("DC0C2ECF-E834-4CA4-96C3-A81F565DA017"),
                    FilterType = SearchFilterType.Color,
                    Name="Color",
                    Description = "Color of the vehicle",
                    Watermark = "Enter a color..."
                },

                new TagFilter(carBrandList)
                {
                    Id = Guid.Parse("D6A775D8-87BD-4938-B17F-850B87AE4251"),
                    FilterType = SearchFilterType.Brand,
                    Name="Brand",
                    Description = "Brand of the vehicle",
                    Watermark = "Enter a car brand...",
                    DropDownButtonEnabled = true
                },

                new TextSearchFilter ()
                {
                    Id = Guid.Parse("BDD66C1C-2D22-44E3-B84C-21B159D89D79"),
                    FilterType = SearchFilterType.Model,
                    Name="Model",
                    Description = "Model of the vehicle",
                    Watermark = "Enter a car model..."
                },

                new TextSearchFilter ()
                {
					Id = Guid.Parse("F83C2790-3047-4359-9071-4FF4C653EB3F"),
                    FilterType = SearchFilterType.VehicleType,
                    Name="Type of vehicle",
                    Description = "Type of vehicle",
                    Watermark = "Enter a vehicle type ..."
                },

                new TwoChoicesFilter(new MultiAcapFilterOption(carMovingCloser, "Moving closer / In", movingCloserValues), new MultiAcapFilterOption(carMovingAway, "Moving away / Out", movingAwayValues))
                {
                    Id = Guid.Parse("846FA1D9-EB32-4F69-B191-BC0B2793DE8F"),
                    FilterType = SearchFilterType.Direction,
                    Name = "Direction",
                    Description = "Direction the vehicle is moving"
                }
            };
        }
    }
}
