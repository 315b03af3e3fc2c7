/*
 * Tests that drawing through IGraphics reaches both back ends, a PdfSharp page and a GDI+ bitmap,
 * and that an SVG renders on each. PdfZeichnen draws onto a fresh one-page PdfSharp document
 * through GraphicsPdfSharp and returns the saved bytes. EinzigeSeite reopens those bytes and
 * requires exactly one page, and Inhalt reads that page's content as text, so a test can search it
 * for PDF operators. SvgLaden parses the embedded SVG for the two SVG tests.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Calvitro.Drawing;
using Calvitro.Drawing.FromSvg;
using Calvitro.Drawing.PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Calvitro.Tests.Drawing
{
    public class AdapterTests
    {
        /// <summary>
        /// The document is 10 by 10 units with a red rectangle over x 0 to 5, so at any uniform
        /// scale only the left half is red.
        /// </summary>
        private const string c_svg =
            "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"10\" height=\"10\">" +
            "<rect x=\"0\" y=\"0\" width=\"5\" height=\"10\" fill=\"#FF0000\"/></svg>";

        private static ISvgDocument SvgLaden()
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(c_svg)))
            {
                return SvgDocumentLoader.Load(stream);
            }
        }

        private static PdfPage EinzigeSeite(byte[] pdf)
        {
            // Reopening the saved bytes lets the assertions see the file as it was written, not
            // the in-memory document that produced it.
            PdfDocument gelesen = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            Assert.Equal(1, gelesen.PageCount);
            return gelesen.Pages[0];
        }

        private static string Inhalt(PdfPage seite)
        {
            // CreateSingleContent merges the page's content streams into one, and UnfilteredValue
            // gives its decoded bytes, so operators can be found as plain substrings.
            return Encoding.ASCII.GetString(seite.Contents.CreateSingleContent().Stream.UnfilteredValue);
        }

        private static byte[] PdfZeichnen(System.Action<IGraphics> zeichnen)
        {
            var dokument = new PdfDocument();
            PdfPage seite = dokument.AddPage();
            // The XGraphics is disposed before Save, so everything the delegate drew is written
            // into the page content.
            using (XGraphics xg = XGraphics.FromPdfPage(seite))
            {
                zeichnen(GraphicsPdfSharp.Create(xg));
            }
            var ziel = new MemoryStream();
            dokument.Save(ziel);
            return ziel.ToArray();
        }

        [Fact]
        public void PdfAdapterSchreibtEineSeiteMitLinieUndText()
        {
            byte[] pdf = PdfZeichnen(g =>
            {
                g.DrawLine(new DPen(Color.Red, 2f), 10, 20, 110, 20);
                g.DrawString("Messung", new DFont("Arial", 12f, FontStyle.Bold), new DSolidBrush(Color.Black), 50, 50, StringAlignment.Center, DLineAlignment.Center);
            });

            PdfPage seite = EinzigeSeite(pdf);
            string inhalt = Inhalt(seite);
            // "1 0 0 RG" sets the RGB stroke colour to pure red, from the red pen. " l" is a
            // line-to and Tj shows text, so both the line and the string reached the stream. A
            // font that is used must also be listed in the page's /Font resources.
            Assert.Contains("1 0 0 RG", inhalt);
            Assert.Contains(" l", inhalt);
            Assert.Contains("Tj", inhalt);
            Assert.NotNull(seite.Resources.Elements.GetDictionary("/Font"));
        }

        [Fact]
        public void SvgWirdInEineBitmapGezeichnet()
        {
            ISvgDocument svg = SvgLaden();
            Assert.Equal(new SizeF(10, 10), svg.Size);

            using (var bitmap = new Bitmap(20, 20))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    IGraphics graphics = GraphicsAdapter.Create(g);
                    // Scaling by 2 maps the 10 by 10 SVG onto the 20 by 20 bitmap, so the red
                    // rectangle now covers x 0 to 10.
                    graphics.ScaleTransform(2f, 2f, System.Drawing.Drawing2D.MatrixOrder.Prepend);
                    svg.Render(graphics);
                }
                // Pixel (4, 10) lies inside the scaled red half. Pixel (15, 10) lies in the right
                // half, which keeps the cleared white.
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(4, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(15, 10).ToArgb());
            }
        }

        [Fact]
        public void SvgAufGeraetOhneGdiKommtAlsBildInsPdf()
        {
            ISvgDocument svg = SvgLaden();
            byte[] pdf = PdfZeichnen(g => svg.Render(g));

            // The test expects the SVG to arrive on the PDF page as exactly one XObject in the
            // page resources, rather than only as vector operators.
            PdfDictionary bilder = EinzigeSeite(pdf).Resources.Elements.GetDictionary("/XObject");
            Assert.NotNull(bilder);
            Assert.Single(bilder.Elements);
        }
    }
}
