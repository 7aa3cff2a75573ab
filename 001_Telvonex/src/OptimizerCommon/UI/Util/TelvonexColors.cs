using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// The product's palette: Blue4 marks selections and links, Grey5 draws dividers.
    /// </summary>
    internal static class TelvonexColors
    {
        public static Color Blue4 { get; } = Color.FromArgb(0, 122, 204);

        public static Color Grey5 { get; } = Color.FromArgb(128, 128, 128);
    }
}
