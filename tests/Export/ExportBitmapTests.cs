/*
 * Tests the bitmap export plug-in end to end. The plug-in is loaded as the host would load it, and
 * its internal save method is called by reflection on a cloned return-loss trace. The test then
 * checks that a 640 by 480 PNG appears under the expected name and that the curve lies where
 * KurveZeichnen's helpers place it. Kopie builds the trace in one document and clones it into a
 * separate data set. FarbeBei compares colours with a tolerance because the saved picture is
 * antialiased.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Calvitro.Gamma;
using Calvitro.Gamma.ExportBitmap;
using Calvitro.Gamma.Math2D;
using Xunit;

namespace Calvitro.Tests.Exporter
{
    public class ExportBitmapTests
    {
        private static readonly Color s_traceFarbe = Color.FromArgb(255, 0, 160, 0);

        /// <summary>
        /// Return loss from 1 to 2 GHz, 21 points rising from -35 dB by 1.5 dB each, cloned into a
        /// data set of its own as ExportBitmaps does for each trace.
        /// </summary>
        private static Datensatz Kopie(out Trace original)
        {
            var dokument = new Dokument();
            var datensatz = new Datensatz(dokument) { Name = "Antenne" };
            dokument.Datensätze.Add(datensatz);
            original = new Trace(datensatz)
            {
                Name = "Sektor A",
                MeasurementMode = new MeasurementMode(MeasurementModes.RTL),
                Start = 1,
                End = 2,
                ScaleTop = 0,
                ScaleBottom = -40,
                Color = s_traceFarbe,
            };
            for (int i = 0; i < 21; i++)
            {
                // The values run from -35 dB at point 0 to -5 dB at point 20, all inside the 0 to
                // -40 dB scale.
                original.GammaPoints.Add(Umrechnungen.DBnachGamma(-35 + 1.5 * i));
            }
            datensatz.Traces.Add(original);

            var kopie = new Datensatz(new Dokument());
            // The dictionary maps original markers to their clones; it starts empty because this
            // trace has no markers.
            kopie.Traces.Add(original.Clone(kopie, new Dictionary<Marker, Marker>()));
            return kopie;
        }

        /// <summary>
        /// Whether a pixel near the point has about the colour (the picture is drawn antialiased).
        /// </summary>
        private static bool FarbeBei(Bitmap bild, Vektor2D punkt, Color farbe)
        {
            int x = (int)Math.Round(punkt.X);
            int y = (int)Math.Round(punkt.Y);
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    Color pixel = bild.GetPixel(x + dx, y + dy);
                    // The channel differences are summed; for example (10, 150, 5) against (0,
                    // 160, 0) gives 25 and counts, while black gives 160 and does not.
                    if (Math.Abs(pixel.R - farbe.R) + Math.Abs(pixel.G - farbe.G) + Math.Abs(pixel.B - farbe.B) < 30)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void DatensatzWirdAlsPngInDerEingestelltenGrößeGespeichert()
        {
            var application = new FakeApplication { Demo = false };
            // The exporter must be registered by loading the plug-in; the reflection call below
            // reaches into that same assembly.
            Assert.NotNull(ExportTestHelfer.Exporter("Calvitro.Gamma.ExportBitmap.plugin", "Calvitro.Gamma.ExportBitmap.Main", application));
            string ordner = ExportTestHelfer.NeuerOrdner();
            Trace original;
            Datensatz datensatz = Kopie(out original);

            // DatensatzSaveAsPicture is internal: called as ExportBitmaps calls it after the dialog.
            MethodInfo speichern = typeof(BitmapExportTyp).Assembly
                .GetType("Calvitro.Gamma.ExportBitmap.DatensatzSaveAsPicture", true)
                .GetMethod("Speichern", BindingFlags.Public | BindingFlags.Static);
            // The arguments are the base path without extension, the width and height, the format,
            // the data set, and the original trace.
            speichern.Invoke(null, new object[] { Path.Combine(ordner, "Sektor A"), 640, 480, BitmapExportTyp.PNG, datensatz, original });

            // The expected file name is the base name followed by the measurement mode and the
            // .png extension.
            string datei = Path.Combine(ordner, "Sektor A RTL.png");
            // On failure, the message lists the files actually written to the folder.
            Assert.True(File.Exists(datei), string.Join(", ", Directory.GetFiles(ordner)));
            using (var bild = new Bitmap(datei))
            {
                Assert.Equal(640, bild.Width);
                Assert.Equal(480, bild.Height);

                var bounds = new RectangleF(0, 0, 640, 480);
                // The plot rectangle is recomputed for the 640 by 480 bounds from the clone, which
                // is what was drawn.
                RectangleF rect = KurveZeichnen.GetRectKurve(datensatz, bounds);
                RectangleD ausdehnung = KurveZeichnen.GetAusdehnung(datensatz);
                Trace trace = datensatz.Traces[0];
                // These points run from -33.5 to -6.5 dB, spread along the curve.
                foreach (int index in new[] { 1, 5, 10, 15, 19 })
                {
                    Vektor2D punkt = KurveZeichnen.GetMesspunktOnScreen(index, trace, datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung);
                    Assert.True(FarbeBei(bild, punkt, s_traceFarbe), "Trace bei Punkt " + index);
                }
                // At point 10, -5 dB lies 15 dB above the curve's -20 dB, so no trace colour may
                // be found there.
                Vektor2D daneben = KurveZeichnen.GetMesspunktOnScreen(10, -5, trace, datensatz, new Vektor2D(1, 1), new Vektor2D(0, 0), rect, ausdehnung);
                Assert.False(FarbeBei(bild, daneben, s_traceFarbe));
            }
        }
    }
}
