using System.Drawing;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// A set of colors the plug-in's own windows paint with.
    /// </summary>
    internal class Theme
    {
        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Color BorderColor { get; set; }

        public Color SelectedForeColor { get; set; }
    }
}
