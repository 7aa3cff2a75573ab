/*
 * Holds one call's start time, optional stop time and answered flag, and derives a duration and
 * local date and time strings for display.
 */
using System;

namespace Telvonex.GardeDex.CallHistory
{
    internal class CallHistoryData
    {
        public DateTime StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        /// <summary>
        /// Zero while there is no stop time; otherwise stop minus start, e.g. 10:00:00 to 10:02:30
        /// gives 2 minutes 30 seconds.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (!StopDate.HasValue)
                {
                    return TimeSpan.FromSeconds(0);
                }

                return StopDate.Value - StartDate;
            }
        }

        public string TimeString
        {
            get
            {
                return this.StartDate.ToLocalTime().ToLongTimeString();
            }
        }

        public string DateString
        {
            get
            {
                return this.StartDate.ToLocalTime().ToShortDateString();
            }
        }

        public bool Answered { get; set; }

    }
}
