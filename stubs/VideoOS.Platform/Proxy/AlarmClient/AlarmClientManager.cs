// Stand-in for the host SDK (not the real SDK): reading the site's event log (events.log).
using System;
using System.Linq;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.Proxy.AlarmClient
{
    public class AlarmClientManager
    {
        /// <summary>
        /// The client of the event log of the site that server belongs to; MIPException for a server outside the site.
        /// </summary>
        public IAlarmClient GetAlarmClient(ServerId serverId)
        {
            if (serverId == null || SiteFolder.Current.FindServer(serverId.Id) == null)
            {
                throw new MIPException("Unknown server " + serverId?.Id);
            }

            return new EventLogClient();
        }
    }

    public interface IAlarmClient
    {
        /// <summary>
        /// The lines that match the filter, newest first: count of them from the start-th on.
        /// </summary>
        EventLine[] GetEventLines(int start, int count, EventFilter filter);
    }

    internal class EventLogClient : IAlarmClient
    {
        public EventLine[] GetEventLines(int start, int count, EventFilter filter)
        {
            return EventLog.ReadAll()
                .Where(line => (filter?.Conditions ?? new Condition[0]).All(c => Matches(line, c)))
                .OrderByDescending(line => line.Timestamp)
                .Skip(start)
                .Take(count)
                .ToArray();
        }

        private static bool Matches(EventLine line, Condition condition)
        {
            string value;
            switch (condition.Target)
            {
                case Target.Message:
                    value = line.Message;
                    break;
                default:
                    throw new ArgumentException("Unknown target " + condition.Target);
            }

            switch (condition.Operator)
            {
                case Operator.Equals:
                    return string.Equals(value, condition.Value?.ToString(), StringComparison.Ordinal);
                default:
                    throw new ArgumentException("Unknown operator " + condition.Operator);
            }
        }
    }
}
