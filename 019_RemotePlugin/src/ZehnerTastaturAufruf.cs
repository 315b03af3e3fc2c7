/*
 * Opens a modal numeric keypad for one parameter at a time and writes the accepted number into the
 * shared Data object. Each entry method first checks guard flags on Data and builds a hint with a
 * range that fits the current measurement mode. It then reopens the keypad until the matching
 * ParameterPrüfungAufFehler check returns false. An empty keypad result returns with Data
 * unchanged. Accepted text is parsed with the German culture, so a comma is the decimal separator.
 * Marker and limit entries also need calibration on and set KeinMessgeräteParameter afterwards,
 * and the marker entry also writes a point index into MarkerLimit.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Calvitro;
using Calvitro.Gamma;

namespace Remote_Plugin
{
    /// <summary>
    /// Zeigt das Eingabefenster an und übermittelt den angegebenen Parametern in von den programmablauf.
    /// benötigte Koordinaten und Farben
    /// Liefert den eingegeben wert bzw zurückgabewert nach dem Aufruf der DialogaResult() methode 
    /// </summary>
    public static class ZehnerTastaturAufruf
    {
        #region F1

        /// <summary>
        /// Sets data.F1. Outside Transmission the hint runs from the device value data.Messgerät.F1
        /// up to the current data.F2. In Transmission the upper end is
        /// data.Messgerät.F2Transmission.
        /// </summary>
        public static void F1TextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben,
            MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            // While data.SettingsEinlesen is set, no keypad opens and Data stays as it was.
            if (Abbruch(data, window, systemFarben)) return;

            var f1Range = "";
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                f1Range = $" F2 {data.F1}{GlobalTranslatorService.Translate("bis")}{data.Messgerät.F2Transmission} MHz";
            else
                f1Range = $" F1 {data.Messgerät.F1} {GlobalTranslatorService.Translate("bis")} {data.F2}MHz";

            // Declared outside the loop because the while condition and the final assignment both
            // read Ausgabe from the last window shown.
            ZehnerTastatur fertigesFenster;
            // The loop repeats while the check returns true, so a true result means the typed
            // value was rejected and the keypad opens again.
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, f1Range);
                fertigesFenster.Title = GlobalTranslatorService.Translate("F1 Eingabe");
                // ShowDialog blocks until the keypad closes; Ausgabe is read only afterwards.
                fertigesFenster.ShowDialog();


                // Empty input sends focus back to the display panel and leaves data.F1 at its old
                // value.
                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window))
                    return;

                // Only for the S331E, CLMittelungF1 takes each typed value, and it is assigned
                // before ParameterPrüfungAufFehler.F1 runs.
                if (messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.S331E)
                    data.CLMittelungF1 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            } while (ParameterPrüfungAufFehler.F1(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            // Reached only after the check returned false; typed "1500,5" becomes 1500.5. Text
            // that is not a de-DE number makes double.Parse throw FormatException here or in the
            // while condition, and nothing here catches it.
            data.F1 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);

            window.AnzeigePanel.Focus();
        }

        #endregion

        #region F2

        /// <summary>
        /// Same flow as F1TextBox, but for data.F2. The lower bound in the hint is the current
        /// data.F1, and the upper bound is the device limit, which is F2Transmission in
        /// Transmission.
        /// </summary>
        public static void F2TextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben,
            MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            if (Abbruch(data, window, systemFarben)) return;

            var f2Range = "";
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                f2Range =
                    $" F2 {data.F1} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.F2Transmission} MHz";

            else
                f2Range = $" F2 {data.F1} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.F2}MHz";

            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, f2Range);
                fertigesFenster.Title = GlobalTranslatorService.Translate("F2 Eingabe");
                fertigesFenster.ShowDialog();

                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window))
                    return;

                // As in F1TextBox, on the S331E CLMittelungF2 follows each typed value before it
                // is checked.
                if (messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.S331E)
                    data.CLMittelungF2 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            } while (ParameterPrüfungAufFehler.F2(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            data.F2 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region Top

        /// <summary>
        /// Sets data.Top. The hint runs from the current data.Bottom to the device Top, or to
        /// TransmissionTop in Transmission.
        /// </summary>
        public static void TopTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Tests data.SettingsEinlesen only, the same condition that Abbruch uses.
            if (AbbruchBackroundserviceUndEinlesen(data, window)) return;

            var topRange = "";
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                topRange =
                    $"{GlobalTranslatorService.Translate("Top")} {data.Bottom} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.TransmissionTop} dB";
            else
                topRange =
                    $"{GlobalTranslatorService.Translate("Top")} {data.Bottom} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.Top} dB";

            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, topRange);
                // KhommaAus is called before ShowDialog here and in BottomTextBox only; the
                // frequency, distance and factor dialogs leave it out.
                fertigesFenster.KommaAus();
                fertigesFenster.Title = GlobalTranslatorService.Translate("Top Eingabe");
                fertigesFenster.ShowDialog();

                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window))
                    return;
            } while (ParameterPrüfungAufFehler.Top(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            data.Top = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region Bottom

        /// <summary>
        /// Mirror of TopTextBox for data.Bottom. The hint starts at the current data.Top and ends
        /// at the device Bottom, or at TransmissionButtom in Transmission.
        /// </summary>
        public static void BottomTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (AbbruchBackroundserviceUndEinlesen(data, window)) return;
            var bottomRange = "";
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                bottomRange =
                    $"{GlobalTranslatorService.Translate("Bottom")} {data.Top} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.TransmissionButtom}dB";
            else
                bottomRange =
                    $"{GlobalTranslatorService.Translate("Bottom")} {data.Top} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.Bottom}dB";

            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, bottomRange);
                fertigesFenster.KommaAus();
                fertigesFenster.Title = GlobalTranslatorService.Translate("Bottom Eingabe");
                fertigesFenster.ShowDialog();

                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window))
                    return;
            } while (ParameterPrüfungAufFehler.Bottom(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            data.Bottom = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);

            window.AnzeigePanel.Focus();
        }

        #endregion

        #region D2

        /// <summary>
        /// Sets data.D2. The upper bound in the hint comes from Messauflösung.Dmax with the device
        /// point count cast to int, data.Verk, data.F1 and data.F2, and it is computed once before
        /// the loop.
        /// </summary>
        public static void D2TextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (Abbruch(data, window, systemFarben)) return;

            var d2Max = $"{Messauflösung.Dmax((int) data.Messgerät.Messpunkte, data.Verk, data.F1, data.F2)} m";
            // The interpolated {0} is a constant, so the lower bound always reads 0.
            var d2Range = $" D2 {0} {GlobalTranslatorService.Translate("bis")} {d2Max}";

            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, d2Range);
                fertigesFenster.Title = GlobalTranslatorService.Translate("D2 Eingabe");
                fertigesFenster.ShowDialog();
                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window)) return;
            } while (ParameterPrüfungAufFehler.D2prüfen(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            data.D2 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region Verk

        /// <summary>
        /// Sets data.Verk. The bounds 0,04 and 1,00 in the hint are fixed text; whether a value is
        /// accepted is decided only by ParameterPrüfungAufFehler.Verk.
        /// </summary>
        public static void VerkTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (Abbruch(data, window, systemFarben)) return;
            var verkRange =
                $"{GlobalTranslatorService.Translate("Verk.")} {"0,04"} {GlobalTranslatorService.Translate("bis")} {" 1,00"}";
            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, verkRange);
                fertigesFenster.Title = GlobalTranslatorService.Translate("Verk Eingabe");
                fertigesFenster.ShowDialog();

                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window)) return;
            } while (ParameterPrüfungAufFehler.Verk(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            data.Verk = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region DBm

        /// <summary>
        /// Sets data.DBM through ParameterPrüfungAufFehler.DBmTest; the hint 0,00 to 1,00 dB is
        /// fixed text.
        /// </summary>
        public static void DbmTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (Abbruch(data, window, systemFarben)) return;
            var dbmRange = $" dB/m. {"0,00 "} {GlobalTranslatorService.Translate("bis")} {" 1,00"} dB";
            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, dbmRange);
                fertigesFenster.Title = GlobalTranslatorService.Translate("dB/m Eingabe");
                fertigesFenster.ShowDialog();
                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window)) return;
            } while (ParameterPrüfungAufFehler.DBmTest(data, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            data.DBM = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region CLMittelungF1


        /// <summary>
        /// Sets data.CLMittelungF1. The prefix is "Split" unless the mode is CL, where the
        /// translated "Ø" is used. The hint spans data.F1 up to the current data.CLMittelungF2.
        /// </summary>
        public static void CLMittelungF1TextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (Abbruch(data, window, systemFarben)) return;
            var modusFormat = "Split";
            if (data.Enums.MessModus == MessmodusEnums.Modus.CL)
                modusFormat = GlobalTranslatorService.Translate("Ø");
            var clMitTelungF1 =
                $"{modusFormat} {GlobalTranslatorService.Translate("F1")} {data.F1} {GlobalTranslatorService.Translate("bis")} {data.CLMittelungF2} MHz";
            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, clMitTelungF1);
                // The prefix is joined to the translated title without a space.
                fertigesFenster.Title = modusFormat + GlobalTranslatorService.Translate("F1 Eingabe");
                fertigesFenster.ShowDialog();

                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window)) return;
            } while (ParameterPrüfungAufFehler.CLMittelungF1(data,
                double.Parse(fertigesFenster.Ausgabe, m_cultureDeu), systemFarben));

            data.CLMittelungF1 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region CLMittelungF2

        /// <summary>
        /// Counterpart for data.CLMittelungF2. Outside CL mode the prefix is empty rather than
        /// "Split". The hint begins at the current CLMittelungF2 and ends at data.F2.
        /// </summary>
        public static void CLMittelungF2TextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (Abbruch(data, window, systemFarben)) return;
            var modusFormat = "";
            if (data.Enums.MessModus == MessmodusEnums.Modus.CL)
                modusFormat = GlobalTranslatorService.Translate("Ø");
            var clmittelungF1 =
                $"{modusFormat} {GlobalTranslatorService.Translate("F2")} {data.CLMittelungF2} {GlobalTranslatorService.Translate("bis")} {data.F2} MHz";
            ZehnerTastatur fertigesFenster;
            do
            {
                fertigesFenster = new ZehnerTastatur(systemFarben, clmittelungF1);
                fertigesFenster.Title = modusFormat + GlobalTranslatorService.Translate("F2 Eingabe");
                fertigesFenster.ShowDialog();

                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window)) return;
            } while (ParameterPrüfungAufFehler.CLMittelungF2(data,
                double.Parse(fertigesFenster.Ausgabe, m_cultureDeu), systemFarben));

            data.CLMittelungF2 = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
        }

        #endregion

        #region Marker

        /// <summary>
        /// Reads a marker position in the unit of the current mode, turns it into a point index for
        /// the active marker, and stores the typed value in data.MarkerPosition.
        /// </summary>
        public static void MarkerPositionTextBox(Data data, Window window, MarkerLimit markerLimit,
            Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Returns without a dialog when data.KalOn is false or settings are being read.
            if (AbbruchCalOffUndSettingsEinlesen(data)) return;

            string modus, f1, f2;
            ZehnerTastatur fertigesFenster;

            do
            {
                // Reset on each pass. The switch below always sets all three, and the later switch
                // matches modus against exactly "m", "ns" or "MHz".
                f1 = "";
                f2 = "";
                modus = "";

                switch (data.Enums.MessModus)
                {
                    case MessmodusEnums.Modus.Transmission:
                        modus = "MHz";
                        f1 = data.F1.ToString();
                        f2 = data.F2.ToString();
                        break;
                    // The upper bound in ns is D2 / (c · Verk · 100) · 1e11, which equals D2 / (c
                    // · Verk) · 1e9. Example: D2 = 30 m and Verk = 1 give about 100.07, which goes
                    // through KommastellenAbschneiden.Abschneiden with 0.
                    case MessmodusEnums.Modus.Time:
                        modus = "ns";
                        f1 = "0";
                        f2 = KommastellenAbschneiden
                            .Abschneiden(data.D2 / (2.99792458E+08 * (data.Verk * 100)) * 1e+11, 0)
                            .ToString();
                        break;
                    case MessmodusEnums.Modus.DTF:
                        modus = "m";
                        f1 = "0";
                        f2 = data.D2.ToString();
                        break;
                    // Any mode other than Transmission, Time and DTF lands here and uses the F1 to
                    // F2 span, labelled MHz.
                    default:
                        modus = "MHz";
                        f1 = data.F1.ToString();
                        f2 = data.F2.ToString();
                        break;
                }

                var markerRange = GlobalTranslatorService.Translate("Pos. von ") + f1 + " " +
                                  GlobalTranslatorService.Translate("bis") + " " + f2 + modus;
                fertigesFenster = new ZehnerTastatur(systemFarben, markerRange);
                fertigesFenster.Title = GlobalTranslatorService.Translate("Position eingeben");
                fertigesFenster.ShowDialog();


                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window))
                    return;
                // Point index for the active marker; the unit switch below picks the span it is
                // measured against.
                int markerPosition = 0;
                switch (modus)
                {
                    case "m":
                        // For metres the span is 0 to D2, spread over the device point count.
                        markerPosition = Umrechnungen.WertNachPoint(0, data.D2,
                            double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                            (double) (int) data.Messgerät.Messpunkte);
                        break;
                    case "ns":
                        // For nanoseconds the span ends at D2 / (Verk · c) · 1e9, the same end
                        // value the hint was built from before truncation.
                        markerPosition = Umrechnungen.WertNachPoint(0,
                            data.D2 / (data.Verk * 2.99792458E+08) * 1e+09,
                            double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                            (double) (int) data.Messgerät.Messpunkte);
                        break;
                    case "MHz":
                        // Transmission counts MesspunkteTransmission points, and the other
                        // frequency modes count Messpunkte.
                        if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                            markerPosition = Umrechnungen.WertNachPoint((int) data.Messgerät.MesspunkteTransmission,
                                data.F1, data.F2, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu));
                        else
                            markerPosition = Umrechnungen.WertNachPoint((int) data.Messgerät.Messpunkte, data.F1,
                                data.F2, double.Parse(fertigesFenster.Ausgabe, m_cultureDeu));
                        break;
                }

                // Written on each pass before ParameterPrüfungAufFehler.Markereingabe runs. A
                // cancel on a later pass returns without resetting this slot.
                markerLimit.MarkerDaten.MarkerPointPosition[markerLimit.MarkerDaten.AktiverMarker] = markerPosition;
            } while (ParameterPrüfungAufFehler.Markereingabe(data,
                double.Parse(fertigesFenster.Ausgabe, m_cultureDeu),
                systemFarben));

            // Set only after the check accepted the value, unlike the point index above.
            data.MarkerPosition = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);

            window.AnzeigePanel.Focus();

            // Reached only after an accepted entry; both cancel paths return before this flag is
            // set.
            data.KeinMessgeräteParameter = true;
        }

        #endregion

        #region LimitHöhe

        /// <summary>
        /// Sets data.LimitHöhe. In VSWR the hint shows Bottom rounded to one decimal and Top
        /// rounded to a whole number. Math.Round sends halves to the even neighbour, so a Top of
        /// 2.5 shows as 2. Other modes show the device Bottom and Top in dB.
        /// </summary>
        public static void LimitHöheTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (AbbruchCalOffUndSettingsEinlesen(data)) return;
            string limitHöhe;
            ZehnerTastatur fertigesFenster;

            do
            {
                // The hint is rebuilt on each pass, so it reflects Data as it stands when the
                // keypad reopens.
                if (data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
                    limitHöhe =
                        $"{GlobalTranslatorService.Translate("Höhe von")} {Math.Round(data.Bottom, 1)} {GlobalTranslatorService.Translate("bis")} {Math.Round(data.Top)} VSWR";
                else
                    limitHöhe =
                        $"{GlobalTranslatorService.Translate("Höhe von")} {data.Messgerät.Bottom} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.Top} dB";
                fertigesFenster = new ZehnerTastatur(systemFarben, limitHöhe);
                fertigesFenster.Title = GlobalTranslatorService.Translate("Limit Eingabe");
                fertigesFenster.ShowDialog();
                if (EingabeFeldAbbruch(fertigesFenster.Ausgabe, window)) return;
            } while (ParameterPrüfungAufFehler.LimitHöhe(data,
                double.Parse(fertigesFenster.Ausgabe, m_cultureDeu), systemFarben));

            data.LimitHöhe = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            // In VSWR the same number is also stored in VswrZwischenspeichern.
            if (data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
                data.VswrZwischenspeichern = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();
            data.KeinMessgeräteParameter = true;
        }

        #endregion

        #region LimitStart

        /// <summary>
        /// Unlike the other entries, the candidate is written into data.LimitStart before
        /// ParameterPrüfungAufFehler.LimitStart runs, so Data already holds it during the check. A
        /// rejection restores the earlier value and reopens the keypad.
        /// </summary>
        public static void LimitStartTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (AbbruchCalOffUndSettingsEinlesen(data)) return;
            string limitBereich;
            ZehnerTastatur fertigesFenster;

            do
            {
                switch (data.Enums.MessModus)
                {
                    case MessmodusEnums.Modus.DTF:
                        limitBereich =
                            $"{GlobalTranslatorService.Translate("Start")} {0} {GlobalTranslatorService.Translate("bis")} {data.D2} m";
                        break;
                    case MessmodusEnums.Modus.Time:
                        // Time hint example: D2 = 30 m and Verk = 0,66 give about 151.62 ns, which
                        // goes through KommastellenAbschneiden.Abschneiden with one digit.
                        limitBereich =
                            $"{GlobalTranslatorService.Translate("Start")} {0} {GlobalTranslatorService.Translate("bis")} {KommastellenAbschneiden.Abschneiden(data.D2 / (data.Verk * 2.99792458E+08) * 1e+09, 1)} ns";
                        break;
                    // For frequency modes the hint shows the current data.F1 to data.F2, whereas
                    // LimitStopTextBox shows the device limits.
                    default:
                        limitBereich =
                            $"{GlobalTranslatorService.Translate("Start")} {data.F1} {GlobalTranslatorService.Translate("bis")} {data.F2} MHz";
                        break;
                }

                fertigesFenster = new ZehnerTastatur(systemFarben, limitBereich);

                fertigesFenster.Title = GlobalTranslatorService.Translate("Start Eingabe");
                fertigesFenster.ShowDialog();
                // Snapshot taken after the dialog closes and before the candidate is written, so
                // it holds the value from before this pass.
                double LimitStartGrenzeUrsprung = data.LimitStart;
                // Empty input returns here without refocusing the display panel. After an earlier
                // rejection, data.LimitStart has already been restored at this point.
                if (fertigesFenster.Ausgabe == string.Empty) return;
                data.LimitStart = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);

                // A false result means accepted, so the loop ends with the candidate kept in Data.
                if (!ParameterPrüfungAufFehler.LimitStart(data,
                    double.Parse(fertigesFenster.Ausgabe, m_cultureDeu), systemFarben))
                    break;

                // Rejected: the pre-written value is undone before the keypad opens again.
                data.LimitStart = LimitStartGrenzeUrsprung;
            } while (true);

            // Requests a redraw once the accepted start value is in place.
            window.InvalidateVisual();
            data.LimitStart = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);

            window.AnzeigePanel.Focus();


            data.KeinMessgeräteParameter = true;
        }

        #endregion

        #region LimitStop

        /// <summary>
        /// Sets data.LimitStop with the usual check-then-assign loop. For frequency modes the hint
        /// shows data.Messgerät.F1 to F2 rather than the current sweep.
        /// </summary>
        public static void LimitStopTextBox(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (AbbruchCalOffUndSettingsEinlesen(data)) return;
            string limitBereich;
            ZehnerTastatur fertigesFenster;

            do
            {
                switch (data.Enums.MessModus)
                {
                    case MessmodusEnums.Modus.DTF:
                        limitBereich =
                            $"{GlobalTranslatorService.Translate("Stop")} {0} {GlobalTranslatorService.Translate("bis")} {data.D2} m";
                        break;
                    case MessmodusEnums.Modus.Time:
                        limitBereich =
                            $"{GlobalTranslatorService.Translate("Stop")} {0} {GlobalTranslatorService.Translate("bis")} {KommastellenAbschneiden.Abschneiden(data.D2 / (data.Verk * 2.99792458E+08) * 1e+09, 1)} ns";
                        break;
                    default:
                        limitBereich =
                            $"{GlobalTranslatorService.Translate("Stop")} {data.Messgerät.F1} {GlobalTranslatorService.Translate("bis")} {data.Messgerät.F2} MHz";
                        break;
                }

                fertigesFenster = new ZehnerTastatur(systemFarben, limitBereich);
                fertigesFenster.Title = GlobalTranslatorService.Translate("Stop Eingabe");
                fertigesFenster.ShowDialog();
                // Empty input returns without refocusing the panel, unlike the EingabeFeldAbbruch
                // path.
                if (fertigesFenster.Ausgabe == string.Empty) return;
            } while (ParameterPrüfungAufFehler.LimitStop(data,
                double.Parse(fertigesFenster.Ausgabe, m_cultureDeu), systemFarben));

            data.LimitStop = double.Parse(fertigesFenster.Ausgabe, m_cultureDeu);
            window.AnzeigePanel.Focus();

            data.KeinMessgeräteParameter = true;
        }

        #endregion

        #region Abbruchfunktionen

        /// <summary>
        /// Returns true exactly when data.SettingsEinlesen is set, which tells the caller to skip
        /// the dialog.
        /// </summary>
        private static bool Abbruch(Data data, Window window, Calvitro.Gamma.ThemeDark systemFarben)
        {
            if (data.SettingsEinlesen) return true;
            return false;
        }

        /// <summary>
        /// Same test as Abbruch, on data.SettingsEinlesen alone.
        /// </summary>
        private static bool AbbruchBackroundserviceUndEinlesen(Data data, Window window)
        {
            if (data.SettingsEinlesen) return true;
            return false;
        }

        /// <summary>
        /// Calibration is tested first: with data.KalOn false the result is true whatever
        /// SettingsEinlesen holds. Otherwise the result follows SettingsEinlesen.
        /// </summary>
        private static bool AbbruchCalOffUndSettingsEinlesen(Data data)
        {
            if (!data.KalOn) return true;
            if (data.SettingsEinlesen) return true;

            return false;
        }

        /// <summary>
        /// Treats an empty keypad result as cancel: focus returns to the display panel, and true
        /// tells the caller to leave Data unchanged. Only the empty string counts; any other text
        /// goes on to double.Parse.
        /// </summary>
        private static bool EingabeFeldAbbruch(string ausgabe, Window window)
        {
            if (ausgabe == "")
            {
                window.AnzeigePanel.Focus();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Die Datenbank ist mit Kommastellen '.' ausgelegt vom RTL Messpanel kommt es zu Wertewiedergabe mit Komma ',' 
        /// Um die Werte korrekt in das Parameter fenster auszulesen  und auch um die werte in die Datenbank einzufügen muss ein ander CultureInfo
        /// </summary>
        private static CultureInfo m_cultureDeu = CultureInfo.CreateSpecificCulture("de-de");

        #endregion
    }
}
