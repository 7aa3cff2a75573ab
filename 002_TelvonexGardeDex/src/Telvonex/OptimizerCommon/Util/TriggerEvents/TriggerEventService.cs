using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.Util.TriggerEvents
{
    /// <summary>
    /// The host's user-defined events.
    /// </summary>
    internal class TriggerEventService : ITriggerEventService
    {
        public IEnumerable<TriggerEvent> GetTriggerEvents()
        {
            return Configuration.Instance.GetItemsByKind(Kind.TriggerEvent)
                .Select(item => new TriggerEvent { Id = item.FQID.ObjectId, Name = item.Name })
                .ToList();
        }

        /// <summary>
        /// The host throws a MIPException for an event it does not know.
        /// </summary>
        public void TriggerEvent(TriggerEvent triggerEvent)
        {
            MessageCommunication.TriggerUserDefinedEvent(new FQID(Configuration.Instance.ServerFQID.ServerId, triggerEvent.Id, Kind.TriggerEvent));
        }
    }
}
