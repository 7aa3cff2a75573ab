using System.Windows;
using Telvonex.GardeDex.Properties;

namespace Telvonex.GardeDex.SimulateCall
{
    /// <summary>
    /// Opens the simulate call window (WPF) from the options page; kept apart so the WinForms
    /// options control holds no WPF types.
    /// </summary>
    internal static class SimulateCallWindowOpener
    {
        public static void Open()
        {
            var simulateCallWpfWindow = new SimulateCallWpfWindow();
            var window = new Window { Title = Resources.TestCallWindowsTitle, Content = simulateCallWpfWindow, Width = 500, Height = 400 };
            window.SizeChanged += simulateCallWpfWindow.WindowSizeChanged;
            // The window grows and shrinks with the debug output panel (its row and divider).
            simulateCallWpfWindow.ShowDebug = (visibility, e) => window.Height += (Visibility)visibility == Visibility.Visible ? 255 : -255;
            window.Show();
        }
    }
}
