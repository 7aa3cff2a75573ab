// Example that plays the host client's part (not the real client): the door station plug-in. It shows the door
// stations the plug-in found, its toolbar button, and each call state change the plug-in's call monitoring reports
// while the door station rings, is answered and hangs up.
// The sample site doorsite/ names a door station at http://127.0.0.1:18090/: start the door station stand-in on port
// 18090 (in-process with --station-port 18090, or as DoorStation.exe 18090 <site> <metadata guid>).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using DoorStation;
using Telvonex.GardeDex;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;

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

            DoorStationServer server = null;
            if (options.Get("station-port") != null)
            {
                server = new DoorStationServer(int.Parse(options.Get("station-port")), SiteFolder.Path, station.Metadata.FQID.ObjectId);
                server.Logged += line => Console.WriteLine("[door station] " + line);
                server.Start();
            }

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
