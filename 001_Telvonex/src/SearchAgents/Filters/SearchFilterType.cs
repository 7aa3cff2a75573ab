/*
 * Lists the kinds of search filter, each with a Description attribute holding its label text,
 * including the unit where one applies, such as hours, seconds or percent of image size.
 */
using System.ComponentModel;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Values are explicit and run from 0 to 21 with no gaps, so a value stored as an integer keeps
    /// its meaning when members are added at the end.
    /// </summary>
    public enum SearchFilterType
    {
        [Description("License plate")]
        LicensePlate = 0,

        [Description("Country")]
        Country = 1,

        [Description("Vehicle color")]
        Color = 2,

        [Description("Vehicle brand")]
        Brand = 3,

        [Description("Vehicle model")]
        Model = 4,

        [Description("Object direction")]
        Direction = 5,

        [Description("Vehicle type")]
        VehicleType = 6,

        [Description("Container code")]
        ContainerCode = 7,

        [Description("Owner")]
        Owner = 8,

        [Description("Owner code")]
        OwnerCode = 9,

        [Description("Size")]
        Size = 10,

        [Description("Size code")]
        SizeCode = 11,

        [Description("City or country")]
        CityCountry = 12,

        [Description("Validation")]
        Validation = 13,

        [Description("Time of day (h)")]
        TimeOfDay = 14,

        [Description("Minimum time in scene (s)")]
        MinTimeInScene = 15,

        /// <summary>
        /// Width and height are percentages of the image dimension, as their labels say, not pixel
        /// counts.
        /// </summary>
        [Description("Object width (% of image width)")]
        ObjectWidth = 16,

        [Description("Object height (% of image height)")]
        ObjectHeight = 17,

        [Description("Relative object speed")]
        ObjectAvgSpeed = 18,

        [Description("Swaying objects (% of image)")]
        SwayingObjects = 19,

        [Description("Object type")]
        ObjectType = 20,

        [Description("Region of interest")]
        Region = 21,
    }
}
