using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Represents a 2D point
    /// </summary>
    internal class Point
    {
        /// <summary>
        /// Constructs a default instance
        /// </summary>
        public Point() {}
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="x">The X coordinate</param>
        /// <param name="y">The Y coordinate</param>
        public Point(double x, double y)
        {
            // No range is enforced; search code treats coordinates as normalized to 0 to 1.
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets or sets the X coordinate
        /// </summary>
        [XmlAttribute(AttributeName = "x")]
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the Y coordinate
        /// </summary>
        [XmlAttribute(AttributeName = "y")]
        public double Y { get; set; }

        /// <summary>
        /// Returns the string representation of this instance 
        /// </summary>
        /// <returns>The string representation of this instance</returns>
        public override string ToString()
        {
            // Three decimals because coordinates are normalized fractions.
            return $"X: {X:0.000}, Y: {Y:0.000}";
        }
    }
}
