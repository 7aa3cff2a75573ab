using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// X and Y here mean width and height, with the same XML attribute names as Point.
    /// </summary>
    internal class Size
    {
        /// <summary>
        /// Constructs a default instance
        /// </summary>
        public Size() { }
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="x">The X size</param>
        /// <param name="y">The Y size</param>
        public Size(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets or sets the width
        /// </summary>
        [XmlAttribute(AttributeName = "x")]
        public double X { get; set; }
        /// <summary>
        /// Gets or sets the height
        /// </summary>
        [XmlAttribute(AttributeName = "y")]
        public double Y { get; set; }

        /// <summary>
        /// Three decimals because sizes are normalized fractions, as with Point.
        /// </summary>
        public override string ToString()
        {
            return $"X: {X:0.000}, Y: {Y:0.000}";
        }
    }
}
