/*
 * Shows one door station call in a borderless, top-most window and follows it until the window
 * closes. Open first closes any window already showing the same station, and the form's Load event
 * runs InitAsync. InitAsync starts the ringtone, subscribes to the call state service, sets the
 * first status, starts the one-second door poll and enables the open door buttons when an override
 * event or lock output exists. Call state events are marshalled to the UI thread and pass through
 * SetCallStatus, which stops changing anything once the call has ended. Clicks and timer ticks
 * each run as a RunAsync step, so failures appear in the message label, and FormClosed
 * unsubscribes and disposes what the window created.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.CustomActions;
using Telvonex.GardeDex.Options;
using Telvonex.GardeDex.Options.PopupConfig;
using Telvonex.GardeDex.Properties;
using Telvonex.GardeDex.Vapix;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace Telvonex.GardeDex.UI
{
    /// <summary>
    /// The window of one call from a door station: the station and the caller's extension in the blinking top label,
    /// the ringtone, and the call buttons: left answers, then mutes and unmutes (or talks while held in push-to-talk
    /// mode), middle opens the door, right declines or hangs up; one more button per custom action of the station.
    /// ButtonController keeps the call buttons' states, ThemeController the colours; the window follows the call
    /// through the station's call state service.
    /// </summary>
    internal class CallWindow : Form
    {
        private readonly CameraModelData station;
        /// <summary>
        /// The first camera's FQID is the key for everything the window does on the device: the
        /// per-camera popup actions, call state polling, call control, the lock and the microphone
        /// gain.
        /// </summary>
        private readonly FQID camera;
        private readonly GardeDexConfig options = GardeDexDefinition.ConfigStore.Options;
        /// <summary>
        /// Holds the station's access override event and custom trigger events, or an empty set
        /// when the popup settings have no entry for this camera.
        /// </summary>
        private readonly PopupAssociatedActions actions;
        private readonly ICallStateService callStateService;
        private readonly CallControlService callControlService;
        private readonly LockControl lockControl;
        private readonly MicrophoneGainControl microphoneGainControl = new MicrophoneGainControl();
        private readonly Button leftButton = CreateButton("LeftButton", 50, 96, 90);
        private readonly Button middleButton = CreateButton("MiddleButton", 195, 96, 90);
        private readonly Button rightButton = CreateButton("RightButton", 340, 96, 90);
        private readonly Button maximizeButton = CreateButton("MaximizeButton", 416, 4, 28);
        private readonly Button closeButton = CreateButton("CloseButton", 448, 4, 28);
        private readonly Button extendedButton = new Button { Name = "ExtendedButton", Text = Resources.ExtendedAccess, Size = new Size(110, 30) };
        private readonly Label leftLabel = CreateLabel("LeftLabel", 40, 190, 110);
        private readonly Label middleLabel = CreateLabel("MiddleLabel", 185, 190, 110);
        private readonly Label rightLabel = CreateLabel("RightLabel", 330, 190, 110);
        private readonly Label topLabel = CreateLabel("TopLabel", 10, 36, 460);
        private readonly Label statusLabel = CreateLabel("StatusLabel", 10, 66, 460);
        private readonly Label doorLabel = CreateLabel("DoorLabel", 10, 262, 460);
        private readonly Label messageLabel = CreateLabel("MessageLabel", 10, 286, 460);
        /// <summary>
        /// Ticks once a second after InitAsync starts it and re-reads the door and lock state. It
        /// stops for good only when the lock cannot be found.
        /// </summary>
        private readonly Timer doorTimer = new Timer { Interval = 1000 };
        private readonly ButtonController buttonController;
        private readonly ThemeController themeController;
        /// <summary>
        /// Stays null until PlayRingtone creates it, and also when creating it fails, so every use
        /// is null-conditional.
        /// </summary>
        private SoundPlayer ringtone;
        /// <summary>
        /// Starts as Initializing, which shows the Answer and Decline captions. SetCallStatus
        /// changes it; after TerminatedCall it never changes again.
        /// </summary>
        private CallStatus callStatus = CallStatus.Initializing;
        /// <summary>
        /// True while the window has the station's microphone gain muted. An ending call uses it to
        /// unmute again.
        /// </summary>
        private bool muted;

        private CallWindow(CameraModelData station)
        {
            this.station = station;
            // First() throws for a station without cameras; Open catches that and shows the error
            // message instead of a window.
            camera = station.Cameras.First().FQID;
            actions = new PopupCameraSettingService().Load().Actions.TryGetValue(camera, out var stationActions) ? stationActions : new PopupAssociatedActions();
            // Metadata call state events are used only when the station allows it and the monitor
            // has a service for its metadata. Otherwise the window polls the camera, and only a
            // service created here is stopped and disposed by the window.
            callStateService = station.CanUseMetadataForCallStatus && MetadataCallStateMonitor.TryGetCallStateService(station.Metadata, out var service)
                ? service
                : new PollingCallStateService(camera);
            callControlService = new CallControlService(camera);
            lockControl = new LockControl(camera);

            Text = station.Name;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ClientSize = new Size(480, 330);
            maximizeButton.Image = Resources.Maximize18x18;
            closeButton.Image = Resources.Clear18x18;
            topLabel.Font = new Font(topLabel.Font.FontFamily, 12);
            middleLabel.Text = Resources.OpenDoor;
            statusLabel.Text = Resources.ConnectingCall;

            // Extended access (when the options show two access times) and the custom actions in one row.
            var actionButtons = actions.CustomTriggerEvents
                .Select(triggerEvent => CreateActionButton(new TriggerEventAction(triggerEvent.Id.ToString(), triggerEvent.Name, triggerEvent)))
                .ToList();
            // The extended access button takes the first slot of the row, ahead of the custom
            // actions.
            if (options.EnableShowDifferentAccessTimes)
            {
                extendedButton.Click += (sender, e) => RunAsync(() => OpenDoorAsync(true));
                actionButtons.Insert(0, extendedButton);
            }
            for (var i = 0; i < actionButtons.Count; i++)
            {
                // Buttons 110 wide are spaced 115 apart in one row at y 222, so three buttons sit
                // at x 10, 125 and 240.
                actionButtons[i].Location = new Point(10 + i * 115, 222);
            }

            Controls.AddRange(new Control[] { leftButton, middleButton, rightButton, maximizeButton, closeButton, leftLabel, middleLabel, rightLabel, topLabel, statusLabel, doorLabel, messageLabel });
            Controls.AddRange(actionButtons.ToArray());

            // Created after the controls are added. From here on, the left, middle and right
            // buttons report clicks through OnEventButtonClicked rather than their own Click
            // events.
            buttonController = new ButtonController(ClientControl.Instance.Theme, options.EnablePushToTalk, leftButton, middleButton, rightButton, maximizeButton);
            buttonController.OnEventButtonClicked += ButtonController_OnEventButtonClicked;
            // Answering is the client's two-way audio with the station's speaker or microphone.
            buttonController.DisableAnswer(station.Speaker == null && station.Microphone == null);
            // Until the lock output is found.
            buttonController.DisableAccess(true);
            // InitAsync enables it together with the open door button once an override event or a
            // lock output is known.
            extendedButton.Enabled = false;
            themeController = new ThemeController(this, leftButton, middleButton, rightButton, maximizeButton, closeButton, actionButtons,
                new List<Label> { leftLabel, middleLabel, rightLabel, topLabel, statusLabel, doorLabel, messageLabel });
            // Initializing is not InConversation, so this sets Answer on the left and Decline on
            // the right.
            UpdateCaptions();

            maximizeButton.Click += (sender, e) =>
            {
                WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
                buttonController.SetMaximized(WindowState == FormWindowState.Maximized);
            };
            closeButton.Click += (sender, e) => Close();
            // Ticks run through RunAsync, so a missing lock is shown in the message label. Other
            // failures leave the timer running, so the next tick retries.
            doorTimer.Tick += (sender, e) => RunAsync(UpdateDoorAsync);
            // InitAsync runs after the window handle exists, which BeginInvoke in
            // CallStateService_OnCallStateChanged needs.
            Load += (sender, e) => RunAsync(InitAsync);
            FormClosed += (sender, e) =>
            {
                // Unsubscribing first stops late call state events from being marshalled onto a
                // closed form. The metadata service is not disposed here because it came from
                // MetadataCallStateMonitor, not from this window.
                callStateService.OnCallStateChanged -= CallStateService_OnCallStateChanged;
                ringtone?.Stop();
                ringtone?.Dispose();
                doorTimer.Dispose();
                (callStateService as PollingCallStateService)?.Dispose();
                lockControl.Dispose();
                buttonController.Dispose();
                themeController.Dispose();
            };
        }

        /// <summary>
        /// Where the call is, as the window's buttons show it.
        /// </summary>
        internal CallStatus Status => callStatus;

        /// <summary>
        /// Opens the window for the station's new call (on the UI thread), closing the window of its previous call.
        /// </summary>
        internal static void Open(CameraModelData station)
        {
            try
            {
                // At most one window per station: closing the old one runs its FormClosed cleanup
                // before the new window subscribes to the call state.
                Application.OpenForms.OfType<CallWindow>().FirstOrDefault(w => w.station.Id == station.Id)?.Close();
                new CallWindow(station).Show();
            }
            catch (Exception e)
            {
                // Any failure while building or showing the window is tracked and reported as a
                // Smart Client error message. No window is left open for it.
                Tracker.Instance.TrackError("Error Show Call Window", e);
                SmartClientMessages.Show(new SmartClientMessageData { Id = Guid.NewGuid(), Text = Resources.CallWindowError, MessageType = SmartClientMessageDataType.Error });
            }
        }

        /// <summary>
        /// The call status that a call state change reason brings; None for an unknown reason (no change).
        /// </summary>
        internal static CallStatus GetCallStatus(CallStateChangeReason reason)
        {
            // For example, Initiated gives IncomingCall, and AcceptedByDevice gives
            // InConversation. Any reason not listed, such as one for a declined or unanswered
            // call, gives TerminatedCall.
            return reason switch
            {
                CallStateChangeReason.Unknown => CallStatus.None,
                CallStateChangeReason.Initiated => CallStatus.IncomingCall,
                CallStateChangeReason.AcceptedByRemote => CallStatus.InConversation,
                CallStateChangeReason.AcceptedByDevice => CallStatus.InConversation,
                _ => CallStatus.TerminatedCall
            };
        }

        /// <summary>
        /// The buttons are square and flat with no border, so only the images and colours set later
        /// show.
        /// </summary>
        private static Button CreateButton(string name, int x, int y, int size)
        {
            var button = new Button { Name = name, Location = new Point(x, y), Size = new Size(size, size), FlatStyle = FlatStyle.Flat };
            button.FlatAppearance.BorderSize = 0;
            return button;
        }

        private static Label CreateLabel(string name, int x, int y, int width)
        {
            return new Label { Name = name, Location = new Point(x, y), Size = new Size(width, 24), TextAlign = ContentAlignment.MiddleCenter };
        }

        /// <summary>
        /// The location is set by the constructor's row layout. TriggerAsync handles its own
        /// failures, so a failed action shows its own message.
        /// </summary>
        private Button CreateActionButton(ICustomAction action)
        {
            var button = new Button { Text = action.DisplayName, Size = new Size(110, 30) };
            button.Click += (sender, e) => RunAsync(() => TriggerAsync(action));
            return button;
        }

        /// <summary>
        /// Runs a step of the call; errors are shown in the window, not thrown.
        /// </summary>
        private async void RunAsync(Func<Task> step)
        {
            // A step runs as async void, so an exception escaping it would go to the UI
            // synchronization context. Every exception is therefore caught here.
            try
            {
                await step();
            }
            catch (FindLockException e)
            {
                // A FindLockException message is shown as it stands. Other errors are tracked and
                // replaced by a generic message.
                messageLabel.Text = e.Message;
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Call window error", e);
                messageLabel.Text = Resources.ErrorOccurred;
            }
        }

        private async Task InitAsync()
        {
            // The ringtone starts before the first awaited call, so it sounds even while the call
            // state is still being read.
            PlayRingtone();
            // Subscribing before InitAsync means a state change during initialisation still
            // arrives through BeginInvoke.
            callStateService.OnCallStateChanged += CallStateService_OnCallStateChanged;
            // When initialisation fails, the window shows the call as ended at once, and later
            // events no longer change it.
            SetCallStatus(await callStateService.InitAsync() ? GetCallStatus(callStateService.CallStateChangeReason) : CallStatus.TerminatedCall);
            // Set after InitAsync because the active call's extension is known only after the
            // service has read the call.
            topLabel.Text = string.Format(Resources.IncomingCall, station.Name, callStateService.ActiveCallExtension);
            doorTimer.Start();
            // With an override event set, the || short-circuits and the lock outputs are never
            // read.
            var canOpen = actions.AccessOverrideTriggerEvent != null;
            try
            {
                // When the output lookup throws, finally still enables or disables the buttons
                // from the override alone. The exception then reaches RunAsync and the message
                // label.
                canOpen = canOpen || (await lockControl.GetOutputAsync()).Count > 0;
            }
            finally
            {
                buttonController.DisableAccess(!canOpen);
                extendedButton.Enabled = canOpen;
            }
        }

        /// <summary>
        /// A failing ringtone (e.g. no sound device) leaves the window working.
        /// </summary>
        private void PlayRingtone()
        {
            try
            {
                var path = SoundFileLoader.GetFilePath();
                // The default path stands for the ringtone built into the resources. Any other
                // path is loaded from its file.
                ringtone = path == SoundFileLoader.DefaultPath ? new SoundPlayer(Resources.ringtone) : new SoundPlayer(path);
                if (options.LoopRingtone)
                {
                    // Loops until Stop is called, which happens when the status leaves
                    // IncomingCall, when answering or when the window closes.
                    ringtone.PlayLooping();
                }
                else
                {
                    ringtone.Play();
                }
            }
            catch (Exception e)
            {
                Log.Error("Could not play the ringtone", e);
            }
        }

        private void CallStateService_OnCallStateChanged(object sender, CallStateChangedEventArgs e)
        {
            // The reason is read on the thread that raised the event, so the status reflects the
            // state at that moment. Only SetCallStatus is moved to the UI thread, where the
            // controls must be changed.
            var status = GetCallStatus(callStateService.CallStateChangeReason);
            BeginInvoke((Action)(() => SetCallStatus(status)));
        }

        /// <summary>
        /// An ended call stays ended: the station's next call opens a window of its own.
        /// </summary>
        private void SetCallStatus(CallStatus status)
        {
            // None means nothing changed. Once the call has ended, a late event such as
            // AcceptedByRemote arriving after a decline is ignored.
            if (status == CallStatus.None || callStatus == CallStatus.TerminatedCall)
            {
                return;
            }

            callStatus = status;
            buttonController.SetCurrentCallStatus(status);
            // IncomingCall gets an empty status line; the blinking top label already shows that
            // the station is calling.
            statusLabel.Text = status == CallStatus.InConversation ? Resources.InCall : status == CallStatus.TerminatedCall ? Resources.CallEnded : string.Empty;
            UpdateCaptions();
            // Both InConversation and TerminatedCall silence the ringtone and stop the blinking.
            if (status != CallStatus.IncomingCall)
            {
                ringtone?.Stop();
                themeController.StopBlink();
            }

            if (status == CallStatus.TerminatedCall)
            {
                // Polling stops with the call, but the service is disposed only when the window
                // closes.
                callStateService.OnCallStateChanged -= CallStateService_OnCallStateChanged;
                (callStateService as PollingCallStateService)?.Stop();
                if (muted)
                {
                    // Unmutes the station's microphone gain that push-to-talk or the mute button
                    // left muted, so the next call does not start with a muted microphone.
                    RunAsync(() => SetMutedAsync(false));
                }
            }
        }

        private void UpdateCaptions()
        {
            // Left caption: Answer before the conversation, MicrophoneMute during it without
            // push-to-talk, and Talk or Talking with push-to-talk when muted or unmuted.
            leftLabel.Text = callStatus != CallStatus.InConversation ? Resources.Answer
                : !options.EnablePushToTalk ? Resources.MicrophoneMute
                : muted ? Resources.ButtonTalk : Resources.ButtonTalking;
            // Decline stays after the call has ended, because only InConversation shows HangUp.
            rightLabel.Text = callStatus == CallStatus.InConversation ? Resources.HangUp : Resources.Decline;
        }

        /// <summary>
        /// Disabled buttons raise nothing. In push-to-talk mode the microphone is open while the left button is held
        /// during the conversation; the other actions run when the button is released.
        /// </summary>
        private void ButtonController_OnEventButtonClicked(object sender, ButtonActionEventArgs e)
        {
            if (e.ButtonValue == ButtonValue.LeftButton && options.EnablePushToTalk && callStatus == CallStatus.InConversation)
            {
                // Pressing the button unmutes and releasing it mutes again. The two events thus
                // give hold to talk.
                RunAsync(() => SetMutedAsync(e.ButtonAction == ButtonAction.Released));
            }
            else if (e.ButtonAction == ButtonAction.Released)
            {
                switch (e.ButtonValue)
                {
                    case ButtonValue.LeftButton:
                        // The cast gives the conditional a common delegate type for the lambda and
                        // the method group. In the conversation the button toggles the mute;
                        // before it, the button answers.
                        RunAsync(callStatus == CallStatus.InConversation ? () => SetMutedAsync(!muted) : (Func<Task>)AnswerAsync);
                        break;
                    case ButtonValue.MiddleButton:
                        RunAsync(() => OpenDoorAsync(false));
                        break;
                    case ButtonValue.RightButton:
                        RunAsync(EndCallAsync);
                        break;
                }
            }
        }

        /// <summary>
        /// The client's two-way audio with the station takes the call; in push-to-talk mode the microphone starts muted.
        /// </summary>
        private async Task AnswerAsync()
        {
            // Answering only starts the audio. The status turns to InConversation when the call
            // state service reports that the call was accepted.
            ringtone?.Stop();
            // One of speaker and microphone may be null; the answer button is disabled only when
            // both are.
            new TwoWayAudio(station.Speaker, station.Microphone).Start();
            if (options.EnablePushToTalk)
            {
                await SetMutedAsync(true);
            }
        }

        private async Task SetMutedAsync(bool mute)
        {
            if (mute)
            {
                await microphoneGainControl.MuteAsync(camera);
            }
            else
            {
                await microphoneGainControl.UnmuteAsync(camera);
            }

            // The flag, button and caption change only after the device call succeeds. A failure
            // keeps the old state and shows through RunAsync.
            muted = mute;
            buttonController.SetMicrophoneStatus(mute);
            UpdateCaptions();
        }

        /// <summary>
        /// The station's access override event, where one is set, stands for the lock.
        /// </summary>
        private async Task OpenDoorAsync(bool extended)
        {
            // With an override event, normal and extended access trigger the same event, and the
            // access times are not used.
            if (actions.AccessOverrideTriggerEvent != null)
            {
                var triggerEvent = actions.AccessOverrideTriggerEvent;
                await TriggerAsync(new TriggerEventAction(triggerEvent.Id.ToString(), triggerEvent.Name, triggerEvent));
            }
            else
            {
                // The option values are seconds, so an access time of 5 opens the lock for a 5
                // second TimeSpan.
                await lockControl.OpenAsync(TimeSpan.FromSeconds(extended ? options.ExtendedAccessTimeValue : options.AccessTimeValue));
            }
        }

        private async Task EndCallAsync()
        {
            // When termination throws, the status is not touched and the error shows in the
            // message label.
            await callControlService.TerminateActiveCallAsync(callStateService.ActiveCallId);
            // Set without waiting for the call state event. The terminating event that follows is
            // ignored, because the call has already ended.
            SetCallStatus(CallStatus.TerminatedCall);
            if (options.EnableAutoCloseOnDecline)
            {
                Close();
            }
        }

        private async Task TriggerAsync(ICustomAction action)
        {
            try
            {
                // Failures are caught and logged here rather than left to RunAsync, so the user
                // sees the custom action failure message instead of the generic one.
                await action.TriggerAsync();
                messageLabel.Text = string.Format(Resources.CustomActionTriggeredMessage, action.DisplayName);
            }
            catch (Exception e)
            {
                Log.Error("Custom action failed", e);
                messageLabel.Text = Resources.CustomActionFailedErrorMessage;
            }
        }

        /// <summary>
        /// The door sensor drives the open door button's icon; the label shows the lock.
        /// </summary>
        private async Task UpdateDoorAsync()
        {
            try
            {
                var door = await lockControl.IsDoorOpenAsync();
                // Any other door state leaves the button's door icon as it was.
                if (door == DoorState.Open || door == DoorState.Closed)
                {
                    buttonController.SetDoorStatus(door == DoorState.Open ? DoorStatus.Open : DoorStatus.Closed);
                }

                doorLabel.Text = $"{Resources.DoorStatus}: {(await lockControl.IsLockOpenAsync()).AsDisplayString()}";
            }
            catch (FindLockException)
            {
                // Stopping here keeps a missing lock from being looked up again every second.
                // Rethrowing lets RunAsync show its message.
                doorTimer.Stop();
                throw;
            }
        }
    }
}
