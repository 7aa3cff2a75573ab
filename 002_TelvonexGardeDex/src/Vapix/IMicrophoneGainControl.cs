/*
 * Async contract to mute or unmute whatever an FQID identifies.
 */
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    internal interface IMicrophoneGainControl
    {
        Task MuteAsync(FQID fqid);
        Task UnmuteAsync(FQID fqid);
    }
}
