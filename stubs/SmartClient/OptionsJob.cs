// Example that plays the host client's part (not the real client): the door station plug-in's options page and its
// simulate call step. The client's options dialog shows the plug-in's settings page, a WPF page whose
// WindowsFormsHost holds the WinForms DoorStationOptionsDialogUserControl; WPF cannot run here, so a Form holds that
// control instead. The example changes its controls as a user would (the file dialog for a new ringtone included)
// and saves through SaveOptions(), as the page's TrySaveChanges does. Loading the plug-in again (another run) shows the
// stored values.
// The simulate call step does what the simulate call window's "Make call" does: SimulateCallHandler calls the door
// station through TestNDSCaller. Start the door station stand-in in-process with --station-port 18090 (doorsite/).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DoorStation;
using Telvonex.GardeDex;
using Telvonex.GardeDex.Options;
using Telvonex.GardeDex.SimulateCall;
using Telvonex.GardeDex.Vapix;
using VideoOS.Platform;

namespace SmartClient
{
    public static class OptionsJob
    {
        /// <summary>
        /// Options: --screenshot file (taken once the control shows the stored values); --access-time N,
        /// --extended-time N, --call-history on|off, --ringtone file|default, --loop on|off, --extensions "1, 2" (changes,
        /// then saved); --test-call yes (the page's simulate call button); --simulate-call camera name, with --station-port N
        /// to start the door station stand-in.
        /// </summary>
        public static void Run(PluginDefinition definition, Options options)
        {
            try
            {
                Print("Stored options", GardeDexDefinition.ConfigStore.Options);
                foreach (var plugin in definition.WorkSpaceToolbarPlugins)
                {
                    var button = plugin.GenerateWorkSpaceToolbarPluginInstance();
                    button.Init(null);
                    Console.WriteLine($"Toolbar button \"{plugin.Name}\": title \"{button.Title}\", visible {button.Visible}");
                }

                ShowOptionsPage(options);
                if (options.Get("simulate-call") != null)
                {
                    SimulateCall(options.Get("simulate-call"), options.Get("station-port"));
                }
            }
            finally
            {
                definition.Close();
            }
        }

        private static void ShowOptionsPage(Options options)
        {
            using (var form = new Form { Text = Telvonex.GardeDex.Properties.Resources.OptionsDialogPluginDisplayName, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                // As the settings page's constructor does for its WindowsFormsHost.
                var control = new DoorStationOptionsDialogUserControl();
                form.Controls.Add(control);
                form.Show();
                Application.DoEvents();
                PrintControls("The options page shows", control);
                if (options.Get("screenshot") != null)
                {
                    Screenshot(options.Get("screenshot"));
                }

                var changed = false;
                foreach (var option in options.Named)
                {
                    changed |= Change(control, option.Key, option.Value);
                }

                if (changed)
                {
                    Application.DoEvents();
                    PrintControls("After the changes", control);
                    // The page's TrySaveChanges: SaveOptions, an error becomes the page's error message.
                    try
                    {
                        control.SaveOptions();
                        Console.WriteLine("Saved.");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Saving failed: " + ex.Message);
                    }

                    Print("The option store now holds", new ConfigStore().Options);
                }
            }
        }

        /// <summary>
        /// Does what a user does on the page for one command line option; true when it changed something.
        /// </summary>
        private static bool Change(Control control, string option, string value)
        {
            switch (option)
            {
                case "access-time":
                    Find<NumericUpDown>(control, "numericDoorAccessTime").Value = int.Parse(value);
                    return true;
                case "extended-time":
                    Find<CheckBox>(control, "checkBoxExtended").Checked = true;
                    Find<NumericUpDown>(control, "numericExtendedTime").Value = int.Parse(value);
                    return true;
                case "call-history":
                    Find<CheckBox>(control, "checkBoxCallHistory").Checked = value == "on";
                    return true;
                case "loop":
                    Find<CheckBox>(control, "checkPlayLoop").Checked = value == "on";
                    return true;
                case "extensions":
                    Find<TextBox>(control, "textBoxCallExtensions").Text = value;
                    return true;
                case "ringtone":
                    if (value == "default")
                    {
                        Find<Button>(control, "buttonSetDefaultRingtone").PerformClick();
                    }
                    else
                    {
                        // The button opens the file dialog (modal); the "user" types the file's path and presses Open.
                        OnDialog("Open", dialog =>
                        {
                            Console.WriteLine($"File dialog \"{dialog.Text}\", file types \"{Program.AllControls(dialog).OfType<ComboBox>().First().Text}\": choosing {value}");
                            var label = Program.AllControls(dialog).OfType<Label>().First(l => l.Text == "File name:");
                            Program.AllControls(dialog).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => Math.Abs(c.Top - label.Top)).First().Text = value;
                            Program.AllControls(dialog).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                        });
                        Find<Button>(control, "buttonSetNewRingTone").PerformClick();
                    }
                    return true;
                case "test-call":
                    // The simulate call window is WPF, which cannot run here: the button shows an error (closed with OK).
                    OnDialog("Information", dialog =>
                    {
                        Console.WriteLine($"Dialog \"{dialog.Text}\": {Program.AllControls(dialog).OfType<Label>().First().Text}");
                        Program.AllControls(dialog).OfType<Button>().First().PerformClick();
                    });
                    Find<Button>(control, "buttonSimulateCall").PerformClick();
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Handles the modal dialog with that title once it shows (the click that opens it returns when it closes).
        /// </summary>
        private static void OnDialog(string title, Action<Form> handle)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (dialog != null)
                {
                    timer.Dispose();
                    handle(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// The simulate call window's "Make call" for the station listed under that camera's name.
        /// </summary>
        private static void SimulateCall(string name, string stationPort)
        {
            var handler = new SimulateCallHandler();
            handler.EventServerEvent += (sender, e) => Console.WriteLine("[simulate call] " + Telvonex.GardeDex.Properties.Resources.NoAccessToEventServer);
            handler.LogOutputEvent += (sender, e) => Console.WriteLine("[simulate call] " + sender);
            var stations = handler.GetDoorStations();
            Console.WriteLine("Simulate call list: " + string.Join(", ", stations.Select(s => $"{s.Cameras[0].Name} ({s.ConfigurationError})")));
            var station = stations.FirstOrDefault(s => s.Cameras[0].Name == name) ?? throw new ArgumentException($"no door station \"{name}\"");

            var changed = new AutoResetEvent(false);
            if (MetadataCallStateMonitor.TryGetCallStateService(station.Metadata, out var service))
            {
                service.OnCallStateChanged += (sender, e) =>
                {
                    Console.WriteLine($"[call state] call {service.ActiveCallId}, reason {service.CallStateChangeReason}, direction {service.ActiveCallDirection}, extension {service.ActiveCallExtension}");
                    changed.Set();
                };
            }

            var server = DoorStations.StartStation(stationPort, station, line => true);

            try
            {
                // The plug-in's call monitoring starts its live metadata sources in the background.
                Thread.Sleep(500);
                // Off this thread: it holds the WinForms synchronization context and would wait for itself.
                Task.Run(() => handler.CallAsync(station)).Wait();
                if (!changed.WaitOne(TimeSpan.FromSeconds(10)))
                {
                    Console.WriteLine("no call state change within 10 s");
                }

                if (server != null)
                {
                    Console.WriteLine($"Door station: {server.CurrentCallState}, started by {server.CurrentCall?.Source}");
                }
            }
            finally
            {
                server?.Dispose();
            }
        }

        private static void Print(string title, GardeDexConfig options)
        {
            Console.WriteLine($"{title}: popup {options.EnablePluginPopup}, auto close on decline {options.EnableAutoCloseOnDecline}, "
                + $"call history button {options.ShowCallHistoryButton}, push to talk {options.EnablePushToTalk}, access time {options.AccessTimeValue} s, "
                + $"extended access {options.EnableShowDifferentAccessTimes} ({options.ExtendedAccessTimeValue} s), ringtone {options.CallSoundLocation ?? "(none)"}, "
                + $"loop {options.LoopRingtone}, call extensions [{string.Join(", ", options.CallExtensionFilters.Select(f => f.Extension))}]");
        }

        private static void PrintControls(string title, Control control)
        {
            Console.WriteLine(title + ":");
            foreach (var child in Program.AllControls(control).Where(c => !(c.Parent is NumericUpDown)).Where(c => c is CheckBox || c is NumericUpDown || c is TextBox || c is Label || c is Button))
            {
                var state = child is CheckBox check ? (check.Checked ? "[x] " : "[ ] ") : child is NumericUpDown || child is TextBox ? "= " : "";
                Console.WriteLine($"    {child.GetType().Name} {state}{child.Text.Replace("\n", " ")}" + (child.Enabled ? "" : " (disabled)"));
            }
        }

        private static T Find<T>(Control control, string name) where T : Control
        {
            return (T)control.Controls.Find(name, true).Single();
        }

        private static void Screenshot(string file)
        {
            using (var process = Process.Start(new ProcessStartInfo("import", $"-window root \"{file}\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                Console.WriteLine(process.ExitCode == 0 ? "Screenshot: " + file : "Screenshot failed: exit code " + process.ExitCode);
            }
        }
    }
}
