/*
 * Turns the selected search results into a PDF report. Activate maps each result to a camera and
 * copies its cached properties into a VideoSearchItem. It skips results that have no camera and
 * lets the user set up the report in a wizard. It then starts CreateReportAsync without waiting
 * for it, so the report is written while the UI carries on. The one notification object carries
 * progress, the final message and an "Open folder" button. That button opens Explorer on
 * lastReportLocation, which is set only after the file has been written.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util.Reports;
using Telvonex.SearchAgents.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Toolbar
{
    public class CreateReportToolbarPluginInstance : SearchToolbarPluginInstance, IDisposable
    {
        /// <summary>
        /// One notification is shared by every report run of this instance, so a new run replaces
        /// the message of the one before it.
        /// </summary>
        private readonly SmartClientNotification smartClientNotification;
        /// <summary>
        /// Holds a path only after a report has been written, and is cleared when the next run
        /// starts.
        /// </summary>
        private string lastReportLocation;

        public CreateReportToolbarPluginInstance()
        {
            // The button handler is attached once here and stays attached while this instance
            // lives.
            smartClientNotification = new SmartClientNotification(this);
            smartClientNotification.OnButtonClicked += SmartClientNotification_OnButtonClicked;
        }

        public override void Init()
        {
            try
            {
                Title = "Create high quality PDF report";
                Tooltip = "Create a report based on your search results with high resolution images.";
                Icon = global::Telvonex.SearchAgents.Properties.Resources.Optimizer;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        public override ActivateResult Activate(IEnumerable<SearchResultData> searchResults)
        {
            try
            {
                // Close label notify window if it is open.
                smartClientNotification.Hide();

                // The result list is read once here and again by Count() below, so every search
                // result must be reachable on both passes.
                List<VideoSearchItem> videoSearchItems = CreateVideoSearchItem(searchResults);

                // With no usable results the wizard is never shown, so an empty report cannot be
                // made.
                if (videoSearchItems.Count == 0)
                {
                    new InfoDisplay("Camera(s) for the selected results could not be found.").ShowDialog();
                    return ActivateResult.Default;
                }
                else if (videoSearchItems.Count < searchResults.Count())
                {
                    // Some results were dropped (for example 5 selected and 3 matched), and the
                    // report still goes ahead with the 3.
                    new InfoDisplay("Some search results was excluded from report, since the matching camera could not be found.").ShowDialog();
                }

                CreateVideoSearchReportWizard reportWizard = new CreateVideoSearchReportWizard(videoSearchItems);
                if (DialogResult.OK == reportWizard.ShowDialog())
                {
                    Tracker.Instance.TrackEvent("PDF Report Created", "ItemCount", videoSearchItems.Count);

                    string reportFileName = reportWizard.CreateOutputFileName();
                    // The task is passed to Track instead of being awaited, so Activate returns
                    // while the PDF is still being written.
                    CreateReportAsync(reportFileName, reportWizard.VideoSearchReport).Track(Tracker.Instance, "Create Report");
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            // Every path returns Default, including after an exception that was caught and
            // tracked.
            return ActivateResult.Default;
        }

        private async Task CreateReportAsync(string fileName, VideoSearchReport videoSearchReport)
        {
            try
            {
                // Cleared first, so an "Open folder" click during this run, or after it fails,
                // does not point at an earlier report.
                lastReportLocation = string.Empty;
                smartClientNotification.Show("Creating search report...", SmartClientMessageDataType.Normal);

                // Makes any missing folders in the output path; folders that already exist are
                // left as they are.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // File.Create replaces any file of the same name. The stream is closed before the
                // success message, so the file is complete when the user opens the folder.
                using (FileStream stream = File.Create(fileName))
                {
                    ISearchReportService service = new PdfSearchReportService();
                    await service.CreateAsync(videoSearchReport, stream, smartClientNotification);
                }

                // Set only after CreateAsync has finished and the stream has closed.
                lastReportLocation = fileName;
                smartClientNotification.Show("Search report has been created: " + Path.GetFileName(fileName), SmartClientMessageDataType.Normal, "Open folder");
            }
            catch (Exception ex)
            {
                smartClientNotification.Show($"An error occurred when creating report: {ex.Message}", SmartClientMessageDataType.Error);

                // Every failure is shown to the user. IO and access errors end here, and anything
                // else leaves the task and reaches its tracking.
                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // These exceptions can be caused by lack of permissions or similar which don't make it 
                    // very useful to track.
                }
                else
                {
                    // We need to rethrow anything that might point to a bug.
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds one item per result that has a camera, keeping the order of the results. Each
        /// item holds the title, trigger time, camera and a dictionary of property title to value.
        /// </summary>
        private List<VideoSearchItem> CreateVideoSearchItem(IEnumerable<SearchResultData> searchResults)
        {
            List<VideoSearchItem> videoSearchItems = new List<VideoSearchItem>();

            foreach (SearchResultData searchResult in searchResults)
            {
                // A null result is logged and left out, which is the shortfall Activate reports to
                // the user.
                Item item = GetCameraFromSearchResult(searchResult);

                if (item == null)
                {
                    Log.Error($"Could not find camera for search result: {searchResult.Title}");
                }
                else
                {
                    // # Note
                    // A better way here would be to make this function async, and await this function
                    // instead of using the .Result property. As this function is being called from the 
                    // synchronous Activate method, we can however not risk deadlocks, so we have to use
                    // Result for now. 
                    var properties = searchResult.GetCachedPropertiesAsync(System.Threading.CancellationToken.None).Result;
                    // ToDictionary throws if two properties share a title. Activate then catches
                    // and tracks that, and no report is made.
                    var videoSearchItem = new VideoSearchItem(searchResult.Title, searchResult.TriggerTime, item,
                        properties.ToDictionary(p => p.Title, p => p.Value));

                    videoSearchItems.Add(videoSearchItem);
                }
            }

            return videoSearchItems;
        }

        /// <summary>
        /// Camera results are used directly, metadata results via their first related camera; any
        /// other kind, or no item, yields null and the result is skipped.
        /// </summary>
        private Item GetCameraFromSearchResult(SearchResultData searchResult)
        {
            if (searchResult.Item?.FQID.Kind == Kind.Camera)
                return searchResult.Item;
            else if (searchResult.Item?.FQID.Kind == Kind.Metadata)
                return DeviceItem.GetFirstRelatedCamera(searchResult.Item);
            else
                return null;
        }

        private void SmartClientNotification_OnButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Explorer's /select switch opens the folder with the report file highlighted.
                Process.Start("explorer.exe", $"/select,\"{lastReportLocation}\"");
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        /// <summary>
        /// Standard dispose pattern: the managed notification is released here, and there is no
        /// finalizer work to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The notification is disposed only on the managed path (disposing true).
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                smartClientNotification.Dispose();
            }
        }
    }
}
