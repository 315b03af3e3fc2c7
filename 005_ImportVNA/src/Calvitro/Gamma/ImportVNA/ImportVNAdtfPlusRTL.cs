/*
 * Reads a DTF+RL file into two traces at once, a reflection trace (RTL) and a DTF return-loss
 * trace, each placed in its own new dataset. Importieren reads the file line by line and, for each
 * line, runs setLimits on the previous command, RegExAusgabe to split KEY=VALUE, a switch of
 * header settings, Markers, and GammaPointsEinlesen for tab-separated P_ data rows. These steps
 * share state through locals passed by ref, so their order within the loop matters. After the last
 * line, surplus gamma points are thinned to the RESOLUTION count and both datasets are added to
 * the document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Calvitro.Gamma.ImportVNA
{
    internal class ImportVNAdtfPlusRTL
    {
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");

        /// <summary>
        /// plotName names both traces, and the datasets get it with DTF or RTL appended; exceptions
        /// from parsing, such as a malformed number in a P_ row, reach the caller.
        /// </summary>
        public bool Importieren(string dateiName, Dokument dokument, string plotName)
        {
            Datensatz datensatzRTLscal = new Datensatz(dokument);
            Datensatz datensatzDTFres = new Datensatz(dokument);
            Trace traceDTF = new Trace(datensatzDTFres);
            Trace traceRTLscal = new Trace(datensatzRTLscal);
			traceDTF.Name = plotName;
			traceRTLscal.Name = plotName;
            // setLimits reads IsFrequency and EinheitY from these modes to scale limit points.
            traceRTLscal.MeasurementMode = new MeasurementMode(MeasurementModes.Reflection);
            traceDTF.MeasurementMode = new MeasurementMode(MeasurementModes.DTF_RL);

            // The marker under construction: it is created at a POINT command, configured by the
            // following FLAGS line, and handed to its trace at the next POINT.
            Marker marker = null;
            // The last non-delta marker, which DLT_ markers take as their reference.
            Marker referenzMarker = null;
            List<Marker> markers = new List<Marker>();
            // Always null here; setLimits receives it by value, so the limits it builds are kept
            // only in the traces' Limits lists.
            Limit limit = null;

            // The previous limit point; the next point draws a segment from it, and each
            // LIMIT_..._FLAG line resets it.
            PositionValue lastPosValueDTF = null;

            // befehl, stringWert and parameter keep their values across lines that are not
            // KEY=VALUE, so such lines see the previous command again in the switch and in
            // Markers.
            string befehl = string.Empty;
            string stringWert = string.Empty;
            double parameter = 0;

            // Set from RESOLUTION; if no RESOLUTION line comes before them, no marker is created
            // and no limit segment passes the spacing test.
            int anzahlPunkte = 0;
            // The running number in the names M1, M2 and so on; a delta marker takes it back by
            // one, so D1 shares the number of M1.
            int referenzMarkerZähler = 0;
            int markerTrace = 0;
            int markerFlag = 0;

			// Chooses the trace that receives markers: MKR_CHAN0 selects RTL and MKR_CHAN1 selects
			// DTF.
			bool dtfMarker = false;
			bool limitOn = false;
			// Set from bit 4 of a LIMIT_..._FLAG value; limit points are read only while it is
			// set, for either trace.
			bool limitOnDTF = false;
			// LIMIT_TYPE=4 sets it and LIMIT_TYPE=9 clears it; it chooses which trace gets the
			// following limit points.
			bool rtlLimit = false;
            using (StreamReader reader = new StreamReader(dateiName))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine().Trim().ToUpper();

                    // Blank lines and any line containing # are skipped. Lines containing < are
                    // skipped too, so section tags are not tracked here.
                    if (line == "" || ((line.Contains("#"))==true))
                        continue;
                    if (((line.Contains("<")) == true))
                        continue;


                    // Runs before RegExAusgabe, so it sees the command of the previous KEY=VALUE
                    // line; the command on the file's last matched line reaches setLimits only if
                    // another line follows it.
                    setLimits(befehl, stringWert, traceDTF,traceRTLscal, limit, ref limitOnDTF, ref lastPosValueDTF, rtlLimit, anzahlPunkte);

                    Match match = RegExAusgabe(line, ref befehl, ref stringWert, ref parameter);

                    // LIMIT_TYPE is matched together with its value, so =4 and =9 are separate
                    // cases; all other commands are matched by name alone.
                    switch (befehl == "LIMIT_TYPE" ? befehl + "=" + stringWert : befehl)
                    {
                        case "LIMIT_TYPE=9": // wenn Limits vom DTF-Trace
                            rtlLimit = false;
                            break;
                        case "LIMIT_TYPE=4": // wenn Limits vom RTL-Trace
                            rtlLimit = true;
                            break;
                        case "MKR_CHAN0":
                            dtfMarker = false;
                            break;
                        case "MKR_CHAN1":
                            dtfMarker = true;
                            break;
                        case "DATE":
                            // Substring(5) drops the DATE= prefix, and the RTL trace copies the
                            // time the helper set on the DTF trace.
                            VnaImportHelfer.Helfer.DatumUhrzeit(traceDTF, line.Substring(5));
                            traceRTLscal.Zeit = traceDTF.Zeit;
                            break;
                        case "RESOLUTION":
                            anzahlPunkte = (int)parameter;
                            break;
                        case "OUTPUT_POWER":
                            // A nonzero value gives 0 and zero gives -30.
                            traceDTF.OutputPower = GetBool(parameter) ? 0 : -30;
                            break;
                        case "CABLE_LOSS":
                            // Divided by 1000, so a file value of 1500 becomes 1.5.
                            traceDTF.CableLoss = (parameter / 1000);
                            break;
                        case "PROP_VEL":
                            // Same scaling, so 660 becomes 0.66.
                            traceDTF.RelativePropagationVelocy = (parameter / 1000);
                            break;
                        case "WINDOWING":
                            // The value is truncated to an int before it is mapped.
                            Windowing((int)parameter, traceDTF, traceRTLscal);
                            break;
                        case "CAL_STATUS":
                            // Any nonzero CAL_STATUS marks both traces as calibrated.
                            traceRTLscal.Cal = GetBool(parameter);
                            traceDTF.Cal = GetBool(parameter);
                            break;
                        case "RL_MAG_BOTTOM":
                            // Scale values are stored negated, so RL_MAG_BOTTOM=30 gives -30.
                            traceRTLscal.ScaleBottom = -parameter;
                            break;
                        case "RL_MAG_TOP":
                            traceRTLscal.ScaleTop = -parameter;
                            break;
                        case "RL_DIST_BOTTOM":
                            Console.WriteLine("Case 2");
                            traceDTF.ScaleBottom = -parameter;
                            break;
                        case "RL_DIST_TOP":
                            traceDTF.ScaleTop = -parameter;
                            break;
                        case "DIST_STOP":
                            // Distances are divided by 1000, and DIST_START and DIST_STOP give the
                            // span that setLimits uses for spacing DTF limit points.
                            traceDTF.End = parameter / 1000;
                            break;
                        case "DIST_START":
                            traceDTF.Start = parameter / 1000;
                            break;
                        case "FREQ_STOP":
                            // Frequencies are stored unscaled, and the RTL trace also takes them
                            // as its x range.
                            StopFrequenz(parameter, traceDTF, traceRTLscal);
                            break;
                        case "FREQ_START":
                            StartFrequenz(parameter, traceDTF, traceRTLscal);
                            break;
                        case "SN":
                            traceDTF.SerialNumber = stringWert;
                            traceRTLscal.SerialNumber = stringWert;
                            break;
                        case "MODEL":
                            traceDTF.Gerät = stringWert;
                            traceRTLscal.Gerät = stringWert;
                            break;
                        default:
                            break;
                    }

                    // Runs on every line with the command just parsed, unlike setLimits.
                    Markers(match, befehl, stringWert, traceDTF, traceRTLscal, anzahlPunkte, ref marker,dtfMarker, ref referenzMarkerZähler, markers, ref markerTrace, ref markerFlag, ref referenzMarker);

					// Adds one gamma point to each trace for a P_ data row and leaves all other
					// lines alone.
					GammaPointsEinlesen(line, traceRTLscal, traceDTF);
				}

                // Runs once, after the last data row, because the surplus is known only then.
                DoppelteGammaPunkteAusdünnen(traceDTF, traceRTLscal, anzahlPunkte);
                TraceHinzufügen(traceDTF, traceRTLscal, datensatzDTFres, datensatzRTLscal, dokument);  // Traces im Projekt ablegen

                // Both datasets are added even if the file held no data rows.
                return true;
            }
        }





        /// <summary>
        /// Also sets the RTL trace's End, so its x range is in the file's raw frequency numbers.
        /// </summary>
        private void StopFrequenz(double parameter, Trace traceDTF, Trace traceRTL)
        {
            traceDTF.StopFrequency = parameter;
            traceRTL.StopFrequency = parameter;
            traceRTL.End = parameter;
        }



        /// <summary>
        /// Counterpart of StopFrequenz, setting the start frequency on both traces and the RTL
        /// trace's Start.
        /// </summary>
        private void StartFrequenz(double parameter, Trace traceDTF, Trace traceRTL)
        {
            traceDTF.StartFrequency = parameter;
            traceRTL.StartFrequency = parameter;
            traceRTL.Start = parameter;
        }




        /// <summary>
        /// Returns the match even when it fails, so callers can test Success; the ref arguments
        /// change only on a match.
        /// </summary>
        private Match RegExAusgabe(string line, ref string befehl, ref string stringWert,ref double parameter)
        {
            Match match = System.Text.RegularExpressions.Regex.Match(line, @"^([0-9A-Z_]+)=(.+)$");
            if (match.Success)
            {
                befehl = match.Groups[1].Value;
                stringWert = match.Groups[2].Value;

                // The pattern requires at least one character in the value, so index 0 always
                // exists.
                char charZeichen = stringWert[0];           // Erstes Zeichen des Wertstrings
                // Only a value starting with a digit is parsed. A value starting with a sign,
                // point or letter sets parameter to 0, so RL_MAG_TOP=-5 yields 0.
                if (char.IsNumber(charZeichen))            // wenn das erste Zeichen als Zahl vorhanden ist, dann soll der nachfolgende String als doublezahl ausgegeben werden,
                {
                    try
                    {
                        parameter = double.Parse(stringWert, m_cultureCalvitro);
                    }
                    catch
                    {
                        // A digit-led value that does not parse as a whole, such as "12 34",
                        // leaves parameter at the previous line's number.
                        return match;
                    }
                }
                else
                    parameter = 0;
            }
            return match;
        }





        /// <summary>
        /// Builds markers from MKR_...POINTn and MKR_...FLAGSn commands, keeping the state that
        /// spans lines in the ref arguments.
        /// </summary>
        private void Markers(Match match, string befehl, string stringWert, Trace traceDTF, Trace traceRTL, int anzahlPunkte, ref Marker marker, bool dtfMarker,ref int referenzMarkerZähler, List<Marker> allMarker, ref int markerTrace, ref int markerFlag, ref Marker lastRefMarker)
        {
            match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)POINT([0-9]+)$");

            if (match.Success)
            {
                // nach erstem Markeraufruf eine vermutete Änderung der Marker ist erkannt, daher alle Daten in den richtigen Trace schicken und Marker löschen.
                string markerPositionString = match.Groups[1].Value + match.Groups[2].Value;
                // A marker reaches a trace only when the next POINT command arrives, and only if
                // FLAGS switched it on. It goes to the trace that dtfMarker selects at that
                // moment.
                if (marker != null && marker.IsOn)
                {
                    marker.Name = ((marker.ReferenceMarker == null) ? "M" : "D") + referenzMarkerZähler.ToString();
                    if (dtfMarker)
                        traceDTF.Markers.Add(marker);
                    else
                        traceRTL.Markers.Add(marker);
                }
                marker = null;              // Marker wird je nachdem ob es eine Reference ist oder ein
                //einzelner Marker ist im Programm gelöschrt

                double doubleMarkerPosition = double.Parse(stringWert, m_cultureCalvitro);
                doubleMarkerPosition = Math.Round(doubleMarkerPosition, 0);
                int markerPosition = (int)doubleMarkerPosition;

                // A position outside 0 to anzahlPunkte-1 creates no marker, and because marker
                // stays null, the FLAGS line that follows is ignored.
                if (markerPosition >= 0 && markerPosition < anzahlPunkte)
                {
                    referenzMarkerZähler++;
                    if (dtfMarker)
                        marker = new Marker("M" + referenzMarkerZähler.ToString(), traceDTF);
                    else
                        marker = new Marker("M" + referenzMarkerZähler.ToString(), traceRTL);
                    // Only bit 0x10000 of the following FLAGS value switches it on.
                    marker.IsOn = false;                 // seltsam, aber der Marker muss erstmal aus sein, sonst werden mehrere angelegt
                    allMarker.Add(marker);
                    marker.PositionUnChecked = markerPosition;
                    // A DLT_ key marks a delta marker. The counter is taken back so D1 follows M1,
                    // and the marker references the last normal marker if that marker is on.
                    if (match.Groups[1].Value == "DLT_")
                    {
                        referenzMarkerZähler--;
                        marker.Name = "D" + referenzMarkerZähler.ToString();
                        if (lastRefMarker != null && lastRefMarker.IsOn)
                            marker.ReferenceMarker = lastRefMarker;
                    }
                    else
                        lastRefMarker = marker;

                }
            }
            else
            {
                if (marker != null)
                {
                    match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)FLAGS([0-9]+)$");

                    if (match.Success)
                    {
                        // The value is kept in markerFlag for the REF_TO test further down.
                        markerFlag = int.Parse(stringWert);

                        // Bit 0x20000 also makes the marker a delta that references the marker
                        // added just before it in allMarker.
                        marker.IsOn = ((markerFlag & 0x10000) > 0);
                        if ((markerFlag & 0x20000) > 0)
                        {
                            referenzMarkerZähler--;
                            marker.Name = "D" + referenzMarkerZähler.ToString();
                            if (allMarker.Count > 1)
                                marker.ReferenceMarker = allMarker[allMarker.Count-2];
                        }

                    }
                    else
                    {
                        match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)TRACE([0-9]+)$");

                        if (match.Success)
                        {
                            markerTrace = int.Parse(stringWert);
                        }
                        else
                        {
                            match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)REF_TO([0-9]+)$");

                            if (match.Success && (markerFlag & 2) > 0)
                            {
                                int referenzMarkerPosition = int.Parse(stringWert);
                                string referenzTrace = "SPA_" + referenzMarkerPosition.ToString();
                            }
                        }
                    }
                }
            }
        }




        /// <summary>
        /// Turns LIMIT_...POINTn values into straight Limit segments between consecutive points of
        /// one limit line, placed on the RTL or DTF trace as rtlLimit chooses.
        /// </summary>
        private void setLimits(string befehl, string stringWert, Trace traceDTF,Trace traceRTL, Limit limit, ref bool limitOnDTF, ref PositionValue lastPosValue, bool rtlLimit, int anzahlPunkte)   //setzt die Limits in die Limitlisten der Traces
        {
            Match match = System.Text.RegularExpressions.Regex.Match(befehl, @"^LIMIT_[A-Z0-9_]*FLAG$");

            if (match.Success)
            {
                // A new flag line also breaks the chain of points, so no segment joins two limit
                // lines.
                int limitState = int.Parse(stringWert);
                limitOnDTF = ((limitState & 4) > 0);
                lastPosValue = null;
            }

            match = System.Text.RegularExpressions.Regex.Match(befehl, @"^LIMIT_[A-Z0-9_]*POINT[0-9]+$");

            if (match.Success && limitOnDTF)
            {
                // A point is a position and a height separated by one space; points of any other
                // shape are ignored and leave lastPosValue unchanged.
                string[] stringLimits = stringWert.Split(' ');

                if (stringLimits.Length == 2)
                {
                    double doublePositionLimit = double.Parse(stringLimits[0], m_cultureCalvitro);
                    double doubleFaktor = 1;

                    // In a frequency trace with dB units, "2000000000 15000" gives position 2 and
                    // height -15. In a non-frequency trace with VSWR units, "3000 1500" gives 3
                    // and 1.5. Other units keep the height as read.
                    if(rtlLimit)
                    {
                        if (traceRTL.MeasurementMode.IsFrequency)
                            doublePositionLimit = doublePositionLimit / 1000000000;
                        else
                            doublePositionLimit = doublePositionLimit / 1000;
                        
                        if (traceRTL.MeasurementMode.EinheitY == "dB")
                            doubleFaktor /= -1000;
                        if (traceRTL.MeasurementMode.EinheitY == "VSWR")
                            doubleFaktor /= 1000;
                    }
                    else
                    {
                        if (traceDTF.MeasurementMode.IsFrequency)
                            doublePositionLimit = doublePositionLimit / 1000000000;
                        else
                            doublePositionLimit = doublePositionLimit / 1000;

                       
                        if (traceDTF.MeasurementMode.EinheitY == "dB")
                            doubleFaktor /= -1000;
                        if (traceDTF.MeasurementMode.EinheitY == "VSWR")
                            doubleFaktor /= 1000;
                    }
                    double HeightLimit = double.Parse(stringLimits[1], m_cultureCalvitro) * doubleFaktor;

                    PositionValue posValue = new PositionValue(doublePositionLimit, HeightLimit);
                    if(rtlLimit)
                    {
                        // A segment is added only if the two points lie at least one sample apart.
                        // With a span of 0 to 4 and 100 points, points at 1 and 1.02 give
                        // 0.02/4*100 = 0.5, so no segment is made, yet the new point still becomes
                        // the start of the next segment.
                        if (posValue != null && lastPosValue != null && (Math.Abs(posValue.Position - lastPosValue.Position) / (traceRTL.End - traceRTL.Start)) * (double)anzahlPunkte >= 1)
                        {
                            // The name is L followed, as text, by the RTL trace's limit count and
                            // a 1, for example L01 when that trace has no limits yet.
                            limit = new Limit("L" + (traceRTL.Limits.Count.ToString() + 1.ToString()), traceRTL);
                            limit.StartOhneCheck = lastPosValue.Position;
                            limit.StartHeight = lastPosValue.Value;
                            limit.EndOhneCheck = posValue.Position;
                            limit.EndHeight = posValue.Value;

                            traceRTL.Limits.Add(limit);
                        }

                    }
                    else
                    {
                        if (posValue != null && lastPosValue != null && (Math.Abs(posValue.Position - lastPosValue.Position) / (traceDTF.End - traceDTF.Start)) * (double)anzahlPunkte >= 1)
                        {
                            limit = new Limit("L" + (traceRTL.Limits.Count.ToString() + 1.ToString()), traceDTF);
                            limit.StartOhneCheck = lastPosValue.Position;
                            limit.StartHeight = lastPosValue.Value;
                            limit.EndOhneCheck = posValue.Position;
                            limit.EndHeight = posValue.Value;

                            traceDTF.Limits.Add(limit);
                        }
                    }

                    lastPosValue = posValue;

                }
            }
        }



        /// <summary>
        /// Only values 0 to 3 change the DTF windowing; other values leave it as it was, and the
        /// RTL trace is not touched.
        /// </summary>
        private void Windowing(int parameter, Trace traceDTF, Trace traceRTL)
        {
            switch (parameter)
            {
                case 0:
                    traceDTF.DTFWindowingMode = DTFWindowingModes.Square;
                    break;
                case 1:
                    traceDTF.DTFWindowingMode = DTFWindowingModes.Trapezoid;
                    break;
                case 2:
                    traceDTF.DTFWindowingMode = DTFWindowingModes.Hamming;
                    break;
                case 3:
                    traceDTF.DTFWindowingMode = DTFWindowingModes.Hanning;
                    break;
            }
        }





        /// <summary>
        /// Both traces record the current user's login name as their reader, and each dataset is
        /// added to the document before its trace is attached.
        /// </summary>
        private void TraceHinzufügen(Trace traceDTF, Trace traceRTL, Datensatz datensatzDTF, Datensatz datensatzRTL, Dokument dokument)
        {
            traceDTF.AusgelesenVon = Main.Application.User.LoginName;
            datensatzDTF.Name = traceDTF.Name + " DTF";
            dokument.Datensätze.Add(datensatzDTF);
            datensatzDTF.Traces.Add(traceDTF);

            traceRTL.AusgelesenVon = Main.Application.User.LoginName;
            datensatzRTL.Name = traceRTL.Name + " RTL";
            dokument.Datensätze.Add(datensatzRTL);
            datensatzRTL.Traces.Add(traceRTL);
        }





        private static void DoppelteGammaPunkteAusdünnen(Trace traceDTF, Trace traceRTL, int anzahlPunkte)     // weil man manchmal die doppelte Anzahl Punkte als angegeben bekommt.
        {
            if (anzahlPunkte < traceDTF.GammaPoints.Count)
            {
                // Integer ratio: 200 points against 100 gives 2, while 150 against 100 gives 1 and
                // nothing is removed.
                int doppelt = traceDTF.GammaPoints.Count / anzahlPunkte;
                if (doppelt > 1)
                {
                    // The loop walks backwards so that removals do not shift indices still to be
                    // visited, and index 0 is never removed. Indices from anzahlPunkte*doppelt
                    // upward go, and of the rest only multiples of doppelt stay, so 250 points
                    // against 100 keep 0, 2, ..., 198.
                    for (int i = traceDTF.GammaPoints.Count - 1; i > 0; i--)
                    {
                        if (i >= anzahlPunkte * doppelt)
                            traceDTF.GammaPoints.RemoveAt(i);
                        else
                        {
                            if (i % doppelt > 0)
                                traceDTF.GammaPoints.RemoveAt(i);
                        }
                    }
                }
            }
            if (anzahlPunkte < traceRTL.GammaPoints.Count)
            {
                int doppelt = traceRTL.GammaPoints.Count / anzahlPunkte;
                if (doppelt > 1)
                {
                    for (int i = traceRTL.GammaPoints.Count - 1; i > 0; i--)
                    {
                        if (i >= anzahlPunkte * doppelt)
                            traceRTL.GammaPoints.RemoveAt(i);
                        else
                        {
                            if (i % doppelt > 0)
                                traceRTL.GammaPoints.RemoveAt(i);
                        }

                    }
                }
                // Only RTL markers in Reflection mode are moved to the thinned index, so 150 with
                // doppelt 2 becomes 75; DTF markers keep their positions.
                if (traceRTL.MeasurementMode.Mode == MeasurementModes.Reflection)
                {
                    for (int i = 0; i < traceRTL.Markers.Count; i++)
                    {
                        traceRTL.Markers[i].PositionUnChecked = traceRTL.Markers[i].PositionUnChecked / doppelt;
                    }
                }
            }
        }





        /// <summary>
        /// Splits the row on tabs. Columns 2 and 4 are the real and imaginary parts for the RTL
        /// trace, and columns 10 and 12 are those for the DTF trace; each pair becomes one gamma
        /// point.
        /// </summary>
        private static void GammaPointsEinlesen(string line, Trace traceRTL, Trace traceDTF)
        {
            if (line.Substring(0, 2) == "P_")
            {
                string s = "\t";
                char[] separator = s.ToCharArray();
                string[] fileContentReadOutLinewise = line.Split(separator);

                traceRTL.GammaPoints.Add(Umrechnungen.RealImaginärNachGamma(double.Parse(fileContentReadOutLinewise[2], m_cultureCalvitro), double.Parse(fileContentReadOutLinewise[4], m_cultureCalvitro)));
                traceDTF.GammaPoints.Add(Umrechnungen.RealImaginärNachGamma(double.Parse(fileContentReadOutLinewise[10], m_cultureCalvitro), double.Parse(fileContentReadOutLinewise[12], m_cultureCalvitro)));
            }
        }




        private static bool GetBool(double wert)
        {
            return wert != 0;
        }


    }
}
