// Stand-in for the host SDK (not the real SDK): the client's colour theme.
using System.Drawing;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// Only a dark theme with fixed text and background colours exists here.
    /// </summary>
    public enum ThemeType
    {
        Dark,
        Light,
    }

    public class Theme
    {
        internal static readonly Theme Dark = new Theme(ThemeType.Dark, Color.FromArgb(0xE8, 0xEA, 0xED), Color.FromArgb(0x26, 0x2A, 0x30));

        private Theme(ThemeType themeType, Color textColor, Color backgroundColor)
        {
            ThemeType = themeType;
            TextColor = textColor;
            BackgroundColor = backgroundColor;
        }

        public ThemeType ThemeType { get; }

        public Color TextColor { get; }

        public Color BackgroundColor { get; }
    }
}
