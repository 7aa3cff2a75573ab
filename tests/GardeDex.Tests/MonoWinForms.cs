using System.Reflection;
using System.Windows.Forms;

namespace GardeDex.Tests
{
    /// <summary>
    /// Mono's WindowsFormsSynchronizationContext posts to one control made by the first WinForms control of the
    /// process, so to the thread that made it; a UI test calls this on its UI thread to have its posts run there.
    /// (.NET has no such field: nothing to do.)
    /// </summary>
    internal static class MonoWinForms
    {
        public static void PostToThisThread()
        {
            var field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
            if (field != null)
            {
                var control = new Control();
                control.CreateControl();
                field.SetValue(null, control);
            }
        }
    }
}
