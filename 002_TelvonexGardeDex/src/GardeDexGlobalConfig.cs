/*
 * Holds global door-alarm and audio settings, which XmlSerializer maps to XML attributes of one
 * element, each attribute named the same as its property.
 */
using System.Xml.Serialization;

namespace Telvonex.GardeDex
{
    public class GardeDexGlobalConfig
    {
        /// <summary>
        /// If an attribute is missing, the property keeps its default: 0 here, false for the
        /// booleans.
        /// </summary>
        [XmlAttribute("CreateAlarmAfterOpenDoorTime")]
        public int CreateAlarmAfterOpenDoorTime { get; set; }

        [XmlAttribute("ShouldCreateAlarmDoorForcedOpen")]
        public bool ShouldCreateAlarmDoorForcedOpen { get; set; }

        [XmlAttribute("ShouldCreateAlarmDoorOpenTooLong")]
        public bool ShouldCreateAlarmDoorOpenTooLong { get; set; }

        [XmlAttribute("DisableAudioInNoCall")]
        public bool DisableAudioInNoCall { get; set; }
    }
}
