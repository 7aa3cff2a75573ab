// Stand-in for the door station device (not the real device): console host of DoorStationServer.
using System;
using System.Threading;

namespace DoorStation
{
    public static class Program
    {
        /// <summary>
        /// mono DoorStation.exe &lt;port&gt; &lt;siteFolder&gt; &lt;metadataDeviceGuid&gt; [model]
        /// stdin: ring [extension] | door open|closed | state | quit
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3 || !int.TryParse(args[0], out var port) || !Guid.TryParse(args[2], out var metadataDeviceId))
            {
                Console.Error.WriteLine("Usage: DoorStation.exe <port> <siteFolder> <metadataDeviceGuid> [model]");
                return 2;
            }

            using (var server = new DoorStationServer(port, args[1], metadataDeviceId, args.Length > 3 ? args[3] : null))
            {
                server.Logged += line => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
                server.Start();
                Console.WriteLine("Commands: ring [extension] | door open|closed | state | quit");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var command = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
                    if (command == "quit")
                    {
                        return 0;
                    }

                    switch (command)
                    {
                        case "ring":
                            server.Ring(words.Length > 1 ? words[1] : DoorStationServer.DefaultExtension);
                            break;
                        case "door":
                            server.SetDoorOpen(words.Length > 1 && words[1] == "open");
                            break;
                        case "state":
                            Console.WriteLine($"Model {server.Model}, call state {server.CurrentCallState}, lock {(server.LockOpen ? "open" : "locked")}, "
                                + $"door {(server.DoorOpen ? "open" : "closed")}, input gain {server.InputGain}");
                            foreach (var call in server.Calls)
                            {
                                Console.WriteLine("  " + call);
                            }
                            break;
                        case "":
                            break;
                        default:
                            Console.WriteLine("Unknown command: " + line);
                            break;
                    }
                }

                // No console input (e.g. stdin from /dev/null): serve until the process is ended.
                Thread.Sleep(Timeout.Infinite);
                return 0;
            }
        }
    }
}
