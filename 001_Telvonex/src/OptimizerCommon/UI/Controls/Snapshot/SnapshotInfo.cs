using System;
using System.Drawing;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// Represents a snapshot
    /// </summary>
    /// <remarks>
    /// Default constructor represents an "empty" state, see properties Image and Timestamp
    /// </remarks>
    internal class SnapshotInfo
    {
        /// <summary>
        /// Constructs a new instance with default values
        /// </summary>
        public SnapshotInfo() {}
        /// <summary>
        /// Constructs a new snapshot
        /// </summary>
        /// <param name="image">The image</param>
        /// <param name="timestamp">The timestamp</param>
        public SnapshotInfo(Image image, DateTime timestamp)
        {
            // A null image is allowed; the control then shows its placeholder and hides the
            // checkbox.
            Image = image;
            // With the default constructor Timestamp stays DateTime.MinValue and Image stays null,
            // which is what marks the empty state.
            Timestamp = timestamp;
        }

        /// <summary>
        /// Gets the image
        /// </summary>
        public Image Image { get; }
        /// <summary>
        /// Gets the timestamp
        /// </summary>
        public DateTime Timestamp { get; }
    }
}
