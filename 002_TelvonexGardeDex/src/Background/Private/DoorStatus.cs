/*
 * Records one door state seen through a camera item, stamped with local time at construction. Only
 * HasSetOffAlarm stays publicly settable afterwards; the state, camera and time are fixed.
 */
using Telvonex.GardeDex.Vapix;

using System;

using VideoOS.Platform;

namespace Telvonex.GardeDex.Background.Private
{
    internal class DoorStatus
    {
        #region Constructors

        public DoorStatus(DoorState doorState, Item baseCamera)
        {
            // Local time, unlike the UTC stamp in AlarmManagerMutex.
            Timestamp = DateTime.Now;
            DoorState = doorState;
            BaseCamera = baseCamera;
            HasSetOffAlarm = false;
        }

        #endregion Constructors

        #region Properties

        public Item BaseCamera { get; private set; }
        public DoorState DoorState { get; private set; }
        public bool HasSetOffAlarm { get; set; }
        public DateTime Timestamp { get; private set; }

        #endregion Properties
    }
}
