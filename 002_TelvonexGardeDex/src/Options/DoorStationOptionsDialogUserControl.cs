/*
 * Lays out the door station options as rows of a top-down flow panel, fills them from
 * GardeDexDefinition.ConfigStore when built, and writes them back only when SaveOptions is called.
 * The ringtone is not held by any control: SoundFileLoader keeps the chosen path, the two ringtone
 * buttons change it, ShowRingtone reads it back for the label, and SaveOptions stores whatever it
 * holds at that moment. ConfigStore must already be set when the control is built, since the
 * constructor reads its options. Call extension filters are shown as one comma-separated text and
 * split back into filters on saving.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Telvonex.ApplicationTracking.Client.BusinessObjects.General;
using Telvonex.GardeDex.Properties;
using Telvonex.GardeDex.SimulateCall;
using Telvonex.OptimizerCommon.UI.Elements;
using VideoOS.Platform;

namespace Telvonex.GardeDex.Options
{
    /// <summary>
    /// The door station options (WinForms), hosted by the settings page: it shows the stored options
    /// of GardeDexDefinition.ConfigStore and SaveOptions writes them back. The ringtone is chosen
    /// through SoundFileLoader.
    /// </summary>
    internal class DoorStationOptionsDialogUserControl : UserControl
    {
        private readonly FlowLayoutPanel layoutPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private readonly ToolTip toolTip = new ToolTip();
        private readonly CheckBox checkUsePlugin = new CheckBox { Name = "checkUsePlugin", AutoSize = true, Text = Resources.CheckUsePlugin };
        private readonly CheckBox checkAutoCloseOnDecline = new CheckBox { Name = "checkAutoCloseOnDecline", AutoSize = true, Text = Resources.CheckAutoCloseOnDecline };
        private readonly CheckBox checkBoxCallHistory = new CheckBox { Name = "checkBoxCallHistory", AutoSize = true, Text = Resources.CheckBoxCallHistory };
        private readonly CheckBox checkPushToTalk = new CheckBox { Name = "checkPushToTalk", AutoSize = true, Text = Resources.CheckPushToTalkTooltip };
        /// <summary>
        /// Both time boxes accept whole numbers from 1 to 3600; the stored values are put into them
        /// as they are, so a stored value outside that range is rejected by NumericUpDown when
        /// ShowOptions runs.
        /// </summary>
        private readonly NumericUpDown numericDoorAccessTime = new NumericUpDown { Name = "numericDoorAccessTime", Minimum = 1, Maximum = 3600 };
        private readonly CheckBox checkBoxExtended = new CheckBox { Name = "checkBoxExtended", AutoSize = true, Text = Resources.CheckBoxExtended };
        private readonly NumericUpDown numericExtendedTime = new NumericUpDown { Name = "numericExtendedTime", Minimum = 1, Maximum = 3600 };
        private readonly Label labelRingtone = new Label { Name = "labelRingtone", AutoSize = true };
        private readonly Button buttonSetNewRingTone = new Button { Name = "buttonSetNewRingTone", AutoSize = true, Text = Resources.SetNewRingTone };
        private readonly Button buttonSetDefaultRingtone = new Button { Name = "buttonSetDefaultRingtone", AutoSize = true, Text = Resources.SetDefaultRingtone };
        private readonly CheckBox checkPlayLoop = new CheckBox { Name = "checkPlayLoop", AutoSize = true, Text = Resources.CheckPlayLoop };
        private readonly TextBox textBoxCallExtensions = new TextBox { Name = "textBoxCallExtensions", Width = 200 };
        private readonly Button buttonSimulateCall = new Button { Name = "buttonSimulateCall", AutoSize = true, Text = Resources.TestCallWindowsTitle };

        public DoorStationOptionsDialogUserControl()
        {
            // Each AddRow call adds one line of the page, top to bottom, in the order written
            // here.
            AddRow(checkUsePlugin);
            AddRow(checkAutoCloseOnDecline);
            AddRow(checkBoxCallHistory);
            AddRow(checkPushToTalk);
            AddRow(new Label { AutoSize = true, Text = Resources.labelDoorAccessTime }, numericDoorAccessTime);
            AddRow(checkBoxExtended);
            AddRow(new Label { AutoSize = true, Text = Resources.labelExtendedTime }, numericExtendedTime);
            AddRow(labelRingtone);
            AddRow(buttonSetNewRingTone, buttonSetDefaultRingtone, checkPlayLoop);
            AddRow(new Label { AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0), Text = Resources.NotificationCallFilteringWarning });
            AddRow(textBoxCallExtensions);
            AddRow(buttonSimulateCall);
            Controls.Add(layoutPanel);
            AutoSize = true;
            toolTip.SetToolTip(buttonSimulateCall, Resources.OpenSimulateCallWindow);

            checkBoxExtended.CheckedChanged += (sender, e) => numericExtendedTime.Enabled = checkBoxExtended.Checked;
            buttonSetNewRingTone.Click += ButtonSetNewRingTone_Click;
            buttonSetDefaultRingtone.Click += ButtonSetDefaultRingtone_Click;
            buttonSimulateCall.Click += ButtonSimulateCall_Click;

            // ShowOptions runs after the handlers are attached, so later changes to the extended
            // checkbox keep the extended time box in step.
            ShowOptions();
            // Registered last, once every row is in place, so the host's theming reaches all of
            // the child controls.
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }

        /// <summary>
        /// Writes the shown values to the options and saves them in the host's option store. The
        /// ringtone is SoundFileLoader's selection, the default when its file is gone; no extension
        /// (or AnyCallExtension alone) means no call filtering.
        /// </summary>
        public void SaveOptions()
        {
            var options = GardeDexDefinition.ConfigStore.Options;
            options.EnablePluginPopup = checkUsePlugin.Checked;
            options.EnableAutoCloseOnDecline = checkAutoCloseOnDecline.Checked;
            options.ShowCallHistoryButton = checkBoxCallHistory.Checked;
            options.EnablePushToTalk = checkPushToTalk.Checked;
            // The boxes have no decimal places, so the cast from decimal loses nothing; for
            // example, 30 is stored as 30.
            options.AccessTimeValue = (int)numericDoorAccessTime.Value;
            options.EnableShowDifferentAccessTimes = checkBoxExtended.Checked;
            options.ExtendedAccessTimeValue = (int)numericExtendedTime.Value;
            options.LoopRingtone = checkPlayLoop.Checked;
            options.CallSoundLocation = SoundFileLoader.GetFilePath();
            // For example, "101, 102," gives the filters 101 and 102: each piece is trimmed and
            // the empty piece after the last comma is dropped. The AnyCallExtension text that
            // ShowOptions shows when no filter is stored is dropped as well, so saving an
            // untouched page keeps the list empty.
            options.CallExtensionFilters = textBoxCallExtensions.Text.Split(',').Select(extension => extension.Trim())
                .Where(extension => extension.Length > 0 && extension != Resources.AnyCallExtension)
                .Select(extension => new CallExtension { Extension = extension }).ToList();
            // Saved only after every field is assigned, so the store never holds a partly updated
            // set of options.
            GardeDexDefinition.ConfigStore.Save();
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip is not added to Controls, so the base Dispose does not release it; it is
            // released here only when disposing is true.
            if (disposing)
            {
                toolTip.Dispose();
            }

            base.Dispose(disposing);
        }

        private void AddRow(params Control[] controls)
        {
            // Each row is its own non-wrapping panel, so the controls of one row stay on a single
            // line while the outer panel stacks the rows.
            var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
            row.Controls.AddRange(controls);
            layoutPanel.Controls.Add(row);
        }

        private void ShowOptions()
        {
            var options = GardeDexDefinition.ConfigStore.Options;
            checkUsePlugin.Checked = options.EnablePluginPopup;
            checkAutoCloseOnDecline.Checked = options.EnableAutoCloseOnDecline;
            checkBoxCallHistory.Checked = options.ShowCallHistoryButton;
            checkPushToTalk.Checked = options.EnablePushToTalk;
            numericDoorAccessTime.Value = options.AccessTimeValue;
            checkBoxExtended.Checked = options.EnableShowDifferentAccessTimes;
            numericExtendedTime.Value = options.ExtendedAccessTimeValue;
            // Set directly as well, because assigning Checked a value it already has raises no
            // CheckedChanged; an unchecked box would otherwise leave the time box enabled.
            numericExtendedTime.Enabled = checkBoxExtended.Checked;
            checkPlayLoop.Checked = options.LoopRingtone;
            // Joined with ", " so that SaveOptions can split the text again on the commas and trim
            // the spaces.
            textBoxCallExtensions.Text = options.CallExtensionFilters.Any()
                ? string.Join(", ", options.CallExtensionFilters.Select(filter => filter.Extension))
                : Resources.AnyCallExtension;

            // SoundFileLoader keeps the selection of the last page: it starts again from the stored
            // ringtone, or from the default when that file is gone.
            if (!SoundFileLoader.DoesFileExist(GardeDexDefinition.ConfigStore.GetRingtonePath()))
            {
                SoundFileLoader.SetDefault();
            }
            ShowRingtone();
        }

        private void ShowRingtone()
        {
            var path = SoundFileLoader.GetFilePath();
            // The default ringtone is shown by its resource name rather than as a path; any other
            // choice is shown as its full path.
            labelRingtone.Text = path == SoundFileLoader.DefaultPath ? Resources.DefaultRingtone : path;
        }

        private void ButtonSetNewRingTone_Click(object sender, EventArgs e)
        {
            // The label is refreshed from SoundFileLoader after each change, which holds the
            // choice until SaveOptions stores it.
            SoundFileLoader.Load();
            ShowRingtone();
        }

        private void ButtonSetDefaultRingtone_Click(object sender, EventArgs e)
        {
            SoundFileLoader.SetDefault();
            ShowRingtone();
        }

        /// <summary>
        /// The window is WPF, opened by a method of its own: where WPF cannot be loaded, only that
        /// call fails, and the error is shown.
        /// </summary>
        private void ButtonSimulateCall_Click(object sender, EventArgs e)
        {
            try
            {
                SimulateCallWindowOpener.Open();
            }
            catch (Exception ex)
            {
                // The exception is only tracked; the dialog shows the general ErrorOccurred text,
                // not the exception's message.
                Tracker.Instance.TrackError("Error Opening Simulate Call Window", ex);
                InfoDisplay errorDialog = new InfoDisplay(Resources.ErrorOccurred);
                errorDialog.ShowDialog();
            }
        }
    }
}
