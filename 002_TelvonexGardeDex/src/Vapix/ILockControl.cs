/*
 * Door, lock and port kinds, plus an async contract to read lock and door state, open for a
 * TimeSpan, close, and list outputs as platform items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    public enum DoorState
    {
        Unknown, Undetermined, Closed, Open
    }

    /// <summary>
    /// Unknown sits last here, so a default LockStates is Open, unlike DoorState.
    /// </summary>
    public enum LockStates
    {
        Open, Locked, Unknown
    }

    public enum PortType
    {
        Door, Lock
    }

    internal interface ILockControl
    {
        Task<LockStates> IsLockOpenAsync();
        Task<DoorState> IsDoorOpenAsync();
        Task OpenAsync(TimeSpan duration);
        Task CloseAsync();
        Task<List<Item>> GetOutputAsync();
    }
}
