/*
 * Tests the call window and the rules behind it. The first test installs a WinForms
 * synchronization context, starts a simulated door station and the definition, and runs calls by
 * sending mouse messages to the window's buttons. It checks the station's call state, input gain,
 * lock and event log, then the missed-call count, the extension filter and the toolbar title. One
 * theory maps call state change reasons to window statuses. Another checks which buttons
 * ButtonController raises press and release for under each call status, DisableAnswer and
 * DisableAccess. Press fakes a left click by delivering the mouse messages straight to a control.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telvonex.ApplicationTracking.Client.BusinessObjects.General;
using Telvonex.GardeDex;
using Telvonex.GardeDex.UI;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Xunit;

namespace GardeDex.Tests
{
    /// <summary>
    /// The call window (WinForms: run under Xvfb) and the rules it rests on.
    /// </summary>
    public class CallWindowTests
    {
        /// <summary>
        /// The Win32 messages WM_LBUTTONDOWN and WM_LBUTTONUP.
        /// </summary>
        private const int ButtonDown = 0x201, ButtonUp = 0x202;

        [Fact]
        public void TheDefinitionOpensTheCallWindowWhoseButtonsRunTheCall()
        {
            // Restored in the finally block once the test's WinForms context is no longer needed.
            var uiThread = SynchronizationContext.Current;
            // Continuations then post back to this thread, where Pump runs them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            MonoWinForms.PostToThisThread();
            // Disposed in finally only after the definition has closed.
            var site = new DoorStationSite();
            var definition = new GardeDexDefinition();
            definition.Init();
            try
            {
                var toolbar = definition.WorkSpaceToolbarPlugins.Single().GenerateWorkSpaceToolbarPluginInstance();
                toolbar.Init(null);
                // The condition never holds, so this only lets messages run for the span given
                // before the first ring.
                MonoWinForms.Pump(() => false, 0.5);

                // The argument appears in brackets after the station's name in the window's title.
                site.Station.Ring("7");
                CallWindow window = null;
                // The window is captured inside the condition, once it is open and showing the
                // incoming call.
                MonoWinForms.Pump(() => (window = Application.OpenForms.OfType<CallWindow>().SingleOrDefault())?.Status == CallStatus.IncomingCall);
                Assert.Equal("Incoming Call from 'A8105-E [7]'!", window.Controls["TopLabel"].Text);

                // In an incoming call the left button answers; in a conversation the next presses
                // mute the input, then bring the gain back to "6".
                Press(window, "LeftButton");
                MonoWinForms.Pump(() => site.Station.CurrentCallState == "Active" && window.Status == CallStatus.InConversation);
                Press(window, "LeftButton");
                MonoWinForms.Pump(() => site.Station.InputGain == "mute");
                // The window records the mute once the station's answer is in.
                MonoWinForms.Pump(() => false, 0.3);
                Press(window, "LeftButton");
                MonoWinForms.Pump(() => site.Station.InputGain == "6");

                // The middle button opens the lock, and exactly one event line is logged, ending
                // with the tab-separated "Door lock" and "Output Activated".
                Press(window, "MiddleButton");
                MonoWinForms.Pump(() => site.Station.LockOpen);
                Assert.EndsWith("\tDoor lock\tOutput Activated", File.ReadAllLines(Path.Combine(site.Folder, "events.log")).Single());

                // Hanging up ends the call; the window closes (EnableAutoCloseOnDecline is on by default).
                Press(window, "RightButton");
                MonoWinForms.Pump(() => site.Station.CurrentCall == null && window.IsDisposed);
                // The station's call list holds only this call, and hanging up ended it as
                // Terminated.
                Assert.Equal("Terminated", site.Station.Calls.Single().CallStateReason);

                // A call nobody answers is missed: the count and the toolbar title follow, the window shows the end.
                // With a saved call extension filter, only a call from a listed extension opens the window.
                GardeDexDefinition.ConfigStore.Options.CallExtensionFilters = new[] { "2", "5" }
                    .Select(extension => new CallExtension { Extension = extension }).ToList();
                // Baseline of the shared missed-call count, so that only this test's calls are
                // counted.
                var missed = GardeDexDefinition.GlobalUnhandledCalls;
                // Calls now stop ringing after one second unanswered, so both calls below are
                // missed.
                site.Station.RingTimeout = TimeSpan.FromSeconds(1);
                // Extension 7 is not listed: the call is counted as missed, but no window opens.
                site.Station.Ring("7");
                MonoWinForms.Pump(() => GardeDexDefinition.GlobalUnhandledCalls == missed + 1);
                Assert.Empty(Application.OpenForms.OfType<CallWindow>());
                // Extension 5 is listed: the window opens and stays until the call ends.
                site.Station.Ring("5");
                MonoWinForms.Pump(() => GardeDexDefinition.GlobalUnhandledCalls == missed + 2);
                window = Application.OpenForms.OfType<CallWindow>().Single();
                MonoWinForms.Pump(() => window.Status == CallStatus.TerminatedCall);
                Assert.Equal("Call has ended", window.Controls["StatusLabel"].Text);
                Assert.Equal($"Missed Calls ({missed + 2})", toolbar.Title);
                window.Close();
            }
            finally
            {
                // The definition closes before the station it talks to is disposed.
                definition.Close();
                site.Dispose();
                SynchronizationContext.SetSynchronizationContext(uiThread);
            }
        }

        /// <summary>
        /// Unknown gives None, Initiated gives IncomingCall, and either acceptance gives
        /// InConversation. Each other reason ends the call.
        /// </summary>
        [Theory]
        [InlineData(CallStateChangeReason.Unknown, "None")]
        [InlineData(CallStateChangeReason.Initiated, "IncomingCall")]
        [InlineData(CallStateChangeReason.AcceptedByRemote, "InConversation")]
        [InlineData(CallStateChangeReason.AcceptedByDevice, "InConversation")]
        [InlineData(CallStateChangeReason.NoAnswer, "TerminatedCall")]
        [InlineData(CallStateChangeReason.Busy, "TerminatedCall")]
        [InlineData(CallStateChangeReason.Denied, "TerminatedCall")]
        [InlineData(CallStateChangeReason.Failed, "TerminatedCall")]
        [InlineData(CallStateChangeReason.Terminated, "TerminatedCall")]
        public void CallStateChangeReasonsMapToCallStatus(CallStateChangeReason reason, string status)
        {
            Assert.Equal(status, CallWindow.GetCallStatus(reason).ToString());
        }

        /// <summary>
        /// Which of the left and right buttons raise press and release in each call status; the middle one follows
        /// DisableAccess alone.
        /// </summary>
        [Theory]
        [InlineData(null, false, "Middle")]
        [InlineData("IncomingCall", false, "Left Middle Right")]
        [InlineData("IncomingCall", true, "Middle Right")]
        [InlineData("InConversation", true, "Left Middle Right")]
        [InlineData("TerminatedCall", false, "Middle")]
        public void ButtonControllerRaisesPressAndReleaseOnlyForEnabledButtons(string status, bool disableAnswer, string raising)
        {
            // The controller takes four buttons, but only the first three are pressed; the
            // expected names put them in Left, Middle, Right order.
            var buttons = new[] { new Button(), new Button(), new Button(), new Button() };
            using (var form = new Form())
            using (var controller = new ButtonController(ClientControl.Instance.Theme, false, buttons[0], buttons[1], buttons[2], buttons[3]))
            {
                form.Controls.AddRange(buttons);
                // Showing the form and running DoEvents creates the buttons before any message is
                // sent to them.
                form.Show();
                Application.DoEvents();
                var raised = new System.Collections.Generic.List<string>();
                controller.OnEventButtonClicked += (sender, e) => raised.Add($"{e.ButtonValue} {e.ButtonAction}");
                // With no status set, the controller keeps its initial status; that row expects
                // only Middle, like TerminatedCall.
                if (status != null)
                {
                    controller.SetCurrentCallStatus((CallStatus)Enum.Parse(typeof(CallStatus), status));
                }
                // In an incoming call DisableAnswer removes only the left button; in a
                // conversation it changes nothing.
                controller.DisableAnswer(disableAnswer);
                buttons.Take(3).ToList().ForEach(button => Press(button));
                // Each enabled button raises Pressed and then Released.
                Assert.Equal(raising.Split(' ').SelectMany(b => new[] { $"{b}Button Pressed", $"{b}Button Released" }), raised);

                raised.Clear();
                // DisableAccess silences the middle button; turning it off again brings back both
                // events.
                controller.DisableAccess(true);
                Press(buttons[1]);
                Assert.Empty(raised);
                controller.DisableAccess(false);
                Press(buttons[1]);
                Assert.Equal(new[] { "MiddleButton Pressed", "MiddleButton Released" }, raised);
            }
        }

        /// <summary>
        /// What a left click sends a button (ButtonController listens to its mouse down and up, not to Click).
        /// </summary>
        private static void Press(Control button)
        {
            foreach (var message in new[] { ButtonDown, ButtonUp })
            {
                // WParam 1 marks the left button as down on the press. LParam packs the point with
                // x in the low word and y in the high word, here (10, 10).
                var m = Message.Create(button.Handle, message, (IntPtr)(message == ButtonDown ? 1 : 0), (IntPtr)((10 << 16) | 10));
                // Hands the message straight to the control's message handling, without the
                // message queue, so the events fire before Press returns.
                button.WindowTarget.OnMessage(ref m);
            }
        }

        private static void Press(Form window, string name)
        {
            // Buttons are found by their control Name.
            Press(window.Controls[name]);
        }
    }
}
