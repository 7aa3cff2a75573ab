using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Represents a rectangle
    /// </summary>
    internal class Rectangle
    {
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        public Rectangle() { }

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="left">The left edge of the rectangle</param>
        /// <param name="top">The top edge of the rectangle</param>
        /// <param name="right">The right edge of the rectangle</param>
        /// <param name="bottom">The bottom edge of the rectangle</param>
        public Rectangle(double left, double top, double right, double bottom)
        {
            // The constructor normalizes its edges, but the property setters and XML
            // deserialization do not.
            if(left > right)
            {
                Left = right;
                Right = left;
            }
            else
            {
                Left = left;
                Right = right;
            }

            if (top > bottom)
            {
                Top = bottom;
                Bottom = top;
            }
            else
            {
                Top = top;
                Bottom = bottom;
            }
        }

        /// <summary>
        /// Get and sets the left edge of the rectangle
        /// </summary>
        [XmlAttribute(AttributeName = "left")]
        public double Left { get; set; }
        /// <summary>
        /// Get and sets the top edge of the rectangle
        /// </summary>
        [XmlAttribute(AttributeName = "top")]
        public double Top { get; set; }
        /// <summary>
        /// Get and sets the right edge of the rectangle
        /// </summary>
        [XmlAttribute(AttributeName = "right")]
        public double Right { get; set; }
        /// <summary>
        /// Get and sets the bottom edge of the rectangle
        /// </summary>
        [XmlAttribute(AttributeName = "bottom")]
        public double Bottom { get; set; }
        /// <summary>
        /// Get the width of the rectangle
        /// </summary>
        public double Width { get { return Right - Left; } }
        /// <summary>
        /// Get the height of the rectangle
        /// </summary>
        public double Height { get { return Bottom - Top; } }

        /// <summary>
        /// Get the point centered in the rectangle
        /// </summary>
        public Point CenterOfGravity { get { return new Point(Left + Width / 2, Top + Height / 2); } }

        /// <summary>
        /// Checks if the given point falls within this rectangle
        /// </summary>
        /// <param name="point">The point to check</param>
        /// <returns>False if <paramref name="point"/> is outside the rectangle</returns>
        public bool IsPointInside(Point point)
        {
            // The edges count as inside.
            if (point.X < Left || point.X > Right)
            {
                return false;
            }

            if (point.Y < Top || point.Y > Bottom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the string representation of this instance 
        /// </summary>
        /// <returns>The string representation of this instance</returns>
        public override string ToString()
        {
            return $"Left: {Left:0.000}, Top: {Top:0.000}, Width: {Width:0.000}, Height: {Height:0.000}";
        }

        /// <summary>
        /// Inflates a rectangle by a given amount
        /// </summary>
        /// <param name="value">The number of units of which to expand the rectangle</param>
        /// <returns>The representation of a new inflated rectangle</returns>
        /// <remarks>
        /// The rectangle will be inflated by the given value on all four sides
        /// </remarks>
        internal Rectangle Inflate(double value)
        {
            // A negative value shrinks the rectangle; if it goes past the centre, the constructor
            // swaps the edges again.
            return new Rectangle(Left - value, Top - value, Right + value, Bottom + value);
        }
    }
}
