using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// Offers snapshots of a camera around a time, of which the user selects the ones to keep.
    /// </summary>
    internal class SnapshotSelector : UserControl
    {
        private List<int> selectedIndices = new List<int>();

        /// <summary>
        /// Gets or sets the camera the snapshots come from, or null for none
        /// </summary>
        public FQID Camera { get; set; }

        /// <summary>
        /// Gets or sets the time the snapshots are taken around
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets whether selecting a snapshot clears the other selections
        /// </summary>
        public bool IsSingleSelection { get; set; }

        /// <summary>
        /// Gets or sets the smallest time between two snapshots, in milliseconds
        /// </summary>
        public double MinStepSizeMs { get; set; }

        /// <summary>
        /// Gets or sets the number of snapshots offered
        /// </summary>
        public int SnapshotCount { get; set; }

        /// <summary>
        /// Gets or sets the indices of the selected snapshots; null, as from a form resource without the list, is
        /// taken as none
        /// </summary>
        public List<int> SelectedIndices
        {
            get => selectedIndices;
            set => selectedIndices = value ?? new List<int>();
        }

        /// <summary>
        /// Gets the selected snapshots
        /// </summary>
        public List<SnapshotInfo> SelectedSnapshots { get; } = new List<SnapshotInfo>();
    }
}
