namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Why a request to a device failed.
    /// </summary>
    internal enum ResponseStatus
    {
        /// <summary>401: the device refused the hardware's credentials</summary>
        UnAuthorized,
        /// <summary>404: the device has no such path or item</summary>
        NotFound,
        /// <summary>Any other status outside 2xx</summary>
        HttpErrorCode,
        /// <summary>No answer: the connection failed or timed out</summary>
        NetworkError,
        /// <summary>The host knows no hardware with an address for the device</summary>
        UnknownDevice
    }
}
