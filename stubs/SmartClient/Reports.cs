// Example that plays the host client's part (not the real client): the search results' toolbar, whose "create
// report" button the user presses on the selected results, and (with --auto) a user who fills in the wizard.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace SmartClient
{
    public static class Reports
    {
        /// <summary>
        /// Runs the search, creates the toolbar plug-in's instance and activates it on the selected results
        /// (--select 0,2; default all) inside a message loop, as the client does when the user presses the toolbar
        /// button. The loop ends when the report is written or failed, or when no report was started. With
        /// --auto &lt;ms&gt; a timer plays the user, one step per period: it fills the wizard (--name, --notes,
        /// --folder), checks the snapshots that have an image (--snapshots 3,4; default the middle one), presses
        /// Next/Create, presses OK on messages, and at the end presses the notification's button.
        /// </summary>
        public static void Run(PluginDefinition definition, Options options)
        {
            var results = Searches.Run(definition, options);
            var selection = options.Get("select")?.Split(',').Select(i => results[int.Parse(i)]).ToList() ?? results;
            var plugin = definition.SearchToolbarPlugins.First();
            plugin.Init();
            var instance = plugin.GenerateSearchToolbarPluginInstance();
            instance.Init();
            Console.WriteLine($"Toolbar button \"{instance.Title}\" pressed on {selection.Count} result(s)");

            bool shown = false;
            SmartClientMessageData last = null;
            SmartClientMessages.Shown += (s, m) =>
            {
                shown = true;
                if (m.ButtonText != null || m.MessageType == SmartClientMessageDataType.Error)
                {
                    last = m;
                    Application.ExitThread();
                }
            };
            var auto = options.Get("auto");
            var start = new Timer { Interval = 100 };
            start.Tick += (s, e) =>
            {
                start.Stop();
                // Modal dialogs run their own message loops, in which the user's timer ticks.
                instance.Activate(selection);
                if (!shown)
                    Application.ExitThread();
            };
            var user = new User(options);
            var userTimer = new Timer { Interval = int.Parse(auto ?? "1000"), Enabled = auto != null };
            userTimer.Tick += (s, e) => user.Step();
            start.Start();
            Application.Run();
            start.Dispose();
            userTimer.Dispose();

            var folder = options.Get("folder");
            var file = folder == null || !Directory.Exists(folder) ? null : new DirectoryInfo(folder).GetFiles("*.pdf").OrderBy(f => f.LastWriteTimeUtc).LastOrDefault();
            if (file != null)
                Console.WriteLine($"Report file: {file.FullName} ({file.Length} bytes)");
            if (auto != null && last?.ButtonText != null)
            {
                Console.WriteLine($"[user] presses \"{last.ButtonText}\"");
                SmartClientMessages.ClickButton(last.Id);
            }
        }

        /// <summary>
        /// Plays the user on the open windows, through their own controls (found by name).
        /// </summary>
        private class User
        {
            private readonly Options options;
            private string handledItem;

            public User(Options options)
            {
                this.options = options;
            }

            public void Step()
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Name == "CreateVideoSearchReportWizard")
                    {
                        StepWizard(form);
                    }
                    else if (form.AcceptButton is Button ok)
                    {
                        Console.WriteLine($"[message box] {form.Text}: {string.Join(" ", Program.AllControls(form).OfType<Label>().Select(l => l.Text))}");
                        ok.PerformClick();
                    }
                }
            }

            /// <summary>
            /// On a newly shown item: prints it and its snapshots, fills in the fields and checks the snapshots; on the
            /// next step presses Next or Create.
            /// </summary>
            private void StepWizard(Form wizard)
            {
                Control Find(string name) => wizard.Controls.Find(name, true)[0];
                var item = Find("videoSearchItemTitle").Text;
                if (item == "Item")
                {
                    return;
                }
                if (item == handledItem)
                {
                    Console.WriteLine($"[user] presses \"{Find("createAndNextButton").Text}\"");
                    ((Button)Find("createAndNextButton")).PerformClick();
                    return;
                }
                handledItem = item;
                Console.WriteLine($"[wizard] {item} | camera {Find("cameraNameLabel").Text} | {Find("timestampLabel").Text}");
                var snapshots = Program.AllControls(Find("snapshotSelector")).Where(c => c.GetType().Name == "SnapshotControl").ToList();
                for (int i = 0; i < snapshots.Count; i++)
                {
                    var snapshot = snapshots[i].GetType().GetProperty("Snapshot").GetValue(snapshots[i]);
                    var time = (DateTime)snapshot.GetType().GetProperty("Timestamp").GetValue(snapshot);
                    Console.WriteLine($"    snapshot {i}: " + (time == DateTime.MinValue ? "(none)" : time.ToString("o")));
                }
                Find("reportNameTextBox").Text = options.Get("name") ?? "";
                Find("notesTextBox").Text = (options.Get("notes") ?? "").Replace("\\n", Environment.NewLine);
                if (options.Get("folder") != null)
                {
                    Find("reportDestinationLinkLabel").Text = options.Get("folder");
                }
                foreach (var index in (options.Get("snapshots") ?? ((snapshots.Count - 1) / 2).ToString()).Split(',').Select(int.Parse))
                {
                    var box = Program.AllControls(snapshots[index]).First(c => c.Name == "checkBox");
                    if (box.Visible && !(bool)box.GetType().GetProperty("IsChecked").GetValue(box))
                    {
                        Console.WriteLine($"[user] checks snapshot {index}");
                        // What a mouse click on the box does.
                        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                    }
                }
            }
        }
    }
}
