// Example that plays the host client's part (not the real client): the door station plug-in's call history. With the
// door station stand-in in-process it makes a few calls (answered; declined while ringing; missed; answered, with the
// door opened through the host), shows the toolbar button, presses it as the client does and prints the rows of the
// call history window; it presses it again with the station unreachable, and last it turns the ShowCallHistoryButton
// option off and loads the plug-in again, whose button is then hidden (the option is turned back on at the end).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DoorStation;
using Telvonex.GardeDex;
using Telvonex.GardeDex.CallHistory;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace SmartClient
{
    public static class CallHistoryJob
    {
        /// <summary>
        /// Options: --station-port N runs the door station stand-in in-process on N, the port of the station's address in
        /// the site; --hold S keeps the window open S seconds each time it has listed the calls (for a screenshot).
        /// </summary>
        public static void Run(PluginDefinition definition, Options options)
        {
            var station = GardeDexDefinition.GetDoorStationInfo(false).FirstOrDefault() ?? throw new ArgumentException("no door station in the site");
            // The call window is not part of this job (not stored).
            GardeDexDefinition.ConfigStore.Options.EnablePluginPopup = false;
            var plugin = definition.WorkSpaceToolbarPlugins.Single();
            var button = plugin.GenerateWorkSpaceToolbarPluginInstance();
            button.Init(null);
            Print(plugin, button);
            var hold = TimeSpan.FromSeconds(double.Parse(options.Get("hold") ?? "0"));

            var server = DoorStations.StartStation(options.Get("station-port"), station, line => false);
            MakeCalls(server, station);
            foreach (var call in server.Calls)
            {
                Console.WriteLine("[door station] " + call);
            }
            foreach (var line in File.ReadAllLines(Path.Combine(SiteFolder.Path, "events.log")))
            {
                Console.WriteLine("[event log] " + line);
            }
            Print(plugin, button);

            Console.WriteLine("> press the call history button");
            button.Activate();
            var form = Application.OpenForms.OfType<CallHistoryForm>().Single();
            ShowWindow(form, hold);
            Print(plugin, button);

            server.Dispose();
            Console.WriteLine("> the door station is stopped; press the call history button again");
            button.Activate();
            ShowWindow(form, hold);
            form.Close();

            Console.WriteLine("> turn the option ShowCallHistoryButton off and load the plug-in again");
            GardeDexDefinition.ConfigStore.Load();
            GardeDexDefinition.ConfigStore.Options.ShowCallHistoryButton = false;
            GardeDexDefinition.ConfigStore.Save();
            definition.Close();
            definition = Program.CreateDefinition(DoorStations.DefinitionType);
            plugin = definition.WorkSpaceToolbarPlugins.Single();
            button = plugin.GenerateWorkSpaceToolbarPluginInstance();
            button.Init(null);
            Print(plugin, button);
            GardeDexDefinition.ConfigStore.Options.ShowCallHistoryButton = true;
            GardeDexDefinition.ConfigStore.Save();
            definition.Close();
        }

        /// <summary>
        /// An answered call, a declined one (ended while ringing), a missed one (nobody answers within the ring time) and
        /// an answered one during which the operator opens the door (the plug-in's LockControl pulses the lock output
        /// through the host).
        /// </summary>
        private static void MakeCalls(DoorStationServer server, CameraModelData station)
        {
            var camera = station.Cameras.First().FQID;
            var callControl = new CallControlService(camera);
            var id = server.Ring();
            server.Answer(id);
            Thread.Sleep(1500);
            callControl.TerminateActiveCallAsync(id).Wait();

            callControl.TerminateActiveCallAsync(server.Ring()).Wait();

            server.RingTimeout = TimeSpan.FromSeconds(1);
            server.Ring();
            Program.Pump(() => server.CurrentCall == null, 5);

            id = server.Ring();
            server.Answer(id);
            Thread.Sleep(500);
            using (var lockControl = new LockControl(camera))
            {
                lockControl.OpenAsync(TimeSpan.FromSeconds(1)).Wait();
            }
            Thread.Sleep(2000);
            callControl.TerminateActiveCallAsync(id).Wait();
        }

        private static void Print(WorkSpaceToolbarPlugin plugin, WorkSpaceToolbarPluginInstance button)
        {
            Console.WriteLine($"Toolbar button \"{plugin.Name}\": title \"{button.Title}\", visible {button.Visible} (missed calls {GardeDexDefinition.GlobalUnhandledCalls})");
        }

        /// <summary>
        /// Runs the window's messages until it has listed the calls, prints what it shows, and holds it open.
        /// </summary>
        private static void ShowWindow(CallHistoryForm form, TimeSpan hold)
        {
            Program.Pump(() => form.Reloading.IsCompleted, 30);
            var status = form.Controls.OfType<Label>().Single();
            var grid = form.Controls.OfType<DataGridView>().Single();
            Console.WriteLine($"[window] \"{form.Text}\", {grid.Rows.Count} row(s)" + (status.Visible ? ", message: " + status.Text : string.Empty));
            foreach (DataGridViewRow row in grid.Rows)
            {
                string Cell(string name) => row.Cells[name].FormattedValue?.ToString();
                var call = row.Cells["CallStatusIcon"].Value == CallHistoryForm.AnsweredIcon ? "answered" : "declined";
                var door = row.Cells["DoorStatusIcon"].Value == CallHistoryForm.DoorOpenIcon ? "door opened" : "door locked";
                Console.WriteLine($"[window]   {call,-8}  {door,-11}  {Cell("Date")}  {Cell("Time")}  {Cell("CallDuration")}  {Cell("CameraModelData")}");
            }
            Console.WriteLine("[window] listed");
            Program.Pump(null, hold.TotalSeconds);
        }
    }
}
