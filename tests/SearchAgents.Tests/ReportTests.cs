/*
 * Exercises the PDF report flow with real WinForms controls. One test runs the whole job: toolbar,
 * wizard, written file. The others check the wizard's file naming and item stepping and the
 * snapshot selector on its own. Forms are shown without Application.Run, so Pump keeps the message
 * loop turning by calling DoEvents until a condition holds. The end-to-end test plays the user
 * with a WinForms timer whose ticks fill the wizard and press its button, so the wizard gets
 * filled even if Activate returns only once it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Controls.Snapshot;
using Telvonex.OptimizerCommon.Util.Reports;
using Telvonex.SearchAgents;
using VideoOS.Platform;
using Xunit;

namespace SearchAgents.Tests
{
    /// <summary>
    /// The "create PDF report" job (WinForms, under Xvfb) and the rules it rests on.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// The same instant as a licence plate read on the Gate camera in the sample site, so
        /// snapshots taken around it find recorded frames.
        /// </summary>
        private static readonly DateTime ReadTime = new DateTime(2026, 12, 1, 8, 0, 1, DateTimeKind.Utc);

        /// <summary>
        /// Looked up in whichever site is open, so callers open the sample site before using it.
        /// </summary>
        private static Item Gate => Configuration.Instance.GetItemsByKind(Kind.Camera).First(c => c.Name == "Gate");

        /// <summary>
        /// Searches child controls recursively by name; Single throws if none or several share the
        /// name.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Waits at most 20 seconds, pumping every 20 ms; on timeout it returns without failing and
        /// leaves the following assertions to fail.
        /// </summary>
        private static void Pump(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        private static CreateVideoSearchReportWizard ShowWizard(params string[] titles)
        {
            SiteFolder.Open(Host.SampleSite);
            // Every item uses the Gate camera at ReadTime with no extra properties, so only the
            // titles differ.
            var wizard = new CreateVideoSearchReportWizard(titles.Select(t => new VideoSearchItem(t, ReadTime, Gate, new Dictionary<string, string>())).ToList());
            wizard.Show();
            // The title label first reads just "Item"; "Item 1" shows the wizard has loaded its
            // first item.
            Pump(() => Find<Label>(wizard, "videoSearchItemTitle").Text.StartsWith("Item 1"));
            return wizard;
        }

        [Fact]
        public void ReportJob_WritesThePdfOfTheSelectedResultsWithTheChosenSnapshots()
        {
            var host = new Host("LpvSearchAgentPlugin");
            var results = host.Run("Gate");
            var folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
            var toolbar = new SearchAgentsDefinition().SearchToolbarPlugins.Single();
            toolbar.Init();
            var instance = toolbar.GenerateSearchToolbarPluginInstance();
            instance.Init();
            string lastItem = null;
            // A Forms timer ticks on the UI thread during DoEvents, so its handler can touch the
            // wizard's controls directly.
            var user = new Timer { Interval = 200, Enabled = true };
            user.Tick += (s, e) =>
            {
                var wizard = Application.OpenForms.Cast<Form>().OfType<CreateVideoSearchReportWizard>().FirstOrDefault();
                var item = wizard == null ? null : Find<Label>(wizard, "videoSearchItemTitle").Text;
                // Nothing to do until a wizard is open and has moved past the bare "Item" title.
                if (item == null || item == "Item")
                    return;
                // The first tick on each item fills the name, destination and snapshot 4; the next
                // tick on the same item presses the button, giving the wizard a tick to take the
                // values in.
                if (item != lastItem)
                {
                    lastItem = item;
                    Find<TextBox>(wizard, "reportNameTextBox").Text = "Gate check";
                    Find<LinkLabel>(wizard, "reportDestinationLinkLabel").Text = folder;
                    Find<SnapshotSelector>(wizard, "snapshotSelector").SelectedIndices = new List<int> { 4 };
                }
                else
                    Find<Button>(wizard, "createAndNextButton").PerformClick();
            };

            instance.Activate(results);
            // Waits for the success notification that the job shows once the PDF is written.
            Pump(() => host.Notifications.Any(n => n.StartsWith("Search report has been created")));
            user.Dispose();

            var file = Assert.Single(Directory.GetFiles(folder));
            // The name is the report name, an underscore and a date-time stamp with "--" between
            // date and time.
            Assert.Matches(@"Gate check_\d{4}-\d\d-\d\d--\d\d-\d\d-\d\d\.pdf$", file);
            Assert.Contains(host.Notifications, n => n == "Search report has been created: " + Path.GetFileName(file));
            var pdf = Encoding.ASCII.GetString(File.ReadAllBytes(file));
            Assert.StartsWith("%PDF", pdf);
            // Counting image subtypes in the raw PDF text expects exactly one embedded image per
            // result, the single snapshot chosen for each item.
            Assert.Equal(results.Count, Regex.Matches(pdf, @"/Subtype\s*/Image").Count);
        }

        [Fact]
        public void Wizard_MakesTheFileNameFromTheReportNameAndFolder()
        {
            using (var wizard = ShowWizard("A"))
            {
                Find<LinkLabel>(wizard, "reportDestinationLinkLabel").Text = "/tmp/out";
                // With the name box left empty the file name falls back to "Report".
                Assert.Matches(@"^/tmp/out/Report_\d{4}-\d\d-\d\d--\d\d-\d\d-\d\d\.pdf$", wizard.CreateOutputFileName());
                Find<TextBox>(wizard, "reportNameTextBox").Text = "gate/north";
                // A slash in the report name becomes an underscore, so the file stays in the
                // chosen folder.
                Assert.Matches(@"^/tmp/out/gate_north_[-\d]+\.pdf$", wizard.CreateOutputFileName());
            }
        }

        [Fact]
        public void Wizard_StepsThroughTheItemsAndKeepsTheChosenSnapshots()
        {
            using (var wizard = ShowWizard("A", "B"))
            {
                var next = Find<Button>(wizard, "createAndNextButton");
                Assert.Equal("Item 1 / 2: A", Find<Label>(wizard, "videoSearchItemTitle").Text);
                Assert.Equal("Next", next.Text);
                Find<SnapshotSelector>(wizard, "snapshotSelector").SelectedIndices = new List<int> { 3 };

                next.PerformClick();
                Assert.Equal("Item 2 / 2: B", Find<Label>(wizard, "videoSearchItemTitle").Text);
                // The button reads "Next" until the last item, where it becomes "Create" and
                // closes the wizard with OK.
                Assert.Equal("Create", next.Text);
                next.PerformClick();

                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                var items = wizard.VideoSearchReport.Items;
                // The snapshot chosen at index 3 for the first item is kept after moving to the
                // second.
                Assert.Single(items[0].Snapshots);
                Assert.True(items[0].Timestamp < ReadTime);
            }
        }

        [Fact]
        public void SnapshotSelector_ShowsFramesAroundTheTimeAndHonoursSingleSelection()
        {
            SiteFolder.Open(Host.SampleSite);
            // Asks for five snapshots at least 1500 ms apart around a time 500 ms after the sample
            // read.
            using (var selector = new SnapshotSelector { SnapshotCount = 5, MinStepSizeMs = 1500, Camera = Gate.FQID, Timestamp = ReadTime.AddMilliseconds(500) })
            {
                selector.SelectedIndices = Enumerable.Range(0, 5).ToList();
                var times = selector.SelectedSnapshots.Select(s => s.Timestamp.ToUniversalTime()).ToList();
                // The read's own instant is among the snapshot times even though the requested
                // time is 500 ms later.
                Assert.Contains(ReadTime, times);
                Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), step => Assert.True(step.TotalMilliseconds >= 1500));

                selector.IsSingleSelection = true;
                selector.SelectedIndices = new List<int> { 1, 2 };
                // In single selection only the last of the given indices stays selected: { 1, 2 }
                // becomes { 2 }.
                Assert.Equal(new List<int> { 2 }, selector.SelectedIndices);
                selector.SelectedIndices = null;
                Assert.Empty(selector.SelectedSnapshots);
            }
        }
    }
}
