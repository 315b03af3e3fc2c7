/*
 * Reads a comma-separated measurement export line by line and builds one Trace with one Limit
 * inside a new Datensatz. The Datensatz is added to the document only if the trace passes the
 * helper check. Header lines are matched on their first field and take their value from the last
 * field. Lines after "<Measurement Data>" up to and including "<MSL>" go to MesspunktEinlesen,
 * which converts them to gamma points. Marker and start/stop handling depend on the mode,
 * frequencies and point count read earlier, so those header lines must come before the lines that
 * use them.
 */
using System;
using System.Globalization;
using System.IO;
using Calvitro.Collections;
using VnaImportHelfer;

namespace Calvitro.Gamma.ImportJD724C
{
    /// <summary>
    /// Import for files with the "csv" extension; Main creates one instance and registers it with
    /// the host.
    /// </summary>
    class ImportJD724C_JD725C : IImport
    {
        /// <summary>
        /// Shared culture for every Double/int parse in this class except Parse, which builds its
        /// own culture.
        /// </summary>
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");      // 01.06.2012
        /// <summary>
        /// Numbers markers M1, M2 and so on within one import; reset to 0 at the start of each
        /// Importieren call.
        /// </summary>
        private int m_markerCounter = 0;
        /// <summary>
        /// Point count from the "Data Point" line, used by Marker to map a value to a point index;
        /// it is never reset, so a file without that line reuses the previous import's count.
        /// </summary>
        private int m_anzahlPoints = 0;                                             // 13.03.2012

        #region IImport Members

        #region Importieren

        /// <summary>
        /// Reads the whole file before checking the trace; parse or file errors throw and leave the
        /// document unchanged, and a trace rejected by the check returns false.
        /// </summary>
        public bool Importieren(string datei, Dokument dokument, string name)
        {
            Datensatz md = new Datensatz(dokument);                  // 28.02.2012 neu
            
            Trace trace = new Trace(md);

            // 28.02.2012 nur noch eine Limit-Line notwendig
            Limit limit = new Limit("L1", trace);
            // The limit stays off unless a "Limit Line" header sets its height.
            limit.IsOn = false;
            
            trace.Name = name;
            trace.CableLoss = 0.0;

            // Default scale of 0 to -60, overwritten when "Scale Top" or "Scale Bottom" lines
            // appear.
            trace.ScaleTop = 0.0;
            trace.ScaleBottom = -60.0;

            // Reset so marker names start at M1 for each file read by this instance.
            m_markerCounter = 0;
            bool markerData = false;
            using (StreamReader sr = new StreamReader(datei))
            {
                
                while (sr.EndOfStream != true)
                {
                    string zeile = sr.ReadLine();                   
                    // Every value is taken from the last field, so a value that itself contains
                    // commas yields only its final part.
                    string[] stringArray = zeile.Split(',');
                    
                    // The flag is tested before the tag checks, so the "<Measurement Data>" line
                    // is not read as a point, while the "<MSL>" line is still passed in and is
                    // dropped there unless its last field parses as a number.
                    if (markerData == true)
                    {
                        MesspunktEinlesen(stringArray, trace);
                    }
                    if (stringArray[0] == "<Measurement Data>")
                    {
                        markerData = true;
                    }
                    
                    if (stringArray[0] == "<MSL>")
                    {
                        markerData = false;
                    }
                    // Lines with a single field, such as section tags, skip the header switch;
                    // data lines with several fields still pass through it but match no case
                    // unless their first field is a header name.
                    if (stringArray.Length < 2)
                    {
                        continue;
                    }
                    switch (stringArray[0])
                    {
                        case "Output Power":
                            // Header numbers are parsed strictly; a malformed value throws and
                            // aborts the whole import.
                            trace.OutputPower = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            break;
                        case "Scale Bottom":
                            trace.ScaleBottom = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            break;
                        case "Scale Top":
                            trace.ScaleTop = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            break;
                        case "Date":
                            ParseDatumZeit(LetzterWertimArray(stringArray), trace);
                            break;
                        case "Model":
                            if (stringArray.Length >= 2)
                            {
                                trace.Gerät = LetzterWertimArray(stringArray);
                            }
                                
                            break;
                        case "Serial":
                            trace.SerialNumber = LetzterWertimArray(stringArray);
                            break;
                        case "Title":
                            // The checks run in sequence, so a title containing several keywords
                            // keeps the last match: "Cable Loss" beats "DTF", which beats
                            // "Reflection"; with no match the trace keeps its initial mode.
                            if (LetzterWertimArray(stringArray).Contains("Reflection"))
                            {
                                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Reflection);
                            }
                                
                            if (LetzterWertimArray(stringArray).Contains("DTF"))
                            {
                                trace.MeasurementMode = new MeasurementMode(MeasurementModes.Distance2Fault);
                            }
                                
                            if (LetzterWertimArray(stringArray).Contains("Cable Loss"))
                            {
                                trace.MeasurementMode = new MeasurementMode(MeasurementModes.OneWayLossByFrequency);
                            }
                            break;
                        case "Cal Status":
                            // Substring test, so any value containing "CAL ON" counts as
                            // calibrated and everything else as not.
                            if (LetzterWertimArray(stringArray).Contains("CAL ON"))
                            {
                                trace.Cal = true;
                            }
                            else
                            {
                                trace.Cal = false;
                            }
                            break;
                        case "Data Point":
                            m_anzahlPoints = int.Parse(LetzterWertimArray(stringArray), m_cultureCalvitro);
                            break;
                        // In Reflection or loss mode the frequency lines below overwrite Start and
                        // End, but only if the "Title" line was read before them.
                        case "Distance Start":                                      // 27.02.2012
                            trace.Start = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            break;
                        case "Distance Stop":                                       // 27.02.2012
                            trace.End = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            break;
                        case "Start Frequency (MHz)":
                            trace.StartFrequency = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            // Start mirrors the frequency only for the mode known when this line
                            // is read.
                            if (trace.MeasurementMode.Mode == MeasurementModes.Reflection || trace.MeasurementMode.Mode == MeasurementModes.OneWayLossByFrequency)
                            {
                                trace.Start = trace.StartFrequency;
                            }
                            break;
                        case "Stop Frequency (MHz)":
                            trace.StopFrequency = Double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            if (trace.MeasurementMode.Mode == MeasurementModes.Reflection || trace.MeasurementMode.Mode == MeasurementModes.OneWayLossByFrequency)
                            {
                                trace.End = trace.StopFrequency;
                            }
                            break;
                        case "Windowing":                                       // 28.02.2012 neu, Window kannst du ja sonst garnicht erkennen...
                            // Any windowing value not containing "Rectangular" is treated as
                            // Hamming.
                            trace.DTFWindowingMode = DTFWindowingModes.Hamming;
                            if (LetzterWertimArray(stringArray).Contains("Rectangular"))
                            {
                                trace.DTFWindowingMode = DTFWindowingModes.Uniform;
                            }
                            break;
                        case "Limit Line":                                      // 28.02.2012 neu, Grenzwert
                            // A single value gives a flat limit: both ends get the same height,
                            // and the limit is switched on.
                            double limitgrenze = double.Parse (LetzterWertimArray(stringArray), m_cultureCalvitro);
                            limit.EndHeight = limitgrenze;
                            limit.StartHeight = limitgrenze;
                            limit.IsOn = true;
                            break;
                        case "Loss 1G":
                        case "Loss [dB/ft] @ 1 GHz":
                            // Uses the tolerant Parse, so an unreadable loss value becomes 0
                            // instead of aborting.
                            trace.CableLoss = Parse (LetzterWertimArray (stringArray));        // 08.03.2012
                            break;
                        case "Velocity":
                            trace.RelativePropagationVelocy = Parse (LetzterWertimArray (stringArray));               // 08.03.2012
                            break;
                        // Up to six marker lines are handled the same way; each passes its last
                        // field to Marker.
                        case "Marker1":
                            Marker(LetzterWertimArray(stringArray), trace);
                            break;
                        case "Marker2":
                            Marker(LetzterWertimArray(stringArray), trace);
                            break;
                        case "Marker3":
                            Marker(LetzterWertimArray(stringArray), trace);
                            break;
                        case "Marker4":
                            Marker(LetzterWertimArray(stringArray), trace);
                            break;
                        case "Marker5":                                     // 14.03.2012
                            Marker(LetzterWertimArray(stringArray), trace);
                            break;
                        case "Marker6":                                     // 14.03.2012
                            Marker(LetzterWertimArray(stringArray), trace);
                            break;
                    }
                }
            }
            
            if (VnaImportHelfer.Helfer.IsTraceFehlerhaft(trace))
            {
                return false;
            }
            
            // The limit is attached even when it stayed off.
            trace.Limits.Add(limit);

            // Reads the login name through the static Main.Application, so Main.Load must have set
            // it before any import runs.
            trace.AusgelesenVon = Main.Application.User.LoginName;          // 14.03.2012
            md.Name = trace.Name;
            dokument.Datensätze.Add(md);

            md.Traces.Add(trace);
            
            return true;
        }

        /// <summary>
        /// String.Split always returns at least one element, so this index is valid for any line,
        /// including an empty one.
        /// </summary>
        private string LetzterWertimArray(string[] stringArray)
        {
            return stringArray[stringArray.Length - 1];
            
        }

        /// <summary>
        /// A line whose last field is not a number is skipped silently, so stray lines in the data
        /// section add no point.
        /// </summary>
        private void MesspunktEinlesen (string [] dB, Trace trace)
        {
            double dBWert;
            try
            {
                dBWert = Double.Parse(LetzterWertimArray (dB), m_cultureCalvitro);
            }
            catch
            {
                return;
            }
            // An exact reading of -60.0 is stored as -80.0; any other value is kept.
            if (dBWert == -60.0)
            {
                dBWert = -80.0;
            }
            
            // Loss readings are doubled before conversion, for example -3.0 becomes -6.0.
            if (trace.MeasurementMode.Mode == MeasurementModes.OneWayLossByFrequency)
            {
                dBWert *= 2.0;
            }
            trace.GammaPoints.Add (Umrechnungen.DBnachGamma (dBWert)); 
            
        }


        #endregion

        /// <summary>
        /// Turns dots into commas and parses with the German culture, so "1.5" becomes "1,5" and
        /// yields 1.5; on failure TryParse leaves 0 and that is returned instead of throwing.
        /// </summary>
        public double Parse(string zahl)
        {
            CultureInfo myCulture = CultureInfo.CreateSpecificCulture("de-de");
            NumberStyles myNumberStyles = NumberStyles.Number;

            zahl = zahl.Replace('.', ',');								// 03.03.2012
            double retVal = 0;
            Double.TryParse(zahl, myNumberStyles, myCulture, out retVal);        // 18.01.2013
            return retVal;
        }

        #region Marker
        /// <summary>
        /// Lines containing "Off" are ignored; other values must parse as numbers or the import
        /// throws. The counter rises before the range checks, so if Marker1 is out of range and
        /// Marker2 in range, the added marker is named M2.
        /// </summary>
        private void Marker(string parameter, Trace trace)
        {
            if (parameter.Contains("Off"))
            {
                return;
            }
            m_markerCounter += 1;
            Marker marker = new Marker("M" + m_markerCounter.ToString(), trace);
            double wert = double.Parse(parameter, m_cultureCalvitro);   // 14.03.2012

            marker.IsOn = true;

            
            
            // In Reflection mode the value must lie within the start and stop frequency and is
            // mapped to a point index over that span; in loss-by-frequency mode no marker is
            // added.
            if (trace.MeasurementMode.Mode == MeasurementModes.Reflection)
            {
                if (wert < trace.StartFrequency || trace.StopFrequency < wert)
                {
                    return;
                }
                int position = Umrechnungen.WertNachPoint(m_anzahlPoints, trace.StartFrequency, trace.StopFrequency, wert);
                marker.PositionUnChecked = position;
                trace.Markers.Add(marker);
            }

            if (trace.MeasurementMode.Mode == MeasurementModes.Distance2Fault)
            {
                // In DTF mode the value is checked against 0 to End but mapped over Start to End.
                if (wert < 0.0 || wert > trace.End)
                {
                    return;
                }
                int position = Umrechnungen.WertNachPoint(m_anzahlPoints, trace.Start, trace.End, wert);
                marker.PositionUnChecked = position;
                trace.Markers.Add(marker);
            }
        }
        #endregion

        #region Hilfsprozeduren
        private void ParseDatumZeit(string datum, Trace trace)
        {
            // Expects an 11-character date part with '/' separators followed by a colon-separated
            // time; only the first two characters of the seconds field are used, so a trailing
            // unit letter is dropped.
            string[] datumsArray = datum.Substring(0, 11).Split('/');
            string[] timeArray = datum.Substring(11, datum.Length - 11).Split(':');
            // 09.02.2012, Sekunde mit "m" - minute wird nicht erkannt
            try
            {
                // First tries month/day/year order; if that throws, it retries as year/month/day,
                // and an exception from the retry propagates out of Importieren.
                trace.Zeit = new DateTime(Int32.Parse(datumsArray[2], m_cultureCalvitro), int.Parse(datumsArray[0], m_cultureCalvitro), Int32.Parse(datumsArray[1], m_cultureCalvitro),
                                        Int32.Parse(timeArray[0], m_cultureCalvitro), Int32.Parse(timeArray[1], m_cultureCalvitro), Int32.Parse(timeArray[2].Substring(0, 2),  m_cultureCalvitro));
            }
            catch
            {
                trace.Zeit = new DateTime(Int32.Parse(datumsArray[0], m_cultureCalvitro), Int32.Parse(datumsArray[1], m_cultureCalvitro), Int32.Parse(datumsArray[2], m_cultureCalvitro),
                                         Int32.Parse(timeArray[0], m_cultureCalvitro), Int32.Parse(timeArray[1], m_cultureCalvitro), Int32.Parse(timeArray[2].Substring(0, 2), m_cultureCalvitro));
            }
        }
        #endregion

        #region IImport Members

        /// <summary>
        /// Only the "csv" extension is offered for this import.
        /// </summary>
        public string[] Endungen
        {
            get { return new string[] { "csv" }; }
        }

        public string Name
        {
            get
            {
                return "JDSU JD724C/JD725C";
            }
        }

        public int Priorität
        {
            get
            {
                return 11;
            }
        }


        #endregion
        
        #endregion
    }
}
