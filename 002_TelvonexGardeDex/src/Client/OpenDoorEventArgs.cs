/*
 * Event data carrying a single flag, IsExtended, which only the constructor sets.
 */
using System;

namespace Telvonex.GardeDex.Client
{
    internal class OpenDoorEventArgs : EventArgs
    {
        public OpenDoorEventArgs(bool isExtended)
        {
            IsExtended = isExtended;
        }

        public bool IsExtended { get; }
    }
}
