using System;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// One tracked object in a frame, with its look, velocity and transformation.
    /// </summary>
    public class FrameObject
    {
        [XmlAttribute(AttributeName = "ObjectId")]
        public int ObjectId { get; set; }

        public Appearance Appearance { get; set; }

        public double VelocityX { get; set; }

        public double VelocityY { get; set; }

        /// <summary>
        /// The timestamp of the frame this object is in.
        /// </summary>
        public DateTime FrameUtcTime { get; set; }

        public Transformation Transformation { get; set; }
    }
}
