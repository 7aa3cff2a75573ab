/*
 * Bundles the icons, preformatted date, time and duration text, and source objects for one call
 * history row; the constructor sets every property and all of them stay writable.
 */
using System.ComponentModel;
using System.Drawing;
using Telvonex.GardeDex.Client;

namespace Telvonex.GardeDex.CallHistory
{
    class CallHistoryDataStruct
    {
        /// <summary>
        /// Constructor of the structure,
        /// </summary>
	    public CallHistoryDataStruct(
			Image iconCallStatus,
			Image iconDoorStatus,
			string date,
			string time,
			string callDuration,
			CameraModelData cameraModelData,
			CallHistoryData callHistoryData)
        {
            this.CallStatusIcon = iconCallStatus;
            this.DoorStatusIcon = iconDoorStatus;
            this.Date = date;
            this.Time = time;
            this.CallDuration = callDuration;
            this.CameraModelData = cameraModelData;
            this.CallHistoryData = callHistoryData;
        }

        public Image CallStatusIcon { get; set; }
        public Image DoorStatusIcon { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string CallDuration { get; set; }
        public CameraModelData CameraModelData { get; set; }

        /// <summary>
        /// Browsable(false) hides the raw call data from property grids and from columns that data
        /// binding generates, while code can still reach it through the row.
        /// </summary>
        [Browsable(false)]
        public CallHistoryData CallHistoryData { get; set; }
    }
}
