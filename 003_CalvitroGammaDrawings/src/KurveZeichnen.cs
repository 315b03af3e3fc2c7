/*
 * Renders one data set into a rectangle of any graphics surface and exposes the same
 * data-to-screen mapping for single points and limit lines. Zeichnen first derives a size factor,
 * the plot rectangle and the combined extent. From these, GetMatrix builds one transform per
 * trace. The grid is drawn first. Traces, limit overlays and trace drawer overlays follow, clipped
 * to the plot, and markers come after all traces. The frame, header and watermark are drawn last,
 * outside the clip. Every class member is static and no state is kept between calls, so each call
 * recomputes everything from its arguments.
 */
using Calvitro.Drawing;
using Calvitro.Gamma.Drawings;
using Calvitro.Gamma.Math2D;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Draws a data set as a plot: title and legend with the logo, grid with axis labels, every
    /// trace in its colour, limit lines with the points that cross them, the overlays of the trace
    /// drawers, the markers with their labels, and in demo mode a watermark.
    /// Data space: X runs from Start to End of a trace, Y is the displayed value (GammaPoints
    /// through the measurement mode). The extent of a data set has its top at the highest value,
    /// so its Height is negative; GetMatrix maps it onto the plot rectangle, top edge up.
    /// Zoom and offset work in parts of the whole extent: offset (0,0) and zoom (1,1) show all,
    /// and the visible part starts at offset and is 1/zoom wide.
    /// </summary>
    public static class KurveZeichnen
    {
        #region Private Felder

        private const string c_schrift = "Arial";
        /// <summary>
        /// Base size at factor 1; with Faktor clamped to 0.7..3 the text ranges from 5.6 to 24.
        /// </summary>
        private const float c_schriftGröße = 8f;

        #endregion Private Felder

        #region Öffentliche Methoden

        /// <summary>
        /// The order of steps sets the layering. The grid lies under the traces, the limit overlays
        /// over their own trace, and the markers over all traces. The frame, header and demo text
        /// sit on top and may reach outside the plot.
        /// </summary>
        public static void Zeichnen(Datensatz datensatz, IGraphics graphics, RectangleF bounds, Vektor2D zoom, Vektor2D offset, IKurveZeichnenParameter parameter, Func<Trace, ITraceDrawer> traceDrawer, bool demo, ThemeDark systemFarben)
        {
            float faktor = Faktor(bounds);
            RectangleF rectKurve = GetRectKurve(datensatz, bounds);
            RectangleD ausdehnung = GetAusdehnung(datensatz);
            // The first trace supplies the grid's unit labels; with no traces it is null and those
            // labels are skipped.
            Trace ersteTrace = datensatz.Traces.Count > 0 ? datensatz.Traces[0] : null;
            Matrix3x3 matrix = GetMatrix(ersteTrace, datensatz, zoom, offset, rectKurve, ausdehnung);

            // The grid is drawn before the clip is set because its tick labels lie outside
            // rectKurve.
            RasterZeichnen(graphics, rectKurve, matrix, ersteTrace, parameter, systemFarben, faktor);

            using (graphics.GetStateService())
            {
                // Only the work inside this using block is clipped, so frame, header and watermark
                // drawn after it are not cut off.
                graphics.IntersectClip(rectKurve);

                // An index loop is used because the position picks the default colour in
                // TraceFarbe, the same way KopfZeichnen colours the legend.
                for (int i = 0; i < datensatz.Traces.Count; i++)
                {
                    Trace trace = datensatz.Traces[i];
                    Matrix3x3 matrixTrace = GetMatrix(trace, datensatz, zoom, offset, rectKurve, ausdehnung);
                    TraceZeichnen(graphics, trace, matrixTrace, TraceFarbe(trace, i, systemFarben), parameter, faktor);
                    // Limits come after their trace so the violation overdraw and the limit line
                    // cover it.
                    LimitsZeichnen(graphics, trace, matrixTrace, ausdehnung, systemFarben, faktor);

                    // The factory is optional and may return null for a trace that has no overlay.
                    ITraceDrawer drawer = traceDrawer == null ? null : traceDrawer(trace);
                    if (drawer != null)
                    {
                        drawer.Draw(graphics, matrixTrace, rectKurve);
                    }
                }

                // Markers are drawn in a second pass so that no later trace is painted over the
                // marker of an earlier one.
                foreach (Trace trace in datensatz.Traces)
                {
                    MarkerZeichnen(graphics, trace, datensatz, zoom, offset, rectKurve, ausdehnung, parameter, systemFarben, faktor);
                }
            }

            // The frame is drawn after the clip ends so the whole 1.5-wide stroke shows on both
            // sides of the edge.
            graphics.DrawRectangle(new DPen(RahmenFarbe(parameter, systemFarben), 1.5f * faktor, DLineJoin.Miter, 10, DLineCap.Square), rectKurve);

            KopfZeichnen(graphics, datensatz, bounds, rectKurve, parameter, systemFarben, faktor);

            if (demo)
            {
                DemoZeichnen(graphics, rectKurve, systemFarben);
            }
        }

        /// <summary>
        /// The plot area inside the bounds: room for the Y labels on the left, the X labels below,
        /// and above for the title and one legend line per trace.
        /// </summary>
        public static RectangleF GetRectKurve(Datensatz datensatz, RectangleF bounds)
        {
            float faktor = Faktor(bounds);
            // Example: bounds 1200 x 800 give faktor 800/600 = 1.333, so links is 85.3, rechts
            // 21.3 and unten 48.
            float links = 64 * faktor;
            float rechts = 16 * faktor;
            float unten = 36 * faktor;
            // One title line plus one legend line per trace, with at least one, matching the rows
            // KopfZeichnen uses. With 3 traces at faktor 1.333 this is 21.33 * 4 + 10.67 = 96.
            float oben = Zeilenhöhe(faktor) * (1 + Math.Max(1, datensatz.Traces.Count)) + 8 * faktor;
            // Width and height are kept at 1 or more, so tiny bounds never give a zero scale in
            // GetMatrix.
            return new RectangleF(
                bounds.X + links,
                bounds.Y + oben,
                Math.Max(1, bounds.Width - links - rechts),
                Math.Max(1, bounds.Height - oben - unten));
        }

        /// <summary>
        /// Extent of all traces: X from the smallest Start to the largest End, Y from the highest
        /// ScaleTop (Top) down to the lowest ScaleBottom (Top + Height).
        /// </summary>
        public static RectangleD GetAusdehnung(Datensatz datensatz)
        {
            if (datensatz.Traces.Count == 0)
            {
                // Empty data set: X from 0 to 1 and Y from 1 down to 0, keeping the negative
                // Height convention.
                return new RectangleD(0, 1, 1, -1);
            }
            // Start values lie at the opposite extremes so the first trace sets every edge.
            double links = double.MaxValue;
            double rechts = double.MinValue;
            double oben = double.MinValue;
            double unten = double.MaxValue;
            foreach (Trace trace in datensatz.Traces)
            {
                RectangleD ausdehnung = GetAusdehnung(trace);
                links = Math.Min(links, ausdehnung.Left);
                rechts = Math.Max(rechts, ausdehnung.Left + ausdehnung.Width);
                oben = Math.Max(oben, ausdehnung.Top);
                // Top + Height is the bottom edge because Height is negative.
                unten = Math.Min(unten, ausdehnung.Top + ausdehnung.Height);
            }
            // unten - oben is negative, as GetMatrix expects for a top-up plot.
            return new RectangleD(links, oben, rechts - links, unten - oben);
        }

        /// <summary>
        /// Extent of one trace: X from Start to End, Y from ScaleTop down to ScaleBottom. A trace
        /// without a valid scale (ScaleTop not above ScaleBottom) is scaled to its values with 5 %
        /// room.
        /// </summary>
        public static RectangleD GetAusdehnung(Trace trace)
        {
            // Start and End may come in either order.
            double links = Math.Min(trace.Start, trace.End);
            double rechts = Math.Max(trace.Start, trace.End);
            // A zero-width trace is widened to one unit so the X scale stays finite.
            if (rechts == links)
            {
                rechts = links + 1;
            }

            double oben = trace.ScaleTop;
            double unten = trace.ScaleBottom;
            // Written as a negation so a NaN scale also falls through to the auto scale.
            if (!(oben > unten))
            {
                oben = double.MinValue;
                unten = double.MaxValue;
                for (int i = 0; i < trace.GammaPoints.Count; i++)
                {
                    double wert = TransformY(trace, i);
                    if (double.IsNaN(wert) || double.IsInfinity(wert))
                    {
                        continue;
                    }
                    oben = Math.Max(oben, wert);
                    unten = Math.Min(unten, wert);
                }
                // If no value was finite, oben stays MinValue below unten at MaxValue, so the
                // range falls back to 1..0.
                if (oben < unten)
                {
                    oben = 1;
                    unten = 0;
                }
                // Example: values from -30 to -10 give rand 1, so the extent runs from -9 down to
                // -31.
                double rand = (oben - unten) * 0.05;
                // A flat trace, for example all values 5, has zero range and gets a margin of 1,
                // giving 6 down to 4.
                if (rand == 0)
                {
                    rand = 1;
                }
                oben += rand;
                unten -= rand;
            }
            return new RectangleD(links, oben, rechts - links, unten - oben);
        }

        /// <summary>
        /// Data space of the trace to the screen: the extent onto the unit square, then offset and
        /// zoom, then onto the plot rectangle.
        /// </summary>
        public static Matrix3x3 GetMatrix(Trace trace, Datensatz datensatz, Vektor2D zoom, Vektor2D offset, RectangleF rectKurve, RectangleD ausdehnung)
        {
            double breite = ausdehnung.Width == 0 ? 1 : ausdehnung.Width;
            // The fallback height is -1, not 1, so a degenerate extent keeps its top edge up.
            double höhe = ausdehnung.Height == 0 ? -1 : ausdehnung.Height;

            // Vectors are multiplied from the left, so the factors act in the order written.
            // Example: extent Left 0, Width 10, Top 0, Height -40, with no offset and no zoom.
            // Point (5, -20) becomes (0.5, 0.5) in unit space. On a plot at (100, 50) sized 1000 x
            // 500 it lands at (600, 300).
            Matrix3x3 matrix = Matrix3x3.Translationsmatrix(new Vektor2D(-ausdehnung.Left, -ausdehnung.Top));
            matrix *= Matrix3x3.Skalierungsmatrix(1 / breite, 1 / höhe);
            // Offset and zoom work in unit-square parts. With offset 0.25 and zoom 2, the unit X
            // 0.5 maps to (0.5 - 0.25) * 2 = 0.5, the middle of the plot.
            matrix *= Matrix3x3.Translationsmatrix(new Vektor2D(-offset.X, -offset.Y));
            matrix *= Matrix3x3.Skalierungsmatrix(zoom.X * rectKurve.Width, zoom.Y * rectKurve.Height);
            matrix *= Matrix3x3.Translationsmatrix(new Vektor2D(rectKurve.X, rectKurve.Y));
            return matrix;
        }

        /// <summary>
        /// Screen position of the point with this index on the trace.
        /// </summary>
        public static Vektor2D GetMesspunktOnScreen(int index, Trace trace, Datensatz datensatz, Vektor2D zoom, Vektor2D offset, RectangleF rectKurve, RectangleD ausdehnung)
        {
            // The index is clamped only to read the value; the X still uses the index as given.
            int letzter = Math.Max(0, trace.GammaPoints.Count - 1);
            // An empty trace gets the value 0 instead of an index lookup.
            double wert = trace.GammaPoints.Count == 0 ? 0 : TransformY(trace, Math.Max(0, Math.Min(letzter, index)));
            return GetMesspunktOnScreen(index, wert, trace, datensatz, zoom, offset, rectKurve, ausdehnung);
        }

        /// <summary>
        /// Screen position of the X of the point index with the given displayed value.
        /// </summary>
        public static Vektor2D GetMesspunktOnScreen(int index, double wert, Trace trace, Datensatz datensatz, Vektor2D zoom, Vektor2D offset, RectangleF rectKurve, RectangleD ausdehnung)
        {
            Matrix3x3 matrix = GetMatrix(trace, datensatz, zoom, offset, rectKurve, ausdehnung);
            return new Vektor2D(TransformX(trace, index), wert) * matrix;
        }

        /// <summary>
        /// The limit line on the screen: X/Y is its start, Width/Height the way to its end. A limit
        /// without start or end reaches to that edge of the extent.
        /// </summary>
        public static RectangleF GetLimitLinie(Limit limit, RectangleD ausdehnung, Matrix3x3 matrix)
        {
            // Same defaulting rule as LimitsZeichnen uses for its violation test, so the drawn
            // line and the check agree.
            double start = limit.UseStart ? limit.Start : ausdehnung.Left;
            double ende = limit.UseEnd ? limit.End : ausdehnung.Left + ausdehnung.Width;
            Vektor2D anfang = new Vektor2D(start, limit.StartHeight) * matrix;
            Vektor2D schluss = new Vektor2D(ende, limit.EndHeight) * matrix;
            // Width and Height can be negative, since screen Y grows downward while data Y grows
            // upward.
            return new RectangleF((float)anfang.X, (float)anfang.Y, (float)(schluss.X - anfang.X), (float)(schluss.Y - anfang.Y));
        }

        /// <summary>
        /// X in data space of the point index: Start plus the index times the point spacing.
        /// </summary>
        public static double TransformX(Trace trace, int index)
        {
            // All drawing and point mapping here reads X and Y through these two methods.
            return trace.GetX(index);
        }

        /// <summary>
        /// Y in data space of the point index: the point converted by the measurement mode.
        /// </summary>
        public static double TransformY(Trace trace, int index)
        {
            return trace.GetWert(index);
        }

        #endregion Öffentliche Methoden

        #region Private Methoden

        /// <summary>
        /// Sizes of lines, fonts and margins grow with the drawing: 1 for about 600 units on the
        /// shorter side.
        /// </summary>
        private static float Faktor(RectangleF bounds)
        {
            // Example: 300 x 200 gives 0.33, raised to 0.7; 2400 x 1800 gives 4, capped at 3.
            return Math.Max(0.7f, Math.Min(3f, Math.Min(bounds.Width, bounds.Height) / 600f));
        }

        private static float Zeilenhöhe(float faktor)
        {
            // Used both to reserve the header in GetRectKurve and to lay it out in KopfZeichnen,
            // so the two stay in step.
            return 16 * faktor;
        }

        private static DFont Schrift(float faktor, FontStyle style)
        {
            return new DFont(c_schrift, c_schriftGröße * faktor, style);
        }

        private static Color TraceFarbe(Trace trace, int index, ThemeDark systemFarben)
        {
            // A colour with alpha 0 counts as unset and falls back to the cycle below.
            if (trace.Color.A != 0)
            {
                return trace.Color;
            }
            // The cycle has four colours: indexes 0, 4 and 8 get MessKurve, index 5 gets
            // Überlagert1, and so on.
            switch (index % 4)
            {
                case 1:
                    return systemFarben.MessKurveÜberlagert1;
                case 2:
                    return systemFarben.MessKurveÜberlagert2;
                case 3:
                    return systemFarben.MessKurveÜberlagert3;
                default:
                    return systemFarben.MessKurve;
            }
        }

        /// <summary>
        /// The parameter colours are those of the light plot; on the dark plot the theme's are used.
        /// </summary>
        private static Color RahmenFarbe(IKurveZeichnenParameter parameter, ThemeDark systemFarben)
        {
            return parameter == null || systemFarben.IsDarkMode ? systemFarben.RasterRahmen : parameter.FarbeRahmen;
        }

        private static Color RasterFarbe(IKurveZeichnenParameter parameter, ThemeDark systemFarben)
        {
            // Alpha 60 of 255 keeps the light grid faint behind the traces.
            return parameter == null || systemFarben.IsDarkMode ? systemFarben.RasterLinien : Color.FromArgb(60, parameter.FarbeRaster);
        }

        private static string Einheit(string einheit)
        {
            // The leading space lets callers append the unit straight after a number.
            return string.IsNullOrEmpty(einheit) ? "" : " " + einheit;
        }

        private static IMeasurementMode Modus(Trace trace)
        {
            return trace == null ? null : trace.MeasurementMode;
        }

        /// <summary>
        /// Decimals that show a grid step exactly, e.g. 2 for 0.25 and 0 for 10.
        /// </summary>
        private static int Nachkommastellen(double schritt)
        {
            for (int stellen = 0; stellen < 8; stellen++)
            {
                // The tolerance is relative to the step. For 0.25, rounding to 0 or 1 decimal
                // misses by 0.25 or 0.05, while 2 decimals match. A step of 0 matches at once with
                // 0 decimals.
                if (Math.Abs(Math.Round(schritt, stellen) - schritt) <= Math.Abs(schritt) * 1e-6)
                {
                    return stellen;
                }
            }
            return 8;
        }

        private static void RasterZeichnen(IGraphics graphics, RectangleF rectKurve, Matrix3x3 matrix, Trace ersteTrace, IKurveZeichnenParameter parameter, ThemeDark systemFarben, float faktor)
        {
            Matrix3x3 inverse = Matrix3x3.Translationsmatrix(new Vektor2D(0, 0)) * matrix;
            inverse.Invertieren();
            // Mapping the plot corners back gives the data range actually visible, including zoom
            // and offset.
            Vektor2D untenLinks = new Vektor2D(rectKurve.Left, rectKurve.Bottom) * inverse;
            Vektor2D obenRechts = new Vektor2D(rectKurve.Right, rectKurve.Top) * inverse;

            DPen penRaster = new DPen(RasterFarbe(parameter, systemFarben), 1f * faktor, DLineJoin.Miter, 10, DLineCap.Square);
            DPen penRahmen = new DPen(RahmenFarbe(parameter, systemFarben), 1.5f * faktor, DLineJoin.Miter, 10, DLineCap.Square);
            DSolidBrush schrift = new DSolidBrush(systemFarben.SchriftFarbe);
            DFont font = Schrift(faktor, FontStyle.Regular);
            float strich = 5 * faktor;

            // Min and max are taken because the Y axis is flipped.
            double xVon = Math.Min(untenLinks.X, obenRechts.X);
            double xBis = Math.Max(untenLinks.X, obenRechts.X);
            // An empty, reversed or infinite range draws no X lines.
            if (xBis > xVon && !double.IsInfinity(xBis - xVon))
            {
                // The helper receives the visible width and 10 (8 for Y below); the label decimals
                // follow from the step it returns.
                double schritt = HilfsRasterZeichnen.AbschnittBreiteFürRaster(xBis - xVon, 10);
                int stellen = Nachkommastellen(schritt);
                // The loop starts at the first multiple of the step within range. The small
                // tolerance keeps a line that sits exactly on the edge. Example: 0.3..10 with step
                // 2 gives 2, 4, 6, 8 and 10.
                for (double x = Math.Ceiling(xVon / schritt) * schritt; x <= xBis + schritt * 1e-6; x += schritt)
                {
                    // Only the screen X is used; the Y of the mapped point does not matter for a
                    // vertical line.
                    float bildX = (float)(new Vektor2D(x, 0) * matrix).X;
                    graphics.DrawLine(penRaster, bildX, rectKurve.Top, bildX, rectKurve.Bottom);
                    graphics.DrawLine(penRahmen, bildX, rectKurve.Bottom, bildX, rectKurve.Bottom + strich);
                    // Rounding hides the error that x += schritt builds up, such as
                    // 0.30000000000000004.
                    graphics.DrawString(Math.Round(x, stellen).ToString("F" + stellen), font, schrift, bildX, rectKurve.Bottom + strich + faktor, StringAlignment.Center, DLineAlignment.Near);
                }
            }

            double yVon = Math.Min(untenLinks.Y, obenRechts.Y);
            double yBis = Math.Max(untenLinks.Y, obenRechts.Y);
            if (yBis > yVon && !double.IsInfinity(yBis - yVon))
            {
                double schritt = HilfsRasterZeichnen.AbschnittBreiteFürRaster(yBis - yVon, 8);
                int stellen = Nachkommastellen(schritt);
                for (double y = Math.Ceiling(yVon / schritt) * schritt; y <= yBis + schritt * 1e-6; y += schritt)
                {
                    // Only the screen Y is used for a horizontal line.
                    float bildY = (float)(new Vektor2D(0, y) * matrix).Y;
                    graphics.DrawLine(penRaster, rectKurve.Left, bildY, rectKurve.Right, bildY);
                    graphics.DrawLine(penRahmen, rectKurve.Left - strich, bildY, rectKurve.Left, bildY);
                    // Far alignment right-aligns the label just left of the tick.
                    graphics.DrawString(Math.Round(y, stellen).ToString("F" + stellen), font, schrift, rectKurve.Left - strich - faktor, bildY, StringAlignment.Far, DLineAlignment.Center);
                }
            }

            IMeasurementMode modus = Modus(ersteTrace);
            if (modus != null)
            {
                DFont fontEinheit = Schrift(faktor, FontStyle.Bold);
                // The X unit goes one line below the X labels at the right edge, and the Y unit
                // above the top-left corner.
                graphics.DrawString(modus.EinheitX ?? "", fontEinheit, schrift, rectKurve.Right, rectKurve.Bottom + strich + Zeilenhöhe(faktor), StringAlignment.Far, DLineAlignment.Near);
                graphics.DrawString(modus.EinheitY ?? "", fontEinheit, schrift, rectKurve.Left - strich, rectKurve.Top - 2 * faktor, StringAlignment.Far, DLineAlignment.Bottom);
            }
        }

        /// <summary>
        /// Screen points of the trace; an OTDR trace ends at AnzeigenBisPosition when it is set.
        /// Values that don't map (NaN) split the line; endless ones are held far outside the plot.
        /// </summary>
        private static List<List<PointF>> Linienzüge(Trace trace, Matrix3x3 matrix, Func<int, bool> auswahl)
        {
            int anzahl = trace.GammaPoints.Count;
            TraceOTDR otdr = trace as TraceOTDR;
            if (otdr != null && otdr.AnzeigenBisPosition.HasValue)
            {
                // AnzeigenBisPosition is the last shown index, inclusive, hence the +1; the result
                // is kept between 0 and the point count.
                anzahl = Math.Max(0, Math.Min(anzahl, otdr.AnzeigenBisPosition.Value + 1));
            }

            var züge = new List<List<PointF>>();
            List<PointF> zug = null;
            for (int i = 0; i < anzahl; i++)
            {
                Vektor2D punkt = new Vektor2D(TransformX(trace, i), TransformY(trace, i)) * matrix;
                // An unselected or unmappable point ends the current run, and the next good point
                // starts a new one. Example: if auswahl is true for 3..5 and 8, the runs are [3,
                // 4, 5] and [8].
                if (!auswahl(i) || double.IsNaN(punkt.X) || double.IsNaN(punkt.Y))
                {
                    zug = null;
                    continue;
                }
                if (zug == null)
                {
                    zug = new List<PointF>();
                    züge.Add(zug);
                }
                // Clamping to ±1e6 keeps huge or infinite coordinates drawable; they fall far
                // outside the clip.
                zug.Add(new PointF((float)Begrenzen(punkt.X), (float)Begrenzen(punkt.Y)));
            }
            return züge;
        }

        private static double Begrenzen(double wert)
        {
            return Math.Max(-1e6, Math.Min(1e6, wert));
        }

        private static void LinienzügeZeichnen(IGraphics graphics, List<List<PointF>> züge, IPen pen)
        {
            foreach (List<PointF> zug in züge)
            {
                // A run of one point cannot form a line, so it becomes a dot with a radius of one
                // pen width.
                if (zug.Count == 1)
                {
                    graphics.FillEllipse(new DSolidBrush(pen.Color), zug[0].X - pen.Width, zug[0].Y - pen.Width, 2 * pen.Width, 2 * pen.Width);
                }
                else
                {
                    graphics.DrawLines(pen, zug.ToArray());
                }
            }
        }

        private static void TraceZeichnen(IGraphics graphics, Trace trace, Matrix3x3 matrix, Color farbe, IKurveZeichnenParameter parameter, float faktor)
        {
            // Missing parameters or a width of 0 or less fall back to 1 before scaling.
            float stärke = parameter != null && parameter.StärkeKurvenLinie > 0 ? parameter.StärkeKurvenLinie : 1f;
            DPen pen = new DPen(farbe, stärke * faktor, DLineJoin.Round, 10, DLineCap.Round);
            LinienzügeZeichnen(graphics, Linienzüge(trace, matrix, i => true), pen);
        }

        /// <summary>
        /// Height of the limit line at x, between its two ends.
        /// </summary>
        private static double LimitHöhe(Limit limit, double start, double ende, double x)
        {
            // For a zero-length limit the higher of its two heights is taken.
            if (ende == start)
            {
                return Math.Max(limit.StartHeight, limit.EndHeight);
            }
            // Linear interpolation. Example: start 0, end 10, heights -20 to -30; at x 4 the
            // height is -24.
            return limit.StartHeight + (limit.EndHeight - limit.StartHeight) * (x - start) / (ende - start);
        }

        private static void LimitsZeichnen(IGraphics graphics, Trace trace, Matrix3x3 matrix, RectangleD ausdehnung, ThemeDark systemFarben, float faktor)
        {
            DPen penLimit = new DPen(systemFarben.Limit, 2 * faktor, DLineJoin.Miter, 10, DLineCap.Square);
            // The violation pen is wider and rounded so the overdrawn segments fully cover the
            // trace line.
            DPen penVerletzt = new DPen(systemFarben.Limit, 2.5f * faktor, DLineJoin.Round, 10, DLineCap.Round);
            DSolidBrush schrift = new DSolidBrush(systemFarben.LimitBeschriftung);
            DFont font = Schrift(faktor, FontStyle.Bold);
            IMeasurementMode modus = Modus(trace);
            string einheitY = Einheit(modus == null ? null : modus.EinheitY);

            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn)
                {
                    continue;
                }

                double start = limit.UseStart ? limit.Start : ausdehnung.Left;
                double ende = limit.UseEnd ? limit.End : ausdehnung.Left + ausdehnung.Width;

                // Points beyond the limit (above an upper, below a lower one) are drawn over in
                // the limit colour, unless the limit is never to show red.
                if (!limit.NiemalsRot)
                {
                    Func<int, bool> verletzt = i =>
                    {
                        double x = TransformX(trace, i);
                        // Outside the limit's X range no point counts as a violation; min and max
                        // allow a reversed start and end.
                        if (x < Math.Min(start, ende) || x > Math.Max(start, ende))
                        {
                            return false;
                        }
                        double höhe = LimitHöhe(limit, start, ende, x);
                        double wert = TransformY(trace, i);
                        return limit.IsUpperLimit ? wert > höhe : wert < höhe;
                    };
                    // Only the violating runs are redrawn, split wherever the test fails.
                    LinienzügeZeichnen(graphics, Linienzüge(trace, matrix, verletzt), penVerletzt);
                }

                RectangleF linie = GetLimitLinie(limit, ausdehnung, matrix);
                graphics.DrawLine(penLimit, linie.X, linie.Y, linie.X + linie.Width, linie.Y + linie.Height);

                // Example text: "L1: -20.5" for a flat limit, or "L1: -20.5 .. -30" for a sloped
                // one, each height with the Y unit appended.
                string text = limit.Name + ": " + Math.Round(limit.StartHeight, 2) + einheitY;
                if (limit.EndHeight != limit.StartHeight)
                {
                    text += " .. " + Math.Round(limit.EndHeight, 2) + einheitY;
                }
                // The label is centred on the line's midpoint and sits 3 * faktor above it.
                graphics.DrawString(text, font, schrift, linie.X + linie.Width / 2, linie.Y + linie.Height / 2 - 3 * faktor, StringAlignment.Center, DLineAlignment.Bottom);
            }
        }

        private static string MarkerText(Marker marker, IMeasurementMode modus, IKurveZeichnenParameter parameter)
        {
            string einheitX = Einheit(modus == null ? null : modus.EinheitX);
            string einheitY = Einheit(modus == null ? null : modus.EinheitY);
            // When set, only the magnitude of a delta is shown.
            bool immerPositiv = parameter != null && parameter.MarkerBerschriftung != null && parameter.MarkerBerschriftung.MarkerDeltaImmerPositiv;

            // Position to 3 decimals, value to 2.
            string text = marker.Name + ": " + Math.Round(marker.PositionErrechnet, 3) + einheitX + " / " + Math.Round(marker.Wert, 2) + einheitY;
            if (marker.ReferenceMarker != null)
            {
                string bezug = " (" + marker.ReferenceMarker.Name + ")";
                // At most one suffix is added, in this priority: a Y delta, then an X delta, then
                // the average when ZeigeWert asks for it.
                if (marker.Delta.HasValue)
                {
                    double delta = immerPositiv ? Math.Abs(marker.Delta.Value) : marker.Delta.Value;
                    text += "  \u0394" + bezug + " " + Math.Round(delta, 2) + einheitY;
                }
                else if (marker.DeltaDomain.HasValue)
                {
                    double delta = immerPositiv ? Math.Abs(marker.DeltaDomain.Value) : marker.DeltaDomain.Value;
                    text += "  \u0394" + bezug + " " + Math.Round(delta, 3) + einheitX;
                }
                else if (marker.ZeigeWert == WertReferenzMarker.Durchschnitt)
                {
                    text += "  \u00D8" + bezug + " " + Math.Round(marker.Durchschnitt, 2) + einheitY;
                }
            }
            return text;
        }

        private static void MarkerZeichnen(IGraphics graphics, Trace trace, Datensatz datensatz, Vektor2D zoom, Vektor2D offset, RectangleF rectKurve, RectangleD ausdehnung, IKurveZeichnenParameter parameter, ThemeDark systemFarben, float faktor)
        {
            // An empty trace has no points to place markers on.
            if (trace.GammaPoints.Count == 0)
            {
                return;
            }
            DFont font = Schrift(faktor, FontStyle.Bold);
            float spitze = 10 * faktor;

            foreach (Marker marker in trace.Markers)
            {
                if (!marker.IsOn)
                {
                    continue;
                }
                // The value lookup clamps the position to the trace, so a marker past its end uses
                // the last value.
                Vektor2D punkt = GetMesspunktOnScreen(marker.Position, trace, datensatz, zoom, offset, rectKurve, ausdehnung);
                // Markers left or right of the visible part, or with no value, are skipped;
                // vertical overshoot is clamped below instead.
                if (double.IsNaN(punkt.Y) || punkt.X < rectKurve.Left || punkt.X > rectKurve.Right)
                {
                    continue;
                }
                float x = (float)punkt.X;
                // The triangle reaches spitze above its tip, so the tip is held at least that far
                // below the top. Example: Top 100 and spitze 10 keep y at 110 or more.
                float y = (float)Math.Max(rectKurve.Top + spitze, Math.Min(rectKurve.Bottom, punkt.Y));
                // Alpha 0 means no own colour, so the theme's marker colour is used.
                Color farbe = marker.Farbe.A == 0 ? systemFarben.Marker : marker.Farbe;

                // The triangle points down, with its tip on the measured point.
                graphics.FillPolygon(new DSolidBrush(farbe), new[]
                {
                    new PointF(x, y),
                    new PointF(x - spitze / 2, y - spitze),
                    new PointF(x + spitze / 2, y - spitze),
                }, FillMode.Alternate);

                // Labels right of the marker, or left of it in the right half of the plot.
                bool rechts = x < rectKurve.Left + rectKurve.Width / 2;
                graphics.DrawString(
                    MarkerText(marker, Modus(trace), parameter),
                    font,
                    new DSolidBrush(farbe),
                    rechts ? x + spitze / 2 : x - spitze / 2,
                    y - spitze,
                    rechts ? StringAlignment.Near : StringAlignment.Far,
                    DLineAlignment.Bottom);
            }
        }

        /// <summary>
        /// Title (the data set's name), one legend line per trace, and the logo at the top right.
        /// </summary>
        private static void KopfZeichnen(IGraphics graphics, Datensatz datensatz, RectangleF bounds, RectangleF rectKurve, IKurveZeichnenParameter parameter, ThemeDark systemFarben, float faktor)
        {
            float zeile = Zeilenhöhe(faktor);
            // Row 0 is the title, and legend row i is centred at y + zeile * (i + 1.5). Example:
            // zeile 16 puts trace 0 at y + 24.
            float y = bounds.Y + 2 * faktor;
            DSolidBrush schrift = new DSolidBrush(systemFarben.SchriftFarbe);
            graphics.DrawString(datensatz.Name ?? "", Schrift(faktor, FontStyle.Bold), schrift, rectKurve.Left, y, StringAlignment.Near, DLineAlignment.Near);

            DFont font = Schrift(faktor, FontStyle.Regular);
            for (int i = 0; i < datensatz.Traces.Count; i++)
            {
                Trace trace = datensatz.Traces[i];
                float mitte = y + zeile * (i + 1) + zeile / 2;
                // The legend colour comes from TraceFarbe with the same index as in Zeichnen, so
                // sample and trace match.
                graphics.DrawLine(new DPen(TraceFarbe(trace, i, systemFarben), 2 * faktor, DLineJoin.Round, 10, DLineCap.Round), rectKurve.Left, mitte, rectKurve.Left + 20 * faktor, mitte);
                IMeasurementMode modus = Modus(trace);
                string text = trace.Name ?? "";
                if (modus != null && !string.IsNullOrEmpty(modus.Kürzel))
                {
                    text += " - " + modus.Kürzel;
                }
                graphics.DrawString(text, font, schrift, rectKurve.Left + 24 * faktor, mitte, StringAlignment.Near, DLineAlignment.Center);
            }

            if (parameter != null)
            {
                // The logo gets the header height above the plot, less a small gap.
                float höhe = rectKurve.Top - bounds.Y - 6 * faktor;
                // The logo is at most three times as wide as it is high, and never wider than a
                // third of the plot.
                float breite = Math.Min(3 * höhe, rectKurve.Width / 3);
                if (höhe > 0 && breite > 0)
                {
                    using (graphics.GetStateService())
                    {
                        // The translation moves the logo's origin to the top-right corner; it
                        // stays within this using block.
                        graphics.TranslateTransform(rectKurve.Right - breite, bounds.Y + 2 * faktor, MatrixOrder.Prepend);
                        parameter.DrawLogo(graphics, new SizeF(breite, höhe));
                    }
                }
            }
        }

        private static void DemoZeichnen(IGraphics graphics, RectangleF rectKurve, ThemeDark systemFarben)
        {
            // The watermark text is passed through the translator service.
            string text = GlobalTranslatorService.Translate("Demoversion", "", "de");
            // Font sizes are points; about a quarter of the plot height, or what fits the width.
            float größe = Math.Max(6f, Math.Min(rectKurve.Height / 4, rectKurve.Width / Math.Max(4, text.Length)) * 0.75f);
            // Alpha 90 keeps the watermark see-through over the centre of the plot.
            graphics.DrawString(
                text,
                new DFont(c_schrift, größe, FontStyle.Bold),
                new DSolidBrush(Color.FromArgb(90, systemFarben.WarnEinblendungen)),
                rectKurve.Left + rectKurve.Width / 2,
                rectKurve.Top + rectKurve.Height / 2,
                StringAlignment.Center,
                DLineAlignment.Center);
        }

        #endregion Private Methoden
    }
}
