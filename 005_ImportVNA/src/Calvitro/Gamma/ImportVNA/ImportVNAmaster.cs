/*
 * Imports one text measurement file from a vector network analyser into a Dokument as a single
 * Datensatz holding one Trace with one upper Limit. Importieren reads the file twice. The first
 * pass rejects setup and export files, reads the limit on/off flag and sets the measurement mode
 * from the first P_ line. The second pass tracks the current bracketed section and sends each
 * KEY=value line to that section's handler: header metadata, axis and scale setup, marker and
 * limit configuration, or data points turned into gamma values. The first pass must finish first,
 * because setup keys and data parsing both branch on the mode it sets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Text.RegularExpressions;
using VnaImportHelfer;

namespace Calvitro.Gamma.ImportVNA
{  
    /// <summary>
    /// Implements IImport for the host. Apart from the static culture it keeps no state between
    /// calls, because every Importieren call builds its own Datensatz, Trace and Limit.
    /// </summary>
    class ImportVNAmaster : IImport
    {
        /// <summary>
        /// Created once and shared by all calls. It is the format provider for the integer and
        /// double parses of dates, marker flags and data values.
        /// </summary>
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");
        /// <summary>
        /// Returns false without side effects when the file is missing or is a setup or export
        /// file; otherwise returns true after adding the dataset. A malformed number in a date,
        /// marker, limit or data line makes int.Parse or double.Parse throw out of this method, and
        /// then nothing is added, since the dataset is attached only after the second pass.
        /// </summary>
        public bool Importieren(string datei, Dokument dokument, string name)
        {
            if (!File.Exists(datei)) return false;
            // Starts in the header section, so KEY=value lines that come before any section tag
            // are read as header keys such as SN or DATE.
            VnaAbschnitt abschnitt = VnaAbschnitt.ANRITSU;
            Marker neuerMarker = null;
            Dictionary<string, Marker> markerKanaele = new Dictionary<string, Marker>();
            List<Marker> anzMarker = new List<Marker>();
            // Shared by the distance and frequency marker branches, so markers are named M1, M2, …
            // in the order their lines appear, whichever branch creates them.
            int counter = 0;
            Limit limit = null;
            Datensatz ds = new Datensatz(dokument);
            Trace trace = new Trace(ds);
            trace.Name = name;
            // Filled by UI_DATA_POINTS in the setup section and used as the point count in both
            // marker position formulas. If that key has not been read yet it is still zero, and
            // both formulas then yield position 0 for ordinary axis values.
            int frequenzpunkte = 0;
            List<int> leseDaten = new List<int>();
            // Set only when the first pass picks the VectorNetworKAnalyser mode. It later decides
            // whether limit heights keep the sign they have in the file.
            bool IsReflexion = false;

            // Created before either pass so the first pass can switch it on or off from
            // LIM_LFLAGS. The second pass fills its frequencies and heights.
            limit = new Limit("Upper Limit", trace);
            // A fixed device label, set whatever the file contains.
            trace.Gerät = "VNA Master";
            //erste Durchsicht um Besonderheiten von CableTest und S11-Messunzen
            //rauszufiltern
            using (var sr = new StreamReader(datei))
            {
                bool run = true;
                while (run && !sr.EndOfStream)
                {
                    // Every line is trimmed and upper-cased, so all later comparisons only have to
                    // match upper-case keys and tags.
                    string zeile = sr.ReadLine().Trim().ToUpper();
                    if (zeile == "TYPE=SETUP")
                    {
                        MessageBox.Show("Die Datei" + datei + " ist eine Geräte Setup Datei , laden nicht möglich");
                        return false;
                    }
                    if(zeile == "DAT-EXPORT")
                    {
                        MessageBox.Show("Die Datei" + datei + " ist eine Export-Export Datei , laden nicht möglich");
                        return false;
                    }
                    // The length check of more than 17 keeps Substring(16, 2) inside the line. Two
                    // characters at offsets 16 and 17 of "17" switch the limit off and "21" switch
                    // it on; any other pair leaves IsOn as it is.
                    if (zeile.Length > 17)
                        if (zeile.Substring(0, 10) == "LIM_LFLAGS")
                    {
                        if (zeile.Substring(16, 2) == "17") limit.IsOn = false;
                        if(zeile.Substring(16, 2) == "21") limit.IsOn = true;
                    }
                    if(zeile.Length > 2)
                        if(zeile.Substring(0,2) == "P_" )
                    {
                        // Expects an index followed by four whitespace-separated signed integers,
                        // which become p0 to p3. The tests below compare these as strings, so "+0"
                        // or "-0" do not count as zero.
                        Match m = Regex.Match(zeile, @"P_(\d+)=([+-]*\d+)\s+([+-]*\d+)\s+([+-]*\d+)\s+([+-]*\d+)");
                        if (m.Success)
                        {
                            string p0 = m.Groups[2].Value;
                            string p1 = m.Groups[3].Value;
                            string p2 = m.Groups[4].Value;
                            string p3 = m.Groups[5].Value;
                            // The three tests are not exclusive and a later assignment wins. With
                            // "0 0 0 0" both the DTF test and the p0/p1 test match, so the result
                            // is VectorNetworKAnalyser with IsReflexion set. "5 0 0 0" gives DTF,
                            // "5 7 0 0" gives S11, and "0 0 3 4" gives VectorNetworKAnalyser. "5 7
                            // 3 4" matches none and leaves the mode the Trace already had.
                            if (p1 == "0" && p2 == "0" && p3 == "0")
                            {
                                trace.MeasurementMode = new MeasurementMode(MeasurementModes.DTF);
                                run = false;
                            }
                            if (p1 != "0" && p2 == "0" && p3 == "0")
                            {
                                trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11);
                                run = false;
                            }
                            if (p0 == "0" && p1 == "0")
                            {
                                trace.MeasurementMode = new MeasurementMode(MeasurementModes.VectorNetworKAnalyser);
                                IsReflexion = true;
                                run = false;
                            }
                            markerKanaele.Clear();
                        }
                        run = false;
                    }
                }
            }
            // The second pass reads the file again from its start. Section tags change abschnitt,
            // and each KEY=value line is handled by the section that was last entered.
            using (var sr = new StreamReader(datei))
            {
                while (!sr.EndOfStream)
                {
                    string zeile = sr.ReadLine().Trim().ToUpper();
                    Match m;
                    // Tag lines must match exactly after trimming and upper-casing. They are
                    // consumed here with continue, so they never reach the KEY=value parse.
                    switch (zeile)
                    {
                        case "<ANRITSU>":
                            abschnitt = VnaAbschnitt.ANRITSU;
                            continue;
                        case "<APP_SETUP>":
                            abschnitt = VnaAbschnitt.APPsetup;
                            continue;
                        case "<APP_CONFIG>":
                            abschnitt = VnaAbschnitt.APPconfig;
                            continue;
                        case "<APP_DATA>":
                            abschnitt = VnaAbschnitt.APPdata;
                            continue;
                        default:
                            // Any line starting with MKR_CHAN plus digits is consumed here and
                            // never reaches the configuration handling below.
                            m = Regex.Match(zeile, @"^MKR_CHAN\d+");
                            if (m.Success)
                            {
                                markerKanaele.Clear();
                                continue;
                            }
                            break;
                    }
                    // The key may not contain '=', so the line splits at its first '='. The value
                    // keeps everything after it, tabs included, and lines with no '=' or an empty
                    // value are skipped.
                    m = Regex.Match(zeile, @"^([0-9A-Z_]+)=(.+)$");
                    
                    if (m.Success)
                    {
                        string name1 = m.Groups[1].Value;
                        string wert = m.Groups[2].Value;
                        switch (abschnitt)
                        {                        
                            case VnaAbschnitt.ANRITSU:
                                switch (name1)
                                {
                                    case "SN":          
                                        trace.SerialNumber = wert;
                                        break;
                                    case "DATE":
                                        // Takes year, month and day, skips the fourth number, then
                                        // reads hour, minute and second. A value that does not
                                        // match leaves Zeit unset. Out-of-range parts make the
                                        // DateTime constructor throw.
                                        Match m3 =Regex.Match(wert, @"(\d\d\d\d)-(\d{1,2})-(\d{1,2})-\d+-(\d{1,2})-(\d{1,2})-(\d{1,2})");
                                        if (m3.Success)
                                        {
                                            trace.Zeit = new DateTime(
                                                int.Parse(m3.Groups[1].Value, m_cultureCalvitro),
                                                int.Parse(m3.Groups[2].Value, m_cultureCalvitro),
                                                int.Parse(m3.Groups[3].Value, m_cultureCalvitro),
                                                int.Parse(m3.Groups[4].Value, m_cultureCalvitro),
                                                int.Parse(m3.Groups[5].Value, m_cultureCalvitro),
                                                int.Parse(m3.Groups[6].Value, m_cultureCalvitro));

                                        }
                                        break;
                                    case "APP_VER":
                                        trace.SoftwareVersion = wert;
                                        break;
                                }
                                break;
                            case VnaAbschnitt.APPsetup:
                                switch (name1)
                                {
                                    case "FREQ_START":
                                        // StartFrequency is always stored, but the axis Start
                                        // follows it only in frequency modes. Distance modes take
                                        // their axis from DIST_START instead.
                                        trace.StartFrequency = HilfsMethoden.GetDouble(wert);
                                        if (trace.MeasurementMode.IsFrequency){
                                            trace.Start = trace.StartFrequency;
                                        }
                                        break;
                                    case "FREQ_STOP":
                                        trace.StopFrequency = HilfsMethoden.GetDouble(wert);
                                        if (trace.MeasurementMode.IsFrequency)
                                        {
                                            trace.End = trace.StopFrequency;
                                        }
                                        break;
                                    case "DIST_START":
                                        if (!trace.MeasurementMode.IsFrequency)
                                        {
                                            // The axis value is the file number divided by 1000,
                                            // so for example 2500 becomes 2.5.
                                            trace.Start = HilfsMethoden.GetDouble(wert) / 1000;
                                        }
                                        break;
                                    case "DIST_STOP":
                                        if (!trace.MeasurementMode.IsFrequency)
                                        {
                                            trace.End = HilfsMethoden.GetDouble(wert) / 1000;
                                        }
                                        break;
                                    // Each TOP/BOTTOM pair applies only when the trace is in the
                                    // matching mode. RL and CL values are negated, SWR values are
                                    // divided by 1000, and IL and IG values are used as they are.
                                    // For example, RL_DIST_TOP=20 gives ScaleTop -20 and
                                    // SWR_MAG_TOP=1500 gives 1.5.
                                    case "RL_DIST_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.DTF)
                                        {
                                            trace.ScaleTop = -HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "RL_DIST_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.DTF)
                                        {
                                            trace.ScaleBottom = -HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "SWR_DIST_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.DTFVSWR)
                                        {
                                            trace.ScaleTop = HilfsMethoden.GetDouble(wert) / 1000.0d;
                                        }
                                        break;
                                    case "SWR_DIST_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.DTFVSWR)
                                        {
                                            trace.ScaleBottom = HilfsMethoden.GetDouble(wert) / 1000.0d;
                                        }
                                        break;
                                    case "RL_MAG_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.S11)
                                        {
                                            trace.ScaleTop = -HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "RL_MAG_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.S11)
                                        {
                                            trace.ScaleBottom = -HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "SWR_MAG_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.VSWR)
                                        {
                                            trace.ScaleTop = HilfsMethoden.GetDouble(wert) / 1000.0d;
                                        }
                                        break;
                                    case "SWR_MAG_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.VSWR)
                                        {
                                            trace.ScaleBottom = HilfsMethoden.GetDouble(wert) / 1000.0d;
                                        }
                                        break;
                                    case "CL_MAG_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.CableTest)
                                        {
                                            trace.ScaleTop = -HilfsMethoden.GetDouble(wert);
                                        }
                                        break;

                                    case "CL_MAG_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.CableTest)
                                        {
                                            trace.ScaleBottom = -HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "IL_MAG_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.KTest)
                                        {
                                            trace.ScaleTop = HilfsMethoden.GetDouble(wert);
                                        }
                                        break;

                                    case "IL_MAG_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.KTest)
                                        {
                                            trace.ScaleBottom = HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "IG_MAG_TOP":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.VectorNetworKAnalyser)
                                        {
                                            trace.ScaleTop = HilfsMethoden.GetDouble(wert);
                                        }
                                        break;

                                    case "IG_MAG_BOTTOM":
                                        if (trace.MeasurementMode.Mode == MeasurementModes.VectorNetworKAnalyser)
                                        {
                                            trace.ScaleBottom = HilfsMethoden.GetDouble(wert);
                                        }
                                        break;
                                    case "CAL_STATUS":
                                        trace.Cal = HilfsMethoden.GetBool(wert);
                                        break;

                                    case "WINDOWING":
                                    
                                        int Wert =1;
                                        switch (Wert) 
                                        {
                                        case  0: trace.DTFWindowingMode = DTFWindowingModes.MinimalSidelobe; break;
                                        case 1 : trace.DTFWindowingMode = DTFWindowingModes.Normal;break ;
                                        case 2 : trace.DTFWindowingMode = DTFWindowingModes.NoMinimalSidelobe;break;
                                        case 3 : trace.DTFWindowingMode = DTFWindowingModes.NoWindowingMode;break;
                                        }                          
                                      break;
                                    case "PROP_VEL":
                                       // Stored as the file number divided by 1000, so 850 becomes
                                       // 0.85.
                                       trace.RelativePropagationVelocy = HilfsMethoden.GetDouble(wert) / 1000.0d;
                                      break;
                                    case "CABLE_LOSS":
                                        trace.CableLoss = HilfsMethoden.GetDouble(wert) / 1000.0d;
                                        break;

                                    case "BIAS_TEE_CURRENT":
                                        trace.BiasTee = HilfsMethoden.GetBool(wert);
                                        break;
                                    case "CW_STATUS":
                                        trace.CWmode = HilfsMethoden.GetBool(wert);
                                        break;

                                    case "OUTPUT_POWER":
                                        // A true flag maps to 0 and anything else maps to -30.
                                        trace.OutputPower = HilfsMethoden.GetBool(wert) ? 0 : -30;
                                        break;
                                    case "UI_DATA_POINTS":
                                        // The marker positions in the configuration section divide
                                        // by this value, so it is only used correctly when the
                                        // setup section comes before the configuration section in
                                        // the file.
                                        frequenzpunkte = HilfsMethoden.GetInt(wert);
                                        break;
                                }
                                break;


                            // Every line in this section runs through all of the checks below:
                            // distance or frequency marker, marker flag, and the four limit keys.
                            // Each limit field is assigned only when its own key matched.
                            case VnaAbschnitt.APPconfig:
                                 
                                // Marker and limit values are parsed with en-US number rules.
                                CultureInfo culture = new CultureInfo("en-US");
                                bool read = false;
                                string markerDistance="";
                                if (!trace.MeasurementMode.IsFrequency)   {
                                    // The distance marker branch accepts a MKR_REF line only when
                                    // it is longer than 22 characters or exactly 16 characters
                                    // long.
                                    if( zeile.StartsWith("MKR_REF", StringComparison.Ordinal))
                                        if( zeile.Length > 22 | zeile.Length ==16)                              
                                    {
                                        // Collects the text after '=' up to the next tab; neither
                                        // the '=' nor the tab is included. For example,
                                        // "MKR_REF0=1.5<tab>…" yields "1.5".
                                        for (int i=0; i<zeile.Length; i++ ) 
                                        {                                                                         
                                            if (zeile.Substring(i,1) == "\t") read = false;
                                                if(read) {markerDistance+= zeile.Substring(i,1);}
                                            if (zeile.Substring(i,1) == "=") read = true;
                                        } 
                                        // Accepts a value longer than one character, or exactly
                                        // "0".
                                        if (markerDistance.Length > 1 | markerDistance=="0")
                                        { 
                                            counter ++;
                                            double Distance;
                                            // A positive value is parsed with en-US rules and
                                            // multiplied by 1,000,000. A zero or negative value is
                                            // parsed with the current culture, divided by
                                            // 100,000,000 and rounded to three decimals; "0" gives
                                            // 0.
                                            if (double.Parse(markerDistance, m_cultureCalvitro)>0)
                                            {
                                                Distance = double.Parse(markerDistance, culture)*1000000; 
                                            }
                                            else
                                            {
                                                Distance = Math.Round(double.Parse(markerDistance)/100000000,3); 
                                            }
                                            neuerMarker = new Marker("M"+ counter.ToString(),trace); 
                                            // Divides the distance by the span per point, End /
                                            // frequenzpunkte, measured from zero. For example,
                                            // "0.00001" gives 10, and with End 100 and 500 points
                                            // 10 / 0.2 = 50.
                                            double PositionCheck = Distance/((((trace.End))/(frequenzpunkte)));
                                            // Truncated toward zero. Markers are appended in line
                                            // order, which the flag handling below relies on to
                                            // address them by index.
                                            neuerMarker.PositionUnChecked = (int)Math.Truncate(PositionCheck); 
                                            trace.Markers.Add(neuerMarker); 
                                        }
                                    }
                                }                            
                                read = false;
                                markerDistance="";
                                double markerFrequenz = 0;
                                // The frequency marker branch needs a line longer than 22
                                // characters and a value of at least two characters; there is no
                                // special case for "0".
                                if (trace.MeasurementMode.IsFrequency){
                                    if( zeile.StartsWith("MKR_REF", StringComparison.Ordinal))
                                        if( zeile.Length > 22 )                              
                                    {
                                        for (int i=0; i<zeile.Length; i++ ) 
                                        {                                                                         
                                            if (zeile.Substring(i,1) == "\t") read = false;
                                                if(read) {markerDistance+= zeile.Substring(i,1);}
                                            if (zeile.Substring(i,1) == "=") read = true;
                                        }
                                        if (markerDistance.Length > 1)
                                        {

                                            counter ++; 
                                            markerFrequenz = double.Parse(markerDistance, culture);
                                            neuerMarker = new Marker("M" + counter.ToString(), trace);
                                             // Computes points × (f − Start) / (End − Start). For
                                             // example, Start 1e6, End 101e6, 500 points and a
                                             // marker at 51e6 give 500 / 2 = 250. A marker exactly
                                             // at Start gives 500 / infinity = 0.
                                             double PositionCheck =(frequenzpunkte /((trace.End - trace.Start) / (markerFrequenz - trace.Start))) ;

                                            neuerMarker.PositionUnChecked = (int)Math.Truncate(PositionCheck);                                            
                                            
                                            trace.Markers.Add(neuerMarker); 
                                        }
                                    }
                                }
                                    
                                
                                    // The digit after MKR_REF_FLAGS, at offset 13, picks a marker
                                    // by its position in trace.Markers. Flags for markers not yet
                                    // created are ignored.
                                    if( zeile.StartsWith("MKR_REF_FLAGS0=", StringComparison.Ordinal) |
                                        zeile.StartsWith("MKR_REF_FLAGS1=", StringComparison.Ordinal) |
                                        zeile.StartsWith("MKR_REF_FLAGS2=", StringComparison.Ordinal) |
                                        zeile.StartsWith("MKR_REF_FLAGS3=", StringComparison.Ordinal) |
                                        zeile.StartsWith("MKR_REF_FLAGS4=", StringComparison.Ordinal) |
                                        zeile.StartsWith("MKR_REF_FLAGS5=", StringComparison.Ordinal) ) 
                                        {
                                            read = false;
                                            string status = "";
                                            // The value runs from '=' to the end of the line; a
                                            // tab does not end it here.
                                            for (int i=0; i<zeile.Length; i++) 
                                            {
                                                if (read) status+= zeile.Substring(i,1);
                                                if (zeile.Substring(i, 1) == "=") read = true;
                                            }
                                            // Integer division drops the half, so the two results
                                            // differ exactly when the value is odd. For example, 5
                                            // gives 2 against 2.5 and switches the marker on,
                                            // while 4 gives 2 against 2 and switches it off.
                                            double dezimarWert = (int.Parse(status, m_cultureCalvitro)) / 2;

                                            double Check = (double.Parse(status, m_cultureCalvitro)) / 2;

                                            if (dezimarWert != Check) {
                                                string stelle = zeile.Substring(13, 1);
                                                int nummer = int.Parse(stelle, m_cultureCalvitro);
                                                if (nummer < trace.Markers.Count) trace.Markers[nummer].IsOn = true;
                                            }
                                            else
                                            {
                                                string stelle = zeile.Substring(13, 1);
                                                int nummer = int.Parse(stelle, m_cultureCalvitro);
                                                if (nummer < trace.Markers.Count) trace.Markers[nummer].IsOn = false;
                                            }
                                        }           

                                read = false;
                                string limitFrequencyStart = "";
                                // The four limit strings start empty on every line, and only the
                                // one whose prefix matches is filled. UP0 holds the limit's start
                                // and UP1 its end, each read from '=' up to the next tab.
                                if (zeile.StartsWith("LIM_FREQNC_UP0", StringComparison.Ordinal))
                                {
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        if (zeile.Substring(i, 1) == "\t") read = false;
                                        if (read)
                                        {
                                            limitFrequencyStart += zeile.Substring(i, 1);
                                        }
                                        if (zeile.Substring(i, 1) == "=") read = true;
                                    }
                                }                                
                                string limitFrequencyEnd ="";
                                if (zeile.StartsWith("LIM_FREQNC_UP1", StringComparison.Ordinal))
                                {                                   
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        if (zeile.Substring(i, 1) == "\t") read = false;
                                        if (read)
                                        {
                                            limitFrequencyEnd += zeile.Substring(i, 1);
                                        }
                                        if (zeile.Substring(i, 1) == "=") read = true;
                                    }                                   
                                }
                                string limitMagnitudeStart = "";
                                if (zeile.StartsWith("LIM_MAGNTD_UP0", StringComparison.Ordinal))
                                {
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        if (zeile.Substring(i, 1) == "\t") read = false;
                                        if (read)
                                        {
                                            limitMagnitudeStart += zeile.Substring(i, 1);
                                        }
                                        if (zeile.Substring(i, 1) == "=") read = true;
                                    }
                                } 
                                string limitMagnitudeEnd = "";
                                if (zeile.StartsWith("LIM_MAGNTD_UP1", StringComparison.Ordinal))
                                {
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        if (zeile.Substring(i, 1) == "\t") read = false;
                                        if (read)
                                        {
                                            limitMagnitudeEnd += zeile.Substring(i, 1);
                                        }
                                        if (zeile.Substring(i, 1) == "=") read = true;
                                    }
                                }
                                // For VectorNetworKAnalyser files the heights keep the file's
                                // sign; in every other mode they are negated, so "15" becomes -15.
                                if (IsReflexion) 
                                {   
                                    if(limitMagnitudeStart.Length>0)
                                        limit.StartHeight = double.Parse(limitMagnitudeStart, culture);
                                    if(limitMagnitudeEnd.Length>0)
                                        limit.EndHeight = double.Parse(limitMagnitudeEnd, culture);
                                }
                                else
                                {
                                    if(limitMagnitudeStart.Length>0)
                                        limit.StartHeight = -double.Parse(limitMagnitudeStart, culture);
                                    if(limitMagnitudeEnd.Length>0)
                                        limit.EndHeight = -double.Parse(limitMagnitudeEnd, culture);
                                }
                                // Frequencies are stored through the OhneCheck properties without
                                // any scaling.
                                if(limitFrequencyStart.Length >0)    
                                    limit.StartOhneCheck = double.Parse(limitFrequencyStart, culture);
                                if(limitFrequencyEnd.Length >0)
                                    limit.EndOhneCheck = double.Parse(limitFrequencyEnd, culture);
                                break;
                            // Each KEY=value line adds at most one gamma point, parsed according
                            // to the mode from the first pass. Modes that are not listed here add
                            // nothing.
                            case VnaAbschnitt.APPdata:                 
                            switch (trace.MeasurementMode.Mode)
                            {
                                case MeasurementModes.CableTest:
                                    // The first part runs from '=' to the first tab. The second
                                    // part runs from after that tab up to and including the next
                                    // tab, or to the end of the line; the trailing tab is accepted
                                    // by double.Parse as white space. For example,
                                    // "K=0.5<tab>-0.25<tab>…" gives 0.5 and -0.25.
                                    string realTeil ="";
                                    string imaginärTeil = "";
                                    read = false;
                                    bool read1 = true;
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        if (zeile.Substring(i, 1) == "\t")
                                        {

                                            read = false;
                                            for (int j = i + 1; j < zeile.Length; j++)
                                            {
                                                if (read1) imaginärTeil += zeile.Substring(j, 1);

                                                if (zeile.Substring(j, 1) == "\t") read1 = false;
                                            }
                                        }
                                        if (read)
                                        {
                                            realTeil += zeile.Substring(i, 1);
                                        }
                                        if (zeile.Substring(i, 1) == "=") read = true;
                                    }
                                    // Both parts go through Umrechnungen, first to dB and then to
                                    // a gamma value, before being stored.
                                    double dB = Umrechnungen.RealImaginärNachdB(double.Parse(realTeil, m_cultureCalvitro), double.Parse(imaginärTeil, m_cultureCalvitro));
                                    trace.GammaPoints.Add(Umrechnungen.DBnachGamma(dB));
                                   break;
                                case MeasurementModes.S11:
                                    // S11 lines have the same two-column layout and share the
                                    // CableTest parsing.
                                    goto case MeasurementModes.CableTest;
                                // Only the value between '=' and the first tab is used, scaled by
                                // 1e-6, so 250000 is stored as 0.25.
                                case MeasurementModes.DTF:
                                    realTeil = "";
                                    read = false;
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        if (zeile.Substring(i, 1) == "\t") read = false;
                                        if (read)
                                        {
                                            realTeil += zeile.Substring(i, 1);
                                        }
                                        if (zeile.Substring(i, 1) == "=") read = true;
                                    }
                                    trace.GammaPoints.Add(double.Parse(realTeil, m_cultureCalvitro)* 1e-6);
                                    break;
                                    // position ends up one past the '=' index. The first part
                                    // skips the four characters after '=' and runs up to and
                                    // including the next tab, advancing position by its length.
                                    // The second part's loop therefore starts at that tab and
                                    // reads up to the next comma, so the leading tab is parsed as
                                    // white space.
                                    case MeasurementModes.VectorNetworKAnalyser :
                                    realTeil = "";
                                    imaginärTeil = "";
                                    read = false;
                                    read1 = true;
                                    int position = 0;
                                    for (int i = 0; i < zeile.Length; i++)
                                    {
                                        position ++;
                                        if (zeile.Substring(i, 1) == "=") 
                                        {
                                            read = true;
                                            for (int j = position+4; j < zeile.Length; j++)
                                            {
                                                if (read1)
                                                {
                                                    imaginärTeil += zeile.Substring(j, 1);
                                                    position++;
                                                } 
                                                if (zeile.Substring(j, 1) == "\t") read1 = false;                                                                                               
                                            }
                                            read1 = true;
                                            for (int j = position+3; j < zeile.Length; j++)
                                            {
                                                if (zeile.Substring(j, 1) == ",") read1 = false;
                                                if (read1) realTeil += zeile.Substring(j, 1);
                                            }
                                        } 
                                    }
                                    dB = Umrechnungen.RealImaginärNachdB(double.Parse(realTeil, m_cultureCalvitro), double.Parse(imaginärTeil, m_cultureCalvitro));
                                    // Adds 80 to the dB value before converting it to gamma.
                                    trace.GammaPoints.Add(Umrechnungen.DBnachGamma(dB+80));
                                    break;
                            }
                                break;
                        }
                    }
                }
                // The dataset is named after the trace and added to the document, then the limit
                // and trace are attached. These steps run only after the whole file has been read
                // without an exception.
                ds.Name = trace.Name;    
                dokument.Datensätze.Add(ds);
                trace.Limits.Add(limit);     
                
                    
                ds.Traces.Add(trace);
                // A limit whose heights and frequencies are all still zero is switched off,
                // whatever LIM_LFLAGS said.
                if(limit.StartHeight == 0 &&
                   limit.EndHeight == 0 &&
                   limit.StartOhneCheck == 0 &&
                   limit.EndOhneCheck ==0) limit.IsOn = false;
                return true;
            }
        }
        /// <summary>
        /// Returns a new one-element array on every call, naming the file extension this importer
        /// handles.
        /// </summary>
        public string[] Endungen { get { return new string[] { "vna" }; } }
        public string Name { get { return "VNA-Master"; } }
        public Int32 Priorität { get { return 23; } }
        public ImportVNAmaster() { }
        /// <summary>
        /// The sections of the file, in the order their tags are listed in the second-pass switch.
        /// abschnitt holds the current one and picks the handler for each KEY=value line.
        /// </summary>
        enum VnaAbschnitt { ANRITSU, APPsetup, APPconfig, APPdata }
    }
}
