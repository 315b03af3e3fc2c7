/*
 * Draws one trace onto an IGraphics sized from a WPF Canvas. The plot area is 90% of the canvas: X
 * spreads the measurement points evenly, and Y maps ScaleTop to 0 and ScaleBottom to the bottom of
 * the area. After the curve come, optionally, the limit lines, an overlaid alarm text and the
 * markers. The grid from HilfsRasterZeichnen is drawn last with the same scale factors, so it lies
 * over the curve.
 */
using Calvitro.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;

namespace Calvitro.Gamma.Drawings
{
    public static class MesskurvrOhneParameterZeichnen
    {
        #region Öffentliche Methoden



        public static void Zeichnen(Trace trace, IGraphics graphics, Canvas canvas, bool meterAngabeMarker, Limits limit, ThemeDark systemFarben, bool markerLimitsZeichnen)
        {
            
            float ausgabeBreite = (float)canvas.Width * 0.9f;
            float ausgabeHöhe = (float)canvas.Height * 0.9f;

            // In dark mode nothing is cleared, and whatever is already on the surface stays
            // visible.
            if (!systemFarben.IsDarkMode)
                graphics.Clear(systemFarben.FensterHintergrundFarbe);

            int offsetX = 40;
            // Pixels per measurement point: a 900 px width with 450 points gives 2.
            float teilerX = ausgabeBreite / trace.GammaPoints.Count;
            float alterWertX = 0, alterWertY = 0;
            // Pixels per dB: 450 px for ScaleTop 0 and ScaleBottom −50 gives 9. Equal scale bounds
            // would divide by zero, so the factor falls back to 1.
            float teilerY = ausgabeHöhe / (float)-(trace.ScaleBottom - trace.ScaleTop);

            if (trace.ScaleBottom == trace.ScaleTop)
                teilerY = 1;

            // Anzeigen der Messkurve
            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                IPen penKurve = new DPen(systemFarben.MessKurve, 1, DLineJoin.Miter, 10, DLineCap.Round);

                float wertX = teilerX * i;
                double gamma = Umrechnungen.GammaNachDB(trace.GammaPoints[i]);

                // Wert darf nicht unter das Gitter fallen.
                if (gamma < trace.ScaleBottom) gamma = trace.ScaleBottom;

                // The extra −1 pairs with the second line drawn one pixel lower, which gives a 2
                // px thick curve.
                float wertY = teilerY * (-((float)gamma - (float)trace.ScaleTop)) - 1;

                // Wert darf nicht über das Gitter fallen.
                if (wertY < 0) continue;

                // Only index 0 seeds the previous point. If index 0 is skipped, the first drawn
                // segment starts from (offsetX, 0).
                if (i == 0)
                {
                    alterWertX = wertX;
                    alterWertY = wertY;
                }
                try
                {
                    GraphicsHelper.DrawLine(graphics, penKurve, wertX + offsetX, wertY, alterWertX + offsetX, alterWertY);
                    GraphicsHelper.DrawLine(graphics, penKurve, wertX + offsetX, wertY + 1, alterWertX + offsetX, alterWertY + 1);
                }
                catch { }
                alterWertX = wertX;
                alterWertY = wertY;
            }

            if (markerLimitsZeichnen)
            {
                LimitsZeichnen(trace, graphics, teilerX, teilerY, ausgabeBreite, limit, systemFarben, offsetX);
                // The Canvas is passed as a Panel; only its width and height are used to centre
                // the alarm text.
                LimitÜberschrittenTesten(trace, graphics, canvas, limit);
                MarkerZeichnen(trace, graphics, meterAngabeMarker, teilerX, teilerY, ausgabeHöhe, systemFarben, offsetX);
            }

            HilfsRasterZeichnen.RasterZeichnen(new Size((int)ausgabeBreite, (int)ausgabeHöhe), graphics, offsetX, teilerX, teilerY, systemFarben, trace);
        }


        private static void LimitÜberschrittenTesten(Trace trace, IGraphics graphics, Panel panel, Limits limit)
        {
            if (!limit.Limitalarm)
                return;

            List<double> liste = LimitListeAnlegen(limit, trace);
            string s = GlobalTranslatorService.Translate("Limit überschritten", "", "de");


            // For each limit, the first point above it triggers the text once and then stops the
            // scan for that limit.
            foreach (double wert in liste)
            {
                for (int i = 0; i < trace.GammaPoints.Count; i++)
                {
                    float gamma = (float)Umrechnungen.GammaNachDB(trace.GammaPoints[i]);

                    if (gamma > wert)
                    {
                        using (Font stringFont = new Font("Arial", 40f, FontStyle.Bold))
                        {
                            DSolidBrush b = new DSolidBrush(Color.Red);

                            int breite = HilfsRasterZeichnen.StringLänge(s, stringFont);
                            // The text is centred horizontally by its measured width and placed 35
                            // px above the panel's vertical centre.
                            GraphicsHelper.DrawString(graphics, s, new DFont("Arial", 40f, FontStyle.Bold), b, (float)(panel.Width / 2 - breite / 2f), (float)(panel.Height / 2) - 35, StringAlignment.Near, DLineAlignment.Center);
                        }
                        break;
                    }
                }
            }
        }

        private static List<double> LimitListeAnlegen(Limits limit, Trace trace)
        {
            List<double> liste = new List<double>();

            // A Limit1 of 0 produces an empty list, so 0 cannot act as a limit and nothing is
            // drawn or tested.
            if (limit.Limit1 != 0)
            {
                if (limit.Limit1 != 0) liste.Add(limit.Limit1);
            }

           

            return liste;
        }

        private static void MarkerZeichnen(Trace trace, IGraphics graphics, bool meterAngabeMarker, float teilerX, float teilerY, float fensterHöhe, ThemeDark systemFarben, int offsetX)
        {
            DPen penRahmen = new DPen(systemFarben.Marker, 1, DLineJoin.Miter, 10, DLineCap.Round);

            foreach (Marker m in trace.Markers)
            {
                if (!m.IsOn)
                    continue;

                // The marker's Position is used both as the X index and as the index into
                // GammaPoints.
                int wertX = (int)(teilerX * m.Position);
                float gamma = (float)Umrechnungen.GammaNachDB(trace.GammaPoints[m.Position]);

                float wertY = teilerY * (-(gamma - (float)trace.ScaleTop));

                // Clamping keeps the marker and its label, which sit 25 px higher, inside the
                // window.
                if (wertY > fensterHöhe) wertY = fensterHöhe - 25;
                if (wertY < 25) wertY = 25;

                using (Font stringFont = new Font("Arial", 10f, FontStyle.Bold))
                {
                    string s = string.Empty;
                    DSolidBrush brush = new DSolidBrush(systemFarben.Marker);

                    int höhe = 25;

                    // The label shows the level in dB, or with meterAngabeMarker the computed
                    // position in m (Rücklicht/OTDR) or MHz (other modes).
                    if (!meterAngabeMarker)
                    {
                        s = Math.Round(gamma, 2) + "dB";
                    }
                    else
                    {
                        string einheit = "";
                        if (trace.MeasurementMode.Mode == MeasurementModes.Rücklicht || trace.MeasurementMode.Mode == MeasurementModes.OTDR)
                        {
                            einheit = "m";
                        }
                        else
                        {
                            einheit = "MHz";
                        }
                        s = Math.Round(m.PositionErrechnet, 2) + einheit;
                    }

                    int breite = HilfsRasterZeichnen.StringLänge(s, stringFont);
                   
                    // Markers closer to the left edge than half the label width get a left-aligned
                    // label, so the text does not start before the plot.
                    if (wertX < breite / 2)
                    {
                        GraphicsHelper.DrawString(graphics, s, new DFont("Arial", 10f, FontStyle.Bold), brush, (float)(wertX + offsetX), wertY - höhe, StringAlignment.Near, DLineAlignment.Center);
                    }
                    else
                    {
                        GraphicsHelper.DrawString(graphics, s, new DFont("Arial", 10f, FontStyle.Bold), brush, (float)(wertX - breite / 2 + offsetX), wertY - höhe,StringAlignment.Near, DLineAlignment.Center);
                    }
                   
                }

                // These draw a downward triangle whose tip is at the curve point, plus a vertical
                // line from the tip down to the window bottom.
                GraphicsHelper.DrawLine(graphics, penRahmen, wertX + offsetX - 10, wertY - 10, wertX + 10+ offsetX, wertY - 10);
                GraphicsHelper.DrawLine(graphics, penRahmen, wertX + offsetX, wertY, wertX + offsetX+ 10, wertY - 10);
                GraphicsHelper.DrawLine(graphics, penRahmen, wertX + offsetX, wertY, wertX + offsetX - 10, wertY - 10);
                GraphicsHelper.DrawLine(graphics, penRahmen, wertX + offsetX, wertY, wertX + offsetX, fensterHöhe);
            }
        }

        private static void LimitsZeichnen(Trace trace, IGraphics graphics, float teilerX, float teilerY, float fensterBreite, Limits limit, ThemeDark systemFarben, int offsetX)
        {
            DPen penRahmen = new DPen(systemFarben.Limit, 1, DLineJoin.Miter, 10, DLineCap.Round);

            List<double> liste = LimitListeAnlegen(limit, trace);

            foreach (double wert in liste)
            {
                // The line spans the trace's Start to End converted to point indices. It is
                // skipped entirely if either end falls outside 0…fensterBreite.
                int anfangX = (int)(teilerX * Umrechnungen.WertNachPoint(trace, trace.Start));
                int endeX = (int)(teilerX * Umrechnungen.WertNachPoint(trace, trace.End));

                if (anfangX < 0 || anfangX > fensterBreite)
                    continue;
                if (endeX < 0 || endeX > fensterBreite)
                    continue;

                int wertY = (int)(teilerY * (-(wert - trace.ScaleTop)));

                // Limits above ScaleTop are drawn at the top edge instead of above it.
                if (wertY < 0) wertY = 0;

                GraphicsHelper.DrawLine(graphics, penRahmen, anfangX + offsetX, wertY, endeX + offsetX, wertY);
                GraphicsHelper.DrawLine(graphics, penRahmen, anfangX + offsetX, wertY + 1, endeX + offsetX, wertY + 1);

                DSolidBrush b = new DSolidBrush(Color.Red);

                string s = (Math.Round(wert, 2)) + "dB";

                // The value label sits at the horizontal centre, 15 px above the line.
                GraphicsHelper.DrawString(graphics, s, new DFont("Arial", 10f, FontStyle.Bold), b, (fensterBreite / 2) + offsetX, wertY - 15, StringAlignment.Near, DLineAlignment.Center);

            }
        }

        #endregion Öffentliche Methoden
    }
}
