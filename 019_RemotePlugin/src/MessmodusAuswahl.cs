/*
 * Performs the switch of the measurement mode and keeps the window in step with it. Each public
 * mode method lights its own button and returns at once if that mode is already active. Otherwise
 * it asks for confirmation, resets calibration, markers, limits and BergTal, and stores the new
 * mode in data.Enums. It then updates parameters, headers, units, axis labels, top and bottom
 * values and the displayed values. The private helpers share the button colouring, the
 * confirmation dialog and the label visibility. Abbruch re-highlights the mode held in data after
 * a cancel and at the end of every switch.
 */
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using ZendazaControls;
using System.Windows;

namespace Remote_Plugin
{
    public static class MessmodusAuswahl
    {
        /// <summary>
        /// Transmission always drops calibration and uses a top and bottom of 0 and -100 dB, wider
        /// than the -60 dB of the other dB modes here.
        /// </summary>
        public static void Transmission(Data data, MarkerLimit markerLimit, Window window, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            Farbeneutral(window, systemFarben);
            // The target button is highlighted before the confirmation, so the chosen mode is
            // visible while the dialog is open; a cancel hands the highlight back through Abbruch.
            window.transModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
            // Reselecting the active mode returns in the else branch without touching markers,
            // limits or calibration.
            if (data.Enums.MessModus != MessmodusEnums.Modus.Transmission)
            {
                if (SicherheitsAbfrageAbbruch(data, sicherheitsAbfrage, window, systemFarben))
                {
                    return;
                }
                // Calibration, markers, limits and BergTal are reset before the mode changes, so
                // none of the old mode's marker or limit settings remain in the new one.
                data.KalOn = false;
                LimitHelfer.MarkerUndLimitsLöschen(data, markerLimit);
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            }
            else
            {
                return;
            }

            // The mode is stored only after confirmation. MessparameterSetzen, ModusName,
            // EinheitFestlegen and the label helpers all read it from data.Enums, so this line
            // must stay before them.
            data.Enums.MessModus = MessmodusEnums.Modus.Transmission;

            window.MessparameterSetzen(messgeräteTypEnum);
            ModusName(window, data.Enums, systemFarben);
            EinheitFestlegen(window, data);
            TopBottomLabelSetzen("dB", window);
            LabelDtfFalse(window, data.Enums, systemFarben, messgeräteTypEnum);
            TopBottomSetzen(0, -100, data);
            // WerteAktualisieren is passed F1alt and F2alt rather than F1 and F2.
            DataAktualisierung.WerteAktualisieren(data, markerLimit, window, data.F1alt, data.F2alt, messgeräteTypEnum);
        }

        /// <summary>
        /// DTF always drops calibration. After the switch it fixes Verk at 0.88, DBM at 0.101 and
        /// the distance end D2 at 10, overwriting any user entries.
        /// </summary>
        public static void DTF(Data data, MarkerLimit markerLimit, Window window, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            Farbeneutral(window, systemFarben);
            window.dtfModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

            if (data.Enums.MessModus != MessmodusEnums.Modus.DTF)
            {
                Farbeneutral(window, systemFarben);
                window.dtfModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

                if (SicherheitsAbfrageAbbruch(data, sicherheitsAbfrage, window, systemFarben))
                {
                    return;
                }
                data.KalOn = false;
                LimitHelfer.MarkerUndLimitsLöschen(data, markerLimit);
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            }
            else
            {
                return;
            }

            data.Enums.MessModus = MessmodusEnums.Modus.DTF;

            window.MessparameterSetzen(messgeräteTypEnum);
            ModusName(window, data.Enums, systemFarben);
            EinheitFestlegen(window, data);
            // LabelDtfTrue shows the D2, Verk and dBm input rows, which this class shows only for
            // DTF and Time.
            LabelDtfTrue(window, data.Enums, systemFarben, messgeräteTypEnum);
            TopBottomSetzen(0, -60, data);
            // These values are written after window.MessparameterSetzen, so that call still sees
            // the previous Verk, DBM and D2.
            data.Verk = 0.88;
            data.DBM = 0.101;
            data.D2 = 10;
            DataAktualisierung.WerteAktualisieren(data, markerLimit, window, data.F1alt, data.F2alt, messgeräteTypEnum);
        }

        /// <summary>
        /// RTL keeps calibration only when coming from RTL, CL or VSWR with KalOn set; from DTF,
        /// Time or Transmission it is cleared.
        /// </summary>
        public static void RTL(Data data, MarkerLimit markerLimit, Window window, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            Farbeneutral(window, systemFarben);
            window.rtlModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

            if (data.Enums.MessModus != MessmodusEnums.Modus.RTL)
            {
                if (SicherheitsAbfrageAbbruch(data, sicherheitsAbfrage, window, systemFarben))
                {
                    return;
                }
                // CalNochGültig must run before MessModus is overwritten below, because it checks
                // the mode being left, not the one being entered.
                data.KalOn = CalNochGültig(data);
                LimitHelfer.MarkerUndLimitsLöschen(data, markerLimit);
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            }
            else
            {
                return;
            }

            data.Enums.MessModus = MessmodusEnums.Modus.RTL;

            window.MessparameterSetzen(messgeräteTypEnum);
            ModusName(window, data.Enums, systemFarben);
            EinheitFestlegen(window, data);
            TopBottomLabelSetzen("dB", window);
            LabelDtfFalse(window, data.Enums, systemFarben, messgeräteTypEnum);
            TopBottomSetzen(0, -60, data);
            DataAktualisierung.WerteAktualisieren(data, markerLimit, window, data.F1alt, data.F2alt, messgeräteTypEnum);
        }

        /// <summary>
        /// VSWR uses the same calibration rule as RTL, but it labels top and bottom with SWR and
        /// stores 2 and 1 instead of dB values.
        /// </summary>
        public static void VSWR(Data data, MarkerLimit markerLimit, Window window, LimitDaten limitDaten, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            Farbeneutral(window, systemFarben);
            window.vswrModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

            if (data.Enums.MessModus != MessmodusEnums.Modus.VSWR)
            {
                if (SicherheitsAbfrageAbbruch(data, sicherheitsAbfrage, window, systemFarben))
                {
                    return;
                }
                data.KalOn = CalNochGültig(data);
                LimitHelfer.MarkerUndLimitsLöschen(data, markerLimit);
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            }
            else
            {
                return;
            }

            // SettingsEinlesen is set while the mode changes; MessparameterSetzen clears it again
            // for VSWR, so MessDatenSetzen_Async then switches the instrument.
            data.SettingsEinlesen = true;
            data.Enums.MessModus = MessmodusEnums.Modus.VSWR;

            window.MessparameterSetzen(messgeräteTypEnum);
            ModusName(window, data.Enums, systemFarben);
            EinheitFestlegen(window, data);
            TopBottomLabelSetzen("SWR", window);
            TopBottomSetzen(2, 1, data);
            LabelDtfFalse(window, data.Enums, systemFarben, messgeräteTypEnum);

            DataAktualisierung.WerteAktualisieren(data, markerLimit, window, data.F1alt, data.F2alt, messgeräteTypEnum);
        }

        /// <summary>
        /// CL keeps calibration like RTL does. On entry it seeds CLMittelungF1 and CLMittelungF2
        /// from F1 and F2 when both are unset.
        /// </summary>
        public static void CL(Data data, MarkerLimit markerLimit, Window window, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            Farbeneutral(window, systemFarben);
            window.clModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

            if (data.Enums.MessModus != MessmodusEnums.Modus.CL)
            {
                if (SicherheitsAbfrageAbbruch(data, sicherheitsAbfrage, window, systemFarben))
                {
                    return;
                }
                data.KalOn = CalNochGültig(data);
                LimitHelfer.MarkerUndLimitsLöschen(data, markerLimit);
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            }
            else
            {
                return;
            }
            // The limits box is enabled here; none of the other mode methods change its IsEnabled
            // state.
            window.limitsGroupBox.IsEnabled = true;
            // SettingsEinlesen is held true only around the two writes and is false again before
            // window.MessparameterSetzen is called.
            data.SettingsEinlesen = true;
            // A sum of zero is taken as unset, which is the state Messparameter leaves after any
            // non-CL mode. For example, with F1 = 1 and F2 = 3000, switching in from RTL gives
            // CLMittelungF1 = 1 and CLMittelungF2 = 3000.
            if (data.CLMittelungF1 + data.CLMittelungF2 == 0)
            {
                data.CLMittelungF1 = data.F1;
                data.CLMittelungF2 = data.F2;
            }
            data.SettingsEinlesen = false;
            data.Enums.MessModus = MessmodusEnums.Modus.CL;
            window.MessparameterSetzen(messgeräteTypEnum);
            ModusName(window, data.Enums, systemFarben);
            EinheitFestlegen(window, data);
            TopBottomLabelSetzen("dB", window);
            TopBottomSetzen(0, -60, data);
            LabelDtfFalse(window, data.Enums, systemFarben, messgeräteTypEnum);
            DataAktualisierung.WerteAktualisieren(data, markerLimit, window, data.F1alt, data.F2alt, messgeräteTypEnum);
        }

        /// <summary>
        /// Time clears calibration and hides the limits box through EinheitFestlegen. After the
        /// switch it sets Verk to 1 and DBM to 0, while leaving D2 as it was.
        /// </summary>
        public static void Time(Data data, MarkerLimit markerLimit, Window window, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            Farbeneutral(window, systemFarben);
            window.timeModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

            if (data.Enums.MessModus != MessmodusEnums.Modus.Time)
            {
                Farbeneutral(window, systemFarben);
                window.timeModusButton.Background = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

                if (SicherheitsAbfrageAbbruch(data, sicherheitsAbfrage, window, systemFarben))
                {
                    return;
                }
                data.KalOn = false;
                LimitHelfer.MarkerUndLimitsLöschen(data, markerLimit);
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            }
            else
            {
                return;
            }
            // ParameterEinAusblenden.Do runs here while data still holds the old mode;
            // LabelDtfTrue calls it again later with the new one.
            ParameterEinAusblenden.Do(window, data, messgeräteTypEnum);
            data.Enums.MessModus = MessmodusEnums.Modus.Time;

            window.MessparameterSetzen(messgeräteTypEnum);
            ModusName(window, data.Enums, systemFarben);
            EinheitFestlegen(window, data);
            TopBottomLabelSetzen("dB", window);
            TopBottomSetzen(0, -60, data);
            // Verk and DBM are set after MessparameterSetzen, so any zero check on Verk during
            // that call sees the previous value.
            data.Verk = 1;
            data.DBM = 0;
            LabelDtfTrue(window, data.Enums, systemFarben, messgeräteTypEnum);
            DataAktualisierung.WerteAktualisieren(data, markerLimit, window, data.F1alt, data.F2alt, messgeräteTypEnum);
        }

        /// <summary>
        /// Returns true when the switch must stop. With Abfragen.Nein it never asks. Otherwise a
        /// modal yes/no dialog is shown, and only a result of false cancels, after which Abbruch
        /// moves the highlight back to the mode still active.
        /// </summary>
        static bool SicherheitsAbfrageAbbruch(Data data, Sicherheitsabfrage.Abfragen sicherheitsAbfrage, Window window, ThemeDark systemFarben)
        {
            if (sicherheitsAbfrage == Sicherheitsabfrage.Abfragen.Nein)
            {
                return false;
            }
            // The German question passes through GlobalTranslatorService.Translate before it is
            // shown.
            DialogJaNein sicherheit = new DialogJaNein(" " + Calvitro.GlobalTranslatorService.Translate("Sind sie sicher das Sie den Modus wechseln wollen ?.", "", "de"))
            {
                FarbeFestlegen = systemFarben,
            };
            sicherheit.FontSize = 24;
            sicherheit.ShowDialog();
            if (sicherheit.DialogResult == false)
            {
                Abbruch(window, data.Enums, systemFarben);
                return true;
            }
            return false;
        }



        /// <summary>
        /// Reports whether calibration survives: it returns true only if the current, still old
        /// mode is RTL, CL or VSWR and KalOn is already true. For example, VSWR with KalOn true
        /// gives true, while DTF, or any mode with KalOn false, gives false.
        /// </summary>
        static bool CalNochGültig(Data data)
        {
            if (data.Enums.MessModus == MessmodusEnums.Modus.RTL || data.Enums.MessModus == MessmodusEnums.Modus.CL || data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
            {
                if (data.KalOn)
                    return true;
            }
            return false;

        }

        /// <summary>
        /// The same unit text goes on both the top and the bottom label.
        /// </summary>
        static void TopBottomLabelSetzen(string text, Window window)
        {
            window.labelTop.Content = text;
            window.labelBottom.Content = text;
        }

        /// <summary>
        /// Only stores the two values in data; nothing is redrawn here.
        /// </summary>
        static void TopBottomSetzen(double top, double bottom, Data data)
        {
            data.Top = top;
            data.Bottom = bottom;
        }

        /// <summary>
        /// The visibility refresh reads window.m_data, the window's own Data, so it reflects that
        /// object's state rather than a Data passed by the caller.
        /// </summary>
        public static void LabelDtfTrue(Window window, Enumsammlung enums, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {

            LabelUndtextBoxDTFsichtbar(window, true);
            ParameterEinAusblenden.Do(window, window.m_data, messgeräteTypEnum);
        }

        public static void LabelDtfFalse(Window window, Enumsammlung enums, ThemeDark systemFarben, MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            LabelUndtextBoxDTFsichtbar(window, false);
            ParameterEinAusblenden.Do(window, window.m_data, messgeräteTypEnum);
        }

        /// <summary>
        /// Hidden keeps the controls' layout space in WPF, so the parameter area does not reflow
        /// when the DTF fields are toggled.
        /// </summary>
        static void LabelUndtextBoxDTFsichtbar(Window window, bool sichtbar)
        {
            if (sichtbar)
            {
                window.d2TextBox.Visibility = Visibility.Visible;
                window.d2label.Visibility = Visibility.Visible;
                window.maßeinheitD2label.Visibility = Visibility.Visible;

                window.verkTextBox.Visibility = Visibility.Visible;
                window.verkLabel.Visibility = Visibility.Visible;
                window.maßeinheitVerkLabel.Visibility = Visibility.Visible;

                window.dbmTextBox.Visibility = Visibility.Visible;
                window.dBLabel.Visibility = Visibility.Visible;
                window.dBmLabel.Visibility = Visibility.Visible;
            }
            else
            {
                window.d2TextBox.Visibility = Visibility.Hidden;
                window.d2label.Visibility = Visibility.Hidden;
                window.maßeinheitD2label.Visibility = Visibility.Hidden;

                window.verkTextBox.Visibility = Visibility.Hidden;
                window.verkLabel.Visibility = Visibility.Hidden;
                window.maßeinheitVerkLabel.Visibility = Visibility.Hidden;

                window.dbmTextBox.Visibility = Visibility.Hidden;
                window.dBLabel.Visibility = Visibility.Hidden;
                window.dBmLabel.Visibility = Visibility.Hidden;
            }

        }

        /// <summary>
        /// Resets all six mode buttons to the window background colour; callers follow it with a
        /// single highlight so only one button looks active.
        /// </summary>
        public static void Farbeneutral(Window window, ThemeDark systemFarben)
        {
            var color = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.FensterHintergrundFarbe);

            window.transModusButton.Background = color;
            window.dtfModusButton.Background = color;
            window.rtlModusButton.Background = color;
            window.vswrModusButton.Background = color;
            window.clModusButton.Background = color;
            window.timeModusButton.Background = color;
        }

        /// <summary>
        /// Only colours the current mode's button and does not reset the others, so call
        /// Farbeneutral first if another button may still be highlighted; an unlisted mode leaves
        /// all buttons as they are.
        /// </summary>
        public static void AktiverModusButton(Data data, Window window, ThemeDark systemFarben)
        {

            var color = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);

            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.Transmission:
                    window.transModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.DTF:
                    window.dtfModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.RTL:
                    window.rtlModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.VSWR:
                    window.vswrModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.CL:
                    window.clModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.Time:
                    window.timeModusButton.Background = color;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used on cancel, where data.Enums still holds the old mode, and from ModusName after a
        /// switch, where it already holds the new one. InvalidateVisual asks WPF to re-render the
        /// window.
        /// </summary>
        static void Abbruch(Window window, Enumsammlung Enum, ThemeDark systemFarben)
        {
            Farbeneutral(window, systemFarben);

            var color = WpfBitMapHelper.ColorBrushErzeugen(systemFarben.ButtonHintergrundFarbeEingeschaltet);
            switch (Enum.MessModus)
            {
                case MessmodusEnums.Modus.Transmission:
                    window.transModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.RTL:
                    window.rtlModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.DTF:
                    window.dtfModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.CL:
                    window.clModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.VSWR:
                    window.vswrModusButton.Background = color;
                    break;
                case MessmodusEnums.Modus.Time:
                    window.timeModusButton.Background = color;
                    break;
                default:
                    break;
            }
            window.InvalidateVisual();
        }

        /// <summary>
        /// Sets the X and Y units for the mode in data.Enums and makes the limits box visible; only
        /// Time hides it again. DTF and Time also set the D2 unit label to metres, although Time's
        /// X unit is ns.
        /// </summary>
        public static void EinheitFestlegen(Window window, Data data)
        {
            window.limitsGroupBox.Visibility = Visibility.Visible;
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.RTL:
                case MessmodusEnums.Modus.CL:
                case MessmodusEnums.Modus.Transmission:
                    data.Enums.EinheitY = MessmodusEnums.EinheitY.dB;
                    data.Enums.EinheitX = MessmodusEnums.EinheitX.MHz;
                    break;
                case MessmodusEnums.Modus.VSWR:
                    data.Enums.EinheitY = MessmodusEnums.EinheitY.VSWR;
                    data.Enums.EinheitX = MessmodusEnums.EinheitX.MHz;
                    break;
                case MessmodusEnums.Modus.DTF:
                    data.Enums.EinheitY = MessmodusEnums.EinheitY.dB;
                    data.Enums.EinheitX = MessmodusEnums.EinheitX.m;
                    window.maßeinheitD2label.Content = "m";
                    break;
                case MessmodusEnums.Modus.Time:
                    data.Enums.EinheitY = MessmodusEnums.EinheitY.dB;
                    data.Enums.EinheitX = MessmodusEnums.EinheitX.ns;
                    window.maßeinheitD2label.Content = "m";
                    window.limitsGroupBox.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets both group box headers through the translator and, as a last step, re-applies the
        /// button highlight for data's mode through Abbruch; an unlisted mode leaves the headers
        /// unchanged.
        /// </summary>
        public static void ModusName(Window window, Enumsammlung enums, ThemeDark systemFarben)
        {
            switch (enums.MessModus)
            {
                case MessmodusEnums.Modus.RTL:
                    window.MessModusGroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Return Loss", "", "de");
                    window.ParametergroupBox.Header = Calvitro.GlobalTranslatorService.Translate("RTL Parameter", "", "de");
                    break;
                case MessmodusEnums.Modus.DTF:
                    window.MessModusGroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Distance to Fault", "", "de");
                    window.ParametergroupBox.Header = Calvitro.GlobalTranslatorService.Translate("DTF Parameter", "", "de");
                    break;
                case MessmodusEnums.Modus.CL:
                    window.MessModusGroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Cable Loss", "", "de");
                    window.ParametergroupBox.Header = Calvitro.GlobalTranslatorService.Translate("CL Parameter", "", "de");
                    break;
                case MessmodusEnums.Modus.VSWR:
                    window.MessModusGroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Return Loss VSWR", "", "de");
                    window.ParametergroupBox.Header = Calvitro.GlobalTranslatorService.Translate("VSWR Parameter", "", "de");
                    break;
                case MessmodusEnums.Modus.Time:
                    window.MessModusGroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Distance to Fault Time", "", "de");
                    window.ParametergroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Time Parameter", "", "de");
                    break;
                case MessmodusEnums.Modus.Transmission:
                    window.MessModusGroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Transmission", "", "de");
                    window.ParametergroupBox.Header = Calvitro.GlobalTranslatorService.Translate("Transm. Parameter", "", "de");
                    break;
                default:
                    break;
            }
            Abbruch(window, enums, systemFarben);
        }
    }
}
