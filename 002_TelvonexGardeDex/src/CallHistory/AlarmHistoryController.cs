/*
 * Builds a per-output list of times at which the event message "Output Activated" was logged, by
 * asking each site's alarm client for up to a given number of matching event lines. A reload
 * clears and refills a dictionary keyed by each event's source id. GetLockOpenTimes then reads
 * that dictionary by an item's object id, so times are found only when the two ids match.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Proxy;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;

namespace Telvonex.GardeDex.CallHistory
{
    /// <summary>
    /// ended up using my own class to get alarms to support a differnt time frame then the settings from the xprotect server
    /// </summary>
    public class AlarmHistoryController
    {
        /// <summary>
        /// One manager serves all sites, and each reload asks it for a client per site id.
        /// </summary>
        private readonly AlarmClientManager alarmClientManager = new AlarmClientManager();
        /// <summary>
        /// Maps an event source id to the timestamps of its output events, in the order the alarm
        /// client returned them; each reload rebuilds it from scratch.
        /// </summary>
        private readonly Dictionary<Guid, List<DateTime>> lockEventList = new Dictionary<Guid, List<DateTime>>();
        /// <summary>
        /// Marked as not for translation because it must equal the event message exactly: both the
        /// server filter and the local check compare against it.
        /// </summary>
        [Localizable(false)]
        private readonly string outputActivated = "Output Activated";

        /// <summary>
        /// Returns a new list copied from the stored timestamps, so callers may change it freely;
        /// an output with no recorded events gives an empty list, not null.
        /// </summary>
        public List<DateTime> GetLockOpenTimes(Item cameraOutput)
        {
            List<DateTime> ret = new List<DateTime>();
            if (lockEventList.ContainsKey(cameraOutput.FQID.ObjectId))
            {
                foreach (var evnt in lockEventList[cameraOutput.FQID.ObjectId])
                {
                    ret.Add(evnt);
                }
            }
            return ret;
        }

        /// <summary>
        /// numberToLoad applies per site, so with three sites and 50 the dictionary can hold up to
        /// 150 timestamps in all.
        /// </summary>
        public void ReloadClientAlarms(int numberToLoad, Item baseCamera)
        {
            LoadClientAlarm(numberToLoad, baseCamera);
        }

        /// <summary>
        /// Load events. Note, this mehod is not optimized...
        /// </summary>
        private void LoadClientAlarm(int numberToLoad, Item baseCamera)
        {
            // Any exception stops the remaining sites and is only logged; entries added before the
            // failure stay in the dictionary.
            try
            {
                // Clearing first keeps events from an earlier reload, or from a site no longer
                // found, out of the results.
                lockEventList.Clear();
                SiteFinder siteFinder = new SiteFinder();
                var siteList = siteFinder.FindAll().ToList();

                foreach (var site in siteList)
                {
                    IAlarmClient alarmClient = alarmClientManager.GetAlarmClient(site.SiteId);

                    // Always reads from the first line, so each site returns at most numberToLoad
                    // events and later lines are not fetched.
                    var lineStart = 0;
                    var lineAmount = numberToLoad;

                    var filter = new EventFilter
                    {
                        Conditions = new[]
                        {
                            new Condition()
                            {
                                Operator = Operator.Equals,
                                Target = Target.Message,
                                Value = outputActivated
                            }
                        }
                    };
                    var alarmEvents = alarmClient.GetEventLines(lineStart, lineAmount, filter);
                    for (int i = 0; i < alarmEvents.Length; i++)
                    {
                        // The message is checked again here, so only lines whose message equals
                        // the output text are counted.
                        if (alarmEvents[i].Message == outputActivated)
                        {
                            if (lockEventList.ContainsKey(alarmEvents[i].SourceId))
                            {
                                lockEventList[alarmEvents[i].SourceId].Add(alarmEvents[i].Timestamp);
                            }
                            else
                            {
                                lockEventList.Add(alarmEvents[i].SourceId, new List<DateTime>() { alarmEvents[i].Timestamp });
                            }
                        }
                    }
                }

            }
            catch (System.Exception e)
            {
                Log.Error("Failed to load client alarms", e);
            }
        }
    }
}
