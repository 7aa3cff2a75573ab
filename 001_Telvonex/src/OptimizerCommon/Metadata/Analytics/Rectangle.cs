/*
 * An axis-aligned box from left, top, right and bottom attributes, with internal width and height
 * that stay non-negative whatever order the edges come in.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Rectangle
    {
        public Rectangle()
        {
        }

        [XmlAttribute(AttributeName = "left")]
        public double Left { get; set; }

        [XmlAttribute(AttributeName = "top")]
        public double Top { get; set; }

        [XmlAttribute(AttributeName = "right")]
        public double Right { get; set; }

        [XmlAttribute(AttributeName = "bottom")]
        public double Bottom { get; set; }

        internal double Width
        {
            get
            {
                // Either edge may be the larger: left 0.5 and right -0.5 give width 1.0, and equal
                // edges give 0.
                if (Right > Left)
                {
                    return Right - Left;
                }

                return Left - Right;
            }
        }

        internal double Height
        {
            get
            {
                if (Bottom > Top)
                {
                    return Bottom - Top;
                }

                return Top - Bottom;
            }
        }
    }
}
