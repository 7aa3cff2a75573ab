using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Properties;
using Telvonex.GardeDex.UI;
using Telvonex.GardeDex.Vapix;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.GardeDex.CallHistory
{
    /// <summary>
    /// The call history window: one row per call of every door station, newest first. A station that
    /// cannot be reached is named with its error above the list.
    /// </summary>
    internal class CallHistoryForm : Form
    {
        /// <summary>
        /// Read once: each read of a resource image makes a new bitmap.
        /// </summary>
        internal static readonly Image AnsweredIcon = Resources.IconAnsweredCall;
        internal static readonly Image DeclinedIcon = Resources.IconDeclinedCall;
        internal static readonly Image DoorOpenIcon = Resources.IconDoorOpen;
        internal static readonly Image DoorLockedIcon = Resources.IconDoorLocked;

        /// <summary>
        /// The newest "Output Activated" event lines read from the event log.
        /// </summary>
        private const int EventLinesToLoad = 1000;

        private readonly ThemeController themeController = new ThemeController();
        private readonly Label statusLabel = new Label { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(6) };
        private readonly DataGridView grid = new DataGridView
        {
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToResizeRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
            AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells,
            BorderStyle = BorderStyle.None,
            CellBorderStyle = DataGridViewCellBorderStyle.None,
            ColumnHeadersVisible = false,
            Dock = DockStyle.Fill,
            ReadOnly = true,
            RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
        };

        public CallHistoryForm()
        {
            var theme = themeController.GetTheme();
            var columnColors = themeController.GetColumnColors();
            Text = Resources.CallHistory;
            Size = new Size(560, 420);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = theme.BorderColor;
            ForeColor = theme.ForeColor;
            grid.BackgroundColor = themeController.DataGridBackground;
            grid.DefaultCellStyle.BackColor = columnColors.BackColor;
            grid.DefaultCellStyle.ForeColor = theme.ForeColor;
            grid.DefaultCellStyle.SelectionBackColor = theme.BackColor;
            grid.DefaultCellStyle.SelectionForeColor = theme.SelectedForeColor;
            grid.AlternatingRowsDefaultCellStyle.BackColor = columnColors.ForeColor;
            // The row's shown properties, in their order, are the columns; made here, as not every
            // host's generated columns show images.
            grid.AutoGenerateColumns = false;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(CallHistoryDataStruct)))
            {
                if (property.IsBrowsable)
                {
                    grid.Columns.Add(typeof(Image).IsAssignableFrom(property.PropertyType)
                        ? new DataGridViewImageColumn { DataPropertyName = property.Name, Name = property.Name }
                        : new DataGridViewTextBoxColumn { DataPropertyName = property.Name, Name = property.Name });
                }
            }
            Controls.Add(grid);
            Controls.Add(statusLabel);
            Load += (sender, e) => Reload();
            FormClosed += (sender, e) => themeController.Dispose();
        }

        /// <summary>
        /// The latest reading of the calls; done when the list shows them.
        /// </summary>
        internal Task Reloading { get; private set; }

        /// <summary>
        /// Reads the calls of every door station and the lock open times again in the background, then
        /// shows them on the window's thread.
        /// </summary>
        internal void Reload()
        {
            statusLabel.Text = Resources.UpdatingCallHistory;
            statusLabel.ForeColor = ForeColor;
            statusLabel.Visible = true;
            Reloading = Task.Run(async () =>
            {
                var errors = new List<string>();
                var rows = await ReadRowsAsync(errors);
                Invoke((Action)(() =>
                {
                    grid.DataSource = rows;
                    statusLabel.Text = string.Join(Environment.NewLine, errors);
                    statusLabel.ForeColor = themeController.GetTelvonexRed();
                    statusLabel.Visible = errors.Count > 0;
                }));
            });
        }

        /// <summary>
        /// One grid row: the call is answered when it was accepted or ended after being accepted
        /// (reason AcceptedByRemote, AcceptedByDevice or Terminated), and the door was opened during it
        /// when a lock open time lies between its start and its stop (now while it goes on). The date
        /// is Today, Yesterday or the date of its start, in local time.
        /// </summary>
        internal static CallHistoryDataStruct CreateRow(CallStatusData call, CameraModelData station, IEnumerable<DateTime> lockOpenTimes, DateTime today)
        {
            var data = new CallHistoryData
            {
                StartDate = call.StartTime,
                StopDate = call.StopTime,
                Answered = Enum.TryParse(call.CallStateReason, out CallStateChangeReason reason)
                    && (reason == CallStateChangeReason.AcceptedByRemote || reason == CallStateChangeReason.AcceptedByDevice || reason == CallStateChangeReason.Terminated),
            };
            var stop = call.StopTime ?? DateTime.UtcNow;
            var lockOpened = lockOpenTimes.Any(time => time >= call.StartTime && time <= stop);
            var day = data.StartDate.ToLocalTime().Date;
            var date = day == today ? Resources.Today : day == today.AddDays(-1) ? Resources.Yesterday : data.DateString;
            return new CallHistoryDataStruct(data.Answered ? AnsweredIcon : DeclinedIcon, lockOpened ? DoorOpenIcon : DoorLockedIcon,
                date, data.TimeString, data.Duration.ToString(@"hh\:mm\:ss"), station, data);
        }

        /// <summary>
        /// The rows of all door stations, newest first; a station that cannot be read adds its error.
        /// </summary>
        private static async Task<List<CallHistoryDataStruct>> ReadRowsAsync(List<string> errors)
        {
            var rows = new List<CallHistoryDataStruct>();
            var alarmHistoryController = new AlarmHistoryController();
            alarmHistoryController.ReloadClientAlarms(EventLinesToLoad, null);
            foreach (var station in GardeDexDefinition.GetDoorStationInfo(false))
            {
                try
                {
                    var calls = await new Vapix.CallHistory().GetCallHistoryListAsync(station.Cameras[0].FQID);
                    var lockOpenTimes = station.Outputs.SelectMany(alarmHistoryController.GetLockOpenTimes).ToList();
                    rows.AddRange(calls.Select(call => CreateRow(call, station, lockOpenTimes, DateTime.Today)));
                }
                catch (Exception e)
                {
                    Log.Error("Failed to read the call history of " + station.Name, e);
                    errors.Add($"{station.Name}: {Resources.NotAbleToGetData} ({e.Message})");
                }
            }

            return rows.OrderByDescending(row => row.CallHistoryData.StartDate).ToList();
        }
    }
}
