/*
 * Watches live metadata from a set of devices for call state change events and hands each event to
 * a per-device call state service. Init builds a single static instance, disposing any earlier one
 * first. StartAsync then runs the event searcher until it is cancelled or fails, and both
 * StartAsync and TryGetCallStateService throw if Init has not run. The searcher's OnMatch handler
 * finds the service by device id, reads the call fields from the event's simple items and calls
 * TriggerStateChange. Close disposes the instance, which cancels the search and disposes every
 * service.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Vapix
{
    [Localizable(false)]
    internal class MetadataCallStateMonitor : IDisposable
    {
        /// <summary>
        /// The one monitor that all the static methods share; it is null before Init and after
        /// Close.
        /// </summary>
        private static MetadataCallStateMonitor instance;

        private readonly CancellationTokenSource cancellationTokenSource;
        [Localizable(false)]
        private readonly EventRule stateChangedEventFilter = new EventRule("Call state changed filter", "tnsaxis:Call/StateChange");
        private readonly EventSearcher eventSearcher;
        private readonly Dictionary<DeviceId, MetadataCallStateService> callStateServices;
        private readonly SearchParameters searchParameters;
        /// <summary>
        /// Set after the first exception in the match handler, so the tracker gets that first error
        /// only and not one per failing event.
        /// </summary>
        private bool hasTrackedError;

        private MetadataCallStateMonitor(IEnumerable<Item> metadataDevices)
        {
            this.cancellationTokenSource = new CancellationTokenSource();

            this.eventSearcher = new EventSearcher(new MetadataLiveReader());
            this.eventSearcher.EventRules.Add(this.stateChangedEventFilter);
            this.eventSearcher.OnMatch += this.EventSearcher_OnMatch;

            var deviceSearchParameters = new List<DeviceParameters>();
            this.callStateServices = new Dictionary<DeviceId, MetadataCallStateService>();

            // Null items are skipped, so they get neither search parameters nor a service.
            foreach (Item device in metadataDevices.Where(m => m != null))
            {
                deviceSearchParameters.Add(new DeviceParameters(device, new TimeRangeCollection()));
                this.callStateServices[new DeviceId(device)] = new MetadataCallStateService(device);
            }

            this.searchParameters = new SearchParameters(deviceSearchParameters, true, this);
        }

        public static void Init(IEnumerable<Item> metadataDevices)
        {
            // Re-initialising disposes the previous monitor first, so its search is cancelled and
            // its services released before the new device set takes over.
            if (instance != null)
            {
                Close();
            }

            instance = new MetadataCallStateMonitor(metadataDevices);
        }

        public static void Close()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        public static async Task StartAsync()
        {
            if (instance == null)
            {
                throw new Exception("Not initialized");
            }

            // Completes only when the search ends, either through cancellation from Close or
            // through an error, which is rethrown after the services are cleared.
            await instance.RunAsync();
        }

        public static bool TryGetCallStateService(Item metadataDevice, out ICallStateService service)
        {
            service = null;

            if (instance == null)
            {
                throw new Exception("Not initialized");
            }

            // A null device gives no id, so the method returns false instead of throwing.
            var deviceId = metadataDevice != null ? new DeviceId(metadataDevice) : null;
            if (deviceId != null && instance.callStateServices.TryGetValue(deviceId, out MetadataCallStateService serviceImplementation))
            {
                service = serviceImplementation;
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            // Unsubscribing first means the searcher routes no new matches to services that are
            // about to be disposed.
            this.eventSearcher.OnMatch -= this.EventSearcher_OnMatch;

            this.cancellationTokenSource.Cancel();
            this.cancellationTokenSource.Dispose();

            // Entries are disposed and removed one at a time, so the table ends empty and later
            // TryGetCallStateService calls on this instance return false.
            while (this.callStateServices.Count > 0)
            {
                var service = this.callStateServices.First();
                service.Value.Dispose();
                this.callStateServices.Remove(service.Key);
            }
        }

        private async Task RunAsync()
        {
            try
            {
	            Log.Debug($"Metadata call status monitoring started for {this.callStateServices.Count} devices");
                // The token is cancelled in Dispose, which is how Close ends this wait.
                await this.eventSearcher.StartAsync(this.searchParameters, this.cancellationTokenSource.Token);
                Log.Debug("Metadata call status monitoring stopped");
            }
            catch (Exception)
            {
                // On failure the services are disposed and the lookup table is emptied before
                // rethrowing, so later lookups report no service rather than a stale one.
                foreach (var service in this.callStateServices.Values)
                {
                    service.Dispose();
                }

                this.callStateServices.Clear();
                throw;
            }
        }

        private void EventSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            try
            {
                var deviceId = new DeviceId(e.MetadataItem);
                // Matches from devices that have no registered service are ignored.
                if (this.callStateServices.TryGetValue(deviceId, out MetadataCallStateService service))
                {
                    // Only the state change topic is handled; other topics from a known device are
                    // dropped.
                    if (e.EventTopic == this.stateChangedEventFilter.EventTopic)
                    {
                        var callDirectionString = GetPropertyValue(e, "CallDirection");

                        CallDirection callDirection;
                        // Any value other than these two exact names becomes Unknown, and so does
                        // a missing property, which comes through as null.
                        switch (callDirectionString)
                        {
                            case "Incoming": callDirection = CallDirection.Incoming; break;
                            case "Outgoing": callDirection = CallDirection.Outgoing; break;

                            default: callDirection = CallDirection.Unknown; break;
                        }

                        service.TriggerStateChange(id: GetPropertyValue(e, "CallId"),
                                                   type: GetPropertyValue(e, "CallType"),
                                                   reason: GetPropertyValue(e, "Reason"),
                                                   remoteUri: GetPropertyValue(e, "RemoteURI"),
                                                   callDirection: callDirection);
                    }
                }
            }
            catch (Exception e1)
            {
                // Exceptions are swallowed so the searcher keeps delivering events; one example is
                // an unparseable reason coming from TriggerStateChange.
                if (!this.hasTrackedError)
                {
                    this.hasTrackedError = true;
	                Tracker.Instance.TrackError("Metadata Call Status Event Error", e1);
                }
            }
        }

        private string GetPropertyValue(MatchEventArgs e, string propertyName)
        {
            // Returns the value of the first item with that name, or null when no item has it.
            return e.SimpleItems.FirstOrDefault(i => i.Name == propertyName)?.Value;
        }
    }
}
