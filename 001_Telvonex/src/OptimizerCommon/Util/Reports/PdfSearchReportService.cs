/*
 * Lays out a video search report as a PDF on a thread-pool task. A cursor y moves down the current
 * page, and each line and image first asks Reserve for room; Reserve starts a new page when the
 * element would pass the bottom margin. The document reaches the caller's stream only after all
 * items are drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    /// <summary>
    /// Writes a search report as a PDF document.
    /// </summary>
    internal class PdfSearchReportService : ISearchReportService
    {
        private const double Margin = 50;

        /// <summary>
        /// Sets PDFsharp's process-wide font resolvers once, before the type is first used, so
        /// "DejaVu Sans" below comes from ReportFontResolver or, when that finds nothing, from the
        /// fallback.
        /// </summary>
        static PdfSearchReportService()
        {
            GlobalFontSettings.FontResolver = new ReportFontResolver();
            GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        /// <summary>
        /// Writes, on a worker thread, the report's title, name, creation time and user, and notes, then each item's
        /// title, camera, time, fields and snapshots (one image each, fitted to the page width and half its height);
        /// reports the share of items written (0 to 1).
        /// </summary>
        public Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress)
        {
            // If any step throws, the returned task faults and nothing is saved to outputStream.
            return Task.Run(() =>
            {
                PdfDocument document = new PdfDocument();
                document.Info.Title = videoSearchReport.Title;
                XGraphics gfx = null;
                double y = 0;
                XFont titleFont = new XFont("DejaVu Sans", 18, XFontStyleEx.Bold);
                XFont headingFont = new XFont("DejaVu Sans", 13, XFontStyleEx.Bold);
                XFont font = new XFont("DejaVu Sans", 10);

                // Example: at y 700 on an 800-point-high page, a 20-point line fits (720 ≤ 750),
                // but a 60-point one opens a new page at y 50.
                void Reserve(double height)
                {
                    if (gfx != null && y + height <= gfx.PageSize.Height - Margin)
                        return;
                    gfx?.Dispose();
                    gfx = XGraphics.FromPdfPage(document.AddPage());
                    y = Margin;
                }

                void WriteLine(string line, XFont lineFont)
                {
                    Reserve(lineFont.GetHeight());
                    gfx.DrawString(line, lineFont, XBrushes.Black, new XRect(Margin, y, gfx.PageSize.Width - 2 * Margin, lineFont.GetHeight()), XStringFormats.TopLeft);
                    y += lineFont.GetHeight();
                }

                // Breaks each paragraph of the text into lines at spaces, so that each line fits the page width.
                void WriteText(string text, XFont textFont)
                {
                    // Runs before MeasureString so that the very first text has a page and gfx to
                    // measure with.
                    Reserve(textFont.GetHeight());
                    foreach (string paragraph in (text ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
                    {
                        string line = string.Empty;
                        foreach (string word in paragraph.Split(' '))
                        {
                            string longer = line.Length == 0 ? word : line + " " + word;
                            // Breaks only when the line already holds a word, so a word wider than
                            // the margins stays alone on its line.
                            if (line.Length > 0 && gfx.MeasureString(longer, textFont).Width > gfx.PageSize.Width - 2 * Margin)
                            {
                                WriteLine(line, textFont);
                                line = word;
                            }
                            else
                                line = longer;
                        }
                        // Writes each paragraph's last line; an empty paragraph yields a blank
                        // line.
                        WriteLine(line, textFont);
                    }
                }

                void WriteImage(Image image)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        image.Save(stream, videoSearchReport.Settings.HighQualityImages ? ImageFormat.Png : ImageFormat.Jpeg);
                        stream.Position = 0;
                        using (XImage xImage = XImage.FromStream(stream))
                        {
                            // Keeps the aspect ratio within the usable width and half the usable
                            // height: on a 600×800-point page, a 1000×500-point image gets
                            // min(500/1000, 350/500) = 0.5.
                            double scale = Math.Min((gfx.PageSize.Width - 2 * Margin) / xImage.PointWidth, (gfx.PageSize.Height - 2 * Margin) / 2 / xImage.PointHeight);
                            Reserve(xImage.PointHeight * scale);
                            gfx.DrawImage(xImage, Margin, y, xImage.PointWidth * scale, xImage.PointHeight * scale);
                            // Leaves one body line of space after each snapshot.
                            y += xImage.PointHeight * scale + font.GetHeight();
                        }
                    }
                }

                WriteText(videoSearchReport.Title, titleFont);
                WriteText(videoSearchReport.ReportName, headingFont);
                WriteText("Created: " + videoSearchReport.CreatedUtc.ToLocalTime() + (videoSearchReport.UserName == null ? string.Empty : " by " + videoSearchReport.UserName), font);
                if (!string.IsNullOrEmpty(videoSearchReport.Notes))
                    WriteText("Notes: " + videoSearchReport.Notes, font);
                for (int i = 0; i < videoSearchReport.Items.Count; i++)
                {
                    VideoSearchItem item = videoSearchReport.Items[i];
                    // Gap before each item; it is not reserved, so the following Reserve handles
                    // any overflow.
                    y += font.GetHeight();
                    WriteText(item.Title, headingFont);
                    WriteText("Camera: " + item.Camera.Name, font);
                    WriteText("Time: " + item.Timestamp.ToLocalTime(), font);
                    foreach (KeyValuePair<string, string> field in item.Fields)
                        WriteText(field.Key + ": " + field.Value, font);
                    item.Snapshots.ForEach(WriteImage);
                    // Share of items done: with 4 items this reports 0.25, 0.5, 0.75 and 1.
                    progress?.Report((i + 1.0) / videoSearchReport.Items.Count);
                }
                // Closes the last page's graphics before the document is written; the false
                // argument leaves outputStream open for the caller.
                gfx.Dispose();
                document.Save(outputStream, false);
            });
        }
    }
}
