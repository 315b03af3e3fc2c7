using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Gamma.Math2D;
using Limit = Calvitro.Gamma.Limit;
using System.Windows.Forms;
using System.Drawing;
using Marker = Calvitro.Gamma.Marker;
using Datensatz = Calvitro.Gamma.Datensatz;
using System.Globalization;
using Calvitro.Collections;


namespace VnaImportHelfer
{
    public static class Helfer
    {
        /// <summary>
        /// Sections within a SPD dataset, images of vna screen
        /// </summary>
        public enum SPA_Abschnitt { ANRITSU, APPsetup, APPconfiguration, APPdata, TMdata };

        /// <summary>
        /// fügt traceListe dem datensatz hinzu
        /// </summary>
        /// <param name="dokument"></param>
        /// <param name="datensatz"></param>
        /// <param name="traceListe"></param>
        public static void TraceHinzufügen(Dokument dokument, Datensatz datensatz, List<Trace> traceListe)
        {
            // The data set is added to the document even when every trace is skipped.
            dokument.Datensätze.Add(datensatz);
            foreach (Trace trace in traceListe)
            {
                // Traces with no points are left out. Nothing else is checked here.
                if (trace.AnzahlPoints == 0)
                {
                    // überspringen , mpd  dateien haben auf einmal 0 datapoints...
                }
                else
                    datensatz.Traces.Add(trace);
            }
        }

        /// <summary>
        /// unbenutze marker (IsOn == false) entfernen, sonst kommen die irgendwie rüber und machen zb bei lxi nur probleme
        /// </summary> 
        public static void UnbenutzteMarkerEntfernen(Trace trace)
        {
            // The loop runs backwards so that RemoveAt does not shift indices that have not been
            // visited yet.
            for (int i = trace.Markers.Count - 1; i >= 0; --i)
                if (trace.Markers[i].IsOn == false)
                    trace.Markers.RemoveAt(i);
        }

        /// <summary>
        /// Punkten Werten in traces hinzufügen
        /// speicher traceListe, Elemente werden ergänzt, line ist die "Zeile" aus der Datei höchstwahrscheinlich
        /// aktueller Trace ist der, dessen Points gefüllt werden
        /// 
        /// </summary>
        /// <param name="traceListe"></param>
        /// <param name="line"></param>
        /// <param name="aktuellerTrace"></param>
        /// <param name="appDataVorhanden"></param>
        public static void GammaPointsEinlesen(List<Trace> traceListe, string line, int aktuellerTrace, bool appDataVorhanden)
        {
            // Without app data, TMP_n entries are read; with it, P_n entries. The index n is
            // ignored, so points are appended in file order. Non-matching lines are skipped.
            if (!appDataVorhanden)
            {

                //tmdata wenn du .spa anstatt .spd einliest, dann wird es nicht funktionieren, nutze richtige Dateiextension
                Match match = System.Text.RegularExpressions.Regex.Match(line, @"^TMP_(\d+)\s*=\s*(-?\d+(?:\.\d+)?)");
                if (match.Success)
                    traceListe[aktuellerTrace].GammaPoints.Add(double.Parse(match.Groups[2].Value, m_cultureCalvitro));
            }
            else
            {
                Match match = System.Text.RegularExpressions.Regex.Match(line, @"^P_(\d+)\s*=\s*(-?\d+(?:\.\d+)?)");
                if (match.Success)
                    traceListe[aktuellerTrace].GammaPoints.Add(double.Parse(match.Groups[2].Value, m_cultureCalvitro));
            }
        }

        /// <summary>
        /// limits ergänzen bei trace
        /// bereich mit ober und untergrenze, Ober und unter genommen aus alten dateien
        /// </summary>
        /// <param name="wert"></param>
        /// <param name="befehl"></param>
        /// <param name="limitOn"></param>
        /// <param name="lastPosValue"></param>
        /// <param name="trace"></param>
        /// <param name="dataPointsCount"></param>
        public static void LimitEinlesen(string wert, string befehl, ref bool limitOn, ref Vektor2D lastPosValue, Trace trace, int dataPointsCount)
        {
            Match match = System.Text.RegularExpressions.Regex.Match(befehl, @"^LIMIT_[A-Z0-9_]*FLAG$");
            if (match.Success)
            {
                int i = int.Parse(wert);
                // Bit mask 20 is 0x14, so bits 4 and 16 are tested; either bit switches the limit
                // on. Reading a FLAG entry also resets lastPosValue, so the next POINT starts a
                // new chain.
                limitOn = ((i & 20) > 0);
                lastPosValue = null;
            }

            match = System.Text.RegularExpressions.Regex.Match(befehl, @"^LIMIT_[A-Z0-9_]*POINT[0-9]+$");
            if (match.Success && limitOn)
            {
                string[] wertPair = wert.Split(' ');
                if (wertPair.Length > 1)
                {
                    // Raw values are divided down to the trace's units. X is divided by 1e9 in
                    // frequency mode and by 1e3 otherwise. Y is divided by -1e3 for dB, so the
                    // sign flips, and by 1e3 for dBm and VSWR. Other Y units stay as read.
                    double posX = double.Parse(wertPair[0], m_cultureCalvitro);
                    double posY = double.Parse(wertPair[1], m_cultureCalvitro);
                    Vektor2D pos = null;
                    if (trace.MeasurementMode.IsFrequency)
                        posX /= 1e9;
                    else
                        posX /= 1e3;

                    if (trace.MeasurementMode.EinheitY == "dB") //dB
                        posY /= -1e3;
                    if (trace.MeasurementMode.EinheitY == "dBm") //dBm
                        posY /= 1e3;
                    if (trace.MeasurementMode.EinheitY == "VSWR") //VSWR
                        posY /= 1e3;
                    pos = new Vektor2D(posX, posY);
                    if ((pos != null) && (lastPosValue != null))
                    {
                        // A segment is created only when the X step covers at least one data
                        // point. Example: Start 1, End 3, 201 points, step 0.01 gives 0.01 / 2 *
                        // 201 ≈ 1.005, so a limit is added. With no point count, any X change is
                        // enough.
                        bool isLimitPeak = ((dataPointsCount > 0)
                            ? Math.Abs(pos.X - lastPosValue.X) / (trace.End - trace.Start) * dataPointsCount >= 1
                            : (pos.X != lastPosValue.X));
                        if (isLimitPeak)
                        {
                            // Limit names follow the current count, so the third limit on a trace
                            // is named "L3".
                            Limit limit = new Limit("L" + (trace.Limits.Count + 1).ToString(), trace);
                            limit.StartOhneCheck = lastPosValue.X;
                            limit.StartHeight = lastPosValue.Y;
                            limit.EndOhneCheck = pos.X;
                            limit.EndHeight = pos.Y;
                            trace.Limits.Add(limit);
                        }
                    }
                    lastPosValue = pos;
                }
            }
        }

        /// <summary>
        /// Marker kommen entweder in den trace , der vorher gelesen wurde oder aktiv wird...
        /// 
        /// Achtung, wenn referenz Markern die Flag nicht 1 ist, dann kommt der referenzmarker nicht 
        /// </summary>
        /// <param name="traceListe"></param>
        /// <param name="marker"></param>
        /// <param name="trace"></param>
        /// <param name="wert"></param>
        /// <param name="markerDict"></param>
        /// <param name="markerTrace"></param>
        /// <param name="befehl"></param>
        /// <param name="lastRefMarker"></param>
        /// <param name="markerFlag"></param>
        public static void MarkerEinlesen(ref List<Trace> traceListe, ref Marker marker, Trace trace, string wert, ref Dictionary<string, Marker> markerDict, ref int markerTrace, string befehl, ref Marker lastRefMarker, ref int markerFlag)
        {
            Match match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)POINT([0-9]+)$");
            if (match.Success)
            {
                // The key joins the group prefix and the index, e.g. "SPA_" + "3" gives "SPA_3",
                // which the REF_TO lookup below builds again. A duplicate key makes Dictionary.Add
                // throw.
                string markerKey = match.Groups[1].Value + match.Groups[2].Value;
                // A marker that is still pending is stored only when a new POINT entry arrives. It
                // goes to the trace given by the last TRACE entry, so the caller has to flush the
                // final marker itself.
                if (marker != null && marker.IsOn)
                    traceListe[markerTrace].Markers.Add(marker);
                marker = null;
                // A negative position drops the marker, and the FLAGS, TRACE and REF_TO entries
                // after it are then ignored.
                int wertPos = int.Parse(wert);
                if (wertPos >= 0)
                {
                    // The index in the file starts at 0 and the display name starts at 1, so
                    // POINT0 becomes "M1", or "D1" for a delta marker.
                    marker = new Marker("M" + ((int.Parse(match.Groups[2].Value)) + 1).ToString(), traceListe[markerTrace]);
                    marker.IsOn = false;
                    markerDict.Add(markerKey, marker);
                    marker.PositionUnChecked = wertPos;
                    if (match.Groups[1].Value == "DLT_")
                    {
                        marker.Name = "D" + ((int.Parse(match.Groups[2].Value)) + 1).ToString();
                        // A delta marker takes the most recent non-delta marker as its reference,
                        // but only if that marker was already switched on by its FLAGS entry.
                        if (lastRefMarker != null && lastRefMarker.IsOn)
                        {
                            marker.ReferenceMarker = lastRefMarker;
                        }
                    }
                    else
                    {
                        lastRefMarker = marker;
                    }
                }
            }
            else
            if (marker != null)
            {
                match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)FLAGS([0-9]+)$");
                if (match.Success)
                {
                    markerFlag = int.Parse(wert);
                    // Bit 1 switches the marker on. Bit 2 is tested later and allows a REF_TO
                    // entry.
                    marker.IsOn = (markerFlag & 1) > 0;
                }
                else
                {
                    match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)TRACE([0-9]+)$");
                    if (match.Success)
                    {
                        markerTrace = int.Parse(wert);
                    }
                    else
                    {
                        match = System.Text.RegularExpressions.Regex.Match(befehl, @"^MKR_([A-Z0-9_]*)REF_TO([0-9]+)$");
                        if (match.Success && (markerFlag & 2) > 0)
                        {
                            int refMarkerPos = int.Parse(wert);
                            string refMarkerKey = "SPA_" + refMarkerPos.ToString();
                            if (markerDict.ContainsKey(refMarkerKey))
                            {
                                // A marker is not allowed to reference itself.
                                if (markerDict[refMarkerKey] != marker)
                                    marker.ReferenceMarker = markerDict[refMarkerKey];
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Datum und Uhrzeit an trace setzen. 
        /// 
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="wert"></param>
        public static void DatumUhrzeit(Trace trace, string wert)
        {
            // The fourth number group is skipped. The pattern is not anchored, so the first match
            // anywhere in the text is used. Out-of-range values make the DateTime constructor
            // throw.
            Match match = System.Text.RegularExpressions.Regex.Match(wert, @"(\d\d\d\d)-(\d{1,2})-(\d{1,2})-\d+-(\d{1,2})-(\d{1,2})-(\d{1,2})");
            if (match.Success)
            {
                trace.Zeit = new DateTime(
                    int.Parse(match.Groups[1].Value, m_cultureCalvitro),
                    int.Parse(match.Groups[2].Value, m_cultureCalvitro),
                    int.Parse(match.Groups[3].Value, m_cultureCalvitro),
                    int.Parse(match.Groups[4].Value, m_cultureCalvitro),
                    int.Parse(match.Groups[5].Value, m_cultureCalvitro),
                    int.Parse(match.Groups[6].Value, m_cultureCalvitro)
                    );
            }
        }


        /// <summary>
        /// Gerätebezeichnung im trace ergänzen
        /// muster bei SPA Dateien : M5070B Lot 05/08/15
        /// muster bei SPD Dateien: M4647B/53 ANRITSU CORPORATION
        /// aufgrund der muster wird alles ab dem ersten Slash weg geschnitten
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="wert"></param>
        public static void GeräteTyp(Trace trace, string wert)
        {
            // Everything before the first slash is kept, e.g. "M4647B/53 ANRITSU CORPORATION"
            // becomes "M4647B". A value that starts with a slash does not match, and the device
            // stays unchanged.
            string grepMuster = @"^[^/]+";
            Match match = System.Text.RegularExpressions.Regex.Match(wert, grepMuster);
            if (match.Success)
            {
                trace.Gerät = match.Value;
            }
        }


        /// <summary>
        /// trace clonen und der traceListe hinzufügen
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="traceListe"></param>
        /// <param name="datensatz"></param>
        public static void TraceListe(Trace trace, List<Trace> traceListe, Datensatz datensatz)
        {
            // The clone is what gets added and recoloured. The caller's trace stays as it is.
            trace = trace.Clone(datensatz, new Dictionary<Marker, Marker>());
            traceListe.Add(trace);
            if (traceListe.Count > 1)
            {
                // Each trace after the first has its color channels rotated to R=B, G=R, B=G.
                // Alpha is reset to 255.
                trace.Color = Color.FromArgb(trace.Color.B, trace.Color.R, trace.Color.G);
            }
        }

        /// <summary>
        /// prüft die Prüfsumme der Datei
        /// </summary>
        /// <param name="datei"></param>
        /// <returns></returns>
        public static bool PrüfsummeOK(string datei)
        {
            // A failed check shows a message box, so this must run on the UI thread.
            if (!Prüfsumme.Checksumme.ChecksummeÜberprüfen(datei))
            {
                MessageBox.Show(string.Format(GlobalTranslatorService.Translate("Checksumme für die Datei {0} nicht gültig.", "", "de"), datei));
                return false;
            }
            return true;
        }


        /// <summary>
        /// Fehlerüberprüfung
        /// wenn setup datei gelesen wird
        /// </summary>
        /// <param name="line"></param>
        /// <param name="datei"></param>
        /// <returns></returns>
        public static bool IsSetupDatei(string line, string datei)
        {
            // Only an exact match counts; whitespace or different case is not recognised.
            if (line == "TYPE=SETUP")
            {
                MessageBox.Show(string.Format(GlobalTranslatorService.Translate("Die Datei {0} ist eine Geräte Setup Datei, Laden nicht möglich.", "", "de"), datei));
                return true;
            }
            return false;
        }

        /// <summary>
        /// prüft, ob der Trace fehlerhaft geladen wurde
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        public static bool IsTraceFehlerhaft(Trace trace)
        {
            // A trace counts as faulty with no points or with scale, span or frequency left at
            // zero. A single zero frequency is enough.
            if (trace.AnzahlPoints < 1)
                return true;
            if ((trace.ScaleBottom == 0.0) && (trace.ScaleTop == 0.0))
                return true;
            if ((trace.Start == 0.0) && (trace.End == 0.0))
                return true;
            if ((trace.StartFrequency == 0.0) && (trace.StopFrequency == 0.0))
                return true;
            if ((trace.StartFrequency == 0.0) || (trace.StopFrequency == 0.0))
                return true;
            return false;
        }


        /// <summary>
        /// convert float point with comma to dot and parse them to double
        /// </summary>
        private static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");
    }
}
