/*
 * Draws the chart grid: gridlines with numeric labels and short minor ticks for both axes, taking
 * the value ranges from Data and the measurement mode. RasterZeichnen finds the X range with
 * StartStopZuweisen and builds the pens and brush. It then draws the Y axis, the X axis, the Y
 * minor ticks and the X minor ticks, in that order. The X step width returned by
 * RasterXAchseZeichnen is passed on to the X minor ticks, which split it into five. teilerX and
 * teilerY are pixels per point and per Y unit, offsetX and offsetY shift everything to the plot
 * origin, and the plot's bottom edge is panelGröße.Height - 40 after the height is raised by 40.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System;
using System.Drawing;

namespace Remote_Plugin
{
    static class HilfsRasterZeichnen
    {
        /// <summary>
        /// Zeichnet die X und Y Achsen im Diagramm
        /// </summary>
        public static void RasterZeichnen(Size panelGröße, IGraphics graphics, int offsetY, Data data, int anzahlMesspunkte, Size panelOriginalGröße, int offsetX, float teilerX, float teilerY, ThemeDark systemFarben)
        {
            // Both are overwritten by StartStopZuweisen before use, so the zero values never reach
            // the drawing code.
            double start = 0;
            double stop = 0;

            StartStopZuweisen(ref start, ref stop, data);

            // Size is a struct, so this changes only the local copy. Each helper draws its bottom
            // edge at Height - 40, which is therefore the caller's original height.
            panelGröße.Height += 40;
            /* 130 ist, mit der Darstellung am besten zu verwenden, 
             * da der Plot mit der Kurve 1:1 erfolgt */
            if (anzahlMesspunkte < 130)
            {
                // Raising the count to 130 also serves as a signal: RasterHilfslinieXAchseZeichnen
                // returns early when it sees exactly 130, so coarse resolutions get no X minor
                // ticks.
                anzahlMesspunkte = 130;
            }

            // The frame pen (2 px) draws the tick marks outside the plot, and the grid pen (1 px)
            // draws the lines across it; both use the theme colours.
            DPen penRahmen = new DPen(systemFarben.RasterRahmen, 2, DLineJoin.Miter, 10, DLineCap.Square);
            DPen penGitter = new DPen(systemFarben.RasterLinien, 1, DLineJoin.Miter, 10, DLineCap.Square);
            DSolidBrush brush = new DSolidBrush(systemFarben.RasterRahmen);

            // This one font size is shared by the Y and X label fonts that the helpers create.
            float zeichenGröße = 12.0f;

            RasterYAchseZeichnen(data, graphics, teilerY, penRahmen,
                penGitter, brush, offsetX, offsetY, zeichenGröße, panelGröße);

            double abschnittBreiteX = RasterXAchseZeichnen(
                        data,
                        graphics,
                        start,
                        stop,
                        teilerX,
                        penRahmen,
                        penGitter,
                        brush,
                        offsetX,
                        offsetY,
                        anzahlMesspunkte,
                        zeichenGröße,
                        panelGröße);

            /* Kleine Hilfslinien zeichnen */
            RasterHilfslinienYAchseZeichnen(data, graphics, teilerY, brush, offsetX, offsetY, zeichenGröße, panelGröße,systemFarben);

            /* Kleine Hilfslinien zeichnen */
            RasterHilfslinieXAchseZeichnen(data, graphics, start, stop, teilerX, brush,
                offsetX, offsetY, anzahlMesspunkte, zeichenGröße, panelGröße, abschnittBreiteX,systemFarben);

        }
        /// <summary>
        /// Anzahl der Kommastellen einer Zahl ermitteln
        /// </summary>
        static int AnzahlKommastellen(double zahl)
        {
            // Counts the digits after the decimal separator, so 2.5 gives 1 and 2.25 gives 2; any
            // result above 1 means more than one decimal.
            string text = zahl.ToString();
            // The separator comes from the current culture, matching the culture that ToString
            // uses just above. In German formatting 2,5 gives position 1 and length 3, so 3 - 1 -
            // 1 = 1.
            string trenner = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            int position = text.IndexOf(trenner);
            // With no separator, as for whole numbers, the result is 0. Step sums such as 0.1 +
            // 0.2 print with many decimals, so the callers skip them.
            return position < 0 ? 0 : text.Length - position - trenner.Length;
        }

        /// <summary>
        /// Ermittelt Start- und Stop-Frequenz je nach Messmodus
        /// </summary>
        static void StartStopZuweisen(ref double start, ref double stop, Data data)
        {
            // The X range depends on the mode. DTF spans 0..D2, Time spans 0 to a value derived
            // from D2 and Verk, and every other mode uses the frequency range F1..F2.
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.DTF:
                    start = 0;
                    stop = data.D2;
                    break;

                case MessmodusEnums.Modus.Time:
                    start = 0;
                    // D2 is divided by Verk times 299792458 and the result is multiplied by 1e9. A
                    // Verk of 0 makes this division produce infinity or NaN instead of throwing.
                    stop = (data.D2 / (data.Verk * 299792458) * 1000000000);
                    break;

                default:
                    start = data.F1;
                    stop = data.F2;
                    break;
            }
        }
        /// <summary>
        /// Zeichnet die kurzen Abschnitte an der X Achse,
        /// diese Zeichnen nur, wenn die Auflösung größer als 130 ist
        /// </summary>
        static void RasterHilfslinieXAchseZeichnen(Data data, IGraphics graphics, double start, double stop, float teilerX, DSolidBrush brush, int offsetX, int offsetY, int anzahlMesspunkte, float zeichenGröße, Size panelGröße, double abschnittBreiteX, ThemeDark systemFarben)
        {
            // Exactly 130 is what RasterZeichnen leaves for any count up to 130, so minor ticks
            // appear only above that.
            if (anzahlMesspunkte == 130)
            {
                return;
            }
            double currentWert = 0;

            // There are five sub-steps per labelled step. A step of 10 gives a tick every 2 units,
            // and the fallback step of 1 gives one every 0.2.
            abschnittBreiteX /= 5;

            DPen penRahmen = new DPen(systemFarben.RasterRahmen, 1, DLineJoin.Miter, 10, DLineCap.Square);

            // Stepping always starts at 0, so for a range like F1=100..F2=200 the values below 100
            // are stepped through but not drawn.
            while (currentWert < stop)
            {
                currentWert += abschnittBreiteX;
                if (currentWert < start || currentWert > stop)
                {
                    continue;
                }
                float pointPosX = Umrechnungen.WertNachPoint(anzahlMesspunkte, start, stop, currentWert);
                float pixelPosX = teilerX * pointPosX + offsetX;

                // Each tick is 10 px long and rises upward from just above the plot's bottom edge
                // (Height - 40).
                GraphicsHelper.DrawLine(graphics, penRahmen, pixelPosX, panelGröße.Height - 40 + offsetY - 1, pixelPosX, panelGröße.Height - 50 + offsetY);
            }
        }

        /// <summary>
        /// Zeichnet die kurzen Abschnitte an der Y Achse.
        /// </summary>
        static void RasterHilfslinienYAchseZeichnen(Data data, IGraphics graphics, float teilerY, DSolidBrush brush, int offsetX, int offsetY, float zeichenGröße, Size panelGröße, ThemeDark systemFarben)
        {
            DPen penRahmen = new DPen(systemFarben.RasterRahmen, 1, DLineJoin.Miter, 10, DLineCap.Square);
            double topY = data.Top;
            // VSWR places its ticks by dividing the plot height evenly. The other modes step down
            // from Top in value units.
            if (data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
            {

                DPen pen = new DPen(Color.Gray, 1, DLineJoin.Miter, 10, DLineCap.Square);
                Rectangle kurvenRechteck = new Rectangle(5, 0, panelGröße.Width, panelGröße.Height - 40);

                double scaleY = Calvitro.Gamma.Drawings.HilfsRasterZeichnen.AbschnittBreiteFürRaster(data.Top - data.Bottom, 20);
                int height = (int)((data.Top - data.Bottom) / scaleY);
                // The loop runs height + 1 times, so there are ticks at both the bottom (i = 0)
                // and the top (i = height) of the curve rectangle.
                for (int i = 0; i <= height; i++)
                {
                    /*Draw Y-Axis Scales*/
                    float y = kurvenRechteck.Bottom - ((float)i / (float)height) * kurvenRechteck.Height;

                    // The tick runs from 10 px to 0 px right of offsetX (Left is 5), so it sits
                    // just inside the axis line.
                    GraphicsHelper.DrawLine(graphics, pen, kurvenRechteck.Left + 5 + offsetX, y + offsetY, kurvenRechteck.Left + offsetX - 5, y + offsetY);
                }
            }
            else
            {
                double abschnittBreiteY = Calvitro.Gamma.Drawings.HilfsRasterZeichnen.AbschnittBreiteFürRaster(data.Top - data.Bottom, 20);
                // Stepping starts at Top itself, so the first tick is one step below Top. Values
                // that fall under Bottom are skipped, and that also ends the loop.
                while (topY > data.Bottom)
                {
                    topY -= abschnittBreiteY;
                    if (topY < data.Bottom)
                    {
                        continue;
                    }
                    // Pixel Y grows as the value falls below Top. For example, Top = 0, topY = -10
                    // and teilerY = 5 give 50 px below the origin.
                    float pixelPosY = teilerY * (-((float)topY - (float)data.Top));

                    GraphicsHelper.DrawLine(graphics, penRahmen, offsetX, pixelPosY + offsetY, offsetX + 5, pixelPosY + offsetY);
                }
            }
        }

        /// <summary>
        /// Zeichnet die Y - Achse
        /// </summary>
        static double RasterYAchseZeichnen(Data data, IGraphics graphics, float teilerY, DPen penRahmen, DPen penGitter, DSolidBrush brush, int offsetX, int offsetY, float zeichenGröße, Size panelGröße)
        {
            /* y-Achse*/
            double topY = data.Top - data.Bottom;
            // These are set only in the non-VSWR branch, so VSWR mode returns 0.
            int label = 0;
            double einschub = 0;
            double abschnittBreiteY;

            if (data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
            {

                DPen pen = new DPen(Color.Gray, 1, DLineJoin.Miter, 10, DLineCap.Square);
                Rectangle kurvenRechteck = new Rectangle(5, 0, panelGröße.Width, panelGröße.Height - 40);

                DFont schrift = new DFont("Arial", zeichenGröße, FontStyle.Bold);

                // VSWR uses a coarser division (5) than its minor ticks (20), so labelled lines
                // fall on a subset of the minor tick heights.
                double scaleY =  Calvitro.Gamma.Drawings.HilfsRasterZeichnen.AbschnittBreiteFürRaster(data.Top - data.Bottom, 5);
                int height = (int)((data.Top - data.Bottom) / scaleY);
                for (int i = 0; i <= height; i++)
                {
                    /*Draw Y-Axis Scales*/
                    float y = kurvenRechteck.Bottom - ((float)i / (float)height) * kurvenRechteck.Height;
                    // The gridline starts at offsetX (Left 5 minus 5) and runs 50 px past the
                    // panel width.
                    GraphicsHelper.DrawLine(graphics, pen, kurvenRechteck.Left + offsetX - 5, y + offsetY, panelGröße.Width + 50, y + offsetY);

                    // The label is worked back from the pixel row, not from the step count. i = 0
                    // gives y = Bottom, which maps to data.Bottom, and i = height gives y = 0,
                    // which maps to data.Top. The result is rounded to 2 decimals.
                    double temp = Math.Round(data.Bottom + (1.00f - ((y - kurvenRechteck.Top) / kurvenRechteck.Height)) * (data.Top - data.Bottom), 2);
                    float textHalbeHöhe = Stringlänge.Höhe(temp.ToString(), schrift) / 2;
                    float textLänge = Stringlänge.Länge(temp.ToString(), schrift) + 10;
                    // Labels are right-aligned with a 10 px gap to the left of the axis and
                    // vertically centred on the line.
                    GraphicsHelper.DrawString(graphics, temp.ToString(), schrift, brush, offsetX - textLänge, y + offsetY - textHalbeHöhe);
                }
            }
            else
            { //Kleinere Striche an der Y Achse
                label = 5;
                abschnittBreiteY = Calvitro.Gamma.Drawings.HilfsRasterZeichnen.AbschnittBreiteFürRaster(topY, label);
                double currentY = data.Top;
                bool ersterWert = false;
                DFont zeichenSchrift = new DFont("Arial", zeichenGröße, FontStyle.Bold);
                while (currentY > data.Bottom)
                {
                    currentY -= abschnittBreiteY;
                    // Values with more than one decimal are skipped without being drawn. Usually
                    // these are sums polluted by floating-point error, and stepping continues from
                    // them.
                    if (AnzahlKommastellen(currentY) > 1)
                    {
                        continue;
                    }
                    if (!ersterWert)
                    {
                        // Only the first value that passes the decimals check is recorded, even if
                        // it later turns out to lie below Bottom.
                        einschub = currentY;
                    }
                    ersterWert = true;

                    if (currentY < data.Bottom)
                    {
                        continue;
                    }
                    float pixelPosY = teilerY * (-((float)currentY - (float)data.Top));

                    GraphicsHelper.DrawLine(graphics, penGitter, offsetX, pixelPosY + offsetY, panelGröße.Width + offsetX, pixelPosY + offsetY);
                    // The 8 px tick extends left of the axis, into the label area.
                    GraphicsHelper.DrawLine(graphics, penRahmen, offsetX - 8, pixelPosY + offsetY, offsetX, pixelPosY + offsetY);


                    float textHalbeHöhe = Stringlänge.Höhe(currentY.ToString(), zeichenSchrift) / 2;
                    float textLänge = Stringlänge.Länge(currentY.ToString(), zeichenSchrift) + 10;
                    GraphicsHelper.DrawString(graphics, currentY.ToString(), zeichenSchrift, brush, offsetX - textLänge, pixelPosY + offsetY - textHalbeHöhe);
                }
            }
            return Math.Abs(einschub);
            /*Ende of Y-Axis*/
        }

        /// <summary>
        /// Zeichnet das Raster der X - Achse
        /// </summary>
        static double RasterXAchseZeichnen(Data data, IGraphics graphics, double start, double stop, float teilerX, DPen penRahmen, DPen penGitter, DSolidBrush brush, int offsetX, int offsetY, int anzahlMesspunkte, float zeichenGröße, Size panelGröße)
        {
            double currentWert = 0;
            double axisLength = stop - start;

            // Ranges narrower than one unit draw no X grid at all and return a step of 1 for the
            // minor ticks.
            if (axisLength < 1)
            {
                return 1;
            }

            /*Abschnittsbreite ermitteln */
            double abschnittBreiteX = Calvitro.Gamma.Drawings.HilfsRasterZeichnen.AbschnittBreiteFürRaster(axisLength, 10);
            double einschub = 0;
            bool ersterWert = false;
            // As with the minor ticks, stepping starts at 0, and only values inside start..stop
            // are drawn.
            while (currentWert < stop)
            {
                currentWert += abschnittBreiteX;
                if (AnzahlKommastellen(currentWert) > 1)
                {
                    continue;
                }
                if (!ersterWert)
                { 
                    einschub = currentWert;
                }
                ersterWert = true;
                if (currentWert < start || currentWert > stop)
                {
                    continue;
                }
                float pointPosX = Umrechnungen.WertNachPoint(anzahlMesspunkte, start, stop, currentWert);
                float pixelPosX = teilerX * pointPosX + offsetX;

                // The gridline spans from the top of the plot to its bottom edge (Height - 40).
                GraphicsHelper.DrawLine(graphics, penGitter, pixelPosX, 0 + offsetY, pixelPosX, panelGröße.Height - 40 + offsetY);
                // The tick crosses the bottom edge, running from 2 px inside the plot to 10 px
                // below it.
                GraphicsHelper.DrawLine(graphics, penRahmen, pixelPosX, panelGröße.Height - 30 + offsetY, pixelPosX, panelGröße.Height - 42 + offsetY);

                DFont zeichenSchrift = new DFont("Arial", zeichenGröße, FontStyle.Bold);
                float textHalbeLänge = Stringlänge.Länge(currentWert.ToString(), zeichenSchrift) / 2;

                // The label is centred horizontally under its tick, just below the tick's lower
                // end.
                GraphicsHelper.DrawString(graphics, currentWert.ToString(), zeichenSchrift, brush, pixelPosX - textHalbeLänge, panelGröße.Height - 28 + offsetY);
            }
            // Returns the step width; it sets the spacing of the small X ticks.
            return abschnittBreiteX;
        }
    }
}
