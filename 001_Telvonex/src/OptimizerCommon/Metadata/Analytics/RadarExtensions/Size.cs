/*
 * One size value, serialised as an attribute named m.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class Size
    {
        [XmlAttribute(AttributeName = "m")]
        public double Value { get; set; }
    }
}
