/*
 * A WPF control that lists devices from a SimulateCallHandler and filters them by name as the user
 * types. It enables the call button only for a selected device with no configuration errors, and
 * starts an asynchronous simulated call whose log lines fill a collapsible debug panel. The
 * constructor connects handler and control events, and the filter's TextChanged handler is
 * attached last. Log lines raised on another thread are moved to the UI thread through the
 * Dispatcher. The debug row's height is kept in currentGridSize across splitter drags and
 * hide/show toggles.
 */
using Telvonex.ApplicationTracking;
using Telvonex.GardeDex.Client.Data;
using Telvonex.GardeDex.Properties;
using Telvonex.OptimizerCommon.UI.Wpf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace Telvonex.GardeDex.SimulateCall
{
    public partial class SimulateCallWpfWindow : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Raised after each debug panel toggle, with the panel's new Visibility passed as the
        /// sender instead of this control.
        /// </summary>
        public EventHandler ShowDebug { get; set; }

        private readonly SimulateCallHandler simulateCallHandler;
        /// <summary>
        /// Last known debug row height in pixels: it starts at 250, is updated on splitter drags
        /// and is reapplied when the panel is shown again.
        /// </summary>
        private int currentGridSize;

        public SimulateCallWpfWindow()
        {
            InitializeComponent();

            simulateCallHandler = new SimulateCallHandler();

            simulateCallHandler.EventServerEvent += SimulateCallHandler_EventServerEvent;
            TextBoxFilter.PreviewMouseDown += Filter_PreviewMouseDown;
            simulateCallHandler.GetPopulatedList(CameraNameList);
            simulateCallHandler.LogOutputEvent += LogOutputEvent;
            CameraNameList.SelectionChanged += CameraNameList_SelectionChanged;
            GridSplitterDebug.DragDelta += GridSplitterDebug_DragDelta;
            //Default value
            currentGridSize = 250;

            SetupUi();
            // Subscribed after SetupUi, so its placeholder text does not filter the list.
            TextBoxFilter.TextChanged += TextBoxFilter_TextChanged;
        }

        /// <summary>
        /// The sender must be a Window, or the casts throw. When the visible panel's stored height
        /// comes within 195 pixels of the window height, the row is resized to fit. For example, a
        /// height of 420 and a stored 250 give 420 - 250 = 170 &lt; 195, so the row becomes 225; a
        /// height of 500 leaves it unchanged.
        /// </summary>
        public void WindowSizeChanged(object sender, System.EventArgs e)
        {
            if (GroupBoxDebugOutput.Visibility == System.Windows.Visibility.Visible && ((System.Windows.Window)sender).Height > currentGridSize && ((System.Windows.Window)sender).Height - currentGridSize < 195)
            {
                GridRowDebugOutput.Height = new GridLength(((System.Windows.Window)sender).Height - 195);
            }
        }

        public void ShowDebugWindow()
        {
            // Toggles the panel: a collapsed panel is shown at the remembered height, and a
            // visible one is hidden.
            if (GroupBoxDebugOutput.Visibility == System.Windows.Visibility.Collapsed)
            {
                GridSplitterDebug.Visibility = System.Windows.Visibility.Visible;
                GroupBoxDebugOutput.Visibility = System.Windows.Visibility.Visible;
                // Falls back to the default if the stored height is negative, since GridLength
                // rejects negative values.
                if (currentGridSize < 0)
                {
                    currentGridSize = 250;
                }
                GridRowDebugOutput.Height = new GridLength(currentGridSize);
                // Keeps the splitter from dragging the open panel below 250 pixels.
                GridRowDebugOutput.MinHeight = 250;
                GridRowDivider.Height = new GridLength(5);
            }
            else if (GroupBoxDebugOutput.Visibility == System.Windows.Visibility.Visible)
            {
                GridSplitterDebug.Visibility = System.Windows.Visibility.Collapsed;
                GroupBoxDebugOutput.Visibility = System.Windows.Visibility.Collapsed;
                // The minimum is cleared first so the row can really collapse to zero along with
                // the divider.
                GridRowDebugOutput.MinHeight = 0;
                GridRowDivider.Height = GridRowDebugOutput.Height = new GridLength(0);
            }

            ShowDebug?.Invoke(GroupBoxDebugOutput.Visibility, System.EventArgs.Empty);
        }

        private void SetupUi()
        {
            // The resource text acts as a placeholder, and Filter_PreviewMouseDown compares
            // against it to know whether to clear it.
            TextBoxFilter.Text = Properties.Resources.ButtonFilter;
            ErrorInfoImage.Source = ImageHelper.ToBitmapImage(Properties.Resources.Info_32x32);
            ErrorInfoCloseButtonImage.Source = ImageHelper.ToBitmapImage(Properties.Resources.Clear12x12);
            // The reset and info close buttons reuse the same clear icon.
            ButtonResetImage.Source = InfoCloseButtonImage.Source = ErrorInfoCloseButtonImage.Source;
        }

        private void SimulateCallHandler_EventServerEvent(object sender, EventArgs e)
        {
            SetEventServerDown(ErrorMessages.EventServerDown);
        }

        private void SetEventServerDown(ErrorMessages errorMessage)
        {
            // Only EventServerDown shows the banner; other values are ignored.
            if (errorMessage == ErrorMessages.EventServerDown)
            {
                ErrorInfo.Content = Properties.Resources.NoAccessToEventServer;
                // Removed first, so a repeated event leaves one subscription.
                CloseInfoButton.Click -= CloseInfoButton_Click;
                CloseInfoButton.Click += CloseInfoButton_Click;

                ErrorInfoPanel.Visibility = System.Windows.Visibility.Visible;
                // Moves the content down 30 pixels to make room for the banner;
                // CloseInfoButton_Click restores the zero margin.
                GridWithName.Margin = new System.Windows.Thickness(0, 30, 0, 0);
            }
        }

        private void CloseInfoButton_Click(object sender, RoutedEventArgs e)
        {
            ErrorInfoPanel.Visibility = System.Windows.Visibility.Collapsed;
            GridWithName.Margin = new System.Windows.Thickness(0, 0, 0, 0);
        }

        private void GridSplitterDebug_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Caps the debug row so the device list keeps its minimum height plus the 5-pixel
            // divider. For example, a 600-pixel grid and a 200 minimum give a cap of 395.
            GridRowDebugOutput.MaxHeight = GridWithName.ActualHeight - (GridRowDeviceList.MinHeight + 5);

            // The actual height is truncated to whole pixels and reused by ShowDebugWindow and
            // WindowSizeChanged.
            currentGridSize = (int)(GridRowDebugOutput.ActualHeight);
        }

        private void CameraNameList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Every item is cast to DeviceData, so any other item type throws and is reported
                // to the tracker with the button state left unchanged.
                if (CameraNameList.SelectedItem != null && ((DeviceData)CameraNameList.SelectedItem).CameraModelData.ConfigurationError == Client.ConfigurationError.NoErrorsFound)
                {
                    ButtonMakeCall.IsEnabled = true;
                }
                else
                {
                    ButtonMakeCall.IsEnabled = false;
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Device selection changed", null, null);
            }
        }

        private void TextBoxFilter_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                FilterObject(TextBoxFilter.Text);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void Filter_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // The first click clears the placeholder, and any later click selects the typed
                // text. Clearing it raises TextChanged, which removes the filter.
                if (TextBoxFilter.Text == Properties.Resources.ButtonFilter)
                {
                    TextBoxFilter.Text = string.Empty;
                }
                else
                {
                    TextBoxFilter.SelectAll();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Could not clear filter", null, null);
            }
        }

        private void FilterObject(string nameToFilter)
        {
            // Empty text removes the filter, so every device is shown again.
            if (string.IsNullOrEmpty(nameToFilter))
            {
                CameraNameList.Items.Filter = null;
            }
            else
            {
                // A new predicate is built on each text change and captures the current text,
                // matching it anywhere in each device's name without regard to case.
                CameraNameList.Items.Filter = o => simulateCallHandler.CaseInsensitiveContains(((DeviceData)o).NameDevice, nameToFilter, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        private void ButtonReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Goes through TextChanged, so the filter is removed too.
                TextBoxFilter.Text = string.Empty;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Could not clear filter", null, null);
            }
        }

        private void ButtonMakeCall_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Only checks that the list has items; the handler receives the whole list
                // control.
                if (CameraNameList.Items.Count > 0)
                {
                    ClearListAndMakeCall();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Error when clicking Make Call button", null, null);
            }
        }

        private void ClearListAndMakeCall()
        {
            // Output from the previous call is cleared before the new one starts logging.
            DebugOutputList.Items.Clear();
            // The call task is not awaited; Track hands its outcome to the tracker, so this method
            // returns at once.
            TaskTrackingExtensions.Track(simulateCallHandler.MakeCallAsync(CameraNameList), Tracker.Instance, null);
        }

        private void LogOutputEvent(object sender, EventArgs e)
        {
            // The log text is the sender's ToString; the event arguments are not used.
            AddDebugItems(sender.ToString());
        }

        private delegate void AddDebugItemsDelegate();

        private void AddDebugItems(string item)
        {
            // Invoke is synchronous, so the logging thread waits until the line is added; the
            // re-entered call then passes CheckAccess and adds the line directly.
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                _ = Dispatcher.Invoke(new AddDebugItemsDelegate(() => AddDebugItems(item)));
                return;
            }

            _ = DebugOutputList.Items.Add(item);
        }

        private void CameraNameList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // A double-click starts a call without the enabled-button or item-count checks
                // used by the button.
                ClearListAndMakeCall();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Error when double clicking NDS in list", null, null);
            }
        }

        private void ButtonShowDebug_Click(object sender, EventArgs e)
        {
            try
            {
                ShowDebugWindow();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Click show debug panel", null, null);
            }
        }

        private void ButtonCloseAdminInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the info panel and clears the top margin so the content moves back up.
                GridWithName.Margin = new System.Windows.Thickness(0);
                InfoStackPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, "Clicking notification", null, null);
            }
        }
    }
}
