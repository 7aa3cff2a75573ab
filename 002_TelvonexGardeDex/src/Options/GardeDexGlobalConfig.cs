/*
 * Global audio and door-alarm settings, written and read by XmlSerializer as attributes of one
 * element.
 */
using System.Xml.Serialization;

namespace Telvonex.GardeDex.Options
{
    public class GardeDexGlobalConfig
    {
        [XmlAttribute("DisableAudioInNoCall")]
        public bool DisableAudioInNoCall { get; set; } = false;

        /// <summary>
        /// The property initializers are the defaults: if the stored XML has no such attribute, the
        /// value stays as initialized, for example 30 here.
        /// </summary>
        [XmlAttribute("CreateAlarmAfterOpenDoorTime")]
        public int CreateAlarmAfterOpenDoorTime { get; set; } = 30;

        [XmlAttribute("ShouldCreateAlarmDoorForcedOpen")]
        public bool ShouldCreateAlarmDoorForcedOpen { get; set; } = true;

        [XmlAttribute("ShouldCreateAlarmDoorOpenTooLong")]
        public bool ShouldCreateAlarmDoorOpenTooLong { get; set; } = true;
    }
}
