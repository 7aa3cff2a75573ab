/*
 * Shows one snapshot as a picture inside a padded panel, with a checkbox in the top-right corner
 * for selecting it. Setting Snapshot switches between the real image (zoomed, checkbox shown) and
 * a placeholder icon (centred, checkbox hidden). IsSelected colours the panel frame and mirrors
 * the checkbox. Checkbox changes pass back through IsSelected before OnSelectionChanged is raised,
 * and a double-click on the picture raises OnDoubleClick. Exceptions in either handler go to the
 * tracker instead of propagating.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;

using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// Represents a user control that displays a picture box and a checkbox used to represent a snapshot
    /// </summary>
    internal class SnapshotControl : UserControl
    {
        /// <summary>
        /// Placeholder used whenever the snapshot or its image is null; it is loaded once per
        /// control.
        /// </summary>
        private readonly Image noImageIcon;
        private SnapshotInfo snapshotInfo = new SnapshotInfo();
        private bool isSelected;
        private IContainer components;
        private PictureBox pictureBox;
        private Panel panel;
        private FlatCheckBox checkBox;

        /// <summary>
        /// Constructs a new SnapshotControl
        /// </summary>
        public SnapshotControl()
        {
            InitializeComponent();
            VideoOS.Platform.ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            // The picture background follows the client theme, black in dark mode and white
            // otherwise. The Snapshot setter reads the theme again on each assignment.
            bool isDarkMode = VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == ThemeType.Dark;
            pictureBox.BackColor = isDarkMode ? Color.Black : Color.White;
            noImageIcon = new OptimizerCommonResource("UI.Controls.Snapshot.Icons")
                .GetImage("round_close_white_18dp");
        }

        /// <summary>
        /// Occurs when the selection state has changed
        /// </summary>
        /// <remarks>The property IsSelected has correct state</remarks>
        public event EventHandler OnSelectionChanged;
        /// <summary>
        /// Occurs when the picture is double clicked
        /// </summary>
        public event EventHandler OnDoubleClick;

        /// <summary>
        /// Gets or sets the information represented by the control
        /// </summary>
        public SnapshotInfo Snapshot
        {
            get
            {
                return snapshotInfo;
            }
            set
            {
                snapshotInfo = value;

                bool isDarkMode = VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == ThemeType.Dark;
                pictureBox.BackColor = isDarkMode ? Color.Black : Color.White;

                // A null SnapshotInfo and an empty one, as Reset assigns, both count as having no
                // image.
                if (snapshotInfo?.Image == null)
                {
                    pictureBox.Image = noImageIcon;
                    pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
                    checkBox.Visible = false;
                }
                else
                {
                    pictureBox.Image = snapshotInfo.Image;
                    pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
                    checkBox.Visible = true;
                }
            }
        }
        /// <summary>
        /// Gets or sets the control is in selected state
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // The panel's 2-pixel padding shows as a frame around the picture: blue when
                // selected, otherwise the picture's background so the frame blends in. This reads
                // pictureBox.BackColor, so the frame colour follows whatever the last Snapshot
                // assignment or the constructor set.
                panel.BackColor = value ? TelvonexColors.Blue4 : pictureBox.BackColor;
                checkBox.IsChecked = value;
            }
        }

        /// <summary>
        /// Resets the control to its initial state
        /// </summary>
        public void Reset()
        {
            IsSelected = false;
            // An empty SnapshotInfo has no image, so the placeholder appears and the checkbox is
            // hidden.
            Snapshot = new SnapshotInfo();
        }

        private void CheckBox_OnCheckChanged(object sender, EventArgs e)
        {
            try
            {
                // The state goes through IsSelected so the frame colour is already updated when
                // subscribers receive OnSelectionChanged, as the event's remarks promise.
                IsSelected = checkBox.IsChecked;
                OnSelectionChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Exceptions from this handler, including those thrown by subscribers, are
                // reported to the tracker and not rethrown into the WinForms event loop.
                Tracker.Instance.TrackException(ex);
            }
        }

        private void PictureBox_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                OnDoubleClick?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Disposes the designer container when present, then the base control, which also disposes
        /// the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the panel fills the control with 2 pixels of padding and the picture
        /// fills the panel. The 24-pixel checkbox is anchored top-right at (240, 6). It is added to
        /// the panel before the picture, so it sits in front of it in z-order.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.panel = new System.Windows.Forms.Panel();
            this.checkBox = new Telvonex.OptimizerCommon.UI.Controls.Snapshot.FlatCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Black;
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(2, 2);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(265, 249);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.DoubleClick += new System.EventHandler(this.PictureBox_DoubleClick);
            // 
            // panel
            // 
            this.panel.Controls.Add(this.checkBox);
            this.panel.Controls.Add(this.pictureBox);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Margin = new System.Windows.Forms.Padding(0);
            this.panel.Name = "panel";
            this.panel.Padding = new System.Windows.Forms.Padding(2);
            this.panel.Size = new System.Drawing.Size(269, 253);
            this.panel.TabIndex = 2;
            // 
            // checkBox
            // 
            this.checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox.BackColor = System.Drawing.SystemColors.ControlDark;
            this.checkBox.IsChecked = false;
            this.checkBox.Location = new System.Drawing.Point(240, 6);
            this.checkBox.Name = "checkBox";
            this.checkBox.Padding = new System.Windows.Forms.Padding(2);
            this.checkBox.Size = new System.Drawing.Size(24, 24);
            this.checkBox.TabIndex = 1;
            this.checkBox.OnCheckChanged += new System.EventHandler(this.CheckBox_OnCheckChanged);
            // 
            // SnapshotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "SnapshotControl";
            this.Size = new System.Drawing.Size(269, 253);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
