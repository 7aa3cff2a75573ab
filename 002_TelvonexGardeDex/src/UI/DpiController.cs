/*
 * Computes a scale factor from the screen DPI: 96 divided by the DPI when the X and Y values agree
 * (144 DPI gives about 0.667), otherwise 1.
 */
using System;

namespace Telvonex.GardeDex.UI
{
    internal class DpiController
    {
        public float GetDpiSettings()
        {
            var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            var dpiX = graphics.DpiX;
            var dpiY = graphics.DpiY;

            if (Math.Abs(dpiX - dpiY) < 0.01f)
            {
                return (96f / dpiX);
            }

            return 1;
        }
    }
}
