/*
 * A custom action whose type is fixed to TriggerEvent and which fires its stored trigger event.
 */
using Telvonex.OptimizerCommon.Util.TriggerEvents;
using System.Threading.Tasks;

namespace Telvonex.GardeDex.CustomActions
{
    public class TriggerEventAction : CustomAction
    {
        public TriggerEventAction(string id, string displayName, TriggerEvent triggerEvent)
            : base(id, CustomActionTypes.TriggerEvent, displayName)
        {
            TriggerEvent = triggerEvent;
        }

        public TriggerEvent TriggerEvent { get; private set; }

        /// <summary>
        /// Fires synchronously through a new service on each call, then returns an already
        /// completed task.
        /// </summary>
        public override Task TriggerAsync()
        {
            ITriggerEventService triggerEventService = new TriggerEventService();
            triggerEventService.TriggerEvent(TriggerEvent);
            return Task.CompletedTask;
        }
    }
}
