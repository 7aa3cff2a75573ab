/*
 * Drives the look and input of a three-button call panel plus a maximize button. The call status,
 * an answer-allowed flag, the door status, the microphone mute state and mouse hover feed
 * per-button states, and every icon is redrawn from them together. The left and right states
 * follow the call status, while the middle state changes only through access disabling and hover.
 * Presses and releases on a button that is not disabled are raised as separate Pressed and
 * Released events, so listeners can act while a button is held, not just when it is clicked.
 */
using Telvonex.GardeDex.Properties;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Client;
using Theme = VideoOS.Platform.Client.Theme;

namespace Telvonex.GardeDex.UI
{

    internal class ButtonController : IDisposable
    {

        private readonly Button leftButton;
        private readonly Button middleButton;
        private readonly Button rightButton;
        private readonly Button maximizeButton;
        private readonly ToolTip toolTip;
        private readonly Theme theme;
        /// <summary>
        /// When set, an unmuted conversation shows a talk icon on the left button instead of a mute
        /// toggle icon.
        /// </summary>
        private readonly bool isPushToTalkMode;

        private CallStatus currentCallStatus;
        /// <summary>
        /// Starts Closed, so the middle button shows its active open icon until told otherwise.
        /// </summary>
        private DoorStatus doorStatus = DoorStatus.Closed;

        /// <summary>
        /// Normal, Hover or Disable; Disable blocks hover changes and mouse events for that button.
        /// </summary>
        private ButtonState leftButtonState;
        private ButtonState middleButtonState;
        private ButtonState rightButtonState;

        private bool microphoneMuted;
        /// <summary>
        /// Consulted only for an incoming call, where false disables the left (answer) button.
        /// </summary>
        private bool canAnswer = true;

        private bool disposed;

        public ButtonController(Theme theme, bool isPushToTalkMode, Button leftButton, Button middleButton, Button rightButton, Button maximizeButton)
        {
            this.theme = theme;
            this.isPushToTalkMode = isPushToTalkMode;

            this.leftButton = leftButton;
            this.middleButton = middleButton;
            this.rightButton = rightButton;
            this.maximizeButton = maximizeButton;

            // An AutomaticDelay of zero sets the initial and reshow delays to zero, so the access
            // tooltip appears at once.
            toolTip = new ToolTip
            {
                AutomaticDelay = 0
            };

            // Only the three call buttons are wired; the maximize button gets no handlers here and
            // only has its image set.
            this.leftButton.MouseDown += Button_MouseDown;
            this.middleButton.MouseDown += Button_MouseDown;
            this.rightButton.MouseDown += Button_MouseDown;

            this.leftButton.MouseUp += Button_MouseUp;
            this.middleButton.MouseUp += Button_MouseUp;
            this.rightButton.MouseUp += Button_MouseUp;

            this.leftButton.MouseEnter += Button_Hover;
            this.leftButton.MouseLeave += Button_Leave;
            this.middleButton.MouseEnter += Button_Hover;
            this.middleButton.MouseLeave += Button_Leave;
            this.rightButton.MouseEnter += Button_Hover;
            this.rightButton.MouseLeave += Button_Leave;

            // Applies the initial status through the same change check and state update as later
            // calls.
            SetCurrentCallStatus(CallStatus.Initializing);
        }

        public event EventHandler<ButtonActionEventArgs> OnEventButtonClicked;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Redraws only on a real change; the door status affects only the middle button's icon.
        /// </summary>
        public void SetDoorStatus(DoorStatus doorStatus)
        {
            if (doorStatus != this.doorStatus)
            {
                this.doorStatus = doorStatus;
                UpdateButtonIcons();
            }
        }
    
        /// <summary>
        /// Set current call status. Will disable buttons that are not available in the current status or update icons
        /// to reflect that status.
        /// </summary>
        public void SetCurrentCallStatus(CallStatus currentCallStatus)
        {
            // An unchanged status skips the redraw, so hover states set since the last change are
            // kept.
            if (currentCallStatus != this.currentCallStatus)
            {
                this.currentCallStatus = currentCallStatus;
                UpdateButtonStates();
            }
        }

        /// <summary>
        /// The icon shows the available action, minimize when maximized and maximize otherwise,
        /// tinted with the theme's text color.
        /// </summary>
        public void SetMaximized(bool isMaximized)
        {
            maximizeButton.Image = isMaximized
                ? ImageManipulator.Colorize(Resources.Minimize18x18, theme.TextColor)
                : ImageManipulator.Colorize(Resources.Maximize18x18, theme.TextColor);
        }

        /// <summary>
        /// Recomputes all states at once, which also resets a hovered left or right button to
        /// Normal or Disable.
        /// </summary>
        public void DisableAnswer(bool disable)
        {
            canAnswer = !disable;
            UpdateButtonStates();
        }

        /// <summary>
        /// Sets the middle state directly, so it applies under any call status; the empty tooltip
        /// removes the hint when access is enabled again. Re-enabling sets Normal even while the
        /// mouse is over the button, until the next MouseEnter.
        /// </summary>
        public void DisableAccess(bool disable)
        {
            SetState(ButtonValue.MiddleButton, disable ? ButtonState.Disable : ButtonState.Normal);
            toolTip.SetToolTip(middleButton, disable ? Resources.AccessButtonDisabledTooltip : string.Empty);
            UpdateButtonIcons();
        }

        /// <summary>
        /// Redraws only on a change; the mute state affects the left icon only during a
        /// conversation.
        /// </summary>
        internal void SetMicrophoneStatus(bool isMuted)
        {
            if (isMuted != microphoneMuted)
            {
                microphoneMuted = isMuted;
                UpdateButtonIcons();
            }
        }

        /// <summary>
        /// Only the tooltip is owned and disposed here, because the buttons belong to the caller; a
        /// repeated call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                toolTip?.Dispose();
            }

            disposed = true;
        }

        private ButtonState GetState(ButtonValue buttonValue)
        {
            switch (buttonValue)
            {
                case ButtonValue.LeftButton: return leftButtonState;
                case ButtonValue.MiddleButton: return middleButtonState;
                case ButtonValue.RightButton: return rightButtonState;
                default: throw new InvalidOperationException("Button not found");
            }
        }

        private void SetState(ButtonValue buttonValue, ButtonState state)
        {
            switch (buttonValue)
            {
                case ButtonValue.LeftButton: leftButtonState = state; break;
                case ButtonValue.MiddleButton: middleButtonState = state; break;
                case ButtonValue.RightButton: rightButtonState = state; break;
                default: throw new InvalidOperationException("Button not found");
            }
        }

        /// <summary>
        /// Compares by reference against the three wired buttons; any other sender throws.
        /// </summary>
        private ButtonValue GetButtonValue(object sender)
        {
            if (sender == leftButton) return ButtonValue.LeftButton;
            if (sender == middleButton) return ButtonValue.MiddleButton;
            if (sender == rightButton) return ButtonValue.RightButton;
            throw new InvalidOperationException("Button not found");
        }

        /// <summary>
        /// A disabled button ignores hover, so its inactive icon never switches to a hover image.
        /// </summary>
        private void Button_Hover(object sender, EventArgs e)
        {
            var buttonValue = GetButtonValue(sender);
            if (GetState(buttonValue) != ButtonState.Disable)
            {
                SetState(buttonValue, ButtonState.Hover);
                UpdateButtonIcons();
            }
        }

        private void Button_Leave(object sender, EventArgs e)
        {
            var buttonValue = GetButtonValue(sender);
            if (GetState(buttonValue) != ButtonState.Disable)
            {
                SetState(buttonValue, ButtonState.Normal);
                UpdateButtonIcons();
            }
        }

        /// <summary>
        /// Sets only the left and right states; a status outside these four cases keeps their
        /// previous states, but the icons are still redrawn.
        /// </summary>
        private void UpdateButtonStates()
        {
            switch (currentCallStatus)
            {
                case CallStatus.Initializing:
                    leftButtonState = ButtonState.Disable;
                    rightButtonState = ButtonState.Disable;
                    break;
                case CallStatus.IncomingCall:
                    // Answering can be blocked while a call is ringing: with canAnswer false the
                    // left button is disabled but decline stays active.
                    leftButtonState = canAnswer ? ButtonState.Normal : ButtonState.Disable;
                    rightButtonState = ButtonState.Normal;
                    break;
                case CallStatus.InConversation:
                    leftButtonState = ButtonState.Normal;
                    rightButtonState = ButtonState.Normal;
                    break;
                case CallStatus.TerminatedCall:
                    leftButtonState = ButtonState.Disable;
                    rightButtonState = ButtonState.Disable;
                    break;
            }
            UpdateButtonIcons();
        }

        /// <summary>
        /// Door, mute and state changes each affect different icons, so all three are redrawn
        /// together to keep them consistent.
        /// </summary>
        private void UpdateButtonIcons()
        {
            UpdateLeftButtonIcon();
            UpdateMiddleButtonIcon();
            UpdateRightButtonIcon();
        }


        private void UpdateLeftButtonIcon()
        {
            // During a conversation the left button becomes a microphone control, so its icon
            // comes from the mute flags instead of the answer icons.
            if (currentCallStatus == CallStatus.InConversation)
            {
                // In push-to-talk mode, muted shows the mute icon and talking shows the talk icon,
                // which has no hover variant; e.g. unmuted while hovering still gives
                // ButtonTalk_64x64.
                if (isPushToTalkMode)
                {
                    if (microphoneMuted)
                    {
                        leftButton.Image = leftButtonState == ButtonState.Hover
                            ? Resources.ButtonMuteHover
                            : Resources.ButtonMute;
                    }
                    else
                    {
                        leftButton.Image = Resources.ButtonTalk_64x64;
                    }
                }
                else
                {
                    // In toggle mode, muted shows the active mute icon to signal that mute is on.
                    if (microphoneMuted)
                    {
                        leftButton.Image = leftButtonState == ButtonState.Hover
                            ? Resources.ButtonMuteActiveHover
                            : Resources.ButtonMuteActive;
                    }
                    else
                    {
                        leftButton.Image = leftButtonState == ButtonState.Hover
                            ? Resources.ButtonMuteHover
                            : Resources.ButtonMute;
                    }
                }
            }
            else
            {
                switch (leftButtonState)
                {
                    case ButtonState.Normal:
                        leftButton.Image = Resources.ButtonAnswer;
                        break;
                    case ButtonState.Hover:
                        leftButton.Image = Resources.ButtonAnswerHover;
                        break;
                    case ButtonState.Disable:
                        leftButton.Image = Resources.ButtonAnswerInactive;
                        break;
                }
            }
        }

        private void UpdateMiddleButtonIcon()
        {
            // Disabled takes precedence over the door status; with the door Closed the open icon
            // is shown active, otherwise the plain open icon.
            if (middleButtonState == ButtonState.Disable)
            {
                middleButton.Image = Resources.ButtonOpenInactive;
            }
            else if (doorStatus == DoorStatus.Closed)
            {
                middleButton.Image = middleButtonState == ButtonState.Hover
                    ? Resources.ButtonOpenActiveHover
                    : Resources.ButtonOpenActive;
            }
            else
            {
                middleButton.Image = middleButtonState == ButtonState.Hover
                    ? Resources.ButtonOpenHover
                    : Resources.ButtonOpen;
            }
        }

        private void UpdateRightButtonIcon()
        {
            // Decline icons follow only the right button's state, not the call status.
            switch (rightButtonState)
            {
                case ButtonState.Normal:
                    rightButton.Image = Resources.ButtonDecline;
                    break;
                case ButtonState.Hover:
                    rightButton.Image = Resources.ButtonDeclineHover;
                    break;
                case ButtonState.Disable:
                    rightButton.Image = Resources.ButtonDeclineInactive;
                    break;
            }
        }

        /// <summary>
        /// Disabled buttons send no press; enabled ones send Pressed here and Released on mouse up,
        /// which supports hold-to-act uses such as push-to-talk.
        /// </summary>
        private void Button_MouseDown(object sender, MouseEventArgs e)
        {
            var buttonValue = GetButtonValue(sender);
            if (GetState(buttonValue) != ButtonState.Disable)
            {
                OnEventButtonClicked?.Invoke(this, new ButtonActionEventArgs(buttonValue, ButtonAction.Pressed));
            }
        }

        /// <summary>
        /// A button disabled between press and release sends no Released, so a listener can see
        /// Pressed without a matching Released.
        /// </summary>
        private void Button_MouseUp(object sender, MouseEventArgs e)
        {
            var buttonValue = GetButtonValue(sender);
            if (GetState(buttonValue) != ButtonState.Disable)
            {
                OnEventButtonClicked?.Invoke(this, new ButtonActionEventArgs(buttonValue, ButtonAction.Released));
            }
        }
    }
}
