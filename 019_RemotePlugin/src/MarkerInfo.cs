/*
 * Builds the text lines of the info overlay and draws them in a framed box at the top right of the
 * plot. Marker distances come from the markers' point positions, so they follow the current axis
 * even when the stored X values are stale. After the distances come the step of one point and the
 * export count of the current mode. The box size follows the widest and tallest line.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System.Collections.Generic;
using System.Drawing;

namespace Remote_Plugin
{
    /// <summary>
    /// The info overlay of the Info button: the distances between neighbouring markers that are on,
    /// the X resolution of one point and the number of exports in this mode.
    /// </summary>
    internal static class MarkerInfo
    {
        public static void AbstandAuswertenZeichnen(IGraphics graphics, Data data, MeinAnzeigePanel anzeigePanel, ExportMessungenZähler exportZähler, MarkerLimit markerLimit, SchnellÜbersetzer schnellÜbersetzer, ThemeDark systemFarben)
        {
            List<string> zeilen = new List<string>();
            // -1 means no marker that is on has been seen yet, so the first marker that is on adds
            // no line; with M1, M3 and M4 on, the lines are M1 - M3 and M3 - M4.
            int vorgänger = -1;
            for (int i = 0; i < 6; i++)
            {
                if (!MarkerHelfer.MarkerIsOnAbfragen(data.Enums.MessModus, markerLimit, i))
                {
                    continue;
                }
                if (vorgänger >= 0)
                {
                    // Later minus earlier marker, so the sign is kept; a higher-numbered marker
                    // left of a lower one gives a negative distance.
                    double abstand = MarkerHelfer.PointNachAchsenwert(data, markerLimit.MarkerDaten.MarkerPointPosition[i])
                        - MarkerHelfer.PointNachAchsenwert(data, markerLimit.MarkerDaten.MarkerPointPosition[vorgänger]);
                    zeilen.Add($"M{vorgänger + 1} - M{i + 1}  {KommastellenAbschneiden.Abschneiden(abstand, 2)} {data.Enums.EinheitX}");
                }
                vorgänger = i;
            }
            // Fewer than two markers on leave no pair, and a single hint line takes the place of
            // the distances.
            if (zeilen.Count == 0)
            {
                zeilen.Add(schnellÜbersetzer.ZuWenigMarker);
            }
            // The X step between points 0 and 1, in the axis unit of the mode.
            double auflösung = MarkerHelfer.PointNachAchsenwert(data, 1) - MarkerHelfer.PointNachAchsenwert(data, 0);
            zeilen.Add($"{schnellÜbersetzer.Auflösung}  {KommastellenAbschneiden.Abschneiden(auflösung, 3)} {data.Enums.EinheitX}");
            zeilen.Add($"{schnellÜbersetzer.MessungKürzel}  {ExportAnzahl(exportZähler, data.Enums.MessModus)}");

            DFont schrift = new DFont("Arial", 16, FontStyle.Bold);
            int breite = 0;
            int zeilenHöhe = 0;
            // Every line is given the tallest line height, so the rows are evenly spaced.
            foreach (string zeile in zeilen)
            {
                breite = System.Math.Max(breite, Stringlänge.Länge(zeile, schrift));
                zeilenHöhe = System.Math.Max(zeilenHöhe, Stringlänge.Höhe(zeile, schrift));
            }
            // Top right inside the plot area, which ends 20 px before the panel edge.
            int x = (int)anzeigePanel.Width - breite - 50;
            int y = 10;
            // Text starts 10 px in and 5 px down, so the box is 20 px wider and 10 px taller than
            // the text block.
            Rectangle kasten = new Rectangle(x, y, breite + 20, zeilenHöhe * zeilen.Count + 10);
            GraphicsHelper.FillRectangle(graphics, new DSolidBrush(systemFarben.PlotHintergrund), kasten);
            GraphicsHelper.DrawRectangle(graphics, new DPen(systemFarben.RasterRahmen, 1), kasten);
            DSolidBrush schriftFarbe = new DSolidBrush(systemFarben.SchriftFarbe);
            for (int i = 0; i < zeilen.Count; i++)
            {
                GraphicsHelper.DrawString(graphics, zeilen[i], schrift, schriftFarbe, x + 10, y + 5 + i * zeilenHöhe);
            }
        }

        /// <summary>
        /// Modes without their own counter show 0.
        /// </summary>
        private static int ExportAnzahl(ExportMessungenZähler exportZähler, MessmodusEnums.Modus modus)
        {
            switch (modus)
            {
                case MessmodusEnums.Modus.DTF:
                    return exportZähler.DTF;
                case MessmodusEnums.Modus.RTL:
                    return exportZähler.RTL;
                case MessmodusEnums.Modus.VSWR:
                    return exportZähler.VSWR;
                case MessmodusEnums.Modus.CL:
                    return exportZähler.CL;
                case MessmodusEnums.Modus.Transmission:
                    return exportZähler.Transmission;
                case MessmodusEnums.Modus.Time:
                    return exportZähler.Time;
                default:
                    return 0;
            }
        }
    }
}
