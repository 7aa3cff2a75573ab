// Stand-in for the host SDK (not the real SDK): the client's theme and the theming of plug-in controls.
using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace VideoOS.Platform
{
    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        public Theme Theme { get; } = Theme.Dark;

        /// <summary>
        /// Gives the control and all its children (also those added later) the theme's colours.
        /// </summary>
        public void RegisterUIControlForAutoTheming(Control control)
        {
            control.BackColor = Theme.BackgroundColor;
            control.ForeColor = Theme.TextColor;
            foreach (Control child in control.Controls)
            {
                RegisterUIControlForAutoTheming(child);
            }

            control.ControlAdded -= OnControlAdded;
            control.ControlAdded += OnControlAdded;
        }

        private void OnControlAdded(object sender, ControlEventArgs e)
        {
            RegisterUIControlForAutoTheming(e.Control);
        }
    }
}
