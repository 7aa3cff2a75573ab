/*
 * Runs a modal wizard that walks through a list of video search items one at a time, letting the
 * user pick a snapshot image for each, and collects a report name, notes and an output folder.
 * Loading the form schedules the first item. Each Next click writes the chosen images into the
 * current item of the shared list passed to the constructor and advances. On the last item the
 * form closes with OK. The caller then reads VideoSearchReport and CreateOutputFileName. Handlers
 * report exceptions to Tracker and swallow them.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Controls.Snapshot;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Util.Reports
{
  internal class CreateVideoSearchReportWizard : Form
  {
    private readonly List<VideoSearchItem> videoSearchItems;
    private IContainer components;
    private Button cancelButton;
    private Button createAndNextButton;
    private TableLayoutPanel tableLayoutPanel1;
    private FlowLayoutPanel flowLayoutPanel1;
    private Panel panel2;
    private LinkLabel reportDestinationLinkLabel;
    private TextBox notesTextBox;
    private TextBox reportNameTextBox;
    private Label label3;
    private Label label2;
    private Label label1;
    private Label label4;
    private Panel panel3;
    private Label videoSearchItemTitle;
    private Label cameraNameLabel;
    private Label timestampLabel;
    private SnapshotSelector snapshotSelector;
    private Panel verticalDivider;
    private Label label5;
    /// <summary>
    /// Starts at int.MaxValue so the first LoadVideoSearchItem(0) never hits the "already shown"
    /// early return.
    /// </summary>
    private int videoSearchItemIndex = int.MaxValue;

    public CreateVideoSearchReportWizard(List<VideoSearchItem> videoSearchItems)
    {
      this.videoSearchItems = videoSearchItems;
      InitializeComponent();
      ClientControl.Instance.RegisterUIControlForAutoTheming(this);
      verticalDivider.BackColor = TelvonexColors.Grey5;
      reportDestinationLinkLabel.LinkColor = TelvonexColors.Blue4;
      // The link label's text is the only place the chosen destination folder is stored;
      // CreateOutputFileName reads it back from here.
      reportDestinationLinkLabel.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Milestone");
    }

    public VideoSearchReport VideoSearchReport
    {
      get
      {
        // If the cache is null or empty, the report gets a null user name.
        LoginSettings loginSettings = LoginSettingsCache.LoginSettings?.FirstOrDefault();
        // Each read builds a new report stamped with the current UTC time, wrapping the same list
        // the wizard edited.
        return new VideoSearchReport("Search report", reportNameTextBox.Text, notesTextBox.Text, DateTime.UtcNow, loginSettings?.FullyQualifiedUserName, new ReportSettings(true), videoSearchItems);
      }
    }

    public string CreateOutputFileName()
    {
      string name = "Report";
      if (!string.IsNullOrEmpty(reportNameTextBox.Text))
        name = MakeSafeFileName(reportNameTextBox.Text);
      // For a name of "Lobby/1", the result is "Lobby_1_" plus the local time as
      // yyyy-MM-dd--HH-mm-ss, then ".pdf", inside the chosen folder.
      return Path.Combine(reportDestinationLinkLabel.Text, name + "_" + DateTime.Now.ToString("yyyy-MM-dd--HH-mm-ss") + ".pdf");
    }

    private void LoadVideoSearchItem(int index)
    {
      try
      {
        // Clamps into range: with 3 items, index 5 becomes 2. With an empty list this yields 0,
        // and the indexing below throws into the catch.
        index = Math.Max(0, Math.Min(this.videoSearchItems.Count - 1, index));
        if (index == videoSearchItemIndex)
          return;
        videoSearchItemIndex = index;
        VideoSearchItem videoSearchItem = this.videoSearchItems[videoSearchItemIndex];
        videoSearchItemTitle.Text = string.Format("Item {0} / {1}", videoSearchItemIndex + 1, this.videoSearchItems.Count) + ": " + videoSearchItem.Title;
        cameraNameLabel.Text = videoSearchItem.Camera.Name;
        timestampLabel.Text = videoSearchItem.Timestamp.ToLocalTime().ToString();
        snapshotSelector.Camera = videoSearchItem.Camera.FQID;
        snapshotSelector.Timestamp = videoSearchItem.Timestamp;
        // The button shows "Create" only on the final item.
        createAndNextButton.Text = IsLastResult() ? "Create" : "Next";
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex, null, null, null);
      }
    }

    private bool IsLastResult()
    {
      // Also true while the index is still int.MaxValue, before any item has loaded.
      return videoSearchItemIndex >= videoSearchItems.Count - 1;
    }

    private string MakeSafeFileName(string text)
    {
      foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
        text = text.Replace(invalidFileNameChar, '_');
      return text;
    }

    private void CreateVideoSearchReportWizard_Load(object sender, EventArgs e)
    {
      try
      {
        // The continuation runs off the UI thread, so Invoke marshals the load back. Exceptions
        // raised there are not caught by this try.
        Task.Delay(100).ContinueWith(a => Invoke(new Action<int>(LoadVideoSearchItem), 0));
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex, null, null, null);
      }
    }

    private void ReportDestinationLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
        if (DialogResult.OK != folderBrowserDialog.ShowDialog())
          return;
        reportDestinationLinkLabel.Text = folderBrowserDialog.SelectedPath;
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex, null, null, null);
      }
    }

    private void CreateAndNextButton_Click(object sender, EventArgs e)
    {
      try
      {
        if (snapshotSelector.SelectedSnapshots.Count > 0)
        {
          // Replaces the item with a copy that keeps the title, camera and fields but takes the
          // earliest selected snapshot's timestamp.
          videoSearchItems[videoSearchItemIndex] = new VideoSearchItem(videoSearchItems[videoSearchItemIndex].Title, snapshotSelector.SelectedSnapshots.Min(s => s.Timestamp), videoSearchItems[videoSearchItemIndex].Camera, videoSearchItems[videoSearchItemIndex].Fields);
        }
        // Runs after the replacement, so the images go into the new item. With nothing selected
        // this adds nothing.
        videoSearchItems[videoSearchItemIndex].Snapshots.AddRange(from s in snapshotSelector.SelectedSnapshots
                                                                  select s.Image);
        if (IsLastResult())
        {
          // Setting DialogResult before Close makes ShowDialog return OK to the caller.
          DialogResult = DialogResult.OK;
          Close();
        }
        else
        {
          LoadVideoSearchItem(videoSearchItemIndex + 1);
        }
      }
      catch (Exception ex)
      {
        Tracker.Instance.TrackException(ex, null, null, null);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out a 280px settings column, a 2px divider and a fill column for the snapshot area. A
    /// 62px bottom row holds the buttons. The selector shows 9 snapshots with single selection.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(CreateVideoSearchReportWizard));
      cancelButton = new System.Windows.Forms.Button();
      createAndNextButton = new System.Windows.Forms.Button();
      tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      label5 = new System.Windows.Forms.Label();
      panel2 = new System.Windows.Forms.Panel();
      label4 = new System.Windows.Forms.Label();
      reportDestinationLinkLabel = new System.Windows.Forms.LinkLabel();
      notesTextBox = new System.Windows.Forms.TextBox();
      reportNameTextBox = new System.Windows.Forms.TextBox();
      label3 = new System.Windows.Forms.Label();
      label2 = new System.Windows.Forms.Label();
      label1 = new System.Windows.Forms.Label();
      panel3 = new System.Windows.Forms.Panel();
      snapshotSelector = new Telvonex.OptimizerCommon.UI.Controls.Snapshot.SnapshotSelector();
      cameraNameLabel = new System.Windows.Forms.Label();
      timestampLabel = new System.Windows.Forms.Label();
      videoSearchItemTitle = new System.Windows.Forms.Label();
      verticalDivider = new System.Windows.Forms.Panel();
      tableLayoutPanel1.SuspendLayout();
      flowLayoutPanel1.SuspendLayout();
      panel2.SuspendLayout();
      panel3.SuspendLayout();
      SuspendLayout();
      cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      cancelButton.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      cancelButton.Location = new System.Drawing.Point(632, 3);
      cancelButton.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
      cancelButton.Name = "cancelButton";
      cancelButton.Size = new System.Drawing.Size(75, 30);
      cancelButton.TabIndex = 1;
      cancelButton.Text = "Cancel";
      cancelButton.UseVisualStyleBackColor = true;
      createAndNextButton.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      createAndNextButton.Location = new System.Drawing.Point(551, 3);
      createAndNextButton.Name = "createAndNextButton";
      createAndNextButton.Size = new System.Drawing.Size(75, 30);
      createAndNextButton.TabIndex = 0;
      createAndNextButton.Text = "Create";
      createAndNextButton.UseVisualStyleBackColor = true;
      createAndNextButton.Click += new System.EventHandler(CreateAndNextButton_Click);
      tableLayoutPanel1.ColumnCount = 3;
      tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 280f));
      tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 2f));
      tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
      tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 2, 1);
      tableLayoutPanel1.Controls.Add(panel2, 0, 0);
      tableLayoutPanel1.Controls.Add(panel3, 2, 0);
      tableLayoutPanel1.Controls.Add(verticalDivider, 1, 0);
      tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      tableLayoutPanel1.RowCount = 2;
      tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
      tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 62f));
      tableLayoutPanel1.Size = new System.Drawing.Size(1008, 729);
      tableLayoutPanel1.TabIndex = 5;
      flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Right;
      flowLayoutPanel1.Controls.Add(cancelButton);
      flowLayoutPanel1.Controls.Add(createAndNextButton);
      flowLayoutPanel1.Controls.Add(label5);
      flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
      flowLayoutPanel1.Location = new System.Drawing.Point(283, 680);
      flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 0, 18, 0);
      flowLayoutPanel1.Name = "flowLayoutPanel1";
      flowLayoutPanel1.Size = new System.Drawing.Size(707, 36);
      flowLayoutPanel1.TabIndex = 5;
      label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
      label5.AutoSize = true;
      label5.Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
      label5.Location = new System.Drawing.Point(370, 11);
      label5.Margin = new System.Windows.Forms.Padding(3, 0, 20, 0);
      label5.Name = "label5";
      label5.Size = new System.Drawing.Size(158, 13);
      label5.TabIndex = 4;
      label5.Text = "Select image for this report item";
      panel2.Controls.Add(label4);
      panel2.Controls.Add(reportDestinationLinkLabel);
      panel2.Controls.Add(notesTextBox);
      panel2.Controls.Add(reportNameTextBox);
      panel2.Controls.Add(label3);
      panel2.Controls.Add(label2);
      panel2.Controls.Add(label1);
      panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      panel2.Location = new System.Drawing.Point(3, 3);
      panel2.Name = "panel2";
      panel2.Size = new System.Drawing.Size(274, 661);
      panel2.TabIndex = 7;
      label4.AutoSize = true;
      label4.Location = new System.Drawing.Point(283, 0);
      label4.Name = "label4";
      label4.Size = new System.Drawing.Size(73, 13);
      label4.TabIndex = 3;
      label4.Text = "Report name";
      reportDestinationLinkLabel.ActiveLinkColor = Color.Gray;
      reportDestinationLinkLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      reportDestinationLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
      reportDestinationLinkLabel.Location = new System.Drawing.Point(13, 101);
      reportDestinationLinkLabel.Name = "reportDestinationLinkLabel";
      reportDestinationLinkLabel.Size = new System.Drawing.Size(246, 13);
      reportDestinationLinkLabel.TabIndex = 1;
      reportDestinationLinkLabel.TabStop = true;
      reportDestinationLinkLabel.Text = "C:\\";
      reportDestinationLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(ReportDestinationLinkLabel_LinkClicked);
      notesTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      notesTextBox.Location = new System.Drawing.Point(13, 176);
      notesTextBox.Multiline = true;
      notesTextBox.Name = "notesTextBox";
      notesTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      notesTextBox.Size = new System.Drawing.Size(246, 477);
      notesTextBox.TabIndex = 2;
      reportNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      reportNameTextBox.Location = new System.Drawing.Point(13, 38);
      reportNameTextBox.Name = "reportNameTextBox";
      reportNameTextBox.Size = new System.Drawing.Size(246, 22);
      reportNameTextBox.TabIndex = 0;
      label3.AutoSize = true;
      label3.Location = new System.Drawing.Point(10, 149);
      label3.Name = "label3";
      label3.Size = new System.Drawing.Size(37, 13);
      label3.TabIndex = 2;
      label3.Text = "Notes";
      label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(10, 78);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(104, 13);
      label2.TabIndex = 1;
      label2.Text = "Report destination";
      label1.AutoSize = true;
      label1.Location = new System.Drawing.Point(10, 16);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(73, 13);
      label1.TabIndex = 0;
      label1.Text = "Report name";
      panel3.Controls.Add(snapshotSelector);
      panel3.Controls.Add(cameraNameLabel);
      panel3.Controls.Add(timestampLabel);
      panel3.Controls.Add(videoSearchItemTitle);
      panel3.Dock = System.Windows.Forms.DockStyle.Fill;
      panel3.Location = new System.Drawing.Point(285, 3);
      panel3.Name = "panel3";
      panel3.Size = new System.Drawing.Size(720, 661);
      panel3.TabIndex = 8;
      snapshotSelector.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      snapshotSelector.BackColor = System.Drawing.SystemColors.ControlDark;
      snapshotSelector.Camera = null;
      snapshotSelector.IsSingleSelection = true;
      snapshotSelector.Location = new System.Drawing.Point(13, 68);
      snapshotSelector.MinStepSizeMs = 200.0;
      snapshotSelector.Name = "snapshotSelector";
      snapshotSelector.Padding = new System.Windows.Forms.Padding(1);
      snapshotSelector.SelectedIndices = ((System.Collections.Generic.List<int>)componentResourceManager.GetObject("snapshotSelector.SelectedIndices"));
      snapshotSelector.Size = new System.Drawing.Size(694, 585);
      snapshotSelector.SnapshotCount = 9;
      snapshotSelector.TabIndex = 0;
      snapshotSelector.Timestamp = new System.DateTime(0L);
      cameraNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      cameraNameLabel.Location = new System.Drawing.Point(13, 38);
      cameraNameLabel.Name = "cameraNameLabel";
      cameraNameLabel.Size = new System.Drawing.Size(560, 13);
      cameraNameLabel.TabIndex = 5;
      cameraNameLabel.Text = "Camera:";
      timestampLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      timestampLabel.Location = new System.Drawing.Point(574, 16);
      timestampLabel.Name = "timestampLabel";
      timestampLabel.Size = new System.Drawing.Size(137, 13);
      timestampLabel.TabIndex = 4;
      timestampLabel.Text = "0000-00-00 00:00:00.000";
      timestampLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      videoSearchItemTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      videoSearchItemTitle.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      videoSearchItemTitle.Location = new System.Drawing.Point(12, 10);
      videoSearchItemTitle.Name = "videoSearchItemTitle";
      videoSearchItemTitle.Size = new System.Drawing.Size(561, 26);
      videoSearchItemTitle.TabIndex = 4;
      videoSearchItemTitle.Text = "Item";
      verticalDivider.BackColor = System.Drawing.SystemColors.ControlDark;
      verticalDivider.Dock = System.Windows.Forms.DockStyle.Fill;
      verticalDivider.Location = new System.Drawing.Point(280, 0);
      verticalDivider.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      verticalDivider.Name = "verticalDivider";
      tableLayoutPanel1.SetRowSpan(verticalDivider, 2);
      verticalDivider.Size = new System.Drawing.Size(2, 721);
      verticalDivider.TabIndex = 9;
      AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = cancelButton;
      ClientSize = new System.Drawing.Size(1008, 729);
      Controls.Add(tableLayoutPanel1);
      Font = new System.Drawing.Font("Segoe UI", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      Icon = ((System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon"));
      MinimizeBox = false;
      MinimumSize = new System.Drawing.Size(511, 332);
      Name = "CreateVideoSearchReportWizard";
      Text = "Create report";
      Load += new System.EventHandler(CreateVideoSearchReportWizard_Load);
      tableLayoutPanel1.ResumeLayout(false);
      flowLayoutPanel1.ResumeLayout(false);
      flowLayoutPanel1.PerformLayout();
      panel2.ResumeLayout(false);
      panel2.PerformLayout();
      panel3.ResumeLayout(false);
      ResumeLayout(false);
    }
  }
}
