/*
 * Serializable set of trigger events tied to a popup: one access override event plus a list of
 * custom events.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Util.TriggerEvents;

namespace Telvonex.GardeDex.Options.PopupConfig
{
    [DataContract]
    public class PopupAssociatedActions
    {
        [DataMember]
        public List<TriggerEvent> CustomTriggerEvents { get; private set; } = new List<TriggerEvent>();

        public PopupAssociatedActions()
        { }

        public PopupAssociatedActions(TriggerEvent accessOverrideTriggerEvent, List<TriggerEvent> customTriggerEvents)
        {
            AccessOverrideTriggerEvent = accessOverrideTriggerEvent;
            CustomTriggerEvents = customTriggerEvents;
        }

        [DataMember]
        public TriggerEvent AccessOverrideTriggerEvent { get; private set; }
    }
}
