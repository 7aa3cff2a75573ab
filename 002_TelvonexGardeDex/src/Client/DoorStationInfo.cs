namespace Telvonex.GardeDex.Client
{
    using System.Collections.Generic;

    using VideoOS.Platform;

    /// <summary>
    /// The door station info.
    /// </summary>
    public class DoorStationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoorStationInfo"/> object
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="model">
        /// The model.
        /// </param>
        /// <param name="cameras">
        /// list of cameras
        /// </param>
        /// <param name="speaker">
        /// The speaker.
        /// </param>
        /// <param name="microphone">
        /// The microphone.
        /// </param>
        /// <param name="metadata">
        /// The metadata.
        /// </param>
        /// <param name="outputs">
        /// The list of outputs.
        /// </param>
        public DoorStationInfo(
            string id,
            CameraModel model,
            List<Item> cameras,
            Item speaker,
            Item microphone,
            Item metadata,
            List<Item> outputs)
        {
            // No argument is checked here, so any of these values may be null and later readers
            // must allow for that.
            this.Id = id;
            this.Model = model;
            // The caller's list objects are kept as they are, not copied. Changes the caller makes
            // to them afterwards show up here, even though the properties have no setters.
            this.Cameras = cameras;
            this.Speaker = speaker;
            this.Microphone = microphone;
            this.Metadata = metadata;
            this.Outputs = outputs;
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the model.
        /// </summary>
        public CameraModel Model { get; }

        /// <summary>
        /// Gets the cameras.
        /// </summary>
        public List<Item> Cameras { get; }

        /// <summary>
        /// Gets the speaker.
        /// </summary>
        public Item Speaker { get; }

        /// <summary>
        /// Gets the microphone.
        /// </summary>
        public Item Microphone { get; }

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        public Item Metadata { get; }

        /// <summary>
        /// Gets the outputs.
        /// </summary>
        public List<Item> Outputs { get; }
    }
}
