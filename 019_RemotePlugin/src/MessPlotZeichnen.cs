/*
 * Draws one frame of the measurement plot in this order: background, grid, measured curve,
 * cable-loss text, limits, markers and border, so later items lie on top. The instance keeps the
 * converted points of the last running measurement and the last cable-loss value. While a
 * measurement is stopped, the same curve and value are drawn again. Values map to pixels through
 * an x divisor per point and a y scale per unit below Top; VSWR mode instead maps Bottom to Top
 * linearly onto the panel height.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
    public class MessPlotZeichnen
    {
        /// <summary>
        /// Filled only while a measurement runs and read back when it is stopped; until the first
        /// running frame it is empty, so a stopped frame has no curve points.
        /// </summary>
        private List<double> m_holdMesspunkte = new List<double>();
        /// <summary>
        /// The last mean attenuation computed in CL mode, shown again while stopped; it is 0 before
        /// any running CL frame.
        /// </summary>
        private double m_letzteCLDämpfung;

        public void Zeichnen(RtlTabelle rtlKundendaten, IGraphics graphics,
            float[] originalMessPunkte, Size panelGröße, Data data, bool messungLäuft,
            MarkerLimit markerLimit, SchnellÜbersetzer schnellÜbersetzer, ThemeDark systemFarben)
        {
            string topText = Math.Round(data.Top, 2) + " " + data.Enums.EinheitY;
            string bottomText = Math.Round(data.Bottom, 2) + " " + data.Enums.EinheitY;

            // The unenlarged size is kept because the grid, the limits and the cable-loss text
            // position themselves against it.
            Size originalPanelGröße = new Size( panelGröße.Width, panelGröße.Height);
            int offsetX = KurvenZeichenOffsets.ZeichenOffsetXAchse;
           

            panelGröße.Height += KurvenZeichenOffsets.PanelHeightOffset;
            panelGröße.Width += KurvenZeichenOffsets.PanelWidthOffset;

            Rectangle standardPanel = new Rectangle(50, 0, panelGröße.Width, panelGröße.Height);
            GraphicsHelper.FillRectangle(graphics, new DSolidBrush(systemFarben.FensterHintergrundFarbe), standardPanel);

            // Any exception from the drawing steps is caught and ignored, leaving the frame drawn
            // only as far as it got.
            try
            {
                int offsetY = 0;
                List<Rectangle> rasterRectangle = new List<Rectangle>();
                double[] messPunkte = new double[originalMessPunkte.Length];
               
                float teilerX;
                float teilerY;

                // Pixels per point: a 650-pixel width with 130 points gives 5, so point i sits at
                // x = 5 * i.
                teilerX = (float)panelGröße.Width / messPunkte.Length;
                // Pixels per unit: -(Bottom - Top) equals Top - Bottom, so with Top 0, Bottom -40
                // and a height of 402 the scale is 400 / 40 = 10.
                teilerY = (float)(panelGröße.Height - 2) / -(float)(data.Bottom - data.Top);
                HilfsRasterZeichnen.RasterZeichnen(panelGröße, graphics, offsetY, data, originalMessPunkte.Length, 
                    originalPanelGröße, offsetX, teilerX, teilerY, systemFarben);

                if (messungLäuft)
                {
                    // The hold list is rebuilt on each running frame so it matches the current
                    // points.
                    m_holdMesspunkte.Clear();
                    string einheit = "";
                    for (int i = 0; i < originalMessPunkte.Length; i++)
                    {
                        double math =RemoteUmrechner.GammaUmrechnenMitEinheit(data.Enums.MessModus, originalMessPunkte[i],  out einheit);
                       
                        // Values below Bottom are clamped to it here; values above Top are clamped
                        // later while drawing.
                        if (math < data.Bottom)
                        {
                            math = data.Bottom;
                        }
                        messPunkte[i] = math;
                        m_holdMesspunkte.Add(math);
                    }
                }
                else
                {
                    // Stopped: the held values are copied, and the raw points still set teilerX
                    // and the point count for the grid and limits.
                    messPunkte = new double[m_holdMesspunkte.Count];
                    for (int i = 0; i < m_holdMesspunkte.Count; i++)
                    {
                        messPunkte[i] = m_holdMesspunkte[i];
                    }
                }

                // Equal Top and Bottom make the y divisor zero, so the curve then uses a scale of
                // 1.
                if(data.Bottom ==data.Top)
                {
                    teilerY = 1f;
                }
                if(data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
                {
                    MessKurvezeichnenVSWR(panelGröße, data, messPunkte, graphics, systemFarben, offsetY, offsetX);
                }
                else
                {
                    MessKurveZeichnen(data, messPunkte, teilerX, teilerY, offsetY, graphics, offsetX, systemFarben);
                }
              
                float fontgröße = 16;
               
                CableLossEinblendung(data, messPunkte, graphics, originalMessPunkte, originalPanelGröße, panelGröße,
                    fontgröße, rtlKundendaten, teilerX, teilerY, messungLäuft, schnellÜbersetzer, systemFarben);

                LimitZeichnen.Zeichnen(data, panelGröße, markerLimit, offsetY,graphics, teilerX, teilerY, 
                  originalPanelGröße, originalMessPunkte.Length, systemFarben);

                MarkerZeichnen.Zeichnen(graphics, data, markerLimit, offsetY,  rasterRectangle, 
                    panelGröße, schnellÜbersetzer, systemFarben);
                RasterRahmen(panelGröße, graphics, offsetY, offsetX, systemFarben);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps each VSWR value linearly from Bottom..Top onto the enlarged panel height: with
        /// Bottom 1, Top 3 and a height of 400, a value of 2 gives y = 400 - 0.5 * 400 = 200.
        /// Points are spread evenly from x 0 to the full width, so the first and last points touch
        /// the edges.
        /// </summary>
        private void MessKurvezeichnenVSWR(Size panelGröße, Data data, double[] vswrValues, IGraphics graphics, ThemeDark systemFarben, int offsetY, int offsetX)
        {
            // Bereich für die Zeichnung
            double wertMax = data.Top;
            double wertMin = data.Bottom;
            Rectangle panel = new Rectangle(0, 0, panelGröße.Width, panelGröße.Height);

            // Stift für die Kurve
            DPen vswrPen = new DPen(systemFarben.MessKurveRemoteTool, 2.0f, DLineJoin.Miter, 10.0f, DLineCap.Round);

            // Array für die Zeichnung
            PointF[] points = new PointF[vswrValues.Length];
            for (int i = 0; i < vswrValues.Length; i++)
            {
                float x = panel.Left + (float)i / (vswrValues.Length - 1) * panel.Width;
                float y = panel.Bottom - (float)((vswrValues[i] - wertMin) / (wertMax - wertMin) * panel.Height);
                // A value above Top would map above the panel, so it is clamped to the top edge.
                if (y < panel.Top)
                {
                    y = panel.Top;
                }
                points[i] = new PointF(x + offsetX, y + offsetY);
            }

            // Kurve zeichnen
            graphics.DrawLines(vswrPen, points);
        }

        /// <summary>
        /// Joins each point to the previous one, and the first point only sets the start. y grows
        /// downward from Top: with Top 0, teilerY 10 and a value of -20, the point lands at y = 10
        /// * 20 = 200.
        /// </summary>
        private void MessKurveZeichnen(Data data, double[] messPunkte, float teilerX, float teilerY,
            int offsetY, IGraphics graphics, int offsetX, ThemeDark systemFarben)
        {
            float letzterX = 0;
            float letzterY = 0;
            DPen messKurveUnbenuzt = new DPen(systemFarben.MessKurveUnbenutztRemoteTool, 1, DLineJoin.Miter, 10.0f, DLineCap.Round);

            messKurveUnbenuzt = new DPen(systemFarben.MessKurveRemoteTool, 2, DLineJoin.Miter, 10.0f, DLineCap.Round);
            for (int i = 0; i < messPunkte.Length; i++)
            {
                if (i > messPunkte.Length)
                {
                    break;
                }

                float x;

                x = (teilerX * i);
                float y = 0;
                float map = (float)messPunkte[i];
                // Values above Top are clamped so that y is never negative.
                if (map > data.Top)
                {
                    map = (float)data.Top;
                }

                y = (teilerY) * -(map - (float)data.Top);

                if (i > 0)
                {
                    GraphicsHelper.DrawLine(graphics, messKurveUnbenuzt, x + offsetX, y + offsetY, letzterX + offsetX,
                        letzterY + offsetY);
                }

                letzterX = x;
                letzterY = y;
            }
        }

        /// <summary>
        /// Shows the mean attenuation only in CL mode. While measuring, it is recomputed from the
        /// raw and converted points and cached; when stopped, the cached value is shown.
        /// </summary>
        private void CableLossEinblendung(Data data, double[] messpunkte, IGraphics graphics, float[] originalMessPunkte,
            Size panelOriginalGröße, Size panelGröße, float fontgröße, RtlTabelle rtlKundendaten, double teilerX, 
            double teilerY, bool messungLäuft, SchnellÜbersetzer übersetzer, ThemeDark systemFarben)
        {
            if (data.Enums.MessModus == MessmodusEnums.Modus.CL)
            {
                double Dämpfung = 0;
                if (messungLäuft)
                {
                    Dämpfung = MittelDämpfungErmitteln.DämpfungErmitteln(originalMessPunkte, data, teilerX, teilerY,
                   graphics, panelGröße.Height, messpunkte, systemFarben);
                    m_letzteCLDämpfung = Dämpfung;
                }
                else
                {
                    Dämpfung = m_letzteCLDämpfung;
                }

                // The font-size argument is overridden with 22. The mean line goes at the original
                // height minus 5 * 22 + 50, which is 160 pixels above the bottom, and the limit
                // line at the height minus 6.3 * 22, about 138.6.
                fontgröße = 22;
                string grenzwert = RtlGrenzwertErmitteln.Ermitteln(rtlKundendaten, Dämpfung);

                DFont drawFont = new DFont("Arial", fontgröße, FontStyle.Bold);
                float xPos = 50;
                float yPos = 50;

                DSolidBrush drawBrush = new DSolidBrush(systemFarben.CableLossEinblendungen);

                string ausgabe = " " + übersetzer.MittlereDämpfung + " " + Dämpfung.ToString("0.00") + " dB";
                GraphicsHelper.DrawString(graphics,
                    ausgabe, drawFont, drawBrush, xPos,
                    panelOriginalGröße.Height - 5 * fontgröße - yPos, StringAlignment.Near, DLineAlignment.Bottom);

                DFont drawFont2 = new DFont("Arial", fontgröße / 2, FontStyle.Bold);

                // The limit line is drawn only when both the table's Info text and the limit
                // looked up for this attenuation are non-empty.
                if (rtlKundendaten.Info != "" && grenzwert != "")
                {
                    GraphicsHelper.DrawString(graphics,
                    " " + rtlKundendaten.Info + "   " + grenzwert + " dB", drawFont, drawBrush, xPos,
                    panelOriginalGröße.Height - 6.3f * fontgröße,
                    StringAlignment.Near, DLineAlignment.Bottom);
                }
            }
        }

        /// <summary>
        /// Draws the border of the enlarged panel. The bottom and left lines stop one pixel short
        /// of the full height, so the bottom line stays inside the panel.
        /// </summary>
        private static void RasterRahmen(Size panelGröße, IGraphics graphics, int offsetY, int xOffset, ThemeDark systemFarben)
        {
            DPen rasterPen = new DPen(systemFarben.RasterRahmen);

            //oben
            GraphicsHelper.DrawLine(graphics, rasterPen, xOffset, offsetY, panelGröße.Width + xOffset, offsetY);

            //unten
            GraphicsHelper.DrawLine(graphics, rasterPen, xOffset, panelGröße.Height + offsetY - 1,
                (float)(panelGröße.Width + xOffset),  panelGröße.Height + offsetY- 1);

            //links
            GraphicsHelper.DrawLine(graphics, rasterPen, xOffset, offsetY, xOffset,  panelGröße.Height + offsetY- 1);

            //rechts
            GraphicsHelper.DrawLine(graphics, rasterPen, panelGröße.Width + xOffset, offsetY,
                panelGröße.Width + xOffset, (panelGröße.Height + offsetY));
        }
    }
}
