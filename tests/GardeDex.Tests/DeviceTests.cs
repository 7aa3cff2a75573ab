/*
 * Tests the plug-in's device classes against a door station server that DoorStationSite runs.
 * xUnit builds a new class instance for each test, so every test gets its own ports, folder and
 * running station. Some tests need a device that misbehaves. Those bind their own HttpListener to
 * OtherPort, which nothing else listens on, and close it in a finally block so later requests
 * there fail again. Results are checked through the plug-in's API and also through the server's
 * own recorded state, such as Station.Calls, InputGain and events.log.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.GardeDex.Client.DoorStationConfig;
using Telvonex.GardeDex.Vapix;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;
using Xunit;

namespace GardeDex.Tests
{
    /// <summary>
    /// The door station plug-in's device classes against the door station stand-in (a new site and station per test).
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so this field builds a fresh temporary folder, two
        /// ports and a started station before every test.
        /// </summary>
        private readonly DoorStationSite site = new DoorStationSite();

        /// <summary>
        /// xUnit calls this after each test; it stops the station and removes the site folder.
        /// </summary>
        public void Dispose()
        {
            site.Dispose();
        }

        [Fact]
        public async Task DriverCommandSender_MapsFailuresToResponseStatus()
        {
            var sender = new DriverCommandSender(site.Camera);
            // A successful GET returns the raw response body unchanged, including the trailing
            // newline of the one parameter line.
            Assert.Equal("Device.Model=A8105-E\n", await sender.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Device"));
            // An unknown CGI path maps to NotFound, while a POST naming a method the station does
            // not know maps to HttpErrorCode instead.
            Assert.Equal(ResponseStatus.NotFound, (await Assert.ThrowsAsync<DriverCommandException>(() => sender.SendGetCommandAsync("no/such.cgi", ""))).ResponseStatus);
            Assert.Equal(ResponseStatus.HttpErrorCode, (await Assert.ThrowsAsync<DriverCommandException>(() => sender.SendPostCommandAsync("vapix/call", "{\"axcall:Unknown\":{}}"))).ResponseStatus);
            // An FQID built from a fresh GUID matches no configured item, which the sender reports
            // as UnknownDevice.
            Assert.Equal(ResponseStatus.UnknownDevice, (await Assert.ThrowsAsync<DriverCommandException>(() => new DriverCommandSender(new FQID(null, Guid.NewGuid(), Kind.Camera)).SendGetCommandAsync("x", ""))).ResponseStatus);

            // Nothing listens at the other hardware's address yet: a network failure, which the device-level catches see too.
            var other = new DriverCommandSender(site.OtherCamera);
            var networkError = await Assert.ThrowsAsync<DriverCommandException>(() => other.SendGetCommandAsync("x", ""));
            Assert.Equal(ResponseStatus.NetworkError, networkError.ResponseStatus);
            // The same network failure must also be catchable as DeviceDriverException by callers
            // that only handle that type.
            Assert.IsAssignableFrom<DeviceDriverException>(networkError);

            // Then a device that asks for Basic credentials and refuses the hardware's ("root", "wrong").
            string authorization = null;
            // The listener takes over OtherPort, where the other hardware is configured with user
            // root and password wrong.
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{site.OtherPort}/");
            listener.Start();
            var serving = Task.Run(() =>
            {
                // Two requests are refused with 401 so that a client may first try without
                // credentials and then retry after the Basic challenge. The ?? keeps a header from
                // an earlier request if a later one carries none.
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    authorization = context.Request.Headers["Authorization"] ?? authorization;
                    context.Response.StatusCode = 401;
                    context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"device\"");
                    context.Response.Close();
                }
            });
            try
            {
                // Once the retry is also refused, the sender gives up and reports UnAuthorized.
                Assert.Equal(ResponseStatus.UnAuthorized, (await Assert.ThrowsAsync<DriverCommandException>(() => other.SendGetCommandAsync("x", ""))).ResponseStatus);
                // The captured header is Basic plus Base64 of the hardware's configured user and
                // password joined by a colon.
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("root:wrong")), authorization);
            }
            finally
            {
                // Closing the listener frees OtherPort and ends any GetContext still waiting in
                // the serving task.
                listener.Close();
            }
        }

        [Fact]
        public async Task LockControl_ReadsLockAndDoorAndOpensTheLockPort()
        {
            var lockControl = new LockControl(site.Camera);

            // The IOPort list names port 1 (I0: Door, Output) as the lock: the output with Channel 0.
            Assert.Equal(DoorStationSite.OutputId, Assert.Single(await lockControl.GetOutputAsync()).FQID.ObjectId);
            // In the station's starting state the lock reads Locked and the door Closed.
            // SetDoorOpen changes the door input, which IsDoorOpenAsync reads on its next call.
            Assert.Equal(LockStates.Locked, await lockControl.IsLockOpenAsync());
            Assert.Equal(DoorState.Closed, await lockControl.IsDoorOpenAsync());
            site.Station.SetDoorOpen(true);
            Assert.Equal(DoorState.Open, await lockControl.IsDoorOpenAsync());

            // The read right after OpenAsync falls inside the 5 second duration passed, so the
            // lock reads Open.
            await lockControl.OpenAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(LockStates.Open, await lockControl.IsLockOpenAsync());
            // The station writes a tab-separated line to events.log that names the output item
            // Door lock and the event Output Activated.
            Assert.Contains("\tDoor lock\tOutput Activated", File.ReadAllText(Path.Combine(site.Folder, "events.log")));
        }

        [Fact]
        public async Task LockControl_ReportsUnknownWhenTheDeviceCannotBeReached()
        {
            // No one listens at the other hardware's address, so both reads fail; LockControl
            // returns Unknown instead of throwing.
            var lockControl = new LockControl(site.OtherCamera);
            Assert.Equal(LockStates.Unknown, await lockControl.IsLockOpenAsync());
            Assert.Equal(DoorState.Unknown, await lockControl.IsDoorOpenAsync());
        }

        [Fact]
        public async Task CallService_FindsAndTerminatesTheActiveCall()
        {
            // Ring starts a call with extension 7 and returns the call id the station assigned.
            var callId = site.Station.Ring("7");
            var callService = new CallService(site.Camera);

            // With a time a minute in the future no call is found and the result is an empty
            // string, not null. With no argument the ringing call is found, so the argument
            // filters calls by time.
            Assert.Equal(string.Empty, await callService.GetActiveCallIdAsync(DateTime.Now.AddMinutes(1)));
            Assert.Equal(callId, await callService.GetActiveCallIdAsync());
            Assert.Equal(CallState.Calling, (await callService.GetCallStateDataAsync(callId)).CallState);

            // Terminating through CallService while the call still rings is recorded by the
            // station with reason Denied, after which no call is active.
            await callService.TerminateActiveCallAsync();
            Assert.Equal("Denied", site.Station.Calls[0].CallStateReason);
            Assert.Equal(string.Empty, await callService.GetActiveCallIdAsync());
        }

        [Fact]
        public async Task CallControlService_CallsOnceAndTerminatesTheCall()
        {
            var callControl = new CallControlService(site.Camera);

            // Both the virtual input and the key sequence are sent; the station rings once.
            await callControl.CallAsync();
            // CallAsync sends two triggers, yet Assert.Single proves only one call results, and
            // that call came from the virtual input.
            var call = Assert.Single(site.Station.Calls);
            Assert.Equal("VirtualInput", call.Source);

            // Terminating by id through CallControlService leaves the call in state Terminated.
            await callControl.TerminateActiveCallAsync(call.CallId);
            Assert.Equal("Terminated", site.Station.Calls[0].CallState);
            // An id the station does not know is reported as NotFound.
            Assert.Equal(ResponseStatus.NotFound, (await Assert.ThrowsAsync<DriverCommandException>(() => callControl.TerminateActiveCallAsync("unknown"))).ResponseStatus);
        }

        [Fact]
        public async Task MicrophoneGainControl_MutesAndRestoresTheStoredGain()
        {
            // The control stores the gain it read before muting in the settings loaded by
            // DoorStationSettingService, keyed by camera id.
            var gainControl = new MicrophoneGainControl();
            await gainControl.MuteAsync(site.Camera);
            // The station's numeric gain is replaced by the literal text mute.
            Assert.Equal("mute", site.Station.InputGain);

            // Muting again reads "mute" from the device, which does not replace the stored gain.
            await gainControl.MuteAsync(site.Camera);
            // The stored gain is still 6, the station's value before the first mute.
            Assert.Equal("6", new DoorStationSettingService().Load().SettingsDictionary[DoorStationSite.CameraId].InputGain);

            await gainControl.UnmuteAsync(site.Camera);
            // Unmuting writes the stored gain back to the station.
            Assert.Equal("6", site.Station.InputGain);
        }

        [Fact]
        public async Task MicrophoneGainControl_UnmutesToZeroWhenOnlyMuteWasEverRead()
        {
            // Setting mute directly through param.cgi means the control never read a number, so no
            // gain is stored for this camera.
            await new DriverCommandSender(site.Camera).SendGetCommandAsync("telvonex-cgi/param.cgi", "action=update&AudioSource.A0.InputGain=mute");
            await new MicrophoneGainControl().UnmuteAsync(site.Camera);
            // With no stored numeric gain, unmuting falls back to 0.
            Assert.Equal("0", site.Station.InputGain);
        }

        [Fact]
        public async Task CallHistory_ListsTheCallsNewestFirst()
        {
            // The first call is terminated before the second rings, so the history holds one
            // finished call and one ringing call.
            var first = site.Station.Ring("1");
            await new CallControlService(site.Camera).TerminateActiveCallAsync(first);
            var second = site.Station.Ring("2");

            var calls = await new CallHistory().GetCallHistoryListAsync(site.Camera);
            // Newest first: the second call's id comes before the first's.
            Assert.Equal(new[] { second, first }, calls.Select(c => c.CallId));
            Assert.Equal("Calling Terminated", string.Join(" ", calls.Select(c => c.CallState)));
            // Only the terminated call has a StopTime.
            Assert.Equal(new[] { false, true }, calls.Select(c => c.StopTime.HasValue));
            // The remote URI is sip:VMS_CALL: followed by the extension passed to Ring.
            Assert.Equal("sip:VMS_CALL:2", calls[0].RemoteURI);
        }

        [Fact]
        public async Task CallHistory_AsksAgainAfterAFailureOrAnEmptyReply()
        {
            // The same CallHistory instance is used for all three requests, so a failure or an
            // empty reply must not stop later requests from reaching the device.
            var history = new CallHistory();
            // Nothing listens at the other hardware's address yet.
            await Assert.ThrowsAsync<DriverCommandException>(() => history.GetCallHistoryListAsync(site.OtherCamera));

            // Then a device that answers once with an empty body, then with one call.
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{site.OtherPort}/");
            listener.Start();
            var serving = Task.Run(() =>
            {
                // The first reply has an empty body, which must give an empty list rather than an
                // error. The second is a CallStatus JSON array holding one call.
                foreach (var body in new[] { "", "{\"CallStatus\":[{\"CallId\":\"c1\",\"CallState\":\"Terminated\"}]}" })
                {
                    var context = listener.GetContext();
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            try
            {
                Assert.Empty(await history.GetCallHistoryListAsync(site.OtherCamera));
                Assert.Equal("c1", Assert.Single(await history.GetCallHistoryListAsync(site.OtherCamera)).CallId);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public async Task PollingCallStateService_FollowsACall()
        {
            var callId = site.Station.Ring("5");
            // The list is filled by handlers running on the UI thread and read only after
            // OnUiThread completes.
            var reasons = new System.Collections.Generic.List<CallStateChangeReason>();

            // The service polls on a WinForms timer, so it runs on a thread with a message loop.
            await OnUiThread(async () =>
            {
                // The service is created, used and disposed on the UI thread whose message loop
                // drives its timer.
                using (var polling = new PollingCallStateService(site.Camera))
                {
                    polling.OnCallStateChanged += (s, e) => reasons.Add(polling.CallStateChangeReason);
                    // InitAsync picks up the call that is already ringing, including its id, its
                    // extension and the Outgoing direction.
                    Assert.True(await polling.InitAsync());
                    Assert.Equal(callId, polling.ActiveCallId);
                    Assert.Equal("5", polling.ActiveCallExtension);
                    Assert.Equal(CallDirection.Outgoing, polling.ActiveCallDirection);

                    // The answer is seen on a later poll, not at once, so the test waits for the
                    // reason to change.
                    site.Station.Answer();
                    await WaitUntil(() => polling.CallStateChangeReason == CallStateChangeReason.AcceptedByRemote);
                    await new CallControlService(site.Camera).TerminateActiveCallAsync(callId);
                    // Terminating by id is reported as Terminated here, while MetadataLiveTests
                    // sees Denied for a call terminated while ringing.
                    await WaitUntil(() => polling.CallStateChangeReason == CallStateChangeReason.Terminated);
                }
            });
            // The reasons arrive in order with no duplicates: Initiated for the ring, then the
            // answer, then the termination.
            Assert.Equal("Initiated AcceptedByRemote Terminated", string.Join(" ", reasons));
        }

        /// <summary>
        /// Checks the condition every 50 ms using Task.Delay, so the UI message loop keeps running
        /// between checks. The test fails once 10 seconds have passed.
        /// </summary>
        private static async Task WaitUntil(Func<bool> condition)
        {
            for (var start = DateTime.UtcNow; !condition(); await Task.Delay(50))
            {
                Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(10), "timed out");
            }
        }

        /// <summary>
        /// Runs the async work on a new STA thread that has its own WinForms message loop. The
        /// returned task completes with the work's outcome, either success or the exception it
        /// threw.
        /// </summary>
        private static Task OnUiThread(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>();
            var thread = new Thread(() =>
            {
                // This must run before the Post below so that, under Mono, the posted work lands
                // on this thread.
                MonoWinForms.PostToThisThread();
                // With this context installed, awaits inside work resume on this thread, where the
                // WinForms timer also fires.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                // The work is posted rather than called directly, so it starts only once
                // Application.Run is pumping messages.
                SynchronizationContext.Current.Post(async state =>
                {
                    try
                    {
                        await work();
                        done.SetResult(true);
                    }
                    catch (Exception e)
                    {
                        done.SetException(e);
                    }
                    // ExitThread ends Application.Run after success or failure alike, letting the
                    // thread finish.
                    Application.ExitThread();
                }, null);
                Application.Run();
            });
            // WinForms controls and the message loop need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return done.Task;
        }
    }
}
