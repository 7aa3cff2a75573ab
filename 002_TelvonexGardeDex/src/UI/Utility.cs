/*
 * Three enums name the visual states of a left, middle and right button, each with an explicit
 * integer value starting at zero.
 */
using VideoOS.Platform;

namespace Telvonex.GardeDex.UI
{
    internal enum LeftButton
    {
        Answer = 0,
        AnswerHover = 1,
        Mute = 2,
        MuteHover = 3,
        MuteActive = 4,
        MuteActiveHover = 5,
        /// <summary>
        /// Only the left button has an inactive state.
        /// </summary>
        Inactive = 6,
    }

    internal enum MiddleButton
    {
        Open = 0,
        OpenHover = 1,
        OpenActive = 2,
        OpenActiveHover = 3,
    }

    internal enum RightButton
    {
        Decline = 0,
        DeclineHover = 1,
    }
}
