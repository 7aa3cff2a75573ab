/*
 * Call states, directions and change reasons, plus a contract exposing the active call's id,
 * extension, direction and last change reason, with an event on each state change.
 */
using System;
using System.Threading.Tasks;

namespace Telvonex.GardeDex.Vapix
{
    /// <summary>
    /// Idle is 0, so an unset CallState reads as Idle.
    /// </summary>
    public enum CallState
    {
        Idle, Calling, Active, Terminating, Terminated
    }

    public enum CallDirection
    {
        Unknown, Incoming, Outgoing
    }

    public enum CallStateChangeReason
    {
        Unknown, Initiated, NoAnswer, Busy, Denied, Failed, AcceptedByRemote, AcceptedByDevice, Terminated
    }

    internal interface ICallStateService
    {
        event EventHandler<CallStateChangedEventArgs> OnCallStateChanged;
        string ActiveCallId { get; }
        string ActiveCallExtension { get; }
        CallDirection ActiveCallDirection { get; }
        CallStateChangeReason CallStateChangeReason { get; }

        /// <summary>
        /// Returns a bool that callers can check to see whether setup succeeded.
        /// </summary>
        Task<bool> InitAsync();
    }
}
