/*
 * Tests the options page on a site that has no items. Each test opens the site, loads the plug-in
 * definition, shows the page in a Form, edits controls found by name and saves. LoadPlugin closes
 * the definition and creates a new one, so values must survive a reload to pass. WinForms replaces
 * the thread's synchronization context when a control is created, so the constructor saves the old
 * one and Dispose restores it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Telvonex.GardeDex;
using Telvonex.GardeDex.Options;
using Telvonex.GardeDex.Properties;
using VideoOS.Platform;
using Xunit;

namespace GardeDex.Tests
{
    /// <summary>
    /// The options page's WinForms control, created as the settings page creates it for its WindowsFormsHost, on a
    /// site of its own (no door station needed) whose option store starts empty.
    /// </summary>
    public class OptionsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "gardedex-options-" + Guid.NewGuid().ToString("N"));
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        /// <summary>
        /// Holds the currently loaded definition; LoadPlugin closes it before creating the next
        /// one, and Dispose closes the last one.
        /// </summary>
        private GardeDexDefinition definition;

        public OptionsTests()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "site.json"), @"{ ""user"": ""OFFICE\\operator"",
  ""servers"": [ { ""id"": ""e0000000-0000-4000-8000-000000000001"", ""name"": ""Recording Server 1"", ""uri"": ""http://127.0.0.1:7563/"" } ], ""items"": [] }");
            SiteFolder.Open(folder);
            LoadPlugin();
        }

        public void Dispose()
        {
            definition.Close();
            SynchronizationContext.SetSynchronizationContext(context);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SavedOptionsAreShownWhenThePluginIsLoadedAgain()
        {
            using (var form = ShowPage(out var page))
            {
                // With an empty option store the door access time starts at 7.
                Assert.Equal(7, Find<NumericUpDown>(page, "numericDoorAccessTime").Value);
                Find<NumericUpDown>(page, "numericDoorAccessTime").Value = 12;
                Find<CheckBox>(page, "checkBoxCallHistory").Checked = false;
                // Extensions are typed as a comma-separated list. Saving turns them into filters 2
                // and 5, and the text reloads exactly as typed.
                Find<TextBox>(page, "textBoxCallExtensions").Text = "2, 5";
                page.SaveOptions();
            }

            // Reloading the definition shows that the values were persisted, not just kept in the
            // page.
            LoadPlugin();
            using (var form = ShowPage(out var page))
            {
                Assert.Equal(12, Find<NumericUpDown>(page, "numericDoorAccessTime").Value);
                Assert.False(Find<CheckBox>(page, "checkBoxCallHistory").Checked);
                Assert.Equal("2, 5", Find<TextBox>(page, "textBoxCallExtensions").Text);
            }

            var options = GardeDexDefinition.ConfigStore.Options;
            Assert.Equal(12, options.AccessTimeValue);
            Assert.False(options.ShowCallHistoryButton);
            Assert.Equal(new[] { "2", "5" }, options.CallExtensionFilters.Select(f => f.Extension));
        }

        [Fact]
        public void RingtoneIsTheDefaultUntilAFileIsChosen()
        {
            // With no file chosen, the path is SoundFileLoader.DefaultPath and the label shows the
            // default ringtone resource text instead of a path.
            Assert.Equal(SoundFileLoader.DefaultPath, GardeDexDefinition.ConfigStore.GetRingtonePath());
            using (var form = ShowPage(out var page))
            {
                Assert.Equal(Resources.DefaultRingtone, Find<Label>(page, "labelRingtone").Text);
                Assert.Equal(SoundFileLoader.DefaultPath, SoundFileLoader.GetFilePath());
                page.SaveOptions();
            }

            LoadPlugin();
            // Saving without a choice stores DefaultPath explicitly.
            Assert.Equal(SoundFileLoader.DefaultPath, GardeDexDefinition.ConfigStore.Options.CallSoundLocation);
        }

        [Fact]
        public void RingtoneFileThatIsGoneFallsBackToTheDefault()
        {
            var ringtone = Path.Combine(folder, "bell.wav");
            // Writes an existing file to serve as the chosen ringtone.
            File.WriteAllBytes(ringtone, new byte[44]);
            GardeDexDefinition.ConfigStore.Options.CallSoundLocation = ringtone;
            GardeDexDefinition.ConfigStore.Save();
            LoadPlugin();
            using (var form = ShowPage(out var page))
            {
                // An existing chosen file is shown by its full path.
                Assert.Equal(ringtone, Find<Label>(page, "labelRingtone").Text);
                // DoesFileExist is false for a path that was never written.
                Assert.False(SoundFileLoader.DoesFileExist(Path.Combine(folder, "other.wav")));
                Assert.Equal(ringtone, SoundFileLoader.GetFilePath());
                // The set-default button switches the label back without saving.
                Find<Button>(page, "buttonSetDefaultRingtone").PerformClick();
                Assert.Equal(Resources.DefaultRingtone, Find<Label>(page, "labelRingtone").Text);
            }

            // With the chosen file deleted, a newly created page falls back to the default label,
            // and saving then stores DefaultPath.
            File.Delete(ringtone);
            using (var form = ShowPage(out var page))
            {
                Assert.Equal(Resources.DefaultRingtone, Find<Label>(page, "labelRingtone").Text);
                page.SaveOptions();
            }

            Assert.Equal(SoundFileLoader.DefaultPath, GardeDexDefinition.ConfigStore.Options.CallSoundLocation);
        }

        private void LoadPlugin()
        {
            definition?.Close();
            definition = new GardeDexDefinition();
            definition.Init();
        }

        /// <summary>
        /// Shows the page inside a form and processes pending messages once before the test reads
        /// its controls.
        /// </summary>
        private static Form ShowPage(out DoorStationOptionsDialogUserControl page)
        {
            page = new DoorStationOptionsDialogUserControl();
            var form = new Form();
            form.Controls.Add(page);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static T Find<T>(Control control, string name) where T : Control
        {
            // The search includes nested controls; Single fails the test if the name is missing or
            // appears twice.
            return (T)control.Controls.Find(name, true).Single();
        }
    }
}
