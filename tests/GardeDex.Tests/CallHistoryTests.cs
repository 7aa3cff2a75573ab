/*
 * Tests the call history in two ways. The first test runs a simulated door station site through
 * one answered call, one declined call and one missed call. It then presses the workspace toolbar
 * button and checks the opened CallHistoryForm's rows, the button's titles and the error shown
 * once the station is stopped. The other tests call CallHistoryForm.CreateRow directly with calls
 * that Call builds from local times. They pass no lock openings or a single one, and the fixed
 * Today as the reference day.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.GardeDex;
using Telvonex.GardeDex.CallHistory;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Properties;
using Telvonex.GardeDex.Vapix;
using Xunit;

namespace GardeDex.Tests
{
    public class CallHistoryTests
    {
        /// <summary>
        /// A fixed day, so that CreateRow's Today and Yesterday labels do not depend on the clock;
        /// it is passed as CreateRow's last argument.
        /// </summary>
        private static readonly DateTime Today = new DateTime(2026, 3, 10);
        /// <summary>
        /// Handed to every CreateRow; CreateRow_AnsweredWhenTheCallWasAccepted checks that the row
        /// holds this same instance.
        /// </summary>
        private static readonly CameraModelData Station = new CameraModelData("station", false);

        [Fact]
        public async Task Activate_OpensTheWindowWithTheCallsOfTheStation()
        {
            using (var site = new DoorStationSite())
            {
                var definition = new GardeDexDefinition();
                definition.Init();
                // No call windows here: the window is the one of the call history.
                GardeDexDefinition.ConfigStore.Options.EnablePluginPopup = false;
                // Saved so the finally block can put it back, because creating WinForms controls
                // on this thread can install a different context.
                var context = SynchronizationContext.Current;
                try
                {
                    // First call: answered, and the lock is opened for 200 ms while it lasts, so
                    // it is the one row with the open-door icon.
                    var answered = site.Station.Ring();
                    site.Station.Answer(answered);
                    await new LockControl(site.Camera).OpenAsync(TimeSpan.FromMilliseconds(200));
                    await new CallControlService(site.Camera).TerminateActiveCallAsync(answered);
                    // Declined while it rings: not answered.
                    await new CallControlService(site.Camera).TerminateActiveCallAsync(site.Station.Ring());
                    // GlobalUnhandledCalls is a shared static count that earlier tests may have
                    // raised, so only the rise from this baseline is checked; AssemblyInfo turns
                    // off parallel tests, so no other test changes it meanwhile.
                    var missed = GardeDexDefinition.GlobalUnhandledCalls;
                    // With a short ring timeout the third call ends unanswered on its own, which
                    // makes it the missed one.
                    site.Station.RingTimeout = TimeSpan.FromMilliseconds(300);
                    site.Station.Ring();
                    // Continues only once the missed call has been counted, so the button title
                    // below sees it.
                    MonoWinForms.Pump(() => GardeDexDefinition.GlobalUnhandledCalls > missed);
                    var button = definition.WorkSpaceToolbarPlugins.Single().GenerateWorkSpaceToolbarPluginInstance();
                    button.Init(null);
                    // The title shows the count of missed calls.
                    Assert.Equal($"Missed Calls ({missed + 1})", button.Title);

                    button.Activate();
                    // Activate opens exactly one history window.
                    var form = Application.OpenForms.OfType<CallHistoryForm>().Single();
                    // The grid is filled by the Reloading task; its rows are read only after it
                    // completes.
                    MonoWinForms.Pump(() => form.Reloading.IsCompleted);
                    var rows = form.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Select(r => (CallHistoryDataStruct)r.DataBoundItem).ToList();
                    // Rows run from newest to oldest: missed, declined, answered. A missed call is
                    // not answered, so it gets the declined icon as well.
                    Assert.Equal(new[] { CallHistoryForm.DeclinedIcon, CallHistoryForm.DeclinedIcon, CallHistoryForm.AnsweredIcon }, rows.Select(r => r.CallStatusIcon));
                    Assert.Equal(new[] { CallHistoryForm.DoorLockedIcon, CallHistoryForm.DoorLockedIcon, CallHistoryForm.DoorOpenIcon }, rows.Select(r => r.DoorStatusIcon));
                    // These calls happen now, and the form is given the real day rather than the
                    // Today field, so every row reads as today.
                    Assert.All(rows, r => Assert.Equal(Resources.Today, r.Date));
                    // Once the history is open the title no longer shows the missed count.
                    Assert.Equal("Call History", button.Title);

                    // Pressed again with the station gone: the open window names the station's error.
                    site.Station.Stop();
                    button.Activate();
                    MonoWinForms.Pump(() => form.Reloading.IsCompleted);
                    Assert.Contains(Resources.NotAbleToGetData, form.Controls.OfType<Label>().Single().Text);
                    // The second Activate reuses the open window rather than opening another one.
                    Assert.Same(form, Application.OpenForms.OfType<CallHistoryForm>().Single());
                    form.Close();
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                    definition.Close();
                }
            }
        }

        /// <summary>
        /// Only Terminated and AcceptedByRemote count as answered. CreateRow gets the call, the
        /// model data, the lock opening times (none here) and the reference day.
        /// </summary>
        [Theory]
        [InlineData("Terminated", true)]
        [InlineData("AcceptedByRemote", true)]
        [InlineData("NoAnswer", false)]
        [InlineData("Denied", false)]
        [InlineData("Initiated", false)]
        public void CreateRow_AnsweredWhenTheCallWasAccepted(string reason, bool answered)
        {
            // A call from 10:00 to 10:06 on the reference day.
            var row = CallHistoryForm.CreateRow(Call(Today.AddHours(10), Today.AddHours(10.1), reason), Station, new DateTime[0], Today);
            Assert.Equal(answered, row.CallHistoryData.Answered);
            Assert.Same(answered ? CallHistoryForm.AnsweredIcon : CallHistoryForm.DeclinedIcon, row.CallStatusIcon);
            Assert.Same(Station, row.CameraModelData);
        }

        [Fact]
        public void CreateRow_DurationRunsFromStartToStop()
        {
            // 90 seconds gives "00:01:30"; a call with no stop time gives a zero duration.
            Assert.Equal("00:01:30", Row(Today.AddHours(10), Today.AddHours(10).AddSeconds(90)).CallDuration);
            Assert.Equal("00:00:00", Row(Today.AddHours(10), null).CallDuration);
        }

        [Fact]
        public void CreateRow_DateIsTodayYesterdayOrTheDateInLocalTime()
        {
            // Call stores UTC, so these labels hold only if CreateRow turns the times back to
            // local. 00:30 gives Today, 23:30 of the day before gives Yesterday, and two days back
            // gives the short date.
            Assert.Equal(Resources.Today, Row(Today.AddMinutes(30), null).Date);
            Assert.Equal(Resources.Yesterday, Row(Today.AddMinutes(-30), null).Date);
            Assert.Equal(Today.AddDays(-2).ToShortDateString(), Row(Today.AddDays(-2).AddHours(12), null).Date);
            Assert.Equal(Today.AddHours(9).ToLongTimeString(), Row(Today.AddHours(9), null).Time);
        }

        /// <summary>
        /// The call runs from 10:00:00 to 10:01:30. An opening 1 s before the start or 1 s after
        /// the stop leaves the door locked, while 30 s in and exactly 90 s in both count as open.
        /// </summary>
        [Theory]
        [InlineData(-1, false)]
        [InlineData(30, true)]
        [InlineData(90, true)]
        [InlineData(91, false)]
        public void CreateRow_DoorOpenedWhenTheLockOpenedWithinTheCall(int secondsAfterStart, bool opened)
        {
            // In UTC, like the call times that Call gives CreateRow.
            var start = Today.AddHours(10).ToUniversalTime();
            var row = CallHistoryForm.CreateRow(Call(Today.AddHours(10), Today.AddHours(10).AddSeconds(90), "Terminated"), Station,
                new[] { start.AddSeconds(secondsAfterStart) }, Today);
            Assert.Same(opened ? CallHistoryForm.DoorOpenIcon : CallHistoryForm.DoorLockedIcon, row.DoorStatusIcon);
        }

        [Fact]
        public void CreateRow_DoorOpenedDuringACallThatGoesOn()
        {
            // Taken from the clock, one minute back: the call has no stop time, and the opening 30
            // s in already lies in the past.
            var start = DateTime.Now.AddMinutes(-1);
            var row = CallHistoryForm.CreateRow(Call(start, null, "AcceptedByRemote"), Station, new[] { start.ToUniversalTime().AddSeconds(30) }, Today);
            Assert.Same(CallHistoryForm.DoorOpenIcon, row.DoorStatusIcon);
        }

        /// <summary>
        /// A call as the station reports it (UTC), from local start and stop times.
        /// </summary>
        private static CallStatusData Call(DateTime start, DateTime? stop, string reason)
        {
            // A stop time makes the call Terminated; without one the call is still Active.
            return new CallStatusData
            {
                CallState = stop.HasValue ? CallState.Terminated : CallState.Active,
                CallStateReason = reason,
                StartTime = start.ToUniversalTime(),
                StopTime = stop?.ToUniversalTime(),
            };
        }

        /// <summary>
        /// A terminated call with no lock openings, for the tests that check only the duration and
        /// date columns.
        /// </summary>
        private static CallHistoryDataStruct Row(DateTime start, DateTime? stop)
        {
            return CallHistoryForm.CreateRow(Call(start, stop, "Terminated"), Station, new DateTime[0], Today);
        }
    }
}
