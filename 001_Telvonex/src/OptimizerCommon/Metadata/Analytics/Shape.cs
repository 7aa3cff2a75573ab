/*
 * An object's outline: optional bounding box, centre of gravity point and polygon.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Shape
    {
        public Rectangle BoundingBox { get; set; }

        public Vector CenterOfGravity { get; set; }

        public Polygon Polygon { get; set; }
    }
}
