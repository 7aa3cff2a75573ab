/*
 * Controls and reads a door-station lock for one camera: it opens the lock by triggering recorder
 * outputs, and it reads door and lock state by querying the device's I/O port CGI. The constructor
 * finds the door-station model that contains the camera and keeps that model's first camera, its
 * recording server and its outputs. The door-port indices are read once from the device parameter
 * list and cached as a shared task. Those indices pick the output items for OpenAsync and choose
 * which ports to poll for lock state. Port replies are parsed into 0, 1 or -1 and mapped to door
 * or lock states, and most driver exceptions become Unknown.
 */
#nullable enable
namespace Telvonex.GardeDex.Vapix
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.GardeDex.Client;
    using Telvonex.GardeDex.Properties;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.DriverCommands;
    using Telvonex.OptimizerCommon.Network;
    using VideoOS.Platform;
    using VideoOS.Platform.Login;
    using VideoOS.Platform.SDK.Proxy.RecorderServices;

    [Localizable(false)]
    internal class LockControl : ILockControl, IDisposable
    {
        /// <summary>
        /// Stays null when the constructor stops at a definition error; its Url is set again on
        /// every OpenAsync call before outputs are triggered.
        /// </summary>
        private readonly RecorderCommandService recorderCommandService;
        private readonly IDeviceDriver driverCommandSender;
        /// <summary>
        /// Null when no door-station model contains the camera.
        /// </summary>
        private readonly List<Item>? outputList;
        /// <summary>
        /// The first camera of the matching model, which need not be the camera whose FQID matched.
        /// </summary>
        private readonly Item? cameraItem;
        private readonly ServerId? serverId;
        /// <summary>
        /// Set only on a definition error; OpenAsync then returns without doing anything, while the
        /// status queries still go through the driver sender.
        /// </summary>
        private readonly bool hasFailed;

        [Localizable(false)]
        private readonly string portApi = "telvonex-cgi/io/port.cgi";

        [Localizable(false)]
        private readonly string paramApi = "telvonex-cgi/param.cgi";

        /// <summary>
        /// Cached port lookup shared by every caller, so the parameter list is requested only once,
        /// including when the request failed.
        /// </summary>
        private Task<List<int>>? getIOPortTask;
        /// <summary>
        /// Set before the first await, so a lock check started while another is pending returns
        /// Unknown instead of sending overlapping requests.
        /// </summary>
        private bool isCheckingLock;

        public LockControl(FQID id)
        {
            driverCommandSender = new DriverCommandSender(id) { LoggingEnabled = false };
            var doorStations = GardeDexDefinition.GetDoorStationInfo(true);

            if (GardeDexDefinition.GetError() != DefinitionError.NoError)
            {
                hasFailed = true;
                return;
            }

            foreach (var cameraModel in doorStations)
            {
                foreach (var item in cameraModel.Cameras)
                {
                    if (item.FQID.Equals(id))
                    {
                        // If several models contain the camera, the last match in iteration order
                        // wins.
                        cameraItem = cameraModel.Cameras.First();
                        serverId = cameraModel.RecordingServerId;
                        outputList = cameraModel.Outputs;
                    }
                }
            }

            recorderCommandService = new RecorderCommandService();
        }

        public async Task<List<Item>> GetOutputAsync()
        {
            var outputChannels = await this.GetLockPortAsync();
            var itemList = new List<Item>();

            foreach (var outputChannel in outputChannels)
            {
                // Lock port indices are one higher than the output Channel property, so port index
                // 2 selects the output whose Channel is "1".
                var item = this.outputList!.FirstOrDefault(o => o.Properties.TryGetValue("Channel", out var channel) && channel == (outputChannel - 1).ToString());

                if (item != null)
                {
                    itemList.Add(item);
                }
            }

            return itemList;
        }

        public void Dispose()
        {
            // Null when the constructor stopped at a definition error.
            this.recorderCommandService?.Dispose();
        }

        public async Task OpenAsync(TimeSpan duration)
        {
            if (this.hasFailed)
            {
                return;
            }

            var outputItems = await this.GetOutputAsync();
            // An empty list here covers both "no matching output" and a cached port lookup that
            // failed with a driver exception.
            if (outputItems.Count <= 0)
            {
                throw new FindLockException(Resources.FindLockErrorNoOutput);
            }

            var recorderServiceUrl = cameraItem!.GetParent().FQID.ServerId.Uri + "RecorderCommandService/RecorderCommandService.asmx";
            recorderCommandService.Url = recorderServiceUrl;

            var login = LoginSettingsCache.GetLoginSettings(cameraItem.FQID);
            Tracker.Instance.TrackEvent("Open Lock", "NumberOfLock", outputItems.Count);
            // The cast truncates before scaling, so 1.5 s gives 1500 ms and 1,500,000 µs, and 2.7
            // ms gives 2000 µs.
            var timeDuration = new TimeDuration { MicroSeconds = (long)duration.TotalMilliseconds * 1000 };
            // Outputs are triggered one after another with synchronous service calls, all with the
            // same token and duration.
            foreach (var item in outputItems)
            {
                if (item != null)
                {
                    this.OutputTrigger(login.Token, item.FQID.ObjectId, timeDuration);
                }
            }
        }

        public async Task<DoorState> IsDoorOpenAsync()
        {
            try
            {
                return await this.GetDoorStatusAsync();
            }
            catch (DeviceDriverException)
            {
                return DoorState.Unknown;
            }
        }

        public async Task<LockStates> IsLockOpenAsync()
        {
            return await this.GetLockStatusAsync();
        }

        public Task CloseAsync()
        {
            throw new NotSupportedException();
        }

        private async Task<DoorState> GetDoorStatusAsync()
        {
            try
            {
                int portStatus = await GetPortStatusAsync(PortType.Door);
                return this.GetDoorState(portStatus);
            }
            catch (DriverCommandException e)
            {
                // Unauthorized replies are logged; every other driver command failure is silently
                // reported as Unknown.
                if (e.ResponseStatus == ResponseStatus.UnAuthorized)
                {
                    Log.Error(e.Message, e);
                }

                return DoorState.Unknown;
            }
        }

        private async Task<LockStates> GetLockStatusAsync()
        {
            var lockState = LockStates.Unknown;
            if (this.isCheckingLock)
            {
                return lockState;
            }

            try
            {
                this.isCheckingLock = true;
                // The flag is cleared in finally, so a failed check does not block later ones.
                lockState = this.GetLockState(await this.GetPortStatusAsync(PortType.Lock));
            }
            catch (DeviceDriverException)
            {
                return lockState;
            }
            finally
            {
                this.isCheckingLock = false;
            }

            return lockState;
        }

        private void OutputTrigger(string token, Guid objectId, TimeDuration timeDuration)
        {
            recorderCommandService.OutputTrigger(token, objectId, timeDuration);
        }

        private DoorState GetDoorState(int portStatus)
        {
            // For the door port, 0 means open.
            return portStatus switch
            {
                0 => DoorState.Open,
                1 => DoorState.Closed,
                _ => DoorState.Unknown
            };
        }

        private LockStates GetLockState(int portStatus)
        {
            // For lock ports the mapping is reversed: 0 means locked and 1 means open.
            return portStatus switch
            {
                0 => LockStates.Locked,
                1 => LockStates.Open,
                _ => LockStates.Unknown
            };
        }

        private async Task<int> GetPortStatusAsync(PortType portType)
        {
            // Lock ports are resolved even for a door query, so a failed port lookup also fails
            // the door check.
            var lockPorts = await this.GetLockPortAsync();
            var portValues = new List<int>(lockPorts.Count);
            switch (portType)
            {
                case PortType.Door:
                    // The door state always comes from port 2, regardless of which lock ports were
                    // found.
                    portValues.Add(this.GetOpenValue(await this.driverCommandSender.SendGetCommandAsync(this.portApi, "check=2")));
                    break;
                case PortType.Lock:
                    foreach (var lockPort in lockPorts)
                    {
                        portValues.Add(this.GetOpenValue(await this.driverCommandSender.SendGetCommandAsync(this.portApi, string.Format("check={0}", lockPort))));
                    }

                    break;
                default:
                    return -1;
            }

            // Values are scanned in order, and the first -1 or 1 decides the result: [0, 1, -1]
            // gives 1, [0, -1, 1] gives -1, and all zeros or an empty list give 0.
            foreach (var portValue in portValues)
            {
                if (portValue == -1)
                {
                    return -1;
                }

                if (portValue == 1)
                {
                    return 1;
                }
            }

            return 0;
        }

        private int GetOpenValue(string responseValue)
        {
            if (string.IsNullOrEmpty(responseValue))
            {
                Log.Info("Door returned empty message");
                return -1;
            }

            // Only the first match counts, and the port number must be a single digit; "port1=1"
            // yields 1, while "port12=0" does not match and yields -1.
            var matchResult = Regex.Match(responseValue, "port(\\d)=(\\d)");
            if (matchResult.Success)
            {
                return int.Parse(matchResult.Groups[2].Value);
            }

            return -1;
        }

        private async Task<List<int>> GetLockPortAsync()
        {
            try
            {
                // A later call waits for the same task; if that task faulted with a
                // DeviceDriverException, this and every later call get an empty list.
                if (this.getIOPortTask != null)
                {
                    return await this.getIOPortTask;
                }
            }
            catch (DeviceDriverException)
            {
                return new List<int>();
            }

            // The task is stored before it is awaited, so callers arriving while the first request
            // is still running share it; on this first call exceptions reach the caller.
            this.getIOPortTask = this.InternalGetIOPortAsync();
            return await this.getIOPortTask;
        }

        private async Task<List<int>> InternalGetIOPortAsync()
        {
            var portResponse = await this.driverCommandSender.SendGetCommandAsync(this.paramApi, "action=list&group=IOPort");

            if (string.IsNullOrEmpty(portResponse))
            {
                throw new DeviceDriverException(Resources.IOInfoError);
            }

            // Each segment runs from one "Usage=" to the next. Any non-empty text before the first
            // "Usage=" takes index 0, so the first usage value then sits at index 1.
            var items = portResponse.Split(new[] { "Usage=" }, StringSplitOptions.RemoveEmptyEntries);

            var port = new List<int>();

            for (var i = 0; i < items.Length; i++)
            {
                // A segment qualifies when it contains "Door" followed by a newline and also
                // contains "Output"; its segment index is recorded as the port number.
                if (items[i].Contains("Door\n") && items[i].Contains("Output"))
                {
                    port.Add(i);
                }
            }

            if (port.Count > 0)
            {
                return port;
            }

            // Reached when the list has entries but no segment matched.
            throw new FindLockException(Resources.FindLockErrorNoDoorPort);
        }
    }
}
