/*
 * Keeps the latest call state for one metadata device and lets a caller wait for a call that the
 * device starts. TriggerStateChange, called by the monitor, records only calls of type VMS. It
 * stamps the update time, signals the wait handle and raises OnCallStateChanged with the device
 * item as user data. InitAsync polls that state for up to ten seconds and wakes early when the
 * handle is signalled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using System.Diagnostics.Tracing;
using System.ComponentModel;

namespace Telvonex.GardeDex.Vapix
{
    [Localizable(false)]
    internal class MetadataCallStateService : ICallStateService, IDisposable
    {
        public string ActiveCallId { get; private set; } = string.Empty;
        public string ActiveCallExtension { get; private set; } = string.Empty;

        private readonly Item metadataItem;
        /// <summary>
        /// Created by InitAsync and released by Dispose; it stays null until InitAsync runs, which
        /// is why TriggerCallStateChanged checks it.
        /// </summary>
        private ManualResetEvent stateUpdateEvent;
        /// <summary>
        /// Holds DateTime.MinValue until the first change, so the five-second freshness check in
        /// InitAsync fails before any event arrives.
        /// </summary>
        private DateTime lastUpdateTime;

        public MetadataCallStateService(Item metadataItem)
        {
            this.metadataItem = metadataItem;
        }

        public event EventHandler<CallStateChangedEventArgs> OnCallStateChanged;

        public CallDirection ActiveCallDirection { private set; get; }
        public CallStateChangeReason CallStateChangeReason { get; private set; }

        public Task<bool> InitAsync()
        {
            return Task.Run(() =>
            {
                this.stateUpdateEvent = new ManualResetEvent(false);
                var startTime = DateTime.Now;
                // Returns true once a call id is present, updated less than 5 s ago, with reason
                // Initiated or AcceptedByDevice. For example, an Initiated event at 3 s sets the
                // handle, the wait wakes, the age is near 0 s and the task returns true. With no
                // such event the task gives false after 10 s.
                while ((DateTime.Now - startTime).TotalSeconds < 10)
                {
                    // if there is an active call
                    if (DateTime.Now - this.lastUpdateTime < TimeSpan.FromSeconds(5) && !string.IsNullOrEmpty(this.ActiveCallId))
                    {
                        // if call was initiated by door station
                        if (this.CallStateChangeReason == CallStateChangeReason.Initiated
                            || this.CallStateChangeReason == CallStateChangeReason.AcceptedByDevice)
                        {
                            return true;
                        }
                    }

                    this.stateUpdateEvent.WaitOne(TimeSpan.FromSeconds(1));
                }

                return false;
            });
        }

        public void TriggerStateChange(string id, string type, string reason, string remoteUri, CallDirection callDirection)
        {
            // Events of any other call type leave the state unchanged and raise nothing.
            if (type == "VMS")
            {
                this.ActiveCallId = id;
                // Regex.Match throws on a null URI; by then the call id has already been
                // overwritten.
                this.ActiveCallExtension = this.GetExtension(remoteUri);
                this.ActiveCallDirection = callDirection;
                // Enum.Parse is case-sensitive and throws on a null or unknown name. In that case
                // id, extension and direction are already updated, no event is raised, and the
                // exception goes back to the caller.
                this.CallStateChangeReason = (CallStateChangeReason)Enum.Parse(typeof(CallStateChangeReason), reason);
                this.TriggerCallStateChanged();
            }
        }

        public void Dispose()
        {
            if (this.stateUpdateEvent != null)
            {
                this.stateUpdateEvent.Dispose();
                this.stateUpdateEvent = null;
            }
        }

        private void TriggerCallStateChanged()
        {
            this.lastUpdateTime = DateTime.Now;
            if (this.stateUpdateEvent != null)
            {
                this.stateUpdateEvent.Set();
            }
            this.OnCallStateChanged?.Invoke(this, new CallStateChangedEventArgs(this.metadataItem));
        }

        private string GetExtension(string remoteUri)
        {
            // Captures everything after the first "VMS_CALL:", so "sip:VMS_CALL:1234" gives
            // "1234"; a URI without that marker gives an empty string.
            var extensionRegEx = new Regex(@"VMS_CALL\:(.+)");
            var match = extensionRegEx.Match(remoteUri);
            if (!match.Success)
            {
                return string.Empty;
            }
            return match.Groups[1].Value;
        }
    }

    /// <summary>
    /// Event arguments that carry arbitrary user data; the service passes its device item.
    /// </summary>
    internal class CallStateChangedEventArgs : EventArgs
    {
        public CallStateChangedEventArgs()
        { }

        public CallStateChangedEventArgs(object userData)
        {
            this.UserData = userData;
        }

        public object UserData { get; }
    }
}
