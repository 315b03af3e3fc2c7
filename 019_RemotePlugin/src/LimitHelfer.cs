using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using System.Globalization;

namespace Remote_Plugin
{
    /// <summary>
    /// Queries and changes of the six limits. Time mode shows no limits, so there every limit counts
    /// as off.
    /// </summary>
    public static class LimitHelfer
    {
        /// <summary>
        /// Clears all limits and markers and the limit and marker fields of data; the active limit
        /// and marker numbers stay.
        /// </summary>
        public static void MarkerUndLimitsLöschen(Data data, MarkerLimit markerLimit)
        {
            markerLimit.LimitDaten.Löschen();
            markerLimit.MarkerDaten.Löschen();
            data.LimitHöhe = 0;
            data.LimitStart = 0;
            data.LimitStop = 0;
            data.MarkerPosition = 0;
        }

        public static bool LimitIsOnAbfragen(MessmodusEnums.Modus modus, MarkerLimit markerLimit, int limitIndex)
        {
            if (modus == MessmodusEnums.Modus.Time)
            {
                return false;
            }
            return LimitIsOnAbfragen(limitIndex, markerLimit);
        }

        public static bool LimitIsOnAbfragen(int limitIndex, MarkerLimit markerLimit)
        {
            return markerLimit.LimitDaten.LimitIsOn[limitIndex];
        }

        /// <summary>
        /// Start of the limit on the X axis of the mode: MHz, or m in DTF.
        /// </summary>
        public static double LimitStartAbfragen(Data data, MarkerLimit markerLimit, int limitIndex)
        {
            return markerLimit.LimitDaten.LimitStart[limitIndex];
        }

        public static double LimitStopAbfragen(Data data, MarkerLimit markerLimit, int limitIndex)
        {
            return markerLimit.LimitDaten.LimitStop[limitIndex];
        }

        public static double LimitHöheAbfragen(int limitIndex, MarkerLimit markerLimit)
        {
            return markerLimit.LimitDaten.LimitHöhe[limitIndex];
        }

        /// <summary>
        /// True when at least one limit is on in the current mode.
        /// </summary>
        public static bool LimitVorhanden(MarkerLimit markerLimit, Data data)
        {
            for (int i = 0; i < 6; i++)
            {
                if (LimitIsOnAbfragen(data.Enums.MessModus, markerLimit, i))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the limit fields of data into the active limit.
        /// </summary>
        public static void DataWerteImLimitSpeichern(MarkerLimit markerLimit, Data data)
        {
            int i = markerLimit.LimitDaten.AktivesLimit;
            markerLimit.LimitDaten.LimitHöhe[i] = data.LimitHöhe;
            markerLimit.LimitDaten.LimitStart[i] = data.LimitStart;
            markerLimit.LimitDaten.LimitStop[i] = data.LimitStop;
        }

        /// <summary>
        /// A click on a limit button makes that limit the active one and switches it on; a limit
        /// switched on anew spans the whole X axis at height 0. A click on the active limit switches
        /// it off. The limit fields then show the active limit. Without calibration nothing
        /// changes, as the limit input needs it too.
        /// </summary>
        public static void Limitklick(int limitIndex, Window window, MarkerLimit markerLimit, Data data, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            LimitDaten limits = markerLimit.LimitDaten;
            if (data.KalOn)
            {
                if (limits.AktivesLimit == limitIndex && limits.LimitIsOn[limitIndex])
                {
                    limits.LimitIsOn[limitIndex] = false;
                }
                else
                {
                    limits.AktivesLimit = limitIndex;
                    if (!limits.LimitIsOn[limitIndex])
                    {
                        limits.LimitIsOn[limitIndex] = true;
                        limits.LimitHöhe[limitIndex] = 0;
                        limits.LimitStart[limitIndex] = data.Enums.MessModus == MessmodusEnums.Modus.DTF ? 0 : data.F1;
                        limits.LimitStop[limitIndex] = data.Enums.MessModus == MessmodusEnums.Modus.DTF ? data.D2 : data.F2;
                    }
                }
            }
            int aktiv = limits.AktivesLimit;
            data.LimitHöhe = limits.LimitHöhe[aktiv];
            data.LimitStart = limits.LimitStart[aktiv];
            data.LimitStop = limits.LimitStop[aktiv];
            window.limitHöheTextBox.Text = data.LimitHöhe.ToString(CultureInfo.CurrentCulture);
            window.limitStartTextBox.Text = data.LimitStart.ToString(CultureInfo.CurrentCulture);
            window.limitStopTextBox.Text = data.LimitStop.ToString(CultureInfo.CurrentCulture);

            System.Windows.Controls.Button[] knöpfe = { window.limit1Button, window.limit2Button, window.limit3Button, window.limit4Button, window.limit5Button, window.limit6Button };
            for (int i = 0; i < knöpfe.Length; i++)
            {
                knöpfe[i].Background = WpfBitMapHelper.ColorBrushErzeugen(limits.LimitIsOn[i] ? systemFarben.ButtonHintergrundFarbeEingeschaltet : systemFarben.FensterHintergrundFarbe);
            }
        }
    }
}
