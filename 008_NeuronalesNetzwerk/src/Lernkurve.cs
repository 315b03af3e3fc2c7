/*
 * Draws a training error curve as a step plot with a labelled grid and axes through a graphics
 * adapter. MeinZeichenPanel, a WPF Canvas, holds the list of error values; assigning a new list
 * invalidates the canvas. OnRender then wraps the drawing context in an adapter and calls
 * Lernkurve.Zeichnen with the canvas Height and Width. Zeichnen fills the plot area, scans for the
 * maximum, draws four grid lines, then the steps, and finally the axes and labels.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Drawing.Wpf;
using Calvitro.Gamma;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Point = System.Windows.Point;

namespace NeuronalesNetzwerk
{
    public static class Lernkurve
    {
        public static void Zeichnen(IGraphics graphics, List<double> fehlerKurve, int height, int with)
        {
            var theme = new ThemeDark(true);
            int xDiff = 70;
            int yDiff = 50;
            // The plot area is inset by xDiff and yDiff. For example, height 400 and width 600
            // give a 500 by 250 area whose top-left corner is at (70, 50).
            int lenght = height - 150;
            int widht = with - 100;
            int schriftGroeße = 10;
            int breite = 7;
            int schritt = 10;
            string ueberschrift = GlobalTranslatorService.Translate("Fehlerkurve", "", "de");
            double max = double.MinValue;
            double min = double.MaxValue;
            DPen pen = new DPen(theme.SchriftFarbe, 1, DLineJoin.Miter, 10F, DLineCap.Square);
            DSolidBrush bruch = new DSolidBrush(theme.FensterHintergrundFarbe);
            Rectangle rect = new Rectangle(xDiff, yDiff, widht, lenght);
            // The background is filled before the empty check, so an empty list still clears the
            // plot area.
            graphics.FillRectangle(bruch, rect);
            if (fehlerKurve.Count == 0)
                return;

            foreach (var item in fehlerKurve)
            {
                if(item > max) max = item;
                if(item < min) min = item;
            }

            // The minimum found above is discarded, so the y axis always starts at 0 and only max
            // sets the scale.
            min = 0;
            var zaelNum = 4;
            // With max 2 this step is 0.5, giving grid labels 0, 0.5, 1 and 1.5. The max label is
            // drawn separately at the top.
            double zahlenSchritt = (max - min) / zaelNum; //4 

            graphics.DrawString(GlobalTranslatorService.Translate("Fehler", "", "de"), new DFont("Arial", schriftGroeße, FontStyle.Bold), new DSolidBrush(theme.SchriftFarbe), xDiff-schriftGroeße -5*schriftGroeße, yDiff- schriftGroeße*3, StringAlignment.Near, DLineAlignment.Near);
            // The horizontal position is centred using the length of ueberschrift, not the length
            // of this label.
            graphics.DrawString(GlobalTranslatorService.Translate("Durchläufe", "", "de"), new DFont("Arial", schriftGroeße, FontStyle.Bold), new DSolidBrush(theme.SchriftFarbe), xDiff + widht / 2 - ueberschrift.Length*breite/2, yDiff + lenght   + schriftGroeße, StringAlignment.Near, DLineAlignment.Near);

            var balkenfarbe = new DPen(Color.Gray, 1, DLineJoin.Miter, 10F, DLineCap.Square);
            for (int i = 0; i < zaelNum; i++)
            {
                double ergebnis = i * zahlenSchritt + min;
                string strErgebnis = Math.Round(ergebnis, 8).ToString();
                // Rounds to 8 digits and then cuts to 5 characters without further rounding, for
                // example 0.123456 becomes "0.123".
                strErgebnis = StellenBegrenzen(strErgebnis, 5);

                // This is integer division. With a height of 250, (250+10)/4 = 65, so the grid
                // lines sit 0, 65, 130 and 195 pixels above the bottom edge.
                float yPos = (lenght+10)/ zaelNum * i;

                graphics.DrawString(strErgebnis, new DFont("Arial", schriftGroeße, FontStyle.Bold), new DSolidBrush(theme.SchriftFarbe), xDiff -schriftGroeße - strErgebnis.Length*schriftGroeße, yDiff + lenght - schriftGroeße/2 - yPos, StringAlignment.Near, DLineAlignment.Near);
                graphics.DrawLine(balkenfarbe, xDiff, yDiff+lenght-yPos, xDiff+widht, yDiff + lenght - yPos);
            }

            var maxStrToPrint = StellenBegrenzen(max.ToString(), 5);
            var minStrToPrint = StellenBegrenzen(Math.Round(min,3).ToString(), 5);

            //coordinatensystem
            float xOffset = ((float)widht / (float)(fehlerKurve.Count)) ;

            float diffofMaxAndMin = (float)max - (float)min; // 3 - (-2) = 5
            // This is the number of pixels per error unit. With a height of 250 and max 2 it is
            // 125.
            float yOffset = (float)lenght /diffofMaxAndMin;

            float xPos = 0;

            // Despite their names, yStartPoint holds an x coordinate and xStartPoint holds a y
            // coordinate. Together they track where the previous step ended, starting at the
            // top-left corner of the plot.
            float yStartPoint = xDiff;
            float xStartPoint = yDiff;

            pen = new DPen(theme.MessKurve, 1, DLineJoin.Miter, 10F, DLineCap.Square);
            DPen white = new DPen(theme.SchriftFarbe, 1, DLineJoin.Miter, 10F, DLineCap.Square);


            foreach (var item in fehlerKurve)
            {
                
               
                var xRange0 = xPos;
                var xRange1 = xPos + xOffset;

                // The value is flipped so that max lands at the top (0) and 0 lands at the bottom
                // (lenght). For example, an item of 1 with a scale of 125 and a height of 250
                // gives 125.
                var yValue = (0 - (yOffset * ((float)item - (float)min)) + (lenght));

                xPos += xOffset;

                // The vertical connector runs from the previous step's end to the start of this
                // step. The horizontal line on the next line then spans this value's slot.
                graphics.DrawLine(pen, xRange0 + xDiff, yValue + yDiff, yStartPoint, xStartPoint);
                graphics.DrawLine(pen, xRange0 + xDiff, yValue + yDiff, xRange1 + xDiff, yValue + yDiff);
                // Tick marks under each slot are drawn only when there are fewer than 15 values,
                // so they do not crowd together.
                if (fehlerKurve.Count < 15)
                    graphics.DrawLine(white, xRange0 + xDiff, (yDiff + lenght) , xRange0 + xDiff, yDiff + lenght + schritt);
                yStartPoint = xRange1 + xDiff;
                xStartPoint = yValue + yDiff; 
            }

            pen = new DPen(theme.SchriftFarbe, 1, DLineJoin.Miter, 10F, DLineCap.Square);
            var balkenFarbe = theme.SchriftFarbe;
            var font = new DFont("Arial", schriftGroeße, FontStyle.Bold);

            //Überschrift
            graphics.DrawString(ueberschrift, font, new DSolidBrush(balkenFarbe), xDiff + (widht / 2) - ueberschrift.Length  * (breite+10) / 2, yDiff - schriftGroeße*4, StringAlignment.Near, DLineAlignment.Near);
            //YMax
            graphics.DrawString(maxStrToPrint, font, new DSolidBrush(balkenFarbe), xDiff - schriftGroeße - (maxStrToPrint.Length * schriftGroeße), yDiff - schriftGroeße, StringAlignment.Near, DLineAlignment.Near);
            //YMIn
            graphics.DrawString("0", font, new DSolidBrush(balkenFarbe), xDiff - (minStrToPrint.Length), yDiff + lenght + schriftGroeße, StringAlignment.Near, DLineAlignment.Near);
            graphics.DrawString(fehlerKurve.Count.ToString(), font, new DSolidBrush(balkenFarbe), xDiff + widht - (fehlerKurve.Count.ToString().Length * schriftGroeße) / 2, yDiff + lenght + schriftGroeße, StringAlignment.Near, DLineAlignment.Near);
            
            // Closes the curve from the end of the last step down to the bottom-right corner of
            // the plot.
            graphics.DrawLine(new DPen(theme.MessKurve, 1, DLineJoin.Miter, 10F, DLineCap.Square), yStartPoint, xStartPoint, xDiff + widht, yDiff + lenght);            
            graphics.DrawLine(pen, xDiff, yDiff, xDiff, yDiff + lenght + schriftGroeße);
            graphics.DrawLine(pen, xDiff - schriftGroeße, yDiff + lenght, xDiff + widht, yDiff + lenght);

            float yp = yDiff;
            graphics.DrawLine(pen, xDiff, yp, xDiff - schriftGroeße, yp);            
        }


        /// <summary>
        /// Cuts the text to its first `stellen` characters without rounding, so "12345.6" becomes
        /// "12345". Shorter input is returned unchanged.
        /// </summary>
        private static string StellenBegrenzen(string eingang, int stellen)
        {
            string ergebnis;
            if (eingang.Length > stellen)
            {
                ergebnis = eingang.Substring(0, stellen);
                if (eingang == "0")
                    ergebnis = "0";
            }
            else
            {
                ergebnis = eingang;
            }

            return ergebnis;
        }
    }

    class MeinZeichenPanel : Canvas
    {
        /// <summary>
        /// Starts empty, so rendering before any assignment only fills the background.
        /// </summary>
        private List<double> m_fehlerKurve = new List<double>();

        /// <summary>
        /// The setter is write-only and stores the caller's list reference. Changing that list
        /// later does not trigger a redraw unless the property is assigned again.
        /// </summary>
        public List<double> FehlerkurveZeichnen
        {
            set
            {
                m_fehlerKurve = value;
                Refresh();
            }
        }

        public void Refresh() 
        {
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            
            Rect bounds = new Rect(new Point(0, 0), this.RenderSize);
            GraphicsAdapterWpf graph = new GraphicsAdapterWpf(drawingContext, bounds);
            graph.CacheImages = true;
            // The drawing size comes from the Height and Width properties cast to int, not from
            // RenderSize, which is used only for the adapter bounds.
            Lernkurve.Zeichnen(graph, m_fehlerKurve, (int)this.Height, (int)this.Width);
        }
    }
}
