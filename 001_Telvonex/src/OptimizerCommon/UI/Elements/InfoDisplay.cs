/*
 * Shows one message in a small fixed-size dialog, with a label and an OK button stacked in a
 * one-column table and the form sizing itself around that table. The button is both the accept
 * button and the OK result, so Enter or a click closes a modal showing with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A modal message box in the client's theme: the message and an OK button.
    /// </summary>
    internal class InfoDisplay : Form
    {
        public InfoDisplay(string message)
        {
            // Zero height means no height limit: text wraps at 400 pixels and the label grows
            // downwards.
            Label messageLabel = new Label { AutoSize = true, MaximumSize = new Size(400, 0), Margin = new Padding(12), Text = message };
            Button okButton = new Button { Anchor = AnchorStyles.Right, DialogResult = DialogResult.OK, Margin = new Padding(12, 0, 12, 12), Text = "OK" };
            TableLayoutPanel layoutPanel = new TableLayoutPanel { AutoSize = true, ColumnCount = 1 };
            layoutPanel.Controls.Add(messageLabel);
            layoutPanel.Controls.Add(okButton);
            Controls.Add(layoutPanel);
            AcceptButton = okButton;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Information";
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
        }
    }
}
