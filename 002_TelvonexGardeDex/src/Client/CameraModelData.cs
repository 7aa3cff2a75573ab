namespace Telvonex.GardeDex.Client
{
    using System.Collections.Generic;

    using Telvonex.GardeDex.Properties;

    using VideoOS.Platform;

    /// <summary>
    /// Holds camera information relevant to the plug-in and a reference to the camera model.
    /// </summary>
    public class CameraModelData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraModelData"/> class. 
        /// </summary>
        /// <param name="id">
        ///     The camera id.
        /// </param>
        /// <param name="isInterconnected">
        ///     Indicates whether the camera is interconnected site
        /// </param>
        public CameraModelData(string id, bool isInterconnected)
        {
            // An empty id is rejected as well as null, so every instance carries a usable Id for
            // lookups and comparisons.
            if (string.IsNullOrEmpty(id))
            {
                throw new System.NullReferenceException(@"id null or empty");
            }

            this.Id = id;
            // Until a real model name is assigned, the name comes from the localized no-name
            // resource, so ToString never returns null from a fresh instance.
            this.Name = Resources.CameraModelNoName;
            // The lists start empty rather than null, so callers can add items or enumerate them
            // straight away. Speaker, Microphone, Metadata, Model and RecordingServerId stay null
            // until they are set.
            this.Cameras = new List<Item>();
            this.Inputs = new List<Item>();
            this.Outputs = new List<Item>();
            // IsInterconnected has no setter, so this is its only assignment, and
            // CanUseMetadataForCallStatus relies on it staying fixed.
            this.IsInterconnected = isInterconnected;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets or sets the camera model name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets a value indicating whether the door station is in the interconnected site
        /// </summary>
        public bool IsInterconnected { get; }

        /// <summary>
        /// Gets or sets the recording server name.
        /// </summary>
        public string RecordingServerName { get; set; }

        /// <summary>
        /// Gets or sets the camera items.
        /// </summary>
        public List<Item> Cameras { get; set; }

        /// <summary>
        /// Gets or sets the speaker item.
        /// </summary>
        public Item Speaker { get; set; }

        /// <summary>
        /// Gets or sets the microphone item.
        /// </summary>
        public Item Microphone { get; set; }

        /// <summary>
        /// Gets or sets the metadata item.
        /// </summary>
        public Item Metadata { get; set; }

        /// <summary>
        /// Gets or sets the recording server id.
        /// </summary>
        public ServerId RecordingServerId { get; set; }

        /// <summary>
        /// Gets or sets the Input (sensors) items.
        /// </summary>
        public List<Item> Inputs { get; set; }

        /// <summary>
        /// Gets or sets the Output (Relays) items.
        /// </summary>
        public List<Item> Outputs { get; set; }

        /// <summary>
        /// Gets or sets the camera model.
        /// </summary>
        public CameraModel Model { get; set; }

        /// <summary>
        /// Gets or sets the configuration error
        /// </summary>
        public ConfigurationError ConfigurationError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has permissions to get live metadata from the device.
        /// </summary>
        public bool HasLiveMetadataRights { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the metadata is enabled in the device or not.
        /// </summary>
        public bool IsMetadataEventsEnabled { get; set; }

        /// <summary>
        /// If operating on an interconnected system metadata => video analytics => events are not
        /// available
        /// </summary>
        public bool CanUseMetadataForCallStatus
        {
            get
            {
                // Live metadata rights are always required. An interconnected site skips the
                // device's metadata-events flag, so rights=true, enabled=false,
                // interconnected=true gives true, while rights=false gives false whatever the
                // other two are.
                return this.HasLiveMetadataRights && (this.IsMetadataEventsEnabled || this.IsInterconnected);
            }
        }

        /// <summary>
        /// Get a human readable representation of the camera name.
        /// </summary>
        /// <returns>return a string</returns>
        public override string ToString()
        {
            // This returns whatever Name holds now, so a later set to null makes the display text
            // null.
            return this.Name;
        }
    }
}
