using System;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// A device could not be asked or gave an answer that cannot be used.
    /// </summary>
    internal class DeviceDriverException : Exception
    {
        public DeviceDriverException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
