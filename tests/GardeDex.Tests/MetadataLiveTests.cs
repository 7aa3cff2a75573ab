/*
 * Checks that rings and terminations on the server arrive as change events from the service that
 * MetadataCallStateMonitor creates for the site's metadata item. A second test drives
 * MetadataCallStateService directly through TriggerStateChange. The monitor is static, so Dispose
 * closes it before disposing the site.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;
using Xunit;

namespace GardeDex.Tests
{
    /// <summary>
    /// Call state changes travel from the door station stand-in through the host's live metadata to the monitor's
    /// call state service.
    /// </summary>
    public class MetadataLiveTests : IDisposable
    {
        private readonly DoorStationSite site = new DoorStationSite();

        public void Dispose()
        {
            MetadataCallStateMonitor.Close();
            site.Dispose();
        }

        [Fact]
        public async Task CallStateChangesReachTheMetadataCallStateService()
        {
            // Init comes before StartAsync, and only items passed to Init get a service, so the
            // camera lookup below fails.
            MetadataCallStateMonitor.Init(new[] { site.Metadata });
            var monitoring = MetadataCallStateMonitor.StartAsync();
            Assert.False(MetadataCallStateMonitor.TryGetCallStateService(Configuration.Instance.GetItem(DoorStationSite.CameraId, Kind.Camera), out _));
            Assert.True(MetadataCallStateMonitor.TryGetCallStateService(site.Metadata, out var service));
            // The BlockingCollection lets the test wait up to 5 seconds for each event, however it
            // is raised.
            var changes = new BlockingCollection<string>();
            service.OnCallStateChanged += (s, e) => changes.Add($"{service.ActiveCallId} {service.ActiveCallDirection} {service.ActiveCallExtension} {service.CallStateChangeReason}");

            // The live source delivers frames written after it started.
            await Task.Delay(500);
            var callId = site.Station.Ring("42");
            Assert.True(changes.TryTake(out var ring, 5000));
            Assert.Equal($"{callId} Outgoing 42 Initiated", ring);

            await new CallControlService(site.Camera).TerminateActiveCallAsync(callId);
            Assert.True(changes.TryTake(out var end, 5000));
            // Terminating a call while it still rings arrives as Denied, the same reason the
            // server records.
            Assert.Equal($"{callId} Outgoing 42 Denied", end);

            // Closing the monitor cancels the live search, which then ends.
            MetadataCallStateMonitor.Close();
            // The task from StartAsync must finish within 5 seconds of Close; WhenAny returns
            // whichever task finished first, and Same checks it is the monitoring task.
            Assert.Same(monitoring, await Task.WhenAny(monitoring, Task.Delay(5000)));
        }

        [Fact]
        public void MetadataCallStateService_TakesTheExtensionAfterVmsCall()
        {
            var service = new MetadataCallStateService(site.Metadata);
            // The extension is the text after sip:VMS_CALL:, so 1234 here.
            service.TriggerStateChange("a", "VMS", "Initiated", "sip:VMS_CALL:1234", CallDirection.Outgoing);
            Assert.Equal("1234", service.ActiveCallExtension);

            // A URI not in the VMS_CALL form leaves the extension empty.
            service.TriggerStateChange("b", "VMS", "Terminated", "sip:visitor@127.0.0.1", CallDirection.Incoming);
            Assert.Equal(string.Empty, service.ActiveCallExtension);

            // Only VMS calls change the state.
            service.TriggerStateChange("c", "SIP", "Initiated", "sip:VMS_CALL:9", CallDirection.Outgoing);
            // The SIP-sourced event was ignored, so the id and reason are still those of call b.
            Assert.Equal("b", service.ActiveCallId);
            Assert.Equal(CallStateChangeReason.Terminated, service.CallStateChangeReason);
        }
    }
}
