// Example that plays the host client's part (not the real client): it opens a site folder, creates the
// plug-in definitions by type name, calls Init and starts each job the way the client would, printing what
// the client would show.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace SmartClient
{
    public static class Program
    {
        public const string SearchDefinitionType = "Telvonex.SearchAgents.SearchAgentsDefinition, Telvonex.SearchAgents";

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: SmartClient.exe <site folder> search <lpv|container|forensic> --from <time> --to <time>");
                Console.WriteLine("         --camera <name> [--camera <name>...] [--plate <text>] [--filter \"<name>=<value>\"...] [--repeat <n>]");
                return 2;
            }
            Trace.Listeners.Add(new ConsoleTraceListener());
            SiteFolder.Open(args[0]);
            SmartClientMessages.Shown += (s, m) => Console.WriteLine($"[notification] {m.MessageType}: {m.Text}" +
                (m.ButtonText != null ? $" [{m.ButtonText}]" : "") + (m.Progress != null ? $" ({m.Progress:P0})" : ""));
            SmartClientMessages.Hidden += (s, id) => Console.WriteLine("[notification hidden]");
            var options = Options.Parse(args.Skip(2));
            switch (args[1])
            {
                case "search":
                    Searches.Run(CreateDefinition(SearchDefinitionType), options);
                    return 0;
                case "report":
                    Reports.Run(CreateDefinition(SearchDefinitionType), options);
                    return 0;
                case "doorstation":
                    DoorStations.Run(CreateDefinition(DoorStations.DefinitionType), options);
                    return 0;
                case "callhistory":
                    CallHistoryJob.Run(CreateDefinition(DoorStations.DefinitionType), options);
                    return 0;
                case "options":
                    OptionsJob.Run(CreateDefinition(DoorStations.DefinitionType), options);
                    return 0;
                case "callwindow":
                    DoorStations.RunCallWindow(options);
                    return 0;
                default:
                    Console.WriteLine("unknown command: " + args[1]);
                    return 2;
            }
        }

        /// <summary>
        /// Creates a plug-in definition by its type name and starts it, as the client does when it loads the plug-in.
        /// </summary>
        public static PluginDefinition CreateDefinition(string typeName)
        {
            var definition = (PluginDefinition)Activator.CreateInstance(Type.GetType(typeName, true));
            definition.Init();
            Console.WriteLine($"Loaded plug-in \"{definition.Name}\" ({definition.Id})");
            return definition;
        }

        public static Item FindItem(string name, Guid kind)
        {
            return Configuration.Instance.GetItemsByKind(kind).FirstOrDefault(i => i.Name == name)
                ?? throw new ArgumentException($"no item named \"{name}\"");
        }

        public static DateTime ParseTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// Runs the UI thread's messages until the condition (if any) holds or the time is up.
        /// </summary>
        public static void Pump(Func<bool> condition, double seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (condition == null || !condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    if (condition != null)
                        Console.WriteLine($"(not within {seconds} s)");
                    return;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The control's children, their children, and so on.
        /// </summary>
        public static IEnumerable<Control> AllControls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(AllControls(child)));
        }
    }

    /// <summary>
    /// Command line options: "--name value" pairs; a name may repeat.
    /// </summary>
    public class Options
    {
        public List<string> Positional { get; } = new List<string>();

        public List<KeyValuePair<string, string>> Named { get; } = new List<KeyValuePair<string, string>>();

        public static Options Parse(IEnumerable<string> args)
        {
            var result = new Options();
            var list = args.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].StartsWith("--") && i + 1 < list.Count)
                    result.Named.Add(new KeyValuePair<string, string>(list[i].Substring(2), list[++i]));
                else
                    result.Positional.Add(list[i]);
            }
            return result;
        }

        public string Get(string name) => Named.Where(p => p.Key == name).Select(p => p.Value).LastOrDefault();

        public IEnumerable<string> GetAll(string name) => Named.Where(p => p.Key == name).Select(p => p.Value);
    }
}
