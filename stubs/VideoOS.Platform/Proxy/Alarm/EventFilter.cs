// Stand-in for the host SDK (not the real SDK): event lines of the event log and the filter for them.
using System;

namespace VideoOS.Platform.Proxy.Alarm
{
    /// <summary>
    /// A line of the event log.
    /// </summary>
    public class EventLine
    {
        public DateTime Timestamp { get; set; }

        public Guid SourceId { get; set; }

        public string SourceName { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// Lines match when they meet all conditions.
    /// </summary>
    public class EventFilter
    {
        public Condition[] Conditions { get; set; }
    }

    public class Condition
    {
        public Operator Operator { get; set; }

        public Target Target { get; set; }

        public object Value { get; set; }
    }

    public enum Operator
    {
        Equals,
    }

    public enum Target
    {
        Message,
    }
}
