using System.IO;
using PdfSharp.Fonts;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// Gives PDFsharp the DejaVu Sans faces of the system's font folder for every family; where they are missing,
    /// PDFsharp asks its fallback font resolver.
    /// </summary>
    internal class ReportFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string faceName = isBold ? "DejaVuSans-Bold" : "DejaVuSans";
            return File.Exists(Path.Combine(FontFolder, faceName + ".ttf")) ? new FontResolverInfo(faceName, false, isItalic) : null;
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(FontFolder, faceName + ".ttf"));
        }
    }
}
