/*
 * Adjusts the measurement window to the mode in data.Enums.MessModus. One class paints the six
 * mode buttons so that only the active mode's button stands out. The other class shows or hides
 * the distance, level and limit controls that belong to that mode, then hands over to a
 * device-type step. Both read the mode only when called, so the window keeps its old look until
 * they are called again after a mode change.
 */
using Calvitro.Gamma.Drawings;
using System.Windows.Controls;

namespace Remote_Plugin
{
    #region ModusKnöpfeStatisch
    /// <summary>
    /// Marks the active measurement mode by colouring its button with the theme's switched-on
    /// colour.
    /// </summary>
    internal static class ModusKnöpfeStartfarbe
    {
        public static void Einfärben(Window window, Calvitro.Gamma.ThemeDark systemFarben, Data data)
        {
            // All six buttons first get the plain window background, so a button highlighted for
            // an earlier mode is cleared before the new one is marked.
            window.dtfModusButton.Background  = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);
            window.rtlModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);
            window.vswrModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);
            window.timeModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);
            window.clModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);
            window.transModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);


            // Only the button matching the current mode is repainted. For example, in VSWR mode
            // vswrModusButton ends up highlighted and the other five stay plain. A mode not listed
            // here leaves all six plain.
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.DTF:
                    window.dtfModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
                    break;
                case MessmodusEnums.Modus.CL:
                    window.clModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
                    break;
                case MessmodusEnums.Modus.RTL:
                    window.rtlModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
                    break;
                case MessmodusEnums.Modus.Time:
                    window.timeModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
                    break;
                case MessmodusEnums.Modus.Transmission:
                    window.transModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
                    break;
                case MessmodusEnums.Modus.VSWR:
                    window.vswrModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
                    break;
                default:
                    break;
            }
        }
    }
    #endregion

    #region ParameterBlenden
    internal static class ParameterEinAusblenden
    {
        /// <summary>
        /// Each mode selects one of three layouts. DTF and Time show the d2, verk and dBm fields.
        /// RTL, VSWR and Transmission hide them. CL hides them but shows the average marker.
        /// </summary>
        public static void Do(Window window, Data data, MessgeräteTyp.BenutztesGerät gerätTyp)
        {
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.DTF:
                    DTFundTimeParameter(window, data);
                    break;
                case MessmodusEnums.Modus.RTL:
                    FrequenzParameter(window);
                    break;
                case MessmodusEnums.Modus.VSWR:
                    FrequenzParameter(window);
                    break;
                case MessmodusEnums.Modus.CL:
                    ClFrequenzParameter(window);
                    break;
                case MessmodusEnums.Modus.Time:
                    DTFundTimeParameter(window, data);
                    break;
                case MessmodusEnums.Modus.Transmission:
                    FrequenzParameter(window);
                    break;
                // A mode not listed here changes no visibility, and only the device step below
                // runs.
                default:
                    break;
            }

            // Runs after the mode layout in every case, so any visibility it sets for the given
            // device type is not overwritten by this method.
            S331EoptionenAusbelenden.Do(window, gerätTyp);
        }
        /// <summary>
        /// Shows the d2 and verk inputs with their unit labels, plus the dBm input with its dBm and
        /// dB labels, and hides the CL average marker.
        /// </summary>
        private static void DTFundTimeParameter(Window window, Data data)
        {
            window.d2label.Visibility = System.Windows.Visibility.Visible;
            window.maßeinheitD2label.Visibility = System.Windows.Visibility.Visible;

            window.verkLabel.Visibility = System.Windows.Visibility.Visible;
            window.maßeinheitVerkLabel.Visibility = System.Windows.Visibility.Visible;

            window.dBmLabel.Visibility = System.Windows.Visibility.Visible;
            window.dBLabel.Visibility = System.Windows.Visibility.Visible;

            window.d2TextBox.Visibility = System.Windows.Visibility.Visible;
            window.verkTextBox.Visibility = System.Windows.Visibility.Visible;
            window.dbmTextBox.Visibility = System.Windows.Visibility.Visible;

            window.clDurchschnittsMarker.Visibility = System.Windows.Visibility.Hidden;
            window.limitsGroupBox.Visibility = System.Windows.Visibility.Visible;

            // Time shares the DTF layout but without limits: the group box is made visible just
            // above and hidden again here.
            if (data.Enums.MessModus == MessmodusEnums.Modus.Time)
            {
                window.limitsGroupBox.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// Hides all distance and level inputs while keeping the limits visible. Hidden, unlike
        /// Collapsed, keeps their layout space, so surrounding controls do not shift.
        /// </summary>
        private static void FrequenzParameter(Window window)
        {
            window.d2label.Visibility = System.Windows.Visibility.Hidden;
            window.maßeinheitD2label.Visibility = System.Windows.Visibility.Hidden;

            window.verkLabel.Visibility = System.Windows.Visibility.Hidden;
            window.maßeinheitVerkLabel.Visibility = System.Windows.Visibility.Hidden;

            window.dBmLabel.Visibility = System.Windows.Visibility.Hidden;
            window.dBLabel.Visibility = System.Windows.Visibility.Hidden;

            window.d2TextBox.Visibility = System.Windows.Visibility.Hidden;
            window.verkTextBox.Visibility = System.Windows.Visibility.Hidden;
            window.dbmTextBox.Visibility = System.Windows.Visibility.Hidden;

            window.clDurchschnittsMarker.Visibility = System.Windows.Visibility.Hidden;
            window.limitsGroupBox.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// CL starts from the plain frequency layout and then shows the average marker. This order
        /// must stay, because calling FrequenzParameter afterwards would hide the marker again.
        /// </summary>
        private static void ClFrequenzParameter(Window window)
        {
            FrequenzParameter(window);
            window.clDurchschnittsMarker.Visibility = System.Windows.Visibility.Visible;
        }
    }
    #endregion
}
