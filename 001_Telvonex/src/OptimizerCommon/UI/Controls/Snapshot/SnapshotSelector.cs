using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// Offers snapshots of a camera around a time, of which the user selects the ones to keep.
    /// </summary>
    internal class SnapshotSelector : UserControl
    {
        private readonly TableLayoutPanel tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill };
        private readonly List<SnapshotControl> snapshotControls = new List<SnapshotControl>();
        private List<int> selectedIndices = new List<int>();
        private FQID camera;
        private DateTime timestamp;

        public SnapshotSelector()
        {
            Controls.Add(tableLayoutPanel);
        }

        /// <summary>
        /// Gets or sets the camera the snapshots come from, or null for none
        /// </summary>
        public FQID Camera
        {
            get => camera;
            set
            {
                camera = value;
                LoadSnapshots();
            }
        }

        /// <summary>
        /// Gets or sets the time the snapshots are taken around
        /// </summary>
        public DateTime Timestamp
        {
            get => timestamp;
            set
            {
                timestamp = value;
                LoadSnapshots();
            }
        }

        /// <summary>
        /// Gets or sets whether selecting a snapshot clears the other selections
        /// </summary>
        public bool IsSingleSelection { get; set; }

        /// <summary>
        /// Gets or sets the smallest time between two snapshots, in milliseconds
        /// </summary>
        public double MinStepSizeMs { get; set; }

        /// <summary>
        /// Gets or sets the number of snapshots offered, in a grid of about as many rows as columns
        /// </summary>
        public int SnapshotCount
        {
            get => snapshotControls.Count;
            set
            {
                snapshotControls.ForEach(c => c.Dispose());
                snapshotControls.Clear();
                tableLayoutPanel.ColumnCount = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(value)));
                tableLayoutPanel.RowCount = Math.Max(1, (value + tableLayoutPanel.ColumnCount - 1) / tableLayoutPanel.ColumnCount);
                tableLayoutPanel.ColumnStyles.Clear();
                tableLayoutPanel.RowStyles.Clear();
                for (int i = 0; i < tableLayoutPanel.ColumnCount; i++)
                    tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / tableLayoutPanel.ColumnCount));
                for (int i = 0; i < tableLayoutPanel.RowCount; i++)
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / tableLayoutPanel.RowCount));
                for (int i = 0; i < value; i++)
                {
                    SnapshotControl snapshotControl = new SnapshotControl { Dock = DockStyle.Fill };
                    snapshotControl.OnSelectionChanged += SnapshotControl_OnSelectionChanged;
                    snapshotControls.Add(snapshotControl);
                    tableLayoutPanel.Controls.Add(snapshotControl);
                }
                LoadSnapshots();
            }
        }

        /// <summary>
        /// Gets the indices of the selected snapshots, or sets the indices selected now and whenever new snapshots
        /// are shown (those without an image stay unselected); null, as from a form resource without the list, is
        /// taken as none
        /// </summary>
        public List<int> SelectedIndices
        {
            get => Enumerable.Range(0, snapshotControls.Count).Where(i => snapshotControls[i].IsSelected).ToList();
            set
            {
                selectedIndices = value ?? new List<int>();
                for (int i = 0; i < snapshotControls.Count; i++)
                    snapshotControls[i].IsSelected = selectedIndices.Contains(i) && snapshotControls[i].Snapshot.Image != null;
            }
        }

        /// <summary>
        /// Gets the selected snapshots, in time order
        /// </summary>
        public List<SnapshotInfo> SelectedSnapshots => snapshotControls.Where(c => c.IsSelected).Select(c => c.Snapshot).ToList();

        /// <summary>
        /// Shows the camera's recorded frame at or before the time (else the first one after it) in the middle, and
        /// before and after it the nearest frames that are at least MinStepSizeMs apart; slots without a frame stay
        /// empty.
        /// </summary>
        private void LoadSnapshots()
        {
            List<BitmapVideoData> frames = new List<BitmapVideoData>();
            Item cameraItem = camera == null ? null : Configuration.Instance.GetItem(camera.ObjectId, camera.Kind);
            if (cameraItem != null && SnapshotCount > 0)
            {
                BitmapVideoSource source = new BitmapVideoSource(cameraItem);
                source.Init();
                BitmapVideoData centre = source.GetAtOrBefore(timestamp) ?? source.GetNext();
                if (centre != null)
                {
                    int before = (SnapshotCount - 1) / 2;
                    frames = Walk(source, centre, before, s => s.GetPrevious());
                    frames.Reverse();
                    frames.InsertRange(0, new BitmapVideoData[before - frames.Count]);
                    frames.Add(centre);
                    source.GetAtOrBefore(centre.DateTime).Bitmap.Dispose();
                    frames.AddRange(Walk(source, centre, SnapshotCount - 1 - before, s => s.GetNext()));
                }
                source.Close();
            }
            for (int i = 0; i < snapshotControls.Count; i++)
                snapshotControls[i].Snapshot = frames.ElementAtOrDefault(i) == null ? new SnapshotInfo() : new SnapshotInfo(frames[i].Bitmap, frames[i].DateTime);
            SelectedIndices = selectedIndices;
        }

        /// <summary>
        /// Steps from the source's current frame and returns up to count frames, each at least MinStepSizeMs from
        /// the one before, in the order met.
        /// </summary>
        private List<BitmapVideoData> Walk(BitmapVideoSource source, BitmapVideoData from, int count, Func<BitmapVideoSource, BitmapVideoData> step)
        {
            List<BitmapVideoData> frames = new List<BitmapVideoData>();
            for (BitmapVideoData frame; frames.Count < count && (frame = step(source)) != null;)
            {
                if (Math.Abs((frame.DateTime - from.DateTime).TotalMilliseconds) >= MinStepSizeMs)
                    frames.Add(from = frame);
                else
                    frame.Bitmap.Dispose();
            }
            return frames;
        }

        private void SnapshotControl_OnSelectionChanged(object sender, EventArgs e)
        {
            if (IsSingleSelection && ((SnapshotControl)sender).IsSelected)
                snapshotControls.Where(c => c != sender).ToList().ForEach(c => c.IsSelected = false);
        }
    }
}
