/*
 * Refreshes the window after the shared Data changes. Limits are stored first; the limits group is
 * enabled in every mode except Time; parameters and labels are set; the marker is recomputed; the
 * view is redrawn. A change in F1 or F2 clears KalOn. The marker is redrawn only when its position
 * changed.
 */
using System.Windows.Controls;
using Calvitro.Gamma;

namespace Remote_Plugin
{
    public static class DataAktualisierung
    {
        public static void WerteAktualisieren(Data data, MarkerLimit markerLimit, Window window, double F1alt, double F2alt, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            LimitHelfer.DataWerteImLimitSpeichern(markerLimit, data);
            if (MessmodusEnums.Modus.Time == data.Enums.MessModus)
            {
                window.limitsGroupBox.IsEnabled = false;
            }
            else
            {
                window.limitsGroupBox.IsEnabled = true;
            }
            window.MessparameterSetzen(messgeräteTypEnum);
            window.MarkerUndPanelBeschriftung();
            // The check compares against the F1alt and F2alt arguments, not data's own fields:
            // with F1alt 25 and data.F1 30, KalOn turns false and data.F1alt becomes 30.
            if (F1alt != data.F1 || F2alt != data.F2)
            {
                data.KalOn = false;
                data.F1alt = data.F1;
                data.F2alt = data.F2;
            }
            MarkerLimitAktualisieren.MarkerPointPositionAktualisieren(markerLimit, data);
            if (markerLimit.MarkerPositionAlt != data.MarkerPosition)
            {
                window.MarkerAktualisieren();
            }
            markerLimit.MarkerPositionAlt = data.MarkerPosition;
            window.InvalidateVisual();
        }
    }
}
