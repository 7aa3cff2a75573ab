/*
 * Drives calls on one device through driver commands: JSON POSTs to the call endpoint list call
 * statuses, read one call's status or end a call, and two GET commands start a call.
 * TerminateActiveCallAsync first finds a call id through GetActiveCallIdAsync and then ends that
 * call. Every request method writes the raw reply into the shared response field before reading
 * it.
 */
using Telvonex.GardeDex;
using Telvonex.OptimizerCommon.DriverCommands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    [Localizable(false)]
    internal class CallService : ICallService
    {
        private readonly DriverCommandSender driverCommandSender;
        private readonly FQID id;
        /// <summary>
        /// Holds the last raw reply. Each method overwrites it, so overlapping calls on one
        /// instance write the same field.
        /// </summary>
        private string response;

        public CallService(FQID id)
        {
            this.id = id;
            driverCommandSender = new DriverCommandSender(id) {LoggingEnabled = false};
        }

        /// <summary>
        /// Gets the active call id.
        /// </summary>
        /// <param name="remoteCallStartTime">The remote call start time.</param>
        /// <returns></returns>
        public async Task<string> GetActiveCallIdAsync(DateTime remoteCallStartTime = new DateTime())
        {
            response = await driverCommandSender.SendPostCommandAsync("vapix/call", "{\"axcall:GetCallStatuses\":{}}");
            // A null or empty reply gives an empty id instead of an exception.
            if (string.IsNullOrEmpty(response)) return string.Empty;
            
            // Keeps only calls that are still ringing out (Calling) or connected (Active).
            var activeCalls = JObject.Parse(response)["CallStatus"].ToObject<CallStatusData[]>()
                .Where(c => c.CallState == CallState.Calling || c.CallState == CallState.Active)
                .ToList();

            // The threshold is converted to UTC, and DateTime comparison uses ticks only. Example:
            // 10:00 local at UTC+2 gives a threshold of 08:00 UTC, so a call starting at 08:05
            // matches and one at 07:59 does not. With the default argument the threshold sits near
            // the minimum date, so the first kept call matches.
            var matchingCall = activeCalls.Where(c => c.StartTime >= remoteCallStartTime.ToUniversalTime()).FirstOrDefault();
            Log.Debug($"Active calls: {activeCalls.Count()} (match: {matchingCall != null})");
            // With no match the result is an empty string, never null.
            return matchingCall?.CallId ?? string.Empty;
        }

        /// <summary>
        /// Sends two commands in order. An HTTP error code from either is ignored, so the second
        /// still runs after the first fails. Other exceptions propagate.
        /// </summary>
        public async Task CallAsync()
        {
            try
            {
                await driverCommandSender.SendGetCommandAsync("telvonex-cgi/io/virtualinput.cgi",
                    "action=1%3A%2F1000%5C");
            }
            catch (DriverCommandException e) when (e.ResponseStatus == ResponseStatus.HttpErrorCode)
            {
            }

            try
            {
                await driverCommandSender.SendGetCommandAsync("vapix/axdsapi?",
                    "action=InjectKeySequence&KeySequence=%22C%22%22");
            }
            catch (DriverCommandException e) when (e.ResponseStatus == ResponseStatus.HttpErrorCode)
            {
            }
        }

        /// <summary>
        /// Gets the call state data.
        /// </summary>
        /// <param name="callId">The call identifier.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">
        /// callId Null Or Empty
        /// or
        /// Response String was Empty
        /// </exception>
        public async Task<CallStatusData> GetCallStateDataAsync(string callId)
        {
            if (string.IsNullOrEmpty(callId)) throw new ArgumentException("callId Null Or Empty");
            response = await driverCommandSender.SendPostCommandAsync("vapix/call",
                "{\"axcall:GetCallStatus\":{\"CallId\": " + JsonConvert.ToString(callId) + "}}");
            if (string.IsNullOrEmpty(response)) throw new ArgumentException("Response String was Empty");
            // Unlike the list request, the reply holds a single status object under CallStatus.
            return JObject.Parse(response)["CallStatus"].ToObject<CallStatusData>();
        }

        public async Task TerminateActiveCallAsync()
        {
            // Passing no start time matches any Calling or Active call, and only the first one
            // found is terminated.
            string activeCallId = await GetActiveCallIdAsync();
            if (string.IsNullOrEmpty(activeCallId) == false)
            {
                response = await driverCommandSender.SendPostCommandAsync("vapix/call", "{\"axcall:TerminateCall\": {\"CallId\" : " + JsonConvert.ToString(activeCallId) + "}}");
                Log.Debug("Call termination request sent. Response: " + response);
            }
            else
            {
                Log.Debug("No calls available for termination");
            }
        }

        /// <summary>
        /// Maps the JSON fields of one call status. StopTime is nullable so that a call with no
        /// stop time can still be read.
        /// </summary>
        public class CallStatusData
        {
            [JsonProperty(PropertyName = "CallId")] public string CallId { get; set; }
            [JsonProperty(PropertyName = "Source")]
            public string Source { get; set; }
            [JsonProperty(PropertyName = "CallState")] public CallState CallState { get; set; }

            [JsonProperty(PropertyName = "CallStateReason")]
            public string CallStateReason { get; set; }

            [JsonProperty(PropertyName = "StartTime")]
            public DateTime StartTime { get; set; }

            [JsonProperty(PropertyName = "StopTime")]
            public DateTime? StopTime { get; set; }

            [JsonProperty(PropertyName = "Direction")]
            public string Direction { get; set; }

            [JsonProperty(PropertyName = "DeviceURI")]
            public string DeviceURI { get; set; }

            [JsonProperty(PropertyName = "RemoteURI")]
            public string RemoteURI { get; set; }
            [JsonProperty(PropertyName = "CallType")] public string CallType { get; set; }
        }
    }
}
