/*
 * Paints the remote display for one frame. Marker labels come first; only when an active curve
 * exists do the plot, a limit-exceeded check and the centred status texts follow. Which text
 * appears depends on the background service's wait flag, on whether a measurement runs, on the
 * calibration flag and on the active curve's length, with 130 points dividing the calibration
 * hints from the limit check. Each text is centred horizontally by subtracting half its measured
 * width from a centre X.
 */
using Calvitro;
using Calvitro.Drawing;
using Calvitro.Gamma;
using System.Drawing;
using System.Windows.Media;

namespace Remote_Plugin
{
    public static class PanelPaint
    {
        public static void KurveZeichnen(SchnellÜbersetzer schnellÜbersetzer, RtlTabelle rtlKundendatenTabelle, 
            Data data, Window window, MessPlotZeichnen kurveZeichnen, MarkerLimit markerLimit,AnzeigeStatus anzeigeBoolWerte,
           BackgroundService backgroundService, ExportMessungenZähler exportDaten , IGraphics graphics, Messkurven messkurven, ThemeDark systemFarben)
        {
            // This runs even without an active curve, so the marker labels update regardless.
            MarkerHelfer.MarkerBeschriftung(anzeigeBoolWerte, data, window, messkurven, markerLimit, schnellÜbersetzer);

            if (messkurven.KurveAktiv != null)
            {
                kurveZeichnen.Zeichnen(rtlKundendatenTabelle, graphics, messkurven.KurveAktiv,
                    new Size((int)window.AnzeigePanel.Width, (int)window.AnzeigePanel.Height),
                    data, anzeigeBoolWerte.MessungLäuft, markerLimit, schnellÜbersetzer, systemFarben);

                LimitÜberschrittenPrüfen(data, backgroundService, messkurven, markerLimit, schnellÜbersetzer, window, graphics, systemFarben, anzeigeBoolWerte.Hold);

                // Centre point: a panel of 765 by 400 gives ((765 + 35) / 2, 400 / 2) = (400,
                // 200).
                Point bildschirmMitte = new Point(
                    (int)(window.AnzeigePanel.Width + 35) / 2, 
                    (int)window.AnzeigePanel.Height / 2); 
                float fontgröße = 28;

                // Drawn before the other texts; while the wait flag is set, both branches below
                // skip their texts.
                BitteWartenEinblendung(fontgröße, graphics, backgroundService, schnellÜbersetzer, bildschirmMitte, systemFarben);

                if (anzeigeBoolWerte.MessungLäuft)
                {
                    // Calibration hints appear while running and not waiting, when calibration is
                    // off or the curve has exactly 130 points.
                    if (!backgroundService.BitteWarten && (!data.KalOn || messkurven.KurveAktiv.Length == 130))
                    {
                        KalibrierungAusEinblendung(graphics, bildschirmMitte, window, schnellÜbersetzer, data, systemFarben);
                        StartStopEinblendung(graphics, bildschirmMitte, window, schnellÜbersetzer, data, systemFarben);
                    }
                }
                else
                {
                    // Stopped and not waiting: a 28-point "stopped" message is drawn at the
                    // centre.
                    if (!backgroundService.BitteWarten)
                    {
                        DFont drawFont = new DFont("Arial", fontgröße, System.Drawing.FontStyle.Bold);
                        TextZeichnen(schnellÜbersetzer.MessungAngehalten, graphics, drawFont, bildschirmMitte, systemFarben);
                    }
                }
                if (anzeigeBoolWerte.InfoAnzeigen)
                {
                    MarkerInfo.AbstandAuswertenZeichnen(graphics, data, window.AnzeigePanel, exportDaten, markerLimit, schnellÜbersetzer, systemFarben);
                }
                          
            }
        }

        /// <summary>
        /// Limits are checked only when not waiting, with calibration on and more than 130 points;
        /// the hold flag goes to LimitÜberschritten.Überschritten.
        /// </summary>
        private static void LimitÜberschrittenPrüfen(Data data, BackgroundService backgroundService,Messkurven messkurven, MarkerLimit markerLimit,
            SchnellÜbersetzer schnellÜbersetzer, Window window, IGraphics graphics, ThemeDark systemFarben, bool angehalten)
        {
            if (!backgroundService.BitteWarten && 
                data.KalOn && 
                messkurven.KurveAktiv.Length > 130)
            {
                // This centre uses half the panel width without the +35 shift of the other texts,
                // and the size 90 passed here is replaced by 22.
                LimitÜberschrittenEinblendung(data, messkurven, markerLimit, schnellÜbersetzer, window, new
                    Point((int)window.AnzeigePanel.Width/2, (int)window.AnzeigePanel.Height/2), graphics, 90, systemFarben, angehalten);
            }
        }

        private static void StartStopEinblendung(IGraphics graphics, Point bildschirmMitte, Window window,
           SchnellÜbersetzer schnellÜbersetzer, Data data, ThemeDark systemFarben)
        {
            float fontgröße = 22;

            int yPos = 0;

            string text = schnellÜbersetzer.StartStopVorKalEingeben;
            DFont drawFont = new DFont("Arial", fontgröße, System.Drawing.FontStyle.Bold);
            int laenge = Stringlänge.Länge(text, drawFont);

            DSolidBrush drawBrush = new DSolidBrush(systemFarben.WarnEinblendungen);
            // yPos is 0, so the hint sits at the centre Y, below the calibration text, which is
            // raised by its own height.
            int yMittlePosition = bildschirmMitte.Y + yPos / 2;
            GraphicsHelper.DrawString(graphics,
                text,
                drawFont, drawBrush, bildschirmMitte.X - laenge / 2, yMittlePosition,
                StringAlignment.Near, DLineAlignment.Bottom);
        }

        private static void KalibrierungAusEinblendung(IGraphics graphics, Point bildschirmMitte,
            Window window, SchnellÜbersetzer schnellÜbersetzer, Data data, ThemeDark systemFarben)
        {
            float fontgröße = 22;

            DFont drawFont = new DFont("Arial", fontgröße, System.Drawing.FontStyle.Bold);
           
            string text = schnellÜbersetzer.KalibrierungAus;
            int höhe = Stringlänge.Höhe(text, drawFont);
            int laenge = Stringlänge.Länge(text, drawFont);

            DSolidBrush drawBrush = new DSolidBrush(systemFarben.WarnEinblendungen);

            // Raised by the text height so it stacks above the start-stop hint drawn at the centre
            // Y.
            int yMittlePosition = bildschirmMitte.Y - höhe;
            GraphicsHelper.DrawString(graphics, 
                text, 
                drawFont, drawBrush, bildschirmMitte.X - laenge / 2, yMittlePosition, 
                StringAlignment.Near, DLineAlignment.Bottom);
        }

        private static void LimitÜberschrittenEinblendung(Data data, Messkurven messKurven,
            MarkerLimit markerLimit, SchnellÜbersetzer schnellÜbersetzer, Window window, 
            Point bildschirmMitte, IGraphics graphics, float fontGröße, ThemeDark systemFarben, bool angehalten)
        {
            if (LimitÜberschritten.Überschritten(data, messKurven, markerLimit, angehalten))
            {
                string text =  schnellÜbersetzer.LimitÜberschritten;
                fontGröße = 22;

                DFont drawFont = new DFont("Arial", fontGröße, System.Drawing.FontStyle.Bold);
                float laenge = Stringlänge.Länge(text, drawFont);

                DSolidBrush drawBrush = new DSolidBrush(systemFarben.LimitBeschriftung);
                // Y is reset to half the panel height, whatever value was passed in.
                bildschirmMitte.Y = (int)window.AnzeigePanel.Height / 2;
                GraphicsHelper.DrawString(graphics,
                    "  " + text, drawFont, drawBrush, bildschirmMitte.X - laenge / 2, bildschirmMitte.Y,
                    StringAlignment.Near, DLineAlignment.Bottom);
            }
        }

        private static void BitteWartenEinblendung(
            float fontgröße, IGraphics graphics,
            BackgroundService backgroundService, SchnellÜbersetzer schnellÜbersetzer, 
            Point bildschirmMitte, ThemeDark systemFarben)
        {
            // The wait message is drawn only when the service's flag is set.
            if (backgroundService.BitteWarten)
            {
                DFont drawFont = new DFont("Arial", fontgröße, System.Drawing.FontStyle.Bold);
                TextZeichnen(schnellÜbersetzer.BitteWarten, graphics, drawFont, bildschirmMitte, systemFarben);
                return;
            }
        }

        private static void TextZeichnen(string text, IGraphics graphics,
           DFont drawFont,
           Point bildschirmMitte, ThemeDark systemFarben)
        {
            // Width and height come from Stringlänge, which measures a normal-weight Arial at the
            // font's size.
            float laenge = Stringlänge.Länge(text, drawFont);
            int höhe = Stringlänge.Höhe(text, drawFont);

            DSolidBrush drawBrush = new DSolidBrush(systemFarben.WarnEinblendungen);

            // The text is placed half its width left of the centre X and one text height above the
            // centre Y.
            GraphicsHelper.DrawString(graphics,
                text, drawFont, drawBrush, bildschirmMitte.X - laenge / 2, bildschirmMitte.Y - höhe, 
                StringAlignment.Near, DLineAlignment.Bottom);
        }
    }
}
