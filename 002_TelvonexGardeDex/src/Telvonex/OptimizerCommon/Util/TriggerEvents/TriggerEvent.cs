using System;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Util.TriggerEvents
{
    /// <summary>
    /// A user-defined event of the VMS that can be triggered.
    /// </summary>
    [DataContract]
    public class TriggerEvent
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
