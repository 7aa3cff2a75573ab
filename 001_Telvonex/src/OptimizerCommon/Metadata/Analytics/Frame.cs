/*
 * ONVIF analytics frame root: UTC time and source as attributes, an optional transformation, and
 * the objects seen.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    [XmlRoot("Frame", Namespace = "http://www.onvif.org/ver10/schema")]
    public class Frame
    {
        [XmlAttribute(AttributeName = "UtcTime")]
        public DateTime UtcTime { get; set; }

        [XmlAttribute(AttributeName = "Source")]
        public string Source { get; set; }

        public Transformation Transformation { get; set; }

        /// <summary>
        /// Object elements sit directly under Frame, one list entry each.
        /// </summary>
        [XmlElement("Object")]
        public List<FrameObject> ObjectList { get; set; }
    }
}
