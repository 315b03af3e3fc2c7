/*
 * Draws the grid, axis labels, tick marks and frame around a curve plot through IGraphics.
 * RasterZeichnen chooses the X range: Start/End for Rücklicht and OTDR, and the start/stop
 * frequencies otherwise. It then draws the labelled main X and Y grid lines, the minor ticks based
 * on values returned by those two passes, and finally the frame. Main step widths come from
 * AbschnittBreiteFürRaster, which rounds range/division to 0.5, 1, 2.5, 5 or 10 times a power of
 * ten. Y positions map ScaleTop to 0 and grow downward by teilerY pixels per unit.
 */
using Calvitro.Drawing;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Gamma.Drawings
{
    public class HilfsRasterZeichnen
    {
        #region Public Methods

        public static void RasterZeichnen(Size panelGröße, Drawing.IGraphics graphics, int offsetX, float teilerX, float teilerY, ThemeDark systemFarben, Trace trace)
        {
            // The vertical offset for the X axis area is fixed here; the minor X tick pass also
            // subtracts the same 44 internally.
            int offsetY = 44;
            DPen penRahmen = new DPen(systemFarben.RasterRahmen, 2, DLineJoin.Miter, 10, DLineCap.Round);
            DPen penGitter = new DPen(systemFarben.RasterLinien, 1, DLineJoin.Miter, 10, DLineCap.Round);
            DSolidBrush schriftBrush = new DSolidBrush(systemFarben.RasterRahmen);

            float zeichenGröße = 9f;

            // Bereich der Anzeige holen
            double stop = 0;
            double start = 0;
            if (trace.MeasurementMode.Mode == MeasurementModes.Rücklicht || trace.MeasurementMode.Mode == MeasurementModes.OTDR)
            {
                start = trace.Start;
                stop = trace.End;
            }
            else
            {
                start = trace.StartFrequency;
                stop = trace.StopFrequency;
            }

            // The main X pass must run before the minor X ticks, because it returns the step width
            // they subdivide.
            double abschnittBreiteX = RasterXAchseZeichnen(graphics, stop, teilerX, penRahmen, penGitter, schriftBrush, offsetX, offsetY, trace.GammaPoints.Count, zeichenGröße, panelGröße, start);

            // The returned value is the absolute value of the first accepted label position, not
            // the step. It equals the step only when the truncated ScaleTop is 0: top 0 and step
            // 10 give 10, but top 5 gives 5.
            double abschnittBreiteY = RasterYAchseZeichnen(graphics, teilerY, penRahmen, penGitter, schriftBrush, offsetX, zeichenGröße, panelGröße, trace);

            RasterHilfslinienYAchseZeichnen(graphics, teilerY, schriftBrush, offsetX, zeichenGröße, panelGröße, abschnittBreiteY, systemFarben, trace);

            RasterHilfslinieXAchseZeichnen(graphics, stop, teilerX, schriftBrush, offsetX, offsetY, trace.GammaPoints.Count, zeichenGröße, panelGröße, abschnittBreiteX, systemFarben, start);

            Rahmen(systemFarben, graphics, offsetY, offsetX, panelGröße);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Counts the digits after the decimal separator of the current culture, so 13.5 gives 1
        /// and 2.25 gives 2.
        /// </summary>
        private static int AnzahlKommastellen(double zahl)
        {
            // The text depends on the current culture. Exponent forms such as 1E-05 contain no
            // separator and count as 0 decimals.
            string text = zahl.ToString();
            string trenner = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            int position = text.IndexOf(trenner);
            return position < 0 ? 0 : text.Length - position - trenner.Length;
        }

        private static void Rahmen(ThemeDark systemFarben, Drawing.IGraphics graphics, int offsetY, int offsetX, Size panelGröße)
        {
            IPen penRahmen = new DPen(systemFarben.RasterRahmen, 2, DLineJoin.Miter, 10, DLineCap.Round);

            // 1. Linie links
            GraphicsHelper.DrawLine(graphics, penRahmen, offsetX, 0, offsetX, panelGröße.Height);
            // 2. Linie rechts
            GraphicsHelper.DrawLine(graphics, penRahmen, panelGröße.Width + offsetX, 0, panelGröße.Width + offsetX, panelGröße.Height);
            // 3. Linie oben
            GraphicsHelper.DrawLine(graphics, penRahmen, offsetX, 0, panelGröße.Width + offsetX, 0);
            // 4. Linie unten
            GraphicsHelper.DrawLine(graphics, penRahmen, panelGröße.Width + offsetX, panelGröße.Height, offsetX, panelGröße.Height);
        }

        private static void RasterHilfslinieXAchseZeichnen(Drawing.IGraphics graphics, double stop, float teilerX, Drawing.IBrush brush, int offsetX, int offsetY, int anzahlMesspunkte, float zeichenGröße, Size panelGröße, double abschnittBreiteX, ThemeDark systemFarben, double start)
        {
            // With exactly 130 measurement points, no minor X ticks are drawn.
            if (anzahlMesspunkte == 130) return;

            double position = start;
            // Minor ticks come at a fifth of the main step: a main step of 10 gives a tick every 2
            // units.
            abschnittBreiteX = abschnittBreiteX / 5;
            IPen penRahmen = new DPen(systemFarben.RasterRahmen, 1, DLineJoin.Miter, 10, DLineCap.Round);
            while (position < stop)
            {
                // The position advances before drawing, so no tick sits on start itself. Positions
                // beyond stop are skipped, and the loop ends after the first one.
                position += abschnittBreiteX;

                if (position < 0)
                    continue;
                if (position > stop)
                    continue;

                float punktX = Umrechnungen.WertNachPoint(anzahlMesspunkte, start, stop, position);

                // Umrechnen des Punktes
                float wert = teilerX * punktX + offsetX;

                // With offsetY 44, the tick runs from Height−1 up to Height−10, a 9 px mark rising
                // from the bottom edge.
                GraphicsHelper.DrawLine(graphics, penRahmen, wert, panelGröße.Height - 44 - 1 + offsetY, wert, panelGröße.Height - 10 - 44 + offsetY);
            }
        }

        private static void RasterHilfslinienYAchseZeichnen(Drawing.IGraphics graphics, float teilerY, Drawing.IBrush brush, int offsetX, float zeichenGröße, Size panelGröße, double abschnittBreiteY, ThemeDark systemFarben, Trace trace)
        {
            IPen penRahmen = new DPen(systemFarben.RasterRahmen, 1, DLineJoin.Miter, 10, DLineCap.Round);
            double position = trace.ScaleTop;
            // Minor Y ticks come at a tenth of the value returned by the main Y pass.
            abschnittBreiteY = abschnittBreiteY / 10;
            while (position > trace.ScaleBottom)
            {
                position -= abschnittBreiteY;

                if (position < trace.ScaleBottom)
                    continue;

                float wert = 0;

                // Example: ScaleTop 0, teilerY 5 and position −10 give y = 50 px below the top
                // edge.
                wert = teilerY * (-((float)position - (float)trace.ScaleTop));
                GraphicsHelper.DrawLine(graphics, penRahmen, offsetX, wert, offsetX + 5, wert);
            }
        }

        private static double RasterYAchseZeichnen(Drawing.IGraphics graphics, float teilerY, DPen penRahmen, DPen penGitter, Drawing.IBrush brush, int offsetX, float zeichenGröße, Size panelGröße, Trace trace)
        {
            double position = trace.ScaleTop;

            // A fractional ScaleTop is truncated toward zero so labels start at a whole number:
            // 12.7 → 12, −3.4 → −3.
            if (AnzahlKommastellen(position) > 0) position = Math.Truncate(position);

            double ausdehnung = trace.ScaleTop - trace.ScaleBottom;
            // The Y range is split into about six main sections.
            double abschnittBreiteY = AbschnittBreiteFürRaster(ausdehnung, 6);
          
            double erste = position;
            double erstepos = 0;
            bool erste2 = false;
            while (position > trace.ScaleBottom)
            {
                position -= abschnittBreiteY;

                // Positions with more than one decimal digit get no line or label; the loop still
                // keeps stepping down from them. Accumulated values such as 0.30000000000000004
                // therefore stay unlabelled.
                if (AnzahlKommastellen(position) > 1) continue;
                

                // Only the first position that passes the decimal check is recorded, even if it
                // already lies below ScaleBottom.
                if (!erste2) erstepos = position;
                erste2 = true;
                
                if (position < trace.ScaleBottom)
                    continue;

                float wert = 0;

                wert = teilerY * (-((float)position - (float)trace.ScaleTop));
                GraphicsHelper.DrawLine(graphics, penGitter, offsetX, wert, panelGröße.Width + offsetX, wert);
                GraphicsHelper.DrawLine(graphics, penRahmen, offsetX - 8, wert, offsetX, wert);

                using (Font stringFont = new Font("Arial", zeichenGröße, FontStyle.Bold))
                {
                    // The label is right-aligned 10 px left of the axis and shifted up by half its
                    // measured height.
                    float höhe = StringHöhe(position.ToString(), stringFont) / 2;
                    float breite = StringLänge(position.ToString(), stringFont) + 10;
                    DFont gammaschriftfarbe = new DFont("Arial", zeichenGröße, FontStyle.Bold);
                    GraphicsHelper.DrawString(graphics, position + "", gammaschriftfarbe, brush, offsetX - breite, wert - höhe, StringAlignment.Near, DLineAlignment.Center);
                }
            }
            return Math.Abs(erstepos);
        }

        private static double RasterXAchseZeichnen(Drawing.IGraphics graphics, double stop, float teilerX, DPen penRahmen, DPen penGitter, Drawing.IBrush brush, int offsetX, int offsetY, int anzahlMesspunkte, float zeichenGröße, Size panelGröße, double start)
        {
            double position = start;
            double länge = stop - start;

            // Ranges under 1 draw no X grid at all and report a step of 1, so minor ticks then
            // fall every 0.2.
            if (länge < 1)
                return 1;

            // The X range is split into about ten main sections.
            double abschnittBreiteX = AbschnittBreiteFürRaster(länge, 10);

            while (position < stop)
            {
                position += abschnittBreiteX;

                if (AnzahlKommastellen(position) > 1)
                    continue;

                // Wenn der Punkt zu weit links
                if (position < start)
                    continue;

                // Wenn der Punkt Rechts ausserhalb des Anzeigebereichs liegt überspringen.
                if (position > stop)
                    continue;

                float punktX = Umrechnungen.WertNachPoint(anzahlMesspunkte, start, stop, position);

                // Umrechnen des Punktes
                float wert = teilerX * punktX + offsetX;

                // Ausgabe auf die Achsen
                GraphicsHelper.DrawLine(graphics, penGitter, wert, 0, wert, panelGröße.Height - 40 + offsetY);
                // A short frame-coloured tick is drawn below the grid line at the axis. The line
                // itself reaches Height+4 when offsetY is 44.
                GraphicsHelper.DrawLine(graphics, penRahmen, wert, panelGröße.Height - 40 + 10 + offsetY, wert, panelGröße.Height - 40 - 2 + offsetY);

                using (Font schriftart = new Font("Arial", zeichenGröße, FontStyle.Bold))
                {
                    float breite = StringLänge(position.ToString(), schriftart) / 2;
                    DFont myfont = new DFont("Arial", zeichenGröße, FontStyle.Bold);
                    // The label is centred under the grid line using half its measured width.
                    graphics.DrawString(position.ToString(), myfont, brush, new PointF(wert - breite, panelGröße.Height + 12 - 40 + offsetY));
                }
            }
            return abschnittBreiteX;
        }
        public static double AbschnittBreiteFürRaster(double ausdehnung, int teilung)
        {
            double abschnitt = ausdehnung / teilung;

            // e is the decade of the raw section width, and abschnitt becomes the natural log of
            // its mantissa. Example: 73/10 = 7.3 gives e 0 and ln 7.3 ≈ 1.99 > 1.955, so the
            // result is 10. Likewise 60/6 = 10 gives e 1 and ln 1 = 0, so the result is 1·10 = 10.
            int e = (int)Math.Floor(Math.Log10(abschnitt));
            abschnitt = Math.Log(abschnitt / Math.Pow(10, e), Math.E);

            double j = 1;
            if (abschnitt <= -0.35)
                j = 0.5;
            if (abschnitt > -0.35 && abschnitt <= 0.46)
                j = 1;
            if (abschnitt > 0.46 && abschnitt <= 1.265)
                j = 2.5;
            if (abschnitt > 1.265 && abschnitt <= 1.955)
                j = 5;
            if (abschnitt > 1.955)
                j = 10;
            j = j * Math.Pow(10, e);
            return j;
        }

        #endregion Private Methods

        #region Public Methoden

        public static int StringLänge(string zeichenKette, Font stringFont)
        {
            // Measures on a Graphics made from a throwaway 1x1 bitmap, so no drawing surface is
            // needed; the width is truncated to whole pixels. StringHöhe works the same way for
            // the height.
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = System.Drawing.Graphics.FromImage(bmp);
            SizeF sizeF;
            sizeF = new SizeF();
            sizeF = g.MeasureString(zeichenKette, stringFont);
            return (int)sizeF.Width;
        }

        public static int StringHöhe(string zeichenKette, Font stringFont)
        {
            Bitmap bmp = new Bitmap(1, 1);
            Graphics g = System.Drawing.Graphics.FromImage(bmp);
            SizeF sizeF;
            sizeF = new SizeF();
            sizeF = g.MeasureString(zeichenKette, stringFont);
            return (int)sizeF.Height;
        }

        #endregion Public Methoden
    }
}
