/*
 * Follows a device's VMS call by polling its call status endpoint. InitAsync polls for about five
 * seconds until the call reports Initiated or AcceptedByDevice, then starts a one-second timer
 * that repeats the poll until Stop or Dispose is called. Each poll updates the call fields and
 * raises OnCallStateChanged only when the reported reason differs from the stored one. Failures
 * are recorded in LastError instead of being thrown.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    [System.ComponentModel.Localizable(false)]
    internal class PollingCallStateService : ICallStateService, IDisposable
    {
        private readonly DriverCommandSender driverCommandSender;
        private readonly Timer pollingTimer = new Timer();
        /// <summary>
        /// Set while a poll awaits the device, so a tick that arrives before the previous request
        /// finishes is skipped instead of overlapping it.
        /// </summary>
        private bool callStateRequestInProgress;

        public event EventHandler<CallStateChangedEventArgs> OnCallStateChanged;

        public PollingCallStateService(FQID id)
        {
            driverCommandSender = new DriverCommandSender(id)
            {
                LoggingEnabled = false
            };
            pollingTimer.Interval = 1000;
            pollingTimer.Tick += PollingTimerTick;
        }

        public string ActiveCallId { get; private set; }
        public string ActiveCallExtension { get; private set; }
        public CallDirection ActiveCallDirection { get; private set; }
        public string LastError { get; private set; } = string.Empty;
        public CallStateChangeReason CallStateChangeReason { get; private set; }

        public async Task<bool> InitAsync()
        {
            ActiveCallId = string.Empty;
            // Starting from Unknown makes the first poll that reports any other reason count as a
            // change and fill in the call fields.
            CallStateChangeReason = CallStateChangeReason.Unknown;
            var startTime = DateTime.Now;
            // Each pass awaits the request and then one more second, so fast replies allow about
            // five polls before the method returns false without starting the timer.
            while ((DateTime.Now - startTime).TotalSeconds < 5)
            {
                await UpdateCallStateAsync();
                if (CallStateChangeReason == CallStateChangeReason.Initiated || CallStateChangeReason == CallStateChangeReason.AcceptedByDevice)
                {
                    pollingTimer.Start();
                    return true;
                }

                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            return false;
        }
        

        public void Stop()
        {
            pollingTimer.Stop();
        }

        public void Dispose()
        {
            Stop();
            pollingTimer.Tick -= PollingTimerTick;
            pollingTimer.Dispose();
        }

        private async Task UpdateCallStateAsync()
        {
            if (callStateRequestInProgress)
            {
                return;
            }

            callStateRequestInProgress = true;
            LastError = string.Empty;
            try
            {
                var callToUpdate = await GetVmsCallStatusAsync();

                if(callToUpdate == null)
                {
                    Log.Debug("No VMS call found");
                    LastError = "No VMS call found";
                    return;
                }

                // Compares the device's reason text with the stored reason's enum name; for
                // example, a stored Initiated and a reported "Initiated" mean no change and no
                // event.
                if (callToUpdate?.CallStateReason != CallStateChangeReason.ToString())
                {
                    ActiveCallId = callToUpdate.CallId;
                    ActiveCallExtension = GetExtension(callToUpdate.RemoteURI);
                    ActiveCallDirection = callToUpdate.Direction switch
                    {
                        "Incoming" => CallDirection.Incoming,
                        "Outgoing" => CallDirection.Outgoing,
                        _ => CallDirection.Unknown,
                    };
                    // This parse runs after the id, extension and direction have been set, so a
                    // reason name the enum lacks leaves those fields updated, the reason unchanged
                    // and no event raised.
                    CallStateChangeReason = (CallStateChangeReason) Enum.Parse(typeof(CallStateChangeReason), callToUpdate.CallStateReason);
                    OnCallStateChanged?.Invoke(this, new CallStateChangedEventArgs());
                }
            }
#pragma warning disable PC001
            catch (DriverCommandException driverCommandException)
            {
                Log.Error($"Network error when getting call state. {driverCommandException.Message}");
                LastError = $"Network error: {driverCommandException.ResponseStatus}";
            }
#pragma warning restore PC001
            catch (ArgumentException)
            {
                // The empty-reply check lands here, and so does the ArgumentException that
                // Enum.Parse throws for an unknown reason name.
                Log.Error("Call status response was empty");
                LastError = "Empty call status response";
            }
            catch (Exception e)
            {
                Log.Error("Failed to update call status", e);
                LastError = $"Unexpected error. {e.Message}";
            }
            finally
            {
                callStateRequestInProgress = false;
            }

        }

        private async Task<CallStatusData> GetVmsCallStatusAsync()
        {
            const string data = "{\"axcall:GetCallStatuses\":{}}";
            var responseBody = await driverCommandSender.SendPostCommandAsync("vapix/call", data);

            if (string.IsNullOrEmpty(responseBody))
            {
                throw new ArgumentException("Call status response was empty");
            }

            var callStatusJson = JObject.Parse(responseBody)["CallStatus"];
            var callStatus = callStatusJson.ToObject<CallStatusData[]>();

            // Uses only the first entry typed "VMS" and returns null when there is none, which the
            // caller reports as no VMS call.
            return callStatus.FirstOrDefault(s => s.CallType == "VMS");
        }

        private string GetExtension(string remoteUri)
        {
            // Captures everything after "VMS_CALL:" to the end of the line; a remote URI ending in
            // "VMS_CALL:1001" gives "1001", and a URI without the marker gives an empty string.
            var regex = new Regex("VMS_CALL\\:(.+)");
            var match = regex.Match(remoteUri);
            if (!match.Success)
            {
                return string.Empty;
            }
            return match.Groups[1].Value;
        }

        private void PollingTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The task is not awaited, so the handler returns at once; exceptions inside
                // UpdateCallStateAsync go into its task rather than to this catch, and that method
                // handles its own.
                UpdateCallStateAsync().Track(Tracker.Instance, "Update Call State");
            }
            catch (Exception exception)
            {
                Log.Error($"Error when trying to update call status: {exception.Message}");
            }
        }
    }
}
