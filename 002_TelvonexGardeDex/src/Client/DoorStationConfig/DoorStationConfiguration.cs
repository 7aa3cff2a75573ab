using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.GardeDex.Client.DoorStationConfig
{
    /// <summary>
    /// The settings of each door station, keyed by the object id of its camera.
    /// </summary>
    [DataContract]
    internal class DoorStationConfiguration
    {
        [DataMember]
        public Dictionary<Guid, DoorStationSettings> SettingsDictionary { get; private set; } = new Dictionary<Guid, DoorStationSettings>();
    }
}
