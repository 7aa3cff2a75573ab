/*
 * Event data carrying a button value and a button action, both set once in the constructor and
 * read-only afterwards.
 */
using System;

namespace Telvonex.GardeDex.UI
{
    internal class ButtonActionEventArgs : EventArgs
    {
        public ButtonActionEventArgs(ButtonValue buttonValue, ButtonAction buttonAction)
        {
            ButtonValue = buttonValue;
            ButtonAction = buttonAction;
        }
        public ButtonValue ButtonValue { get; }
        public ButtonAction ButtonAction { get; }
    }
}
