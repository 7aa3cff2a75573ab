/*
 * A radar object's position in polar form, read from angle and range XML attributes.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class PolarCoordinate
    {
        [XmlAttribute(AttributeName = "angle")]
        public double Angle { get; set; }

        [XmlAttribute(AttributeName = "range")]
        public double Range { get; set; }
    }
}
