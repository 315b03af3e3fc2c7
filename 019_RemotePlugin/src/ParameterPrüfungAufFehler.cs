/*
 * Checks typed entries for frequencies, the CL averaging span, distance D2, attenuation, display
 * scale, velocity factor, marker position and limit bounds before they are taken over. Each public
 * method returns true when the entry must be refused, and by then a modal message box has already
 * been shown. The four frequency checks get the first failing rule's message from a private test
 * and show it through FehlerFeststellen with a frequency prefix. The other checks go through
 * FehlerFensterAbbruch: D2prüfen, DBmTest and Verk show a dialog for each failing bound, while the
 * rest keep one message and show it once. Most rules compare the entered value with values already
 * stored in Data and with the device limits in data.Messgerät, so a stored value that is out of
 * range can make a new entry fail.
 */
using System;


namespace Remote_Plugin
{
    public static class ParameterPrüfungAufFehler
    {

        
        // Fehler Test für F1
        private static string FrequenzFehlerTestF1(Data data, double f1)
        {
            // Checks run in order and the first failing rule returns its message; the empty string
            // means the value is valid. The second comparison already covers the third, so the
            // third never returns.
            if (f1 == data.F2)
                return Calvitro.GlobalTranslatorService.Translate("F1 = F2","","de");
            // Equality was caught just above, so this returns only for an entry strictly above the
            // stored F2; e.g. F2 1000 and an entry of 1200 stop here.
            if (f1 > data.F2)
                return Calvitro.GlobalTranslatorService.Translate("F1 größer als F2","","de");
            if (data.F2 < f1)
                return Calvitro.GlobalTranslatorService.Translate("F2 kleiner als F1","","de");
            // The device minimum comes from MessgeräteParameterZuweisen, e.g. 150 for an MS46121A,
            // so an entry of 100 is refused there.
            if (f1 < data.Messgerät.F1)
                return Calvitro.GlobalTranslatorService.Translate("F1 kleiner als Geräte Min Freq.","","de");
            // Checks the stored F2, not the entered value, so an F1 entry can be refused because
            // of an F2 that was already out of range.
            if (data.F2 > data.Messgerät.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 größer als Geräte Max Freq.","","de"); 
            // Mode rules run only after every general rule has passed; modes other than Cable and
            // CL add nothing.
            switch (data.Enums.MessModus)
            {
                // Example: stored F2 1000 and entered f1 950 give a span of 50, below 100, so the
                // entry is refused.
                case MessmodusEnums.Modus.Cable:
                    // In Cable mode the span F2 - F1 must be at least 100 in the units of the
                    // frequency values.
                    if ((data.F2 - f1) < 100) return Calvitro.GlobalTranslatorService.Translate("Zu geringe Frequenzbreite","","de");
                    break;
                case MessmodusEnums.Modus.CL:
                    // In CL mode the averaging span must lie inside F1..F2 and within the
                    // instrument limits, with CLMittelungF1 strictly below CLMittelungF2.
                    if (data.CLMittelungF1 == data.CLMittelungF2)
                        return Calvitro.GlobalTranslatorService.Translate("F1 Span = F2 Span","","de");
                    // Compares only stored values, so the entered f1 cannot clear this message.
                    if (data.CLMittelungF2 > data.F2)
                        return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als F2","","de");
                    // The entered F1 may not lie above the start of the averaging span; e.g.
                    // CLMittelungF1 500 and f1 600 are refused.
                    if (f1 > data.CLMittelungF1)
                        return Calvitro.GlobalTranslatorService.Translate("F1 größer als F1 Span","","de");
                    if (data.CLMittelungF1 > data.CLMittelungF2)
                        return Calvitro.GlobalTranslatorService.Translate("F1 Span größer als F2 Span","","de");
                    if (data.CLMittelungF2 < data.CLMittelungF1)
                        return Calvitro.GlobalTranslatorService.Translate("F2 Span kleiner als F1 Span","","de");
                    // The averaging span is also held to the device range, not only to F1..F2.
                    if (data.CLMittelungF1 < data.Messgerät.F1)
                        return Calvitro.GlobalTranslatorService.Translate("F1 Span kleiner als Geräte Min.","","de");
                    if (data.CLMittelungF2 > data.Messgerät.F2)
                        return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als Geräte Max.","","de"); 
                    break; 
                
            } 
            // FehlerFeststellen reads the empty string as no error, so F1 then returns false
            // without a dialog.
            return String.Empty;
        }
        
        
        // Fehler Test für F2
        private static string FrequenzFehlerTestF2(Data data, double f2)
        {
            // Mirrors the F1 test with roles swapped: the entered f2 is compared against the
            // stored F1.
            if (data.F1 == f2)
                return Calvitro.GlobalTranslatorService.Translate("F1 = F2","","de");
            if (data.F1 > f2)
                return Calvitro.GlobalTranslatorService.Translate("F1 größer als F2","","de");
            if (f2 < data.F1)
                return Calvitro.GlobalTranslatorService.Translate("F2 kleiner als F1","","de");
            // The stored F1 is checked against the device minimum, so an F1 already below it
            // blocks any F2 entry.
            if (data.F1 < data.Messgerät.F1)
                return Calvitro.GlobalTranslatorService.Translate("F1 kleiner als Geräte Min Freq.","","de");
            // The device maximum is 4000 or 6000 for the devices set in
            // MessgeräteParameterZuweisen; e.g. 5000 fails on a 4000 device.
            if (f2 > data.Messgerät.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 größer als Geräte Max Freq.","","de");
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.Cable:
                    // Example: stored F1 100 and entered f2 150 give a span of 50 and are refused.
                    if ((f2 - data.F1) < 100) return Calvitro.GlobalTranslatorService.Translate("Zu geringe Frequenzbreite","","de");
                    break;
                case MessmodusEnums.Modus.CL:
                    if (data.CLMittelungF1 == data.CLMittelungF2)
                        return Calvitro.GlobalTranslatorService.Translate("F1 Span = F2 Span","","de");
                    // The new F2 may not fall below the end of the averaging span; e.g.
                    // CLMittelungF2 3000 and f2 2500 are refused.
                    if (data.CLMittelungF2 > f2)
                        return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als F2","","de");
                    // Compares only stored values, so a start of the averaging span below F1
                    // blocks the F2 entry.
                    if (data.F1 > data.CLMittelungF1)
                        return Calvitro.GlobalTranslatorService.Translate("F1 größer als F1 Span","","de");
                    if (data.CLMittelungF1 > data.CLMittelungF2)
                        return Calvitro.GlobalTranslatorService.Translate("F1 Span größer als F2 Span","","de");
                    if (data.CLMittelungF2 < data.CLMittelungF1)
                        return Calvitro.GlobalTranslatorService.Translate("F2 Span kleiner als F1 Span","","de");
                    if (data.CLMittelungF1 < data.Messgerät.F1)
                        return Calvitro.GlobalTranslatorService.Translate("F1 Span kleiner als Geräte Min.","","de");
                    if (data.CLMittelungF2 > data.Messgerät.F2)
                        return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als Geräte Max.","","de");
                    break; 
            } 
            // Empty means valid, as in the F1 test.
            return String.Empty;

        }
        
        
        
        // Fehler Test für F1 alias CL-Mittelung - für CL Modus
        private static string FrequenzFehlerTestCLMittelungF1(Data data, double f1Split)
        {
            // The entered f1Split is checked only after the stored F1/F2 pair is valid, so an
            // existing frequency error blocks this entry.
            if (data.F1 > data.F2)
                return Calvitro.GlobalTranslatorService.Translate("F1 größer als F2","","de");
            if (data.F2 < data.F1)
                return Calvitro.GlobalTranslatorService.Translate("F2 kleiner als F1","","de");
            if (data.F1 < data.Messgerät.F1)
                return Calvitro.GlobalTranslatorService.Translate("F1 kleiner als Geräte Min Freq.","","de");
            if (data.F2 > data.Messgerät.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 größer als Geräte Max Freq.","","de");
            // The entered start may not equal the stored end of the averaging span, which would
            // leave nothing to average.
            if (f1Split == data.CLMittelungF2)
                return Calvitro.GlobalTranslatorService.Translate("F1 Span = F2 Span","","de");
            // Stored end against stored F2; the entry does not change this outcome.
            if (data.CLMittelungF2 > data.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als F2","","de");
            // Example: F1 100 and an entered start of 80 are refused because the span would begin
            // below the sweep.
            if (data.F1 > f1Split)
                return Calvitro.GlobalTranslatorService.Translate("F1 größer als F1 Span","","de");
            // A start above the stored end is refused; the next rule tests the same order from the
            // other side.
            if (f1Split > data.CLMittelungF2)
                return Calvitro.GlobalTranslatorService.Translate("F1 Span größer als F2 Span","","de");
            if (data.CLMittelungF2 < f1Split)
                return Calvitro.GlobalTranslatorService.Translate("F2 Span kleiner als F1 Span","","de");
            // The entered start is checked last against the device minimum.
            if (f1Split < data.Messgerät.F1) 
                return Calvitro.GlobalTranslatorService.Translate("F1 Span kleiner als Geräte Min.","","de");
            if (data.CLMittelungF2 > data.Messgerät.F2)  
                return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als Geräte Max.","","de");     
            
            
            // Reached only when all rules pass; the caller then shows no dialog.
            return String.Empty;
        
        }
        
        // Fehler Test für CLMittelungF2 - für CL Modus
        private static string FrequenzFehlerTestCLMittelungF2(Data data, double f2Split)
        {
            // The stored sweep F1..F2 is validated first, as in the averaging start test.
            if (data.F1 > data.F2)
                return Calvitro.GlobalTranslatorService.Translate("F1 größer als F2","","de");
            if (data.F2 < data.F1)
                return Calvitro.GlobalTranslatorService.Translate("F2 kleiner als F1","","de");
            if (data.F1 < data.Messgerät.F1)
                return Calvitro.GlobalTranslatorService.Translate("F1 kleiner als Geräte Min Freq.","","de");
            if (data.F2 > data.Messgerät.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 größer als Geräte Max Freq.","","de");
            // The entered end may not equal the stored start of the averaging span.
            if (data.CLMittelungF1 == f2Split)
                return Calvitro.GlobalTranslatorService.Translate("F1 Span = F2 Span","","de");
            // Example: F2 4000 and an entered end of 4100 are refused here.
            if (f2Split > data.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als F2","","de");
            // Compares only stored values, so an averaging start below F1 blocks this entry too.
            if (data.F1 > data.CLMittelungF1)
                return Calvitro.GlobalTranslatorService.Translate("F1 größer als F1 Span","","de");
            // A stored start above the entered end is refused; e.g. CLMittelungF1 800 and f2Split
            // 600.
            if (data.CLMittelungF1 > f2Split)
                return Calvitro.GlobalTranslatorService.Translate("F1 Span größer als F2 Span","","de");
            if (f2Split < data.CLMittelungF1)
                return Calvitro.GlobalTranslatorService.Translate("F2 Span kleiner als F1 Span","","de");
            if (data.CLMittelungF1 < data.Messgerät.F1)
                return Calvitro.GlobalTranslatorService.Translate("F1 Span kleiner als Geräte Min.","","de");
            // The entered end is also held to the device maximum.
            if (f2Split > data.Messgerät.F2)
                return Calvitro.GlobalTranslatorService.Translate("F2 Span größer als Geräte Max.","","de");
            
            // Empty string means the averaging end is accepted.
            return String.Empty;
        
        }
        
        
        
        
        /// <summary>
        /// Returns true when the entry must be rejected; an error dialog has then already been
        /// shown.
        /// </summary>
        public static bool D2prüfen(Data data, double d2, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Stays false unless a failing rule sets it through FehlerFensterAbbruch.
            bool abbruch = false;
            // Longest D2 the sweep allows: 150 * points * velocity factor / (F2 - F1). Example:
            // 1001 points, Verk 0.66, span 1000 → 150 * 1001 * 0.66 / 1000 ≈ 99.1. A span of zero
            // divides by zero and yields infinity, so the upper check never fires then.
            double point = ((150 * data.Messgerät.Messpunkte) * data.Verk) / (data.F2 - data.F1); 
            
            // Both checks may fire, each showing its own dialog.
            if (d2 > point) FehlerFensterAbbruch(ref abbruch, "Achtung D2 länger als Max", systemFarben);
            // Lower bound of 1; e.g. an entry of 0.5 shows this dialog and is refused.
            if (d2 < 1) FehlerFensterAbbruch(ref abbruch, "Achtung D2 zu kurz", systemFarben);
            // True if either bound failed; both dialogs may have been shown before this returns.
            return abbruch;
        }
         
        /// <summary>
        /// Returns true when the attenuation per metre lies outside the accepted range; each
        /// failing bound shows its own dialog.
        /// </summary>
        public static bool DBmTest(Data data, double dBProMeter, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;
            // Valid attenuation is 0 to 1 inclusive.
            if (dBProMeter > 1) FehlerFensterAbbruch(ref abbruch, "Achtung Dämpfung zu groß", systemFarben);
            // Cannot fire together with the upper bound, so at most one dialog appears here.
            if (dBProMeter < 0) FehlerFensterAbbruch(ref abbruch, "Achtung negative Dämpfung \nnicht zulässig", systemFarben); 
            return abbruch;
        }
        
        
        
        /// <summary>
        /// Checks the entered top of the display scale against the stored Bottom and the mode's
        /// limits; one dialog is shown with the last matching message.
        /// </summary>
        public static bool Top(Data data, double top, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;
            string fehler;
            // VSWR and Transmission have their own rules; every other mode uses the device's dB
            // range.
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.VSWR:
                    fehler = "";
                    // Each later check overwrites fehler, so when several rules fail only the last
                    // matching message is shown; the order of these lines sets which message wins.
                    if (top > 10) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top zu groß","","de");
                    if (top < 1) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top zu klein","","de");
                    // Checks the stored Bottom, so a Bottom below 1 refuses any Top entry in VSWR.
                    if (data.Bottom < 1) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Bottom < 1","","de");
                    // Example: Top 3 and stored Bottom 5 end with this message unless a later rule
                    // matches.
                    if (data.Bottom > top) fehler = Calvitro.GlobalTranslatorService.Translate("Bottom > Top","","de");
                    // Top 1 passes both range rules above, so only this rule refuses it.
                    if (top == 1) fehler = Calvitro.GlobalTranslatorService.Translate("Top = 1","","de");
                    // Runs last and wins; e.g. Top 1 and Bottom 1 show this message instead of the
                    // one above.
                    if (top == data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Top = data.Bottom","","de");
                    FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
                    break;    
                // Uses the separate transmission limits, set to 0 and -100 in
                // MessgeräteParameterZuweisen.
                case MessmodusEnums.Modus.Transmission:
                    fehler = "";
                    if (top == data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top = Bottom","","de");
                    if (top < data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top < Bottom","","de");
                    if (top > data.Messgerät.TransmissionTop) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top > Max Wert","","de");
                    // Checks the stored Bottom, so a Bottom already below the device minimum
                    // refuses any Top entry.
                    if (data.Bottom < data.Messgerät.TransmissionButtom) fehler =  Calvitro.GlobalTranslatorService.Translate("Achtung  Bottom < Min Wert","","de"); 
                    FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
                    break;    // Transmission
                // Uses the device's dB range, set to 0 and -60 in MessgeräteParameterZuweisen.
                default:
                    fehler = "";
                    if (top == data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top = Bottom","","de");
                    if (top < data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top < Bottom","","de");
                    // Example: an entered Top of 5 above a device Top of 0 is refused.
                    if (top > data.Messgerät.Top) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top > Max Wert","","de");
                    if (data.Bottom < data.Messgerät.Bottom) fehler =  Calvitro.GlobalTranslatorService.Translate("Achtung  Bottom < Min Wert","","de"); 
                    // An empty message shows no dialog and leaves abbruch false.
                    FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
                    break;
                }
            return abbruch;
        }
        
        
        /// <summary>
        /// Mirrors Top with the entered bottom and the stored Top; one dialog shows the last
        /// matching message.
        /// </summary>
        public static bool Bottom(Data data, double bottom, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;
            string fehler;
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.VSWR:
                    fehler = "";
                    // Here the upper VSWR limit for Top is 50, while Top() allows at most 10; the
                    // same Top value can pass here and fail there.
                    if (data.Top > 50) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top zu groß","","de");
                    if (data.Top < 1) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top zu klein","","de");
                    // Example: an entered bottom of 0.5 gives this message unless a later rule
                    // replaces it.
                    if (bottom < 1) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Bottom < 1","","de");
                    // Example: bottom 12 with stored Top 10 ends with this message.
                    if (bottom > data.Top) fehler = Calvitro.GlobalTranslatorService.Translate("Bottom > Top","","de");
                    if (data.Top == 1) fehler = Calvitro.GlobalTranslatorService.Translate("Top = 1","","de");
                    // Runs last, so an equal Top and bottom outranks every message above.
                    if (data.Top == bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Top = data.Bottom","","de");
                    FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
                    break;    
                case MessmodusEnums.Modus.Transmission:
                    fehler = "";
                    if (data.Top == bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top = Bottom","","de");
                    if (data.Top < bottom)  fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top < Bottom","","de");
                    // Checks the stored Top, so a Top already above the transmission maximum
                    // refuses any Bottom entry.
                    if (data.Top > data.Messgerät.TransmissionTop) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top > Max Wert","","de");
                    // Example: bottom -110 below the device minimum of -100 is refused.
                    if (bottom < data.Messgerät.TransmissionButtom) fehler =  Calvitro.GlobalTranslatorService.Translate("Achtung Bottom < Min Wert","","de"); 
                    FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
                    break;    // Transmission
                default:
                    fehler = "";
                    if (data.Top == bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top = Bottom","","de");
                    if (data.Top < bottom)  fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top < Bottom","","de");
                    // Stored Top against the device maximum; the entry cannot clear it.
                    if (data.Top > data.Messgerät.Top) fehler = Calvitro.GlobalTranslatorService.Translate("Achtung Top > Max Wert","","de");
                    // Example: bottom -70 below a device Bottom of -60 is refused.
                    if (bottom < data.Messgerät.Bottom) fehler =  Calvitro.GlobalTranslatorService.Translate("Achtung Bottom < Min Wert","","de"); 
                    FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
                    break;
                }
            return abbruch;
        }
        
 
       /// <summary>
       /// Each failing bound shows its own dialog; e.g. 0.66 passes both checks.
       /// </summary>
       public static bool Verk(Data data, double verkürzungsFaktor, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;

            // Valid velocity factor is 0.3 to 1 inclusive.
            if (verkürzungsFaktor > 1) FehlerFensterAbbruch(ref abbruch, " Achtung Verk. Faktor > 1", systemFarben);
            // A factor of 0 is refused here before it can reach the divisions in D2prüfen and
            // Markereingabe.
            if (verkürzungsFaktor < 0.3) FehlerFensterAbbruch(ref abbruch, " Achtung Verkürzungsfaktor \n zu klein", systemFarben);
            return abbruch;
          
        }
        
        
       /// <summary>
       /// Checks the marker position in the unit of the current X axis; only the last matching
       /// message is shown.
       /// </summary>
       public static bool Markereingabe(Data data, double markerPosition, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;
            string fehler = "";
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.Time:
                    // Converts the cable length D2 into one-way travel time in nanoseconds using
                    // the speed of light times the velocity factor. Example: D2 = 100, Verk = 0.66
                    // → 100 / (0.66 * 299792458) * 1e9 ≈ 505.4 ns. Verk of 0 gives infinity.
                    double point = ((data.D2 / (data.Verk * 299792458.0)) * 1000000000);
                    // Below zero and above the end cannot both hold, so at most one of these two
                    // messages is set.
                    if (markerPosition < 0) fehler = Calvitro.GlobalTranslatorService.Translate("Marker Pos. < 0 ns","","de");
                    // MarkerHelfer uses the same travel time as the end of the Time axis, so an
                    // accepted position lies on the plotted range.
                    if (markerPosition > point) fehler = Calvitro.GlobalTranslatorService.Translate("Marker Pos. > Max ns","","de");
                    break; 
                // In Cable mode the position is a distance in metres from 0 to D2.
                case MessmodusEnums.Modus.Cable:
                    if (markerPosition < 0) fehler = Calvitro.GlobalTranslatorService.Translate("Marker Pos. < 0 m","","de");
                    if (markerPosition > data.D2) fehler = Calvitro.GlobalTranslatorService.Translate("Marker Pos. > D2","","de");
                    break;
                default:
                    // In frequency modes the marker must lie within F1..F2.
                    if (markerPosition < data.F1) fehler = Calvitro.GlobalTranslatorService.Translate("Marker Pos. < F1","","de");
                    // Example: F1 100, F2 1000 and a marker at 1200 are refused.
                    if (markerPosition > data.F2) fehler = Calvitro.GlobalTranslatorService.Translate("Marker Pos. > F2","","de");
                    break; 
                }
            // A single call after the switch, so at most one dialog appears; an empty message
            // returns false.
            FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);    
            return abbruch;
        }
        
       /// <summary>
       /// Checks a limit line's height in the Y-axis unit of the current mode; the last matching
       /// message is shown.
       /// </summary>
       public static bool LimitHöhe(Data data, double limit, Calvitro.Gamma.ThemeDark systemFarben) 
        {
            bool abbruch = false;
            string fehler = ""; 
            // VSWR has no device bound here, only the current display scale.
            if (data.Enums.MessModus == MessmodusEnums.Modus.VSWR)
            {
                if (limit < data.Bottom) fehler =  Calvitro.GlobalTranslatorService.Translate("Limit < Bottom","","de");
                // Example: Bottom 1, Top 10 and a limit of 12 give this message.
                if (limit > data.Top)    fehler = Calvitro.GlobalTranslatorService.Translate("Limit > Top","","de");
            }
            else if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                // Either bound rejects: the limit must fit both the instrument range and the
                // current display scale.
                if (limit > data.Messgerät.TransmissionTop || limit > data.Top) fehler = Calvitro.GlobalTranslatorService.Translate("Limit > Max dB","","de");
                // Runs after the upper check, so a limit failing both would show only this
                // message.
                if (limit < data.Messgerät.TransmissionButtom || limit < data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Limit < Min dB","","de");
            }
            else
            {
                // Example: device Top 0, display Top -10 and a limit of -5 are refused by the
                // display bound.
                if (limit > data.Messgerät.Top || limit > data.Top) fehler = Calvitro.GlobalTranslatorService.Translate("Limit > Max dB","","de");
                if (limit < data.Messgerät.Bottom || limit < data.Bottom) fehler = Calvitro.GlobalTranslatorService.Translate("Limit < Min dB","","de");; 
            }
            // Empty message means the limit height is accepted without a dialog.
            FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
            return abbruch;
        }
        
        /// <summary>
        /// Checks where a limit begins on the X axis in the current mode's unit, then against the
        /// stored stop.
        /// </summary>
        public static bool LimitStart(Data data, double limitStart, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;
            string fehler = "";
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.Time:
                    // Same travel-time bound as Markereingabe; e.g. D2 100, Verk 0.66 gives about
                    // 505.4 ns.
                    double point = ((data.D2 / (data.Verk * 299792458.0)) * 1000000000);
                    if (limitStart > point) fehler = Calvitro.GlobalTranslatorService.Translate("Start > Max ns","","de");
                    if (limitStart < 0) fehler = Calvitro.GlobalTranslatorService.Translate("Start < 0 ns","","de"); 
                    break; 
                case MessmodusEnums.Modus.Cable:
                    if (limitStart < 0) fehler = Calvitro.GlobalTranslatorService.Translate("Start < 0 m","","de");
                    // Example: D2 50 and a start at 60 m are refused.
                    if (limitStart > data.D2) fehler = Calvitro.GlobalTranslatorService.Translate("Start > D2","","de"); 
                    break;
                default:
                    if (limitStart < data.F1) fehler = Calvitro.GlobalTranslatorService.Translate("Start < F1","","de");
                    // Example: F2 1000 and a start at 1100 are refused.
                    if (limitStart > data.F2) fehler = Calvitro.GlobalTranslatorService.Translate("Start > F2","","de");
                    break; 
                }
                
                // Only applies when a stop limit is set: a LimitStop of 0 counts as "not set", so
                // any start value passes this check then.
                if (limitStart > data.LimitStop && data.LimitStop != 0)
                {
                    // Set after the switch, so it replaces any range message from above.
                    fehler = Calvitro.GlobalTranslatorService.Translate("Lim start > Lim Stop","","de");
                }
                 
            // One dialog at most, showing the message that was set last.
            FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
            return abbruch;
        }
        
        /// <summary>
        /// Checks where a limit ends on the X axis in the current mode's unit; the last matching
        /// message is shown.
        /// </summary>
        public static bool LimitStop(Data data, double limitStop, Calvitro.Gamma.ThemeDark systemFarben)
        {
            bool abbruch = false;
            string fehler = "";
            
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.Time:
                    // Same travel-time bound as for the start.
                    double point = ((data.D2 / (data.Verk * 299792458.0)) * 1000000000);
                    if (limitStop < 0) fehler = Calvitro.GlobalTranslatorService.Translate("Stop < 0 ns","","de");
                    if (limitStop > point) fehler = Calvitro.GlobalTranslatorService.Translate("Stop > Max ns","","de");
                    // Within Time mode this message is always replaced by the general check after
                    // the switch, which tests the same condition.
                    if (limitStop < data.LimitStart) fehler = Calvitro.GlobalTranslatorService.Translate("Stop = Lim Start","","de"); 
                    break; 
                case MessmodusEnums.Modus.Cable:
                    if (limitStop < 0) fehler = Calvitro.GlobalTranslatorService.Translate("Stop < 0 m","","de");
                    // Example: D2 50 and a stop at 70 m are refused.
                    if (limitStop > data.D2) fehler = Calvitro.GlobalTranslatorService.Translate("Stop > D2","","de"); 
                    break;
                default:
                    if (limitStop < data.F1) fehler = Calvitro.GlobalTranslatorService.Translate("Stop < F1","","de");
                    // Example: F1 100 and a stop at 50 are refused.
                    if (limitStop > data.F2) fehler = Calvitro.GlobalTranslatorService.Translate("Stop > F2","","de");
                    break; 
                }
            // Applies in every mode and runs last, so a stop below the current start overrides any
            // range message from the switch.
            if (limitStop < data.LimitStart) fehler = Calvitro.GlobalTranslatorService.Translate("Stop < Lim Start","","de");
             
            // Empty message means the stop is accepted and false is returned.
            FehlerFensterAbbruch(ref abbruch, fehler, systemFarben);
            return abbruch;
        }
        
        // Test für F1 soll aufgerufen werden
        public static bool F1(Data data, double f1, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // True with a dialog already shown when the first failing rule of the F1 test gives a
            // message.
            return FehlerFeststellen(FrequenzFehlerTestF1(data, f1), systemFarben); 
        }
        
        public static bool F2(Data data, double f2, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Same path as F1, using the F2 rules.
            return FehlerFeststellen(FrequenzFehlerTestF2(data, f2), systemFarben); 
        }
        
        
        public static bool CLMittelungF1(Data data, double f1Split, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Applies the averaging start rules; the dialog carries the frequency prefix.
            return FehlerFeststellen(FrequenzFehlerTestCLMittelungF1(data, f1Split), systemFarben); 
        }
        
        public static bool CLMittelungF2(Data data, double f2Split, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Applies the averaging end rules in the same way.
            return FehlerFeststellen(FrequenzFehlerTestCLMittelungF2(data, f2Split), systemFarben); 
        }
        
        // Prüft, ob ein Fehler vorliegt, und zeigt ihn an
        private static bool FehlerFeststellen(string fehler, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Any non-empty message counts as an error; translated messages are assumed never to
            // be empty.
            if (fehler != "")
            {
                // Adds the frequency prefix before the modal dialog is shown.
                FrequenzFehlerFenster(fehler, systemFarben);
                return true;
            }
            return false;
        } 
        
        // Frequenzfehler-Fenster aufrufen
        private static void FrequenzFehlerFenster(string fehler, Calvitro.Gamma.ThemeDark systemFarben)
        {
             // Prefixes frequency messages so they can be told apart from other entry errors.
             FehlerFenster("Frequenzfehler: \n" + fehler, systemFarben);
        }
        
        // Fehlerfenster anzeigen
        private static void FehlerFenster(string fehler, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // Modal: blocks until the user closes the dialog, so validation pauses while it is
            // open.
            new ZendazaControls.MyMessageBox(fehler)
            {
               // The dialog takes its colours from the theme passed in by the caller.
               FarbeFestlegen = systemFarben,
               FontSize = 25
            }.ShowDialog();
        }
        
        // Fehlerfenster anzeigen und Abbruch setzen, falls ein Fehler vorliegt
        private static void FehlerFensterAbbruch(ref bool abbruch, string fehler, Calvitro.Gamma.ThemeDark systemFarben)
        {
            // An empty message leaves abbruch unchanged, so a true set earlier by the caller is
            // kept.
            if (fehler != "")
            {
                // Shows the message first; the caller only learns of the error through the ref
                // flag.
                FehlerFenster(fehler, systemFarben);
                // Only ever set to true here, so several calls through one flag keep any earlier
                // failure.
                abbruch = true;
            }  
        }
        
        
    }
}
