/*
 * Extra appearance data under Extension: an optional geographic position and radar details, the
 * radar part in its own XML namespace.
 */
using Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class AppearanceExtension
    {
        public GeoLocation GeoLocation { get; set; }

        [XmlElement(Namespace = "http://www.telvonex.com/2017/radar/axrt")]
        public RadarObjectInfo RadarObjectInfo { get; set; }
    }
}
