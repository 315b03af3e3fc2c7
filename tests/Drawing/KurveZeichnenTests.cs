/*
 * Tests KurveZeichnen, which plots a data set's traces, markers and limits into a rectangle
 * through IGraphics, and the geometry helpers it exposes. MessungErstellen builds one return-loss
 * measurement. Zeichnen renders it into a white 600 by 400 bitmap at zoom 1 with no offset, using
 * a stub Parameter for frame, grid and logo. AufSchirm maps a point index to pixels through the
 * same helpers, so the pixel checks look where the drawing code itself places each point. The
 * geometry tests compare the matrix and the limit line with hand-computed numbers for a 400 by 200
 * rectangle at (50, 30).
 */
using System.Drawing;
using Calvitro.Drawing;
using Calvitro.Gamma;
using Calvitro.Gamma.Math2D;
using Xunit;

namespace Calvitro.Tests.Drawing
{
    public class KurveZeichnenTests
    {
        /// <summary>
        /// Trace, marker and logo get distinct colours, so an exact pixel match shows which element
        /// was drawn there.
        /// </summary>
        private static readonly Color s_traceFarbe = Color.FromArgb(255, 0, 160, 0);
        private static readonly Color s_markerFarbe = Color.FromArgb(255, 0, 0, 255);
        private static readonly Color s_logoFarbe = Color.FromArgb(255, 128, 0, 128);
        private static readonly RectangleF s_bounds = new RectangleF(0, 0, 600, 400);
        /// <summary>
        /// The limit colour is not fixed here; the tests read it from this theme through
        /// s_theme.Limit.
        /// </summary>
        private static readonly ThemeDark s_theme = new ThemeDark(false);

        /// <summary>
        /// Serves as both parameter interfaces by returning itself for MarkerBerschriftung.
        /// </summary>
        private class Parameter : IKurveZeichnenParameter, IMarkerBeschriftungParameter
        {
            public Color FarbeRahmen { get { return Color.Black; } }

            public Color FarbeRaster { get { return Color.Black; } }

            public float StärkeKurvenLinie { get { return 2f; } }

            public IMarkerBeschriftungParameter MarkerBerschriftung { get { return this; } }

            public bool MarkerDeltaImmerPositiv { get { return false; } }

            /// <summary>
            /// The logo fills the whole size it is given in one purple colour, so a single pixel is
            /// enough to find it.
            /// </summary>
            public void DrawLogo(IGraphics graphics, SizeF size)
            {
                graphics.FillRectangle(new DSolidBrush(s_logoFarbe), new RectangleF(PointF.Empty, size));
            }
        }

        /// <summary>
        /// Keeps handles on the built objects, so a test can switch the limit or marker after
        /// building and draw again.
        /// </summary>
        private class Messung
        {
            public Datensatz Datensatz;
            public Trace Trace;
            public Marker Marker;
            public Limit Limit;
        }

        /// <summary>
        /// Return loss from 1 to 2 GHz, 21 points rising from -35 dB by 1.5 dB each, scale 0 to
        /// -40 dB; marker at point 10 (-20 dB), upper limit at -10 dB over the whole trace.
        /// </summary>
        private static Messung MessungErstellen()
        {
            var dokument = new Dokument();
            var datensatz = new Datensatz(dokument) { Name = "Antenne 1" };
            dokument.Datensätze.Add(datensatz);
            var trace = new Trace(datensatz)
            {
                Name = "Sektor A",
                MeasurementMode = new MeasurementMode(MeasurementModes.RL),
                Start = 1,
                End = 2,
                ScaleTop = 0,
                ScaleBottom = -40,
                Color = s_traceFarbe,
            };
            // Point i has -35 + 1.5i dB: point 6 is -26, point 10 is -20, point 19 is -6.5 and
            // point 20 is -5. Points 17 to 20 therefore lie above the -10 dB limit.
            for (int i = 0; i < 21; i++)
            {
                trace.GammaPoints.Add(Umrechnungen.DBnachGamma(-35 + 1.5 * i));
            }
            datensatz.Traces.Add(trace);

            // Index 10 sits at -20 dB, halfway down the scale.
            var marker = new Marker("M1", trace, 10) { Farbe = s_markerFarbe };
            trace.Markers.Add(marker);
            // Equal start and end heights make the limit a flat line at -10 dB; as an upper limit
            // it flags the points above it.
            var limit = new Limit("Max", trace) { StartHeight = -10, EndHeight = -10, IsUpperLimit = true, IsOn = true };
            trace.Limits.Add(limit);
            return new Messung { Datensatz = datensatz, Trace = trace, Marker = marker, Limit = limit };
        }

        private static Bitmap Zeichnen(Messung messung, bool demo = false)
        {
            var bitmap = new Bitmap((int)s_bounds.Width, (int)s_bounds.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // Zoom (1, 1) with offset (0, 0) shows the whole data range, which is what
                // AufSchirm assumes.
                KurveZeichnen.Zeichnen(messung.Datensatz, GraphicsAdapter.Create(g), s_bounds, new Vektor2D(1, 1), new Vektor2D(0, 0), new Parameter(), null, demo, s_theme);
            }
            return bitmap;
        }

        private static Vektor2D AufSchirm(Messung messung, int index, double? wert = null)
        {
            // AufSchirm recomputes the rectangle and extent exactly as the drawing uses them, so
            // its coordinates match the picture. Without wert it uses the trace's own value at the
            // index; with wert it places that dB value at the index's x.
            RectangleF rect = KurveZeichnen.GetRectKurve(messung.Datensatz, s_bounds);
            RectangleD ausdehnung = KurveZeichnen.GetAusdehnung(messung.Datensatz);
            return wert.HasValue
                ? KurveZeichnen.GetMesspunktOnScreen(index, wert.Value, messung.Trace, messung.Datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung)
                : KurveZeichnen.GetMesspunktOnScreen(index, messung.Trace, messung.Datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung);
        }

        /// <summary>
        /// Whether the colour lies within one pixel of the point.
        /// </summary>
        private static bool FarbeBei(Bitmap bitmap, Vektor2D punkt, Color farbe)
        {
            // The point is rounded and its 3 by 3 neighbourhood is searched for an exact ARGB
            // match, so only pixels in the full colour count.
            int x = (int)System.Math.Round(punkt.X);
            int y = (int)System.Math.Round(punkt.Y);
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (bitmap.GetPixel(x + dx, y + dy).ToArgb() == farbe.ToArgb())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void DatensatzWirdMitTraceMarkerUndLimitGezeichnet()
        {
            Messung messung = MessungErstellen();
            using (Bitmap bitmap = Zeichnen(messung))
            {
                // These points lie between -33.5 and -15.5 dB, all below the limit, so they must
                // keep the trace colour.
                foreach (int index in new[] { 1, 3, 6, 13 })
                {
                    Assert.True(FarbeBei(bitmap, AufSchirm(messung, index), s_traceFarbe), "Trace bei Punkt " + index);
                }
                // Between the points the line runs halfway between their heights.
                Assert.True(FarbeBei(bitmap, AufSchirm(messung, 3) * 0.5 + AufSchirm(messung, 4) * 0.5, s_traceFarbe));
                // Point 3 is at -30.5 dB, so the same x at -5 dB lies well above the curve, where
                // no trace pixel may be.
                Assert.False(FarbeBei(bitmap, AufSchirm(messung, 3, -5), s_traceFarbe));

                // The limit line at -10 dB over the whole width.
                foreach (int index in new[] { 0, 4, 12, 20 })
                {
                    // Indices 0 and 20 are the two ends of the range, so the limit must reach both
                    // edges.
                    Assert.True(FarbeBei(bitmap, AufSchirm(messung, index, -10), s_theme.Limit), "Limit bei Punkt " + index);
                }
                // At -15 dB the limit colour must be absent, so the line is drawn only at its own
                // height; the curve at point 4 is at -29 dB, far below.
                Assert.False(FarbeBei(bitmap, AufSchirm(messung, 4, -15), s_theme.Limit));

                // The marker's triangle stands with its tip on the curve.
                Vektor2D marker = AufSchirm(messung, 10);
                // Four pixels above the marker's point on the curve lies inside its triangle.
                Assert.True(FarbeBei(bitmap, new Vektor2D(marker.X, marker.Y - 4), s_markerFarbe));

                // The logo is drawn at the top right, above the plot.
                RectangleF rect = KurveZeichnen.GetRectKurve(messung.Datensatz, s_bounds);
                // The pixel is 3 left of the plot's right edge and 6 above its top, a spot the
                // curve and limit never reach.
                Assert.Equal(s_logoFarbe.ToArgb(), bitmap.GetPixel((int)rect.Right - 3, (int)rect.Top - 6).ToArgb());
            }
        }

        [Fact]
        public void AusgeschaltetesLimitUndAusgeschalteterMarkerWerdenNichtGezeichnet()
        {
            Messung messung = MessungErstellen();
            messung.Limit.IsOn = false;
            messung.Marker.IsOn = false;
            using (Bitmap bitmap = Zeichnen(messung))
            {
                foreach (int index in new[] { 0, 4, 12 })
                {
                    // With the limit off, its -10 dB line must be absent at every sampled x.
                    Assert.False(FarbeBei(bitmap, AufSchirm(messung, index, -10), s_theme.Limit));
                }
                Vektor2D marker = AufSchirm(messung, 10);
                Assert.False(FarbeBei(bitmap, new Vektor2D(marker.X, marker.Y - 4), s_markerFarbe));
                // Points above the switched-off limit keep the trace colour.
                Assert.True(FarbeBei(bitmap, AufSchirm(messung, 19), s_traceFarbe));
            }
        }

        [Fact]
        public void PunkteUeberDemOberenLimitWerdenRotGezeichnetAusserBeiNiemalsRot()
        {
            Messung messung = MessungErstellen();
            using (Bitmap bitmap = Zeichnen(messung))
            {
                // Point 19, at -6.5 dB, breaks the -10 dB upper limit, so it is drawn in the limit
                // colour instead of the trace colour. Point 6, at -26 dB, is not.
                Assert.True(FarbeBei(bitmap, AufSchirm(messung, 19), s_theme.Limit));
                Assert.False(FarbeBei(bitmap, AufSchirm(messung, 19), s_traceFarbe));
                Assert.False(FarbeBei(bitmap, AufSchirm(messung, 6), s_theme.Limit));
            }

            // NiemalsRot keeps violating points in the trace colour.
            messung.Limit.NiemalsRot = true;
            using (Bitmap bitmap = Zeichnen(messung))
            {
                Assert.True(FarbeBei(bitmap, AufSchirm(messung, 19), s_traceFarbe));
            }

            // A lower limit at the same height marks the points below it instead.
            messung.Limit.NiemalsRot = false;
            // As a lower limit, -6.5 dB at point 19 passes, while -26 dB at point 6 falls below
            // -10 dB and is marked.
            messung.Limit.IsUpperLimit = false;
            using (Bitmap bitmap = Zeichnen(messung))
            {
                Assert.True(FarbeBei(bitmap, AufSchirm(messung, 19), s_traceFarbe));
                Assert.True(FarbeBei(bitmap, AufSchirm(messung, 6), s_theme.Limit));
            }
        }

        [Fact]
        public void TransformBildetDatenbereichAufDasKurvenrechteckAb()
        {
            Messung messung = MessungErstellen();
            var rect = new RectangleF(50, 30, 400, 200);
            RectangleD ausdehnung = KurveZeichnen.GetAusdehnung(messung.Datensatz);
            // The extent starts at 1 GHz and 0 dB, the top of the scale. Its width is End - Start
            // = 1, and its height is ScaleBottom - ScaleTop = -40, negative because values fall
            // downwards.
            Assert.Equal(1, ausdehnung.Left, 9);
            Assert.Equal(0, ausdehnung.Top, 9);
            Assert.Equal(1, ausdehnung.Width, 9);
            Assert.Equal(-40, ausdehnung.Height, 9);

            Matrix3x3 matrix = KurveZeichnen.GetMatrix(messung.Trace, messung.Datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung);
            // (1 GHz, 0 dB) maps to the rectangle's top left (50, 30), and (2 GHz, -40 dB) maps to
            // its bottom right (50 + 400, 30 + 200).
            Vektor2D obenLinks = new Vektor2D(1, 0) * matrix;
            Vektor2D untenRechts = new Vektor2D(2, -40) * matrix;
            Assert.Equal(50, obenLinks.X, 6);
            Assert.Equal(30, obenLinks.Y, 6);
            Assert.Equal(450, untenRechts.X, 6);
            Assert.Equal(230, untenRechts.Y, 6);

            // Zoom 2 from offset (0.5, 0.5) shows the lower right quarter: its corner at the top left.
            matrix = KurveZeichnen.GetMatrix(messung.Trace, messung.Datensatz, new Vektor2D(2, 2), new Vektor2D(0.5, 0.5), rect, ausdehnung);
            // The offset is a fraction of the extent: 1 + 0.5·1 = 1.5 GHz and 0 + 0.5·(-40) = -20
            // dB. Doubled, the remaining 0.5 GHz spans the full 400 pixels, so x = 50 + 0.5·2·400
            // = 450.
            Vektor2D mitte = new Vektor2D(1.5, -20) * matrix;
            untenRechts = new Vektor2D(2, -40) * matrix;
            Assert.Equal(50, mitte.X, 6);
            Assert.Equal(30, mitte.Y, 6);
            Assert.Equal(450, untenRechts.X, 6);
            Assert.Equal(230, untenRechts.Y, 6);

            // Point 5 of 21 lies a quarter along X; its value -27.5 dB lies 27.5/40 down.
            Vektor2D punkt = new Vektor2D(KurveZeichnen.TransformX(messung.Trace, 5), KurveZeichnen.TransformY(messung.Trace, 5))
                * KurveZeichnen.GetMatrix(messung.Trace, messung.Datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung);
            // 21 points make 20 intervals, so TransformX puts index 5 at 1.25 GHz and x = 50 +
            // 0.25·400 = 150. Its -27.5 dB gives y = 30 + 137.5 = 167.5.
            Assert.Equal(150, punkt.X, 4);
            Assert.Equal(30 + 200 * 27.5 / 40, punkt.Y, 4);
        }

        [Fact]
        public void LimitOhneStartUndEndeReichtUeberDenGanzenBereich()
        {
            Messung messung = MessungErstellen();
            var rect = new RectangleF(50, 30, 400, 200);
            RectangleD ausdehnung = KurveZeichnen.GetAusdehnung(messung.Datensatz);
            Matrix3x3 matrix = KurveZeichnen.GetMatrix(messung.Trace, messung.Datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung);

            // The line is returned as its start point plus a width and height to its end. For -10
            // dB that gives y = 30 + 200·10/40 = 80, and a height of 0 because the line is flat.
            RectangleF linie = KurveZeichnen.GetLimitLinie(messung.Limit, ausdehnung, matrix);
            Assert.Equal(50, linie.X, 3);
            Assert.Equal(400, linie.Width, 3);
            Assert.Equal(80, linie.Y, 3);
            Assert.Equal(0, linie.Height, 3);

            messung.Limit.StartOhneCheck = 1.25;
            // With UseStart the line begins at 1.25 GHz, x 150, and runs to the 2 GHz end, a width
            // of 300. Ending at -20 dB puts the end at y 130, a height of 50.
            messung.Limit.UseStart = true;
            messung.Limit.EndHeight = -20;
            linie = KurveZeichnen.GetLimitLinie(messung.Limit, ausdehnung, matrix);
            Assert.Equal(150, linie.X, 3);
            Assert.Equal(300, linie.Width, 3);
            Assert.Equal(50, linie.Height, 3);
        }

        [Fact]
        public void DemoModusZeichnetDasWasserzeichen()
        {
            Messung messung = MessungErstellen();
            RectangleF rect = KurveZeichnen.GetRectKurve(messung.Datensatz, s_bounds);
            // Counts watermark-coloured pixels in the middle half of the plot's width and its
            // middle third of height. The green trace, blue marker, black and white all fail the
            // colour test.
            System.Func<Bitmap, int> wasserzeichenPunkte = bitmap =>
            {
                int anzahl = 0;
                for (int x = (int)(rect.Left + rect.Width / 4); x < rect.Right - rect.Width / 4; x++)
                {
                    for (int y = (int)(rect.Top + rect.Height / 3); y < rect.Bottom - rect.Height / 3; y++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        if (c.R - c.G > 40 && c.R - c.B > 60 && c.G > 100)
                        {
                            anzahl++;
                        }
                    }
                }
                return anzahl;
            };
            using (Bitmap ohne = Zeichnen(messung, false))
            using (Bitmap mit = Zeichnen(messung, true))
            {
                Assert.Equal(0, wasserzeichenPunkte(ohne));
                // Without demo mode no such pixel may appear; with it, more than 100 must.
                Assert.True(wasserzeichenPunkte(mit) > 100);
            }
        }
    }
}
