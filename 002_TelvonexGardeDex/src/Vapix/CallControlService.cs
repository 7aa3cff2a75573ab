/*
 * Sends call commands to one device through a driver command sender that is created once per
 * instance with logging turned off. CallAsync tries two GET endpoints in turn and ignores a
 * not-found reply from either. TerminateActiveCallAsync posts a terminate request for the given
 * call id.
 */
using System;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    [System.ComponentModel.Localizable(false)]
    internal class CallControlService : ICallControlService
    {
        private readonly DriverCommandSender driverCommandSender;

        public CallControlService(FQID id)
        {
            driverCommandSender = new DriverCommandSender(id)
            {
                LoggingEnabled = false
            };
        }

        public async Task CallAsync()
        {
            try
            {
                // A NotFound reply here is swallowed so that the second endpoint is still tried;
                // any other failure propagates to the caller.
                await driverCommandSender.SendGetCommandAsync("telvonex-cgi/io/virtualinput.cgi", @"action=1%3A%2F1000%5C");
            }
            catch (DriverCommandException ex) when (ex.ResponseStatus == ResponseStatus.NotFound)
            {
            }
            try
            {
                await driverCommandSender.SendGetCommandAsync("vapix/axdsapi?", @"action=InjectKeySequence&KeySequence=%22C%22%22");
                return;
            }
            catch (DriverCommandException ex) when (ex.ResponseStatus == ResponseStatus.NotFound)
            {
            }
        }

        public async Task TerminateActiveCallAsync(string callId)
        {
            // A null or empty id sends nothing, so the task completes without contacting the
            // device.
            if(string.IsNullOrEmpty(callId))
            {
                Log.Debug("No calls available for termination");
                return;
            }
            var data = "{\"axcall:TerminateCall\": {\"CallId\" : \"" + callId + "\"}}";
            var responseBody = await driverCommandSender.SendPostCommandAsync("vapix/call", data);

            Log.Debug($"Call termination request sent. Response: {responseBody}");

        }
    }
}
