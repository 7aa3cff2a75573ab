namespace Telvonex.GardeDex.Options
{
    /// <summary>
    /// The settings page (WPF): it hosts the WinForms door station options.
    /// </summary>
    public partial class TelvonexIntercomSettingsPanelUserControl : System.Windows.Controls.UserControl
    {
        public TelvonexIntercomSettingsPanelUserControl()
        {
            InitializeComponent();
            DoorStationOptionsDialogHost.Child = new DoorStationOptionsDialogUserControl();
        }
    }
}
