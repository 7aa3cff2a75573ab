using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Sends HTTP requests to a device and returns the body of its answer.
    /// </summary>
    internal interface IDeviceDriver
    {
        /// <summary>
        /// GET &lt;device address&gt;&lt;path&gt;?&lt;query&gt;
        /// </summary>
        Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default);

        /// <summary>
        /// POST &lt;device address&gt;&lt;path&gt; with the body
        /// </summary>
        Task<string> SendPostCommandAsync(string path, string body, CancellationToken ct = default);
    }
}
