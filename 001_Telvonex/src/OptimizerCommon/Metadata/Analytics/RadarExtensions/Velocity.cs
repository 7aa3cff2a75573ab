/*
 * Radar velocity as a speed and a direction angle, read from the m-s and angle attributes.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics.RadarExtensions
{
    public class Velocity
    {
        /// <summary>
        /// The speed in m/s. 
        /// </summary>
        [XmlAttribute(AttributeName = "m-s")]
        public double Speed { get; set; }

        [XmlAttribute(AttributeName = "angle")]
        public double Angle { get; set; }
    }
}
