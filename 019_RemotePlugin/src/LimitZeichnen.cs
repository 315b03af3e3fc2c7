/*
 * Draws up to six horizontal limit lines with their labels onto the plot. Zeichnen skips Time mode
 * entirely and every limit that is switched off. It turns each limit's start and stop values into
 * pixel columns using the mode's X range. VSWR limits go to VSWRlimitZeichnen, which places the
 * line by a linear Top..Bottom scale over the full panel height. Other modes must have both
 * columns inside the panel and are drawn by LimitsZeichnen using teilerY and offsetY. Both drawing
 * methods draw nothing while calibration (KalOn) is off.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System.Drawing;
using System.Windows.Documents;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;

namespace Remote_Plugin
{
    static class LimitZeichnen
    {
        public static void Zeichnen(Data data, Size panelGröße, MarkerLimit markerLimit, int offsetY, IGraphics graphics, double teilerX, double teilerY, Size panelOriginalGröße, int anzahlMesspunkte, ThemeDark systemFarben)
        {
            if (data.Enums.MessModus == MessmodusEnums.Modus.Time)
            {
                return;
            }
            /* so oft Ausführen wie die limits vorhanden*/
            for (int i = 0; i < 6; i++)
            {
                /* Überprüfung ob ein limit ein oder aus*/
                if (LimitHelfer.LimitIsOnAbfragen(i, markerLimit) == false)
                {
                    continue;
                }

                // The value passed in here is always 0, and LimitsZeichnen overwrites it from the
                // limit height.
                int limitHöheY = 0;
                int limitStartX = 0;
                int limitStopX = 0;

                switch (data.Enums.MessModus)
                {
                    case MessmodusEnums.Modus.VSWR:
                        FrequencyModus(ref limitStartX, ref limitStopX, teilerX, data, markerLimit, i, anzahlMesspunkte);
                        VSWRlimitZeichnen(limitStartX, limitStopX, data, panelGröße, markerLimit, i, graphics,systemFarben);
                        // VSWR draws right away and bypasses the panel-width check below, so VSWR
                        // limits are not discarded when off-panel.
                        continue;
                    case MessmodusEnums.Modus.DTF:
                    case MessmodusEnums.Modus.Time:
                        DTFmodus(ref limitStartX, ref limitStopX, teilerX, data, markerLimit, i, anzahlMesspunkte);
                        break;
                    default:
                        FrequencyModus(ref limitStartX, ref limitStopX, teilerX, data, markerLimit, i, anzahlMesspunkte);
                        break;
                }
                // A limit with either end outside 0..panel width is skipped entirely rather than
                // clipped to the edge.
                if (limitStartX < 0 || limitStartX > panelGröße.Width)
                {
                    continue;
                }

                if (limitStopX < 0 || limitStopX > panelGröße.Width)
                {
                    continue;
                }

                LimitsZeichnen(limitStartX, limitStopX, data, panelGröße, markerLimit, i, graphics, limitHöheY, panelOriginalGröße,
                    teilerY, offsetY, systemFarben);
            }
        }

        /// <summary>
        /// Wandelt die Limit Startwerte in ein Positioslicher Wert um
        /// </summary>
        static void FrequencyModus(ref int limitStartX, ref int limitStopX, double teilerX, Data data, MarkerLimit markerLimit, int limitIndex, int anzahlMesspunkte)
        {
            // RemoteUmrechner.WertNachPoint clamps the value to F1..F2 first, so the columns stay
            // within the point range. The cast truncates the pixel value toward zero.
            limitStartX = (int)(teilerX * (RemoteUmrechner.WertNachPoint(data.F1, data.F2, markerLimit.LimitDaten.LimitStart[limitIndex], anzahlMesspunkte)));

            limitStopX = (int)(teilerX * (RemoteUmrechner.WertNachPoint(data.F1, data.F2, markerLimit.LimitDaten.LimitStop[limitIndex], anzahlMesspunkte)));
        }

        /// <summary>
        /// Wandelt die Limit Startwerte in ein Positioslicher Wert um je nach DTF
        /// </summary>
        static void DTFmodus(ref int limitStartX, ref int limitStopX, double teilerX, Data data, MarkerLimit markerLimit, int limitIndex, int anzahlMesspunkte)
        {
            // The same mapping as FrequencyModus, but over the distance range 0..D2.
            limitStartX = (int)(teilerX * (RemoteUmrechner.WertNachPoint(0, data.D2, markerLimit.LimitDaten.LimitStart[limitIndex], anzahlMesspunkte)));

            limitStopX = (int)(teilerX * (RemoteUmrechner.WertNachPoint(0, data.D2, markerLimit.LimitDaten.LimitStop[limitIndex], anzahlMesspunkte)));
        }

        static void VSWRlimitZeichnen(int limitStartX, int limitStopX, Data data, Size panelGröße, MarkerLimit markerLimit, int limitIndex, IGraphics graphics, ThemeDark systemFarben)
        {
            if (data.KalOn == false)
            {
                return;
            }
            double oben = data.Top;
            double unten = data.Bottom;
            Rectangle kurvenRechteck = new Rectangle(0, 0, panelGröße.Width, panelGröße.Height);
            DPen penRot = new DPen(systemFarben.Limit, 2, DLineJoin.Miter, 10, DLineCap.Square);

            // This maps linearly over the full panel height. For example, oben = 3, unten = 1,
            // Height = 400 and limit 2 give 400 - 0.5 × 400 = 200.
            float limitHöheY = kurvenRechteck.Bottom - (float)(((markerLimit.LimitDaten.LimitHöhe[limitIndex] - unten) / (oben - unten)) * kurvenRechteck.Height);

            // The columns are shifted right by the curve's X offset.
            GraphicsHelper.DrawLine(graphics, penRot, limitStartX + KurvenZeichenOffsets.ZeichenOffsetXAchse, limitHöheY, limitStopX + KurvenZeichenOffsets.ZeichenOffsetXAchse, limitHöheY);

            string aktivText = "";

            if (markerLimit.LimitDaten.AktivesLimit == limitIndex)
            {
                aktivText = GlobalTranslatorService.Translate("Aktiv", "", "de");
            }

            DFont schriftart = new DFont("Arial", 16, System.Drawing.FontStyle.Bold);

            DSolidBrush myBrush = new DSolidBrush(systemFarben.LimitBeschriftung);
            // The height is truncated, not rounded, to 2 decimals, and the number is shown 1-based
            // (L1..L6).
            string limitText =
                $"{KommastellenAbschneiden.Abschneiden(LimitHelfer.LimitHöheAbfragen(limitIndex, markerLimit), 2)}  L{limitIndex + 1} {aktivText}";

            // The label sits 50 px right of the line's midpoint and 25.6 px above it.
            GraphicsHelper.DrawString(graphics, limitText, schriftart, myBrush, (limitStopX - limitStartX) / 2 + limitStartX + 50, limitHöheY - 25.6f);
        }

        /// <summary>
        /// Zeichnet die Sichtbaren Limits
        /// </summary>
        static void LimitsZeichnen(int limitStartX, int limitStopX, Data data, Size panelGröße, MarkerLimit markerLimit, int limitIndex, IGraphics graphics, int limitHöheY, Size panelOriginalGröße, double teilerY, float offsetY, ThemeDark systemFarben)
        {
            /*überprüfen ob kalibrierung an*/
            if (data.KalOn == false)
            {
                return;
            }
            // The same 50 px shift that MarkerZeichnen adds to marker positions.
            limitStartX += 50;
            limitStopX += 50;

            DPen penRot = new DPen(systemFarben.Limit, 1, DLineJoin.Miter, 10, DLineCap.Square);

            /* Abfrage von der Höhe des Limits */
            double höhe = LimitHelfer.LimitHöheAbfragen(limitIndex, markerLimit);
            // Limits above Top or below Bottom are not drawn at all, so their label is missing as
            // well.
            if (höhe > data.Top || höhe < data.Bottom)
            {
                return;
            }

            // Pixel Y grows as the height falls below Top. Top = 0, höhe = -20 and teilerY = 4
            // give 80. Values under 0 are clamped to the top edge.
            limitHöheY = (int)(teilerY * -(höhe - data.Top));
            if (limitHöheY < 0)
            {
                limitHöheY = 0;
            }

            GraphicsHelper.DrawLine(graphics, penRot, limitStartX, limitHöheY + offsetY, limitStopX, limitHöheY + offsetY);
            // Two adjacent 1 px lines give a 2 px thick limit line.
            GraphicsHelper.DrawLine(graphics, penRot, limitStartX, limitHöheY + offsetY + 1, limitStopX, limitHöheY + offsetY + 1);

            float limitTextGröße = 16f;
            if (data.Enums.MessModus != MessmodusEnums.Modus.Time)
            {
                /* Limit Beschriftung mit Höhe, Nummer und ob Aktiv */
                string aktivText = "";

                if (markerLimit.LimitDaten.AktivesLimit == limitIndex)
                {
                    aktivText = GlobalTranslatorService.Translate("Aktiv", "", "de");
                }

                DFont schriftart = new DFont("Arial", limitTextGröße, System.Drawing.FontStyle.Bold);

                DSolidBrush myBrush = new DSolidBrush(systemFarben.LimitBeschriftung);
                string limitText =
                    $"{KommastellenAbschneiden.Abschneiden(LimitHelfer.LimitHöheAbfragen(limitIndex, markerLimit), 2)}  L{limitIndex + 1} {aktivText}";

                // The label starts at the line's midpoint and sits 25.6 px (16 × 1.6) above it.
                GraphicsHelper.DrawString(graphics, limitText, schriftart, myBrush, (limitStopX - limitStartX) / 2 + limitStartX, limitHöheY - (float)(limitTextGröße * 1.6f));
            }
        }
    }
}
