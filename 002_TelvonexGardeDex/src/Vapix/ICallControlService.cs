/*
 * Async contract to end a call by id or start one.
 */
using System.Threading.Tasks;

namespace Telvonex.GardeDex.Vapix
{
    internal interface ICallControlService
    {
        Task TerminateActiveCallAsync(string callId);
        Task CallAsync();
    }
}
