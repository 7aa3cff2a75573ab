/*
 * A 2D point with x and y attributes; XmlSerializer uses the empty constructor, and code can set
 * both values through the other.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Vector
    {
        public Vector()
        {
        }

        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        [XmlAttribute(AttributeName = "x")]
        public double X { get; set; }

        [XmlAttribute(AttributeName = "y")]
        public double Y { get; set; }
    }
}
