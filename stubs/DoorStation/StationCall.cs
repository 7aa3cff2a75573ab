// Stand-in for the door station device (not the real device): one call as the station keeps it.
using System;

namespace DoorStation
{
    /// <summary>
    /// A call of the station. Values are the literals the station reports: CallState Calling/Active/Terminated,
    /// CallStateReason Initiated/AcceptedByRemote/Terminated/Denied/NoAnswer, Direction Outgoing (the station calls the VMS).
    /// </summary>
    public class StationCall
    {
        public string CallId { get; internal set; }
        public string Source { get; internal set; }
        public string CallState { get; internal set; }
        public string CallStateReason { get; internal set; }
        public DateTime StartTime { get; internal set; }
        public DateTime? StopTime { get; internal set; }
        public string Direction { get; internal set; }
        public string DeviceURI { get; internal set; }
        public string RemoteURI { get; internal set; }
        public string CallType { get; internal set; }

        public bool IsEnded => CallState == "Terminated";

        internal StationCall Copy()
        {
            return (StationCall)MemberwiseClone();
        }

        public override string ToString()
        {
            return $"{CallId} {CallType} {Direction} {CallState} ({CallStateReason}) {RemoteURI} start {StartTime:O}" + (StopTime.HasValue ? $" stop {StopTime.Value:O}" : string.Empty);
        }
    }
}
