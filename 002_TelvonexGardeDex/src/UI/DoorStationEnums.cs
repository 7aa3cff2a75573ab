/*
 * Enums for the door-station UI: which of three buttons, its look, pressed or released, door and
 * call status, and which open action applies.
 */
namespace Telvonex.GardeDex.UI
{
    internal enum ButtonValue
    {
        LeftButton, MiddleButton, RightButton
    }

    internal enum ButtonState
    {
        Normal, Hover, Disable
    }

    internal enum ButtonAction
    {
        Pressed, Released
    }

    /// <summary>
    /// Byte-backed, so the value fits one byte; Open is 0 and Closed is 1 by declaration order.
    /// </summary>
    internal enum DoorStatus : byte
    {
        Open, Closed
    }

    internal enum CallStatus : byte
    {
        None, Initializing, IncomingCall, InConversation, TerminatedCall
    }

    internal enum OpenButtons : byte
    {
        OpenButton, OpenExtendedButton, StartCall
    }
}
