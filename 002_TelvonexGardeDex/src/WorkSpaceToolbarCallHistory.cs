/*
 * Provides a workspace toolbar button for the call history: Init shows it only when three settings
 * allow it, Activate opens the shared form and logs the result, and UpdateTitle shows a
 * missed-call count.
 */
using Telvonex.GardeDex.CallHistory;
using Telvonex.GardeDex.Properties;
using Telvonex.OptimizerCommon.RoleSettings;
using Telvonex.OptimizerCommon.UI.Elements;
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;


namespace Telvonex.GardeDex
{
    class WorkSpaceToolbarCallHistory : WorkSpaceToolbarPluginInstance
    {
        public override void Init(Item window)
        {
            Title = Resources.CallHistory;

            IRolePermissionService rolePermissionService = new RolePermissionService();

            // All three must be true; any false one hides the button.
            SetVisibility(GardeDexDefinition.GetEnableDoorStationSupport() && GardeDexDefinition.ConfigStore.Options.ShowCallHistoryButton
                && rolePermissionService.IsFeatureEnabled(Features.VisitorManagementCallHistory));

            // Seed the title from the current global unhandled-call count.
            UpdateTitle(GardeDexDefinition.GlobalUnhandledCalls);
        }

        public override void Activate()
        {
            try
            {
                SingletonCallHistory.Instance.ShowForm();
                Tracker.Instance.TrackEvent("Open Call History WorkSpace");
            }
            catch (Exception e)
            {
                // A failure is reported to the tracker and shown to the user in a dialog instead
                // of propagating.
                Tracker.Instance.TrackError("Error Show Call History", e);
                InfoDisplay errorDialog = new InfoDisplay(Resources.ErrorOccurred);
                errorDialog.ShowDialog();
            }
        }

        public override void Close()
        {
        }

        public void UpdateTitle(int unhandledCalls)
        {
            // For example, 3 gives the missed-calls format filled with 3; zero or a negative count
            // restores the plain title.
            if (unhandledCalls > 0)
            {
                Title = string.Format(Resources.MissedCalls, unhandledCalls);
            }
            else
            {
                Title = Resources.CallHistory;
            }
        }

        public void SetVisibility(bool value = true)
        {
            Visible = value;
        }
    }
}
