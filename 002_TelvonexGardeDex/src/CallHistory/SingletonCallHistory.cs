using System.Windows.Forms;

namespace Telvonex.GardeDex.CallHistory
{
    /// <summary>
    /// The one owner of the call history window.
    /// </summary>
    internal class SingletonCallHistory
    {
        private CallHistoryForm form;

        public static SingletonCallHistory Instance { get; } = new SingletonCallHistory();

        private SingletonCallHistory()
        {
        }

        /// <summary>
        /// Opens the window, or brings the open one to the front and reads the calls again. The missed
        /// calls are seen then, so the toolbar buttons go back to the plain title.
        /// </summary>
        public void ShowForm()
        {
            if (form == null || form.IsDisposed)
            {
                form = new CallHistoryForm();
                form.Show();
            }
            else
            {
                if (form.WindowState == FormWindowState.Minimized)
                {
                    form.WindowState = FormWindowState.Normal;
                }
                form.Activate();
                form.Reload();
            }

            GardeDexDefinition.GlobalUnhandledCalls = 0;
            WorkSpaceToolbarCallHistoryPlugin.UpdateTitles();
        }
    }
}
