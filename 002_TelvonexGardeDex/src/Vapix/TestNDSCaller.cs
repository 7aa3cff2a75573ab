/*
 * Simulates a call on a camera by sending one driver command through a sender bound to the camera
 * FQID given at construction; each call records a tracking event first, then awaits a GET or POST
 * chosen by camera model.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.GardeDex.Client;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.DriverCommands;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    public class TestNDSCaller
    {
        private readonly DriverCommandSender driverCommandSender;
        
        public TestNDSCaller(FQID baseCameraFqid)
        {
            driverCommandSender = new DriverCommandSender(baseCameraFqid);
        }

        public async Task CallAsync(CameraModel cameraModel)
        {
            Tracker.Instance.TrackEvent("Simulated Call");

            // Only A8105 and A8004 take the GET; every other model falls through to the POST.
            if (cameraModel == CameraModel.A8105 || cameraModel == CameraModel.A8004)
            {
                await driverCommandSender.SendGetCommandAsync("telvonex-cgi/io/virtualinput.cgi", "action=1%3A%2F1000%5C", default(CancellationToken));
            }
            else
            {
                await driverCommandSender.SendPostCommandAsync("vapix/axdsapi?action=InjectKeySequence", "{\"KeySequence\": \"C\"}", default(CancellationToken));
            }
        }
    }
}
