/*
 * Declares the call operations that CallService implements: finding the active call, reading a
 * call's status, ending a call and starting one.
 */
using System;
using System.Threading.Tasks;

namespace Telvonex.GardeDex.Vapix
{
    internal interface ICallService
    {
        Task<string> GetActiveCallIdAsync(DateTime remoteCallStartTime = new DateTime());

        Task<CallService.CallStatusData> GetCallStateDataAsync(string callId);

        Task TerminateActiveCallAsync();
        Task CallAsync();
    }
}
