using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Util.TriggerEvents
{
    /// <summary>
    /// A service is responsible for interacting with MIP messaging service for firing and triggering event
    /// </summary>
    internal interface ITriggerEventService
    {
        /// <summary>
        /// Get a list of available events to trigger
        /// </summary>
        /// <returns>A list of available events</returns>
        IEnumerable<TriggerEvent> GetTriggerEvents();

        /// <summary>
        /// Trigger an event in XProtect VMS
        /// </summary>
        /// <param name="triggerEvent">Event to trigger</param>
        void TriggerEvent(TriggerEvent triggerEvent);
    }
}
