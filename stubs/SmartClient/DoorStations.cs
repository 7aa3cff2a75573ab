// Example that plays the host client's part (not the real client): the door station plug-in. It shows the door
// stations the plug-in found, its toolbar button, and each call state change the plug-in's call monitoring reports
// while the door station rings, is answered and hangs up.
// The sample site doorsite/ names a door station at http://127.0.0.1:18090/: start the door station stand-in on port
// 18090 (in-process with --station-port 18090, or as DoorStation.exe 18090 <site> <metadata guid>).
// The command "callwindow" (RunCallWindow) shows the plug-in's call window and presses its buttons; doorsite-nolock/ is
// the same site with no lock output on the door station.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DoorStation;
using Telvonex.GardeDex;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Options;
using Telvonex.GardeDex.Options.PopupConfig;
using Telvonex.GardeDex.UI;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace SmartClient
{
    public static class DoorStations
    {
        public const string DefinitionType = "Telvonex.GardeDex.GardeDexDefinition, Telvonex.GardeDex";

        /// <summary>
        /// Options: --station-port N starts the door station stand-in in-process; --do ring|answer|hangup|wait (repeatable)
        /// runs those steps, each ring/answer/hangup followed by waiting for the state change it causes; without --do the
        /// commands come from stdin.
        /// </summary>
        public static void Run(PluginDefinition definition, Options options)
        {
            Console.WriteLine($"Door station support: {GardeDexDefinition.GetEnableDoorStationSupport()}, definition error: {GardeDexDefinition.GetError()}");
            var stations = GardeDexDefinition.GetDoorStationInfo(false).ToList();
            stations.ForEach(Print);
            foreach (var plugin in definition.WorkSpaceToolbarPlugins)
            {
                var button = plugin.GenerateWorkSpaceToolbarPluginInstance();
                button.Init(null);
                Console.WriteLine($"Toolbar button \"{plugin.Name}\": title \"{button.Title}\", visible {button.Visible}");
            }

            var station = stations.FirstOrDefault() ?? throw new ArgumentException("no door station in the site");
            var changed = new AutoResetEvent(false);
            foreach (var s in stations)
            {
                if (MetadataCallStateMonitor.TryGetCallStateService(s.Metadata, out var service))
                {
                    service.OnCallStateChanged += (sender, e) =>
                    {
                        Console.WriteLine($"[call state] {((Item)((CallStateChangedEventArgs)e).UserData).Name}: call {service.ActiveCallId}, reason {service.CallStateChangeReason}, "
                            + $"direction {service.ActiveCallDirection}, extension {service.ActiveCallExtension}");
                        changed.Set();
                    };
                }
            }

            var server = StartStation(options.Get("station-port"), station, line => true);

            // The plug-in's call monitoring starts its live metadata sources in the background.
            Thread.Sleep(500);
            try
            {
                var commands = options.GetAll("do").ToList();
                foreach (var command in commands.Any() ? commands : ReadCommands())
                {
                    changed.Reset();
                    if (Execute(command, station, server) && !changed.WaitOne(TimeSpan.FromSeconds(10)))
                    {
                        Console.WriteLine("no call state change within 10 s");
                    }
                }
            }
            finally
            {
                server?.Dispose();
                definition.Close();
            }
        }

        /// <summary>
        /// The call window, on the client's UI thread (run under Xvfb). The door station stand-in runs in-process on
        /// --station-port N. Options: --option Name=value (repeatable) sets a plug-in option for this run (e.g.
        /// EnablePushToTalk=true); --action "event name" (repeatable) and --access-event "event name" set the station's
        /// custom actions and access override (user-defined events of the site); --ring-timeout S is the stand-in's
        /// ring time. Steps (--do, repeatable), each followed by what it caused: ring [extension] | answer | mute |
        /// unmute | talk | release (push to talk: hold and let go) | open | extended | action name | hangup | missed
        /// (waits for the call to ring out) | close | hold seconds.
        /// </summary>
        public static void RunCallWindow(Options options)
        {
            // The client's UI thread: the plug-in opens its call windows there.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var definition = Program.CreateDefinition(DefinitionType);
            var station = GardeDexDefinition.GetDoorStationInfo(false).FirstOrDefault() ?? throw new ArgumentException("no door station in the site");
            Print(station);
            foreach (var option in options.GetAll("option").Select(o => o.Split('=')))
            {
                var property = typeof(GardeDexConfig).GetProperty(option[0]);
                property.SetValue(GardeDexDefinition.ConfigStore.Options, Convert.ChangeType(option[1], property.PropertyType, CultureInfo.InvariantCulture));
            }

            // The type TriggerEvent is compiled into both plug-ins: the door station plug-in's is taken through its actions.
            var eventType = typeof(PopupAssociatedActions).GetProperty(nameof(PopupAssociatedActions.AccessOverrideTriggerEvent)).PropertyType;
            object Event(string name)
            {
                var triggerEvent = Activator.CreateInstance(eventType);
                eventType.GetProperty("Id").SetValue(triggerEvent, Program.FindItem(name, Kind.TriggerEvent).FQID.ObjectId);
                eventType.GetProperty("Name").SetValue(triggerEvent, name);
                return triggerEvent;
            }
            var customEvents = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(eventType));
            options.GetAll("action").ToList().ForEach(name => customEvents.Add(Event(name)));
            var popupSettings = new PopupCameraSettingService();
            var popupConfiguration = popupSettings.Load();
            popupConfiguration.Actions[station.Cameras.First().FQID] = (PopupAssociatedActions)Activator.CreateInstance(typeof(PopupAssociatedActions),
                options.Get("access-event") == null ? null : Event(options.Get("access-event")), customEvents);
            popupSettings.Save(popupConfiguration);
            var plugin = definition.WorkSpaceToolbarPlugins.Single();
            var toolbar = plugin.GenerateWorkSpaceToolbarPluginInstance();
            toolbar.Init(null);
            Console.WriteLine($"Toolbar button \"{plugin.Name}\": title \"{toolbar.Title}\"");

            // The window asks for the door and lock state every second: those requests are left out.
            var server = StartStation(options.Get("station-port"), station, line => !line.Contains("check=") && !line.Contains("group=IOPort"));
            server.RingTimeout = TimeSpan.FromSeconds(double.Parse(options.Get("ring-timeout") ?? "30", CultureInfo.InvariantCulture));
            // The plug-in's call monitoring starts its live metadata sources in the background.
            Program.Pump(null, 0.5);
            try
            {
                foreach (var command in options.GetAll("do"))
                {
                    Step(command, server, toolbar);
                }
            }
            finally
            {
                Application.OpenForms.OfType<CallWindow>().ToList().ForEach(w => w.Close());
                server.Dispose();
                definition.Close();
            }
        }

        /// <summary>
        /// Does one step as the visitor or the user would, waits for what it causes and prints the station, the new
        /// event log lines and the window.
        /// </summary>
        private static void Step(string command, DoorStationServer server, WorkSpaceToolbarPluginInstance toolbar)
        {
            const int ButtonDown = 0x201, ButtonUp = 0x202;
            var words = command.Split(new[] { ' ' }, 2);
            var window = Application.OpenForms.OfType<CallWindow>().LastOrDefault();
            var eventCount = EventLines().Length;
            var missed = GardeDexDefinition.GlobalUnhandledCalls;
            Console.WriteLine("> " + command);
            switch (words[0])
            {
                case "ring":
                    var previous = window;
                    server.Ring(words.Length > 1 ? words[1] : DoorStationServer.DefaultExtension);
                    Program.Pump(() => (window = Application.OpenForms.OfType<CallWindow>().LastOrDefault()) != previous && window?.Status == CallStatus.IncomingCall);
                    break;
                case "answer":
                    Press(window, "LeftButton", ButtonDown, ButtonUp);
                    Program.Pump(() => server.CurrentCallState == "Active" && window.Status == CallStatus.InConversation);
                    break;
                case "mute":
                case "release":
                    Press(window, "LeftButton", words[0] == "mute" ? ButtonDown : 0, ButtonUp);
                    Program.Pump(() => server.InputGain == "mute");
                    break;
                case "unmute":
                case "talk":
                    Press(window, "LeftButton", ButtonDown, words[0] == "unmute" ? ButtonUp : 0);
                    Program.Pump(() => server.InputGain != "mute");
                    break;
                case "open":
                    Press(window, "MiddleButton", ButtonDown, ButtonUp);
                    Program.Pump(() => EventLines().Length > eventCount, 3);
                    Console.WriteLine(EventLines().Length > eventCount ? "[window] the door opener was used" : "[window] the open door button did nothing");
                    break;
                case "extended":
                    ((Button)window.Controls["ExtendedButton"]).PerformClick();
                    Program.Pump(() => EventLines().Length > eventCount, 3);
                    break;
                case "action":
                    window.Controls.OfType<Button>().Single(b => b.Text == words[1]).PerformClick();
                    Program.Pump(() => EventLines().Length > eventCount, 3);
                    break;
                case "hangup":
                    Press(window, "RightButton", ButtonDown, ButtonUp);
                    Program.Pump(() => server.CurrentCall == null && (window.IsDisposed || window.Status == CallStatus.TerminatedCall));
                    break;
                case "missed":
                    Program.Pump(() => GardeDexDefinition.GlobalUnhandledCalls > missed, server.RingTimeout.TotalSeconds + 10);
                    break;
                case "close":
                    ((Button)window.Controls["CloseButton"]).PerformClick();
                    break;
                case "hold":
                    Console.WriteLine("[hold]");
                    Program.Pump(null, double.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("unknown step: " + command);
                    break;
            }

            // Lets the window show what the step caused.
            Program.Pump(null, 0.3);
            Console.WriteLine($"[door station] call {server.Calls.FirstOrDefault()?.CallId ?? "-"}: {server.CurrentCallState}, "
                + $"lock {(server.LockOpen ? "open" : "locked")}, input gain {server.InputGain}");
            EventLines().Skip(eventCount).ToList().ForEach(line => Console.WriteLine("[event log] " + line));
            if (window == null || window.IsDisposed)
            {
                Console.WriteLine("[window] closed");
            }
            else
            {
                string Text(string name) => window.Controls[name].Text;
                var actions = window.Controls.OfType<Button>().Where(b => b.Text.Length > 0).Select(b => $"[{b.Text}{(b.Enabled ? "" : ", disabled")}]");
                Console.WriteLine($"[window] \"{window.Text}\" {window.Status}: top \"{Text("TopLabel")}\", status \"{Text("StatusLabel")}\", "
                    + $"buttons [{Text("LeftLabel")}] [{Text("MiddleLabel")}] [{Text("RightLabel")}] {string.Join(" ", actions)}, "
                    + $"\"{Text("DoorLabel")}\", message \"{Text("MessageLabel")}\"");
            }
            if (GardeDexDefinition.GlobalUnhandledCalls != missed)
            {
                Console.WriteLine($"Missed calls {GardeDexDefinition.GlobalUnhandledCalls}; toolbar button title \"{toolbar.Title}\"");
            }
        }

        /// <summary>
        /// Sends the button what a left click sends it (0: nothing): ButtonController acts on the mouse going down and
        /// up, which PerformClick does not raise.
        /// </summary>
        private static void Press(Form window, string name, int down, int up)
        {
            var button = window.Controls[name];
            foreach (var message in new[] { down, up }.Where(m => m != 0))
            {
                var m = Message.Create(button.Handle, message, (IntPtr)(message == down ? 1 : 0), (IntPtr)((10 << 16) | 10));
                button.WindowTarget.OnMessage(ref m);
            }
        }

        private static string[] EventLines()
        {
            var path = Path.Combine(SiteFolder.Path, "events.log");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        /// <summary>
        /// Starts the door station stand-in in-process on the port (none without a port) for the station's metadata
        /// device, printing the lines of its log that are shown.
        /// </summary>
        public static DoorStationServer StartStation(string port, CameraModelData station, Func<string, bool> shown)
        {
            if (port == null)
            {
                return null;
            }

            var server = new DoorStationServer(int.Parse(port), SiteFolder.Path, station.Metadata.FQID.ObjectId);
            server.Logged += line =>
            {
                if (shown(line))
                    Console.WriteLine("[door station] " + line);
            };
            server.Start();
            return server;
        }

        private static void Print(CameraModelData station)
        {
            Console.WriteLine($"Door station {station.Name} ({station.Model}), id {station.Id}, recording server {station.RecordingServerId.Id}");
            Console.WriteLine($"    cameras: {string.Join(", ", station.Cameras.Select(c => c.Name))}; speaker: {station.Speaker?.Name}; microphone: {station.Microphone?.Name}; metadata: {station.Metadata?.Name}");
            Console.WriteLine($"    inputs: {string.Join(", ", station.Inputs.Select(i => i.Name))}; outputs: {string.Join(", ", station.Outputs.Select(o => $"{o.Name} (channel {o.Properties["Channel"]})"))}");
            Console.WriteLine($"    configuration error: {station.ConfigurationError} ({station.ConfigurationError.AsDisplayString()}); metadata rights {station.HasLiveMetadataRights}, "
                + $"metadata events {station.IsMetadataEventsEnabled}, call state from metadata {station.CanUseMetadataForCallStatus}");
        }

        private static IEnumerable<string> ReadCommands()
        {
            Console.WriteLine("Commands: ring | answer | hangup | wait <seconds> | quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                yield return line.Trim();
            }
        }

        /// <summary>
        /// Does one step as the visitor or the client would; true when a call state change should follow.
        /// </summary>
        private static bool Execute(string command, CameraModelData station, DoorStationServer server)
        {
            var camera = station.Cameras.First();
            var words = command.Split(' ');
            Console.WriteLine("> " + command);
            switch (words[0])
            {
                case "ring":
                    // The visitor presses the button of the in-process stand-in; otherwise the plug-in starts a call.
                    if (server != null)
                        server.Ring();
                    else
                        new CallControlService(camera.FQID).CallAsync().Wait();
                    return true;
                case "answer":
                    // The client's two-way audio accepts the call on the device.
                    using (var client = new WebClient())
                        client.DownloadString(camera.GetParent().Properties["Address"] + "standin/answer");
                    return true;
                case "hangup":
                    MetadataCallStateMonitor.TryGetCallStateService(station.Metadata, out var service);
                    new CallControlService(camera.FQID).TerminateActiveCallAsync(service.ActiveCallId).Wait();
                    return true;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1])));
                    return false;
                default:
                    Console.WriteLine("unknown command: " + command);
                    return false;
            }
        }
    }
}
