/*
 * Data-contract record of an id and the UTC time it was last active, with both properties
 * serialized as data members.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.GardeDex.Background.Private
{
    [DataContract]
    internal class AlarmManagerMutex
    {
        #region Constructors

        public AlarmManagerMutex()
        {
        }

        public AlarmManagerMutex(string id)
        {
            Id = id;
            // Stamped in UTC. The parameterless constructor leaves Id null and this time at
            // DateTime.MinValue.
            LastActiveUTC = DateTime.UtcNow;
        }

        #endregion Constructors

        #region Properties

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public DateTime LastActiveUTC { get; set; }

        #endregion Properties
    }
}
