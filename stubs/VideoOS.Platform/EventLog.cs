// Stand-in for the host SDK (not the real SDK): the site's event log (events.log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform
{
    /// <summary>
    /// events.log: one line per event, "time TAB source id TAB source name TAB message" (time ISO-8601 UTC).
    /// </summary>
    internal static class EventLog
    {
        private const string TimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        private static readonly object Sync = new object();

        public static void Append(Item source, string message)
        {
            var line = string.Join("\t", DateTime.UtcNow.ToString(TimeFormat, CultureInfo.InvariantCulture),
                source.FQID.ObjectId, Clean(source.Name), Clean(message));
            lock (Sync)
            {
                File.AppendAllText(LogPath, line + "\n");
            }
        }

        public static List<EventLine> ReadAll()
        {
            string[] lines;
            lock (Sync)
            {
                lines = File.Exists(LogPath) ? File.ReadAllLines(LogPath) : new string[0];
            }

            var result = new List<EventLine>();
            foreach (var line in lines.Where(l => l.Trim().Length > 0))
            {
                var parts = line.Split('\t');
                if (parts.Length < 4)
                {
                    throw new MIPException("Bad line in events.log: " + line);
                }

                result.Add(new EventLine
                {
                    Timestamp = DateTime.Parse(parts[0], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                    SourceId = Guid.Parse(parts[1]),
                    SourceName = parts[2],
                    Message = string.Join("\t", parts.Skip(3)),
                });
            }

            return result;
        }

        private static string LogPath => Path.Combine(SiteFolder.Current.Folder, "events.log");

        private static string Clean(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }
    }
}
