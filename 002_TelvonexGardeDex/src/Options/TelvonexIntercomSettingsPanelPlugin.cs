/*
 * Puts the intercom settings panel into the client's settings dialog. It creates the panel control
 * on request, saves through the door-station options control hosted inside it, and disposes that
 * hosted control on close. The created control is kept in a field, so saving and closing act on
 * the same instance. Errors are reported to the tracker rather than thrown to the dialog.
 */
using System;
using System.Windows.Controls;
using VideoOS.Platform.Client;

namespace Telvonex.GardeDex.Options
{
    internal class TelvonexIntercomSettingsPanelPlugin : SettingsPanelPlugin
    {
        private TelvonexIntercomSettingsPanelUserControl userControl;

        public override Guid Id =>
            GardeDexDefinition.GardeDexOptionsDialog;

        public override string Title =>
            Properties.Resources.OptionsDialogPluginDisplayName;

        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override void CloseUserControl()
        {
            try
            {
                // The field is cleared only when the host's child is the door-station control, so
                // any other content keeps the reference.
                var child =
                    userControl?.DoorStationOptionsDialogHost.Child as DoorStationOptionsDialogUserControl;
                if (child != null)
                {
                    child?.Dispose();
                    this.userControl = null;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Error Closing Intercom Settings");
            }
        }

        public override UserControl GenerateUserControl()
        {
            try
            {
                userControl = new TelvonexIntercomSettingsPanelUserControl();
                return userControl;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Could not create new Options User Control");
            }

            // This line runs only if the constructor threw, which leaves the field holding the
            // previous control.
            return null;
        }

        public override bool TrySaveChanges(out string errorMessage)
        {
            try
            {
                errorMessage = string.Empty;
                (userControl?.DoorStationOptionsDialogHost.Child as DoorStationOptionsDialogUserControl)
                    .SaveOptions();
                return true;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Error Saving Intercom Settings", ex);
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
