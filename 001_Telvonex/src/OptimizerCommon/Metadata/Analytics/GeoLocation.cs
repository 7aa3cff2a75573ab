/*
 * A geographic point held as three double attributes, lon, lat and elevation, under their short
 * XML names.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class GeoLocation
    {
        [XmlAttribute(AttributeName = "lon")]
        public double Longitude { get; set; }

        [XmlAttribute(AttributeName = "lat")]
        public double Latitude { get; set; }

        [XmlAttribute(AttributeName = "elevation")]
        public double Elevation { get; set; }
    }
}
