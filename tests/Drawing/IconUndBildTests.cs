/*
 * Tests two drawers for OTDR traces by reading back pixels: TraceIconDrawer, which paints a small
 * icon of a trace, and ImageInfoZeichner, which draws an attached photo into a region.
 * DatensatzMitOtdr builds one data set holding a single calibrated green trace and returns that
 * trace through the out parameter. The icon test draws the same trace twice, once calibrated and
 * once not. The picture test checks that a 2:1 photo keeps its proportions inside a square area.
 */
using System.Drawing;
using Calvitro.Drawing;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using Xunit;

namespace Calvitro.Tests.Drawing
{
    public class IconUndBildTests
    {
        private static Datensatz DatensatzMitOtdr(out TraceOTDR trace)
        {
            var dokument = new Dokument();
            var datensatz = new Datensatz(dokument) { Name = "Faser 3" };
            // Cal starts as true; the icon test later clears it to get the uncalibrated drawing.
            trace = new TraceOTDR(datensatz) { Name = "1310 nm", Start = 0, End = 1000, ScaleTop = 0, ScaleBottom = -40, Color = Color.FromArgb(255, 0, 160, 0), Cal = true };
            for (int i = 0; i < 11; i++)
            {
                // The points are given in dB, 0, -2, … down to -20 dB for i = 10, and are stored
                // through DBnachGamma. They stay within the 0 to -40 dB scale.
                trace.GammaPoints.Add(Umrechnungen.DBnachGamma(-2 * i));
            }
            datensatz.Traces.Add(trace);
            return datensatz;
        }

        [Fact]
        public void TraceIconZeigtDieKurveInIhrerFarbe()
        {
            TraceOTDR trace;
            DatensatzMitOtdr(out trace);
            using (var bitmap = new Bitmap(32, 32))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    new TraceIconDrawer(trace).DrawIcon(g, new Rectangle(0, 0, 32, 32), false);
                }
                int grün = 0;
                for (int x = 0; x < 32; x++)
                {
                    for (int y = 0; y < 32; y++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        // The trace colour (0, 160, 0) and its blended edges pass this test, while
                        // black, white and greys fail it because their channels are equal.
                        if (c.G > c.R + 20 && c.G > c.B + 20)
                        {
                            grün++;
                        }
                    }
                }
                // More than 10 such pixels in the 32 by 32 icon shows the curve was drawn in its
                // own colour.
                Assert.True(grün > 10);
                // Not calibrated: the red cross runs through the corners.
                trace.Cal = false;
                // The bitmap is not cleared, so the uncalibrated drawing goes on top of the first
                // one, and only the corner pixel is checked.
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    new TraceIconDrawer(trace).DrawIcon(g, new Rectangle(0, 0, 32, 32), false);
                }
                Color ecke = bitmap.GetPixel(2, 2);
                // The thresholds accept a strong red, including a slightly blended one, and reject
                // the green curve.
                Assert.True(ecke.R > 200 && ecke.G < 60 && ecke.B < 60);
            }
        }

        [Fact]
        public void OtdrBildWirdUnverzerrtInDenBereichGezeichnet()
        {
            TraceOTDR trace;
            Datensatz datensatz = DatensatzMitOtdr(out trace);
            // The photo is 40 by 20, a 2:1 ratio, and the page is square.
            using (var foto = new Bitmap(40, 20))
            using (var seite = new Bitmap(200, 200))
            {
                using (Graphics g = Graphics.FromImage(foto))
                {
                    g.Clear(Color.Blue);
                }
                var bild = new ImageInfo(foto, "stecker.png") { Bemerkung = "Stecker" };
                using (Graphics g = Graphics.FromImage(seite))
                {
                    g.Clear(Color.White);
                    // A 2:1 picture scaled to the full 200-pixel width is 100 pixels high, so when
                    // centred it spans y 50 to 150.
                    ImageInfoZeichner.Zeichnen(bild, datensatz, trace, new Rectangle(0, 0, 200, 200), GraphicsAdapter.Create(g));
                }
                // Twice as wide as high: the full width, centred vertically.
                Assert.Equal(Color.Blue.ToArgb(), seite.GetPixel(100, 105).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), seite.GetPixel(10, 105).ToArgb());
                // With the picture spanning y 50 to 150, y 40 lies above it and y 170 lies below
                // it, both in the white margin.
                Assert.Equal(Color.White.ToArgb(), seite.GetPixel(100, 40).ToArgb());
                Assert.Equal(Color.White.ToArgb(), seite.GetPixel(100, 170).ToArgb());
            }
        }
    }
}
