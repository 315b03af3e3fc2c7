/*
 * Static helpers that each fill part of a Trace from the file's line list at fixed zero-based line
 * indices, parsing numbers with the culture the reader passes in. Call order matters.
 * StartStopFrequenzen must run before StartEnde, which copies the frequencies in frequency modes.
 * Start and End must be set before MarkerEinlesen and LimitsEinlesen, which place markers and
 * limits between them. TopBottomEinlesenS332D returns top and bottom for
 * SpektrumAnalyserSettingsS332D.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZeichenKettenZerlegen;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// What the GRAPH 3.x and 4.1 readers read alike. The
    /// lines the readers name (0 version, 6 date, 8 mode, 9 point count, 12 distance, 20.. settings, 51.. points)
    /// are kept; for the other values this layout is assumed: 1 plot name, 2 model, 3 serial number,
    /// 4 software version, 10 start and stop frequency in MHz, 11 scale top and bottom, 13 to 18 the
    /// markers "x,on" (x on the x axis), and at the reader's limit line "on,height".
    /// </summary>
    static class FürAlleHHSTdatImports
    {
        /// <summary>
        /// Indices into the messplot list, where index 0 is the first line of the file.
        /// </summary>
        private const int ZeilePlotName = 1;
        private const int ZeileGerät = 2;
        private const int ZeileSeriennummer = 3;
        private const int ZeileSoftware = 4;
        private const int ZeilePunkte = 9;
        private const int ZeileFrequenz = 10;
        private const int ZeileTopBottom = 11;
        private const int ZeileLänge = 12;
        private const int ZeileMarker = 13;
        private const int AnzahlMarker = 6;

        /// <summary>
        /// TryParseExact accepts the first of these invariant-culture formats that matches the
        /// whole trimmed line.
        /// </summary>
        private static readonly string[] m_datumsFormate = { "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy", "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy HH:mm:ss" };

        public static void PlotNameAuslesen(Trace trace, List<string> messplot, string dateiName)
        {
            string plotName = messplot[ZeilePlotName].Trim();
            // A blank plot-name line falls back to the file name.
            trace.Name = plotName.Length > 0 ? plotName : dateiName;
        }

        public static void DatumUndZeit(Trace trace, string zeile)
        {
            DateTime zeit;
            // A line that fits none of the formats leaves trace.Zeit unchanged.
            if (DateTime.TryParseExact(zeile.Trim(), m_datumsFormate, CultureInfo.InvariantCulture, DateTimeStyles.None, out zeit))
            {
                trace.Zeit = zeit;
            }
        }

        public static void GeräteDatenAuslesen(Trace trace, List<string> messplot)
        {
            trace.Gerät = messplot[ZeileGerät].Trim();
            trace.SerialNumber = messplot[ZeileSeriennummer].Trim();
            trace.SoftwareVersion = messplot[ZeileSoftware].Trim();
        }

        public static void StartStopFrequenzen(Trace trace, List<string> messplot, CultureInfo culture)
        {
            // The line is split into its values; the first two are the start and stop frequency,
            // and a missing or non-numeric value throws.
            List<string> zeile = Zerlegen.ZeichenketteInListeZerlegen(messplot[ZeileFrequenz]);
            trace.StartFrequency = double.Parse(zeile[0], culture);
            trace.StopFrequency = double.Parse(zeile[1], culture);
        }

        public static void StartEndeAuslesenS251x(Trace trace, List<string> messplot, MessModusEnums.Messtyp typ, CultureInfo culture)
        {
            // In distance mode Start and End come from the length line; otherwise they copy the
            // frequencies, which must already be read.
            if (typ == MessModusEnums.Messtyp.Distance)
            {
                LängeAuslesen(trace, messplot, culture);
            }
            else
            {
                trace.Start = trace.StartFrequency;
                trace.End = trace.StopFrequency;
            }
        }

        public static void StartEndeAuslesenS332D(Trace trace, List<string> messplot, CultureInfo culture)
        {
            switch (trace.MeasurementMode.Mode)
            {
                // These four modes use the length line; every other mode uses the frequency range.
                case MeasurementModes.DistanceReturnLoss:
                case MeasurementModes.DistanceInsertionsLoss:
                case MeasurementModes.OpenShort:
                case MeasurementModes.OpenShortLoad:
                    LängeAuslesen(trace, messplot, culture);
                    break;
                default:
                    trace.Start = trace.StartFrequency;
                    trace.End = trace.StopFrequency;
                    break;
            }
        }

        private static void LängeAuslesen(Trace trace, List<string> messplot, CultureInfo culture)
        {
            List<string> zeile = Zerlegen.ZeichenketteInListeZerlegen(messplot[ZeileLänge]);
            trace.Start = double.Parse(zeile[0], culture);
            trace.End = double.Parse(zeile[1], culture);
        }

        public static void TopBottomEinlesenS251x(Trace trace, List<string> messplot, CultureInfo culture)
        {
            List<string> zeile = Zerlegen.ZeichenketteInListeZerlegen(messplot[ZeileTopBottom]);
            trace.ScaleTop = double.Parse(zeile[0], culture);
            trace.ScaleBottom = double.Parse(zeile[1], culture);
        }

        public static void TopBottomEinlesenS332D(Trace trace, List<string> messplot, ref double bottom, ref double top, CultureInfo culture)
        {
            TopBottomEinlesenS251x(trace, messplot, culture);
            // The values are copied from the trace after parsing, so the caller's top and bottom
            // match ScaleTop and ScaleBottom.
            top = trace.ScaleTop;
            bottom = trace.ScaleBottom;
        }

        /// <summary>
        /// The newer devices' files hold no output power; they get the fixed 6 that the older reader
        /// gives the models without one.
        /// </summary>
        public static void OutPutPowerSetzenS332D(Trace trace)
        {
            trace.OutputPower = 6;
        }

        public static void KalibrierungAuslesenS332D(Trace trace, List<string> messplot, StartPosition start, CultureInfo culture)
        {
            List<string> zeile = Zerlegen.ZeichenketteInListeZerlegen(messplot[start.CalibrierStart]);
            // Any non-zero first value marks the trace as calibrated; the line index comes from
            // start.CalibrierStart.
            trace.Cal = int.Parse(zeile[0], culture) != 0;
        }

        public static void SpektrumAnalyserSettingsS332D(Trace trace, double top, double bottom, TraceAnlyzer traceAnlyzer, List<string> messplot, CultureInfo culture)
        {
            // Without an analyser object there is nothing to set.
            if (traceAnlyzer == null)
            {
                return;
            }
            traceAnlyzer.RefLevel = top;
            // Ten divisions span the scale: top 0 and bottom -100 give -10 per division;
            // frequencies 100 and 300 give a center of 200 and a span of 200.
            traceAnlyzer.ScalePerDiv = (bottom - top) / 10;
            traceAnlyzer.Center = (trace.StartFrequency + trace.StopFrequency) / 2;
            traceAnlyzer.FrequencySpan = trace.StopFrequency - trace.StartFrequency;
        }

        /// <summary>
        /// Marker lines "x,on": a marker that is on is placed on the point nearest to x.
        /// </summary>
        public static void MarkerEinlesen(Trace trace, List<string> messplot, CultureInfo culture, int plus14 = 0)
        {
            int anzahlPunkte = int.Parse(Zerlegen.ZeichenketteInListeZerlegen(messplot[ZeilePunkte])[1], culture);
            for (int i = 0; i < AnzahlMarker; i++)
            {
                List<string> zeile = Zerlegen.ZeichenketteInListeZerlegen(messplot[ZeileMarker + i + plus14]);
                // A line with fewer than two values, or with an on flag of "0" or empty, is
                // skipped.
                if (zeile.Count < 2 || zeile[1] == "0" || zeile[1] == string.Empty)
                {
                    continue;
                }
                // Names follow the slot number, so a marker in the third slot is "M3" even when
                // earlier slots are off.
                Marker marker = new Marker("M" + (i + 1), trace);
                // Converts the x value to a point position using the point count and the trace's
                // Start and End, which must already be set.
                marker.PositionUnChecked = Umrechnungen.WertNachPoint(anzahlPunkte, trace.Start, trace.End, double.Parse(zeile[0], culture));
                marker.IsOn = true;
                trace.Markers.Add(marker);
            }
        }

        /// <summary>
        /// The limit line "on,height" gives one flat limit over the trace; limitStart 0 means the file has none.
        /// </summary>
        public static void LimitsEinlesen(Trace trace, List<string> messplot, int plus14, int limitStart, CultureInfo culture)
        {
            if (limitStart == 0)
            {
                return;
            }
            // The limit line lies at limitStart, shifted by the same plus14 offset as the markers.
            List<string> zeile = Zerlegen.ZeichenketteInListeZerlegen(messplot[limitStart + plus14]);
            if (zeile.Count < 2)
            {
                return;
            }
            Limit limit = new Limit("L1", trace);
            // The first value is the on flag and the second the height, used for both ends; the
            // limit spans the trace from Start to End.
            limit.IsOn = int.Parse(zeile[0], culture) != 0;
            limit.StartHeight = double.Parse(zeile[1], culture);
            limit.EndHeight = limit.StartHeight;
            limit.Start = trace.Start;
            limit.End = trace.End;
            trace.Limits.Add(limit);
        }
    }
}
