/*
 * Holds one call entry from a call status reply, with each property bound by Json.NET to the JSON
 * key of the same name.
 */
using System;
using Newtonsoft.Json;

namespace Telvonex.GardeDex.Vapix
{
    public class CallStatusData
    {
        [JsonProperty(PropertyName = "CallId")]
        public string CallId { get; set; }
        [JsonProperty(PropertyName = "Source")]
        public string Source { get; set; }
        [JsonProperty(PropertyName = "CallState")]
        public CallState CallState { get; set; }
        [JsonProperty(PropertyName = "CallStateReason")]
        public string CallStateReason { get; set; }
        [JsonProperty(PropertyName = "StartTime")]
        public DateTime StartTime { get; set; }
        /// <summary>
        /// Nullable, so an entry whose stop time is null or absent still deserializes and leaves
        /// this null.
        /// </summary>
        [JsonProperty(PropertyName = "StopTime")]
        public DateTime? StopTime { get; set; }
        [JsonProperty(PropertyName = "Direction")]
        public string Direction { get; set; }
        [JsonProperty(PropertyName = "DeviceURI")]
        public string DeviceURI { get; set; }
        [JsonProperty(PropertyName = "RemoteURI")]
        public string RemoteURI { get; set; }
        /// <summary>
        /// PollingCallStateService uses the first entry whose value here is "VMS".
        /// </summary>
        [JsonProperty(PropertyName = "CallType")]
        public string CallType { get; set; }
    }
}
