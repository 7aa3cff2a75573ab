using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Properties;
using Telvonex.GardeDex.Vapix;
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;

namespace Telvonex.GardeDex.SimulateCall
{
    /// <summary>
    /// Lists the door stations in the simulate call window and places test calls. Only
    /// GetPopulatedList and MakeCallAsync touch the window's list (WPF); the work is done by
    /// GetDoorStations and CallAsync.
    /// </summary>
    internal class SimulateCallHandler
    {
        public event EventHandler EventServerEvent;

        /// <summary>
        /// Each step of a test call; the sender is the log line.
        /// </summary>
        public event EventHandler LogOutputEvent;

        /// <summary>
        /// One DeviceData per door station, named by its first camera, with its configuration
        /// error as tooltip and image.
        /// </summary>
        public void GetPopulatedList(ListView listView)
        {
            listView.Items.Clear();
            foreach (var station in GetDoorStations())
            {
                listView.Items.Add(new DeviceData
                {
                    NameDevice = GetName(station),
                    DeviceTooltip = station.ConfigurationError.AsDisplayString(),
                    ImageDevice = (BitmapImage)ImageHelper.ToBitmapImage(station.ConfigurationError == ConfigurationError.NoErrorsFound ? Resources.Green_OK_icon : Resources.Red_OK_icon),
                    CameraModelData = station,
                });
            }
        }

        public bool CaseInsensitiveContains(string text, string value, StringComparison comparison)
        {
            return text?.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// Calls the selected door station; nothing selected, nothing called.
        /// </summary>
        public Task MakeCallAsync(ListView listView)
        {
            var station = (listView.SelectedItem as DeviceData)?.CameraModelData;
            return station == null ? Task.CompletedTask : CallAsync(station);
        }

        /// <summary>
        /// The plug-in's door stations. A simulated call reaches the plug-in through the host's
        /// events, so when the host's event server cannot be reached EventServerEvent is raised
        /// (the stations are listed all the same).
        /// </summary>
        internal List<CameraModelData> GetDoorStations()
        {
            try
            {
                var alarmClientManager = new AlarmClientManager();
                foreach (var site in new SiteFinder().FindAll())
                {
                    alarmClientManager.GetAlarmClient(site.SiteId).GetEventLines(0, 1, new EventFilter { Conditions = new Condition[0] });
                }
            }
            catch (MIPException ex)
            {
                Tracker.Instance.TrackError("Event Server Not Reachable", ex);
                EventServerEvent?.Invoke(this, EventArgs.Empty);
            }

            return GardeDexDefinition.GetDoorStationInfo(false).ToList();
        }

        /// <summary>
        /// Makes the door station call, as a visitor pressing its call button would (TestNDSCaller
        /// sends the request for its model), and reports each step on LogOutputEvent.
        /// </summary>
        internal async Task CallAsync(CameraModelData station)
        {
            WriteLog(Resources.TestCallDebugOutputHeader);
            WriteLog($"{GetName(station)}: {station.Name} ({station.Model}), {station.ConfigurationError.AsDisplayString()}");
            try
            {
                WriteLog(Resources.StartCall);
                await new TestNDSCaller(station.Cameras[0].FQID).CallAsync(station.Model);
                WriteLog(Resources.TestCallOk);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Simulated Call Failed", ex);
                WriteLog(string.Format(Resources.TestCallErrorInfo, ex.Message));
            }
        }

        private static string GetName(CameraModelData station)
        {
            return station.Cameras[0].Name;
        }

        private void WriteLog(string line)
        {
            LogOutputEvent?.Invoke(line, EventArgs.Empty);
        }
    }
}
