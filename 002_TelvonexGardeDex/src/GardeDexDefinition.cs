using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.GardeDex.Client;
using Telvonex.GardeDex.Options;
using Telvonex.GardeDex.UI;
using Telvonex.GardeDex.Vapix;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.GardeDex
{
    /// <summary>
    /// The start of the door station plug-in: the host loads it, calls Init and takes its toolbar
    /// button and settings page. Init finds the door stations and starts watching their calls.
    /// </summary>
    public class GardeDexDefinition : PluginDefinition
    {
        private static List<CameraModelData> doorStations = new List<CameraModelData>();
        private static DefinitionError error = DefinitionError.NotInitialized;
        private static SynchronizationContext uiContext;
        private List<WorkSpaceToolbarPlugin> workSpaceToolbarPlugins;
        private List<SettingsPanelPlugin> settingsPanelPlugins;

        /// <summary>
        /// The id of the settings page; changing it moves the page for the host.
        /// </summary>
        public static Guid GardeDexOptionsDialog { get; } = new Guid("8C2F5A71-3D94-4B6E-A0C8-7E15F9B24D63");

        /// <summary>
        /// The user's options, loaded by Init.
        /// </summary>
        internal static ConfigStore ConfigStore { get; private set; }

        /// <summary>
        /// The calls that rang without being answered, shown on the call history button.
        /// </summary>
        public static int GlobalUnhandledCalls { get; internal set; }

        public override Guid Id => new Guid("2A7D0C4B-6E18-4F53-9B3A-D85C1E7F0B26");

        public override string Name => "Telvonex GardeDex";

        /// <summary>
        /// The plug-in works when the host's configuration could be read and holds a door station.
        /// </summary>
        public static bool GetEnableDoorStationSupport()
        {
            return error == DefinitionError.NoError && doorStations.Count > 0;
        }

        public static DefinitionError GetError()
        {
            return error;
        }

        /// <summary>
        /// The door stations among the host's cameras: the cameras are grouped by their hardware, and
        /// a hardware whose model is a known door station model (CameraModel) is a door station with
        /// its own speaker, microphone, metadata device, inputs and outputs. With refresh the host's
        /// configuration is read again (and GetError tells whether that worked); else the list of the
        /// last reading is returned.
        /// </summary>
        public static IEnumerable<CameraModelData> GetDoorStationInfo(bool refresh)
        {
            if (refresh)
            {
                try
                {
                    doorStations = Configuration.Instance.GetItemsByKind(Kind.Camera)
                        .GroupBy(camera => camera.GetParent())
                        .Where(group => group.Key != null && GetModel(group.Key) != CameraModel.Unknown)
                        .Select(group => CreateDoorStation(group.Key, group.ToList()))
                        .ToList();
                    error = DefinitionError.NoError;
                }
                catch (MIPException ex)
                {
                    Log.Error("Could not read the door stations", ex);
                    doorStations = new List<CameraModelData>();
                    error = DefinitionError.ConfigurationUnavailable;
                }
            }

            return doorStations;
        }

        public override void Init()
        {
            Tracker.Init("GardeDex");
            ConfigStore = new ConfigStore();
            // The host calls Init on its UI thread; the call windows open there.
            uiContext = SynchronizationContext.Current;
            var stations = GetDoorStationInfo(true).Where(d => d.CanUseMetadataForCallStatus).ToList();
            MetadataCallStateMonitor.Init(stations.Select(d => d.Metadata));
            stations.ForEach(WatchCalls);
            Task.Run(() => MetadataCallStateMonitor.StartAsync()).Track(Tracker.Instance, "Metadata call state monitoring");
        }

        public override void Close()
        {
            MetadataCallStateMonitor.Close();
        }

        public override List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins =>
            workSpaceToolbarPlugins ?? (workSpaceToolbarPlugins = new List<WorkSpaceToolbarPlugin> { new WorkSpaceToolbarCallHistoryPlugin() });

        /// <summary>
        /// Created on first use only: the settings page is WPF.
        /// </summary>
        public override List<SettingsPanelPlugin> SettingsPanelPlugins =>
            settingsPanelPlugins ?? (settingsPanelPlugins = new List<SettingsPanelPlugin> { new TelvonexIntercomSettingsPanelPlugin() });

        /// <summary>
        /// A call from the station opens its call window when the popup option is on and its extension passes the
        /// call extension filter (an empty filter lets every call through); a call that rang until the
        /// station gave up (NoAnswer) is missed, and the call history buttons' titles follow the count.
        /// </summary>
        private static void WatchCalls(CameraModelData station)
        {
            if (!MetadataCallStateMonitor.TryGetCallStateService(station.Metadata, out var service))
            {
                return;
            }

            service.OnCallStateChanged += (sender, e) =>
            {
                var filters = ConfigStore.Options.CallExtensionFilters;
                if (service.CallStateChangeReason == CallStateChangeReason.Initiated && ConfigStore.Options.EnablePluginPopup
                    && (filters.Count == 0 || filters.Any(filter => filter.Extension == service.ActiveCallExtension)))
                {
                    if (uiContext == null)
                    {
                        Log.Error("No UI thread to open the call window on");
                    }
                    else
                    {
                        uiContext.Post(_ => CallWindow.Open(station), null);
                    }
                }
                else if (service.CallStateChangeReason == CallStateChangeReason.NoAnswer)
                {
                    GlobalUnhandledCalls++;
                    WorkSpaceToolbarCallHistoryPlugin.UpdateTitles();
                }
            };
        }

        /// <summary>
        /// The model whose name starts the hardware's model name ("A8105-E" is A8105), else Unknown.
        /// </summary>
        private static CameraModel GetModel(Item hardware)
        {
            hardware.Properties.TryGetValue("Model", out var model);
            return Enum.GetValues(typeof(CameraModel)).Cast<CameraModel>()
                .LastOrDefault(m => m != CameraModel.Unknown && model?.StartsWith(m.ToString(), StringComparison.OrdinalIgnoreCase) == true);
        }

        /// <summary>
        /// The first camera is the station's video camera; calls are detected through the metadata
        /// device's call events, so without an enabled one the call trigger is not set up.
        /// </summary>
        private static CameraModelData CreateDoorStation(Item hardware, List<Item> cameras)
        {
            var devices = hardware.GetChildren();
            var metadata = devices.FirstOrDefault(d => d.FQID.Kind == Kind.Metadata);
            hardware.Properties.TryGetValue("Model", out var modelName);
            // One site, so no station is on an interconnected site.
            var station = new CameraModelData(hardware.FQID.ObjectId.ToString(), false)
            {
                Cameras = cameras,
                Speaker = devices.FirstOrDefault(d => d.FQID.Kind == Kind.Speaker),
                Microphone = devices.FirstOrDefault(d => d.FQID.Kind == Kind.Microphone),
                Metadata = metadata,
                Inputs = devices.Where(d => d.FQID.Kind == Kind.InputEvent).ToList(),
                Outputs = devices.Where(d => d.FQID.Kind == Kind.Output).ToList(),
                RecordingServerId = cameras[0].FQID.ServerId,
                Model = GetModel(hardware),
                // The host here has no user rights to check: live metadata is always allowed.
                HasLiveMetadataRights = true,
                IsMetadataEventsEnabled = metadata?.Enabled == true,
            };
            station.Name = modelName ?? station.Name;
            station.ConfigurationError = !cameras[0].Enabled ? ConfigurationError.Camera1Disabled
                : !station.IsMetadataEventsEnabled ? ConfigurationError.CallTriggerNotConfigured
                : !hardware.Properties.ContainsKey("Address") ? ConfigurationError.ConnectionBroken
                : ConfigurationError.NoErrorsFound;
            return station;
        }
    }
}
