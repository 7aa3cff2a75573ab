using System.Runtime.Serialization;

namespace Telvonex.GardeDex.Client.DoorStationConfig
{
    /// <summary>
    /// Settings of one door station: the microphone input gain to restore after muting.
    /// </summary>
    [DataContract]
    internal class DoorStationSettings
    {
        [DataMember]
        public string InputGain { get; set; }
    }
}
