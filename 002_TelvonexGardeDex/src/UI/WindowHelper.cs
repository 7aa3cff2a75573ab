/*
 * Reports whether a 10-by-10 pixel square with its top-left corner at the given point lies wholly
 * inside a single screen's working area, so a square spanning two screens counts as off screen.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.GardeDex.UI
{
    public class WindowHelper
    {
        public static bool IsOnScreen(Point location)
        {
            foreach (var screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.Contains(new Rectangle(location.X, location.Y, 10, 10)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
