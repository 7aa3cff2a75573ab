using System;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// A request sent by <see cref="DriverCommandSender"/> failed; <see cref="ResponseStatus"/> tells how.
    /// </summary>
    internal class DriverCommandException : DeviceDriverException
    {
        public DriverCommandException(string message, ResponseStatus responseStatus, Exception innerException = null) : base(message, innerException)
        {
            ResponseStatus = responseStatus;
        }

        public ResponseStatus ResponseStatus { get; }
    }
}
