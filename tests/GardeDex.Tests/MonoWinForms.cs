using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GardeDex.Tests
{
    /// <summary>
    /// The UI thread of a WinForms test under Mono.
    /// </summary>
    internal static class MonoWinForms
    {
        /// <summary>
        /// Mono's WindowsFormsSynchronizationContext posts to one control made by the first WinForms control of the
        /// process, so to the thread that made it; a UI test calls this on its UI thread to have its posts run there.
        /// (.NET has no such field: nothing to do.)
        /// </summary>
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

        /// <summary>
        /// Runs the UI thread's messages until the condition holds; fails after 10 s (or just waits the given time).
        /// </summary>
        public static void Pump(Func<bool> condition, double seconds = 10, [CallerLineNumber] int line = 0)
        {
            for (var watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(20))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    Assert.True(seconds < 10, "timed out at line " + line);
                    return;
                }
                Application.DoEvents();
            }
        }
    }
}
