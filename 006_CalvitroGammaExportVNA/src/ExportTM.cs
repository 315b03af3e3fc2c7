/*
 * Writes a TM-mode export. The setup block holds frequencies, reference level, scale, calibration
 * and bias tee values, span and centre. Then come two marker slots per enabled marker, the enabled
 * upper limits (or a zero placeholder) and one data line per gamma point. For 130, 259 or 517
 * points or one particular Gerät string, data values are converted with GammaNachDB and shifted by
 * -80; otherwise -|gamma| is written. The name is used as given, with no slash replacement. Lines
 * end with "\r\n", and the file name goes to the checksum step at the end.
 */
using Calvitro;
using Prüfsumme;
using System;
using System.Globalization;
using System.IO;

namespace Calvitro.Gamma.ExportVNA
{
    public static class ExportTM
    {
        /// <summary>
        /// These static fields hold the formatted start and end frequency of the current limit in
        /// the limit loop. They keep the last limit's text after the call returns.
        /// </summary>
        static string endWert;
        static string startWert;

        public static void VNAExportTM(Trace trace, string name)
        {
            var Locale = new CultureInfo("en-US");
            var sw = new StreamWriter(name);
            sw.NewLine = "\r\n";
            //Header
            sw.WriteLine("<ANRITSU>");
            sw.WriteLine();
            sw.WriteLine("MODEL=" + trace.Gerät);
            sw.WriteLine("SN=" + trace.SerialNumber);
            sw.WriteLine("DESCR=" + trace.Name);
            sw.WriteLine(HilfsMethoden.Datum(trace));
            sw.WriteLine("CHECKSUM=");
            sw.WriteLine("TYPE=DATA");
            sw.WriteLine("APP_NAME=TM");
            sw.WriteLine("BASE_VER=V3.38");
            sw.WriteLine("APP_VER=V4.35");
            sw.WriteLine();
            HilfsMethoden.SystemInformation(sw);


            sw.WriteLine("# Begin TM Setup");
            sw.WriteLine();
            sw.WriteLine("<APP_SETUP>");
            sw.WriteLine();
            sw.WriteLine("VERSION=2");
            sw.WriteLine();


            // Beginn Trace Data A

            sw.WriteLine("# Begin TRACE A Setup");
            sw.WriteLine("MEASUREMENT=" + 0.ToString("0.000000", Locale));
            sw.WriteLine("UNITS=" + 0.ToString("0.000000", Locale));
            // These values are concatenated without Locale and follow the current culture.
            sw.WriteLine("START_FREQ=" + trace.Start);
            sw.WriteLine("STOP_FREQ=" + trace.End);
            sw.WriteLine("REFERENCE_LEVEL=" + trace.ScaleTop);
            double Scale;

            // Scale is a double division, not truncated: a top of 0 and a bottom of -95 give 9.5.
            Scale = (trace.ScaleTop - trace.ScaleBottom) / 10;
            sw.WriteLine("SCALE=" + Scale);
            if (trace.Cal == true)
            {
                sw.WriteLine("TM_CAL_STATE=" + 1.000000.ToString("0.000000", Locale));
            }
            else
            {
                sw.WriteLine("TM_CAL_STATE=" + 0.ToString("0.000000", Locale));
            }
            sw.WriteLine();
            // BiasTeeCurrent is nullable. Dividing keeps it nullable, and .Value is reached only
            // after the null test: 250 gives 25. Voltage is multiplied by 1000, so 12 becomes
            // 12000.
            if (trace.BiasTeeCurrent != null)
            {
                var test = trace.BiasTeeCurrent / 10;
                sw.WriteLine("BIAS_TEE_VOLTAGE=" + trace.BiasTeeVoltage * 1000);
                sw.WriteLine("BIAS_TEE_CURRENT=" + test.Value.ToString(Locale));

            }
            else
            {
                sw.WriteLine("BIAS_TEE_VOLTAGE=" + 0);
                sw.WriteLine("BIAS_TEE_CURRENT=" + 0);
            }

            sw.WriteLine();
            sw.WriteLine("FULL_SCREEN=" + 0.000000.ToString("0.000000", Locale));
            sw.WriteLine();
            sw.WriteLine("RESOLUTION=" + trace.GammaPoints.Count);
            sw.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count);
            sw.WriteLine("VERSION=" + 2);
            sw.WriteLine("TRACE_VIEW=" + 1.000000.ToString("0.000000", Locale));
            // This test also accepts 401 points, unlike the other count tests in this file. The
            // centre is start plus half the span: 1 and 3 give 2.
            if (trace.GammaPoints.Count == 130 | trace.GammaPoints.Count == 259 | trace.GammaPoints.Count == 517 | trace.GammaPoints.Count == 401)
            {
                sw.WriteLine("SPAN=" + (trace.End - trace.Start));
                sw.WriteLine("CENTER_FREQ=" + (trace.Start + ((trace.End - trace.Start) / 2)));
            }
            else
            {
                sw.WriteLine("SPAN=" + (trace.StopFrequency - trace.StartFrequency));
                sw.WriteLine("CENTER_FREQ=" + (trace.StartFrequency + ((trace.StopFrequency - trace.StartFrequency) / 2)));
            }
            sw.WriteLine();
            // Marker 
            sw.WriteLine("# Begin SPA Marker");
            sw.WriteLine("<APP_CONFIG>");
            sw.WriteLine("");

            var i = 0;
            var id = 0;
            // The loop runs once per marker, and i rises once per pass in both branches, so i
            // equals zaehler. Only enabled markers write output, as a real slot id and a zero slot
            // id+1. With markers off, on, the second marker gets ids 0 and 1. The count is not
            // capped at six.
            for (int zaehler = 0; zaehler < trace.Markers.Count; zaehler++)
            {

                // Since i equals zaehler, IsOn is read in bounds before the i < Count check.
                if (trace.Markers[i].IsOn && i < trace.Markers.Count)
                {
                    var tesdt = Math.Round(Umrechnungen.Markerposition(i, trace), 1);
                    // The position is rounded to one decimal and scaled: 1.24 becomes 1.2, FREQN is
                    // written as "1.200000" and FREQM as "1200000000.000000".
                    var markerPosition = Math.Round(tesdt, 2) * 1000000000;

                    sw.WriteLine("MKR_SPA_FREQN" + id + "=" + tesdt.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_SPA_FREQM" + id + "=" + markerPosition.ToString(Locale) + ".000000");
                    sw.WriteLine("MKR_SPA_POINT" + id + "=" + trace.Markers[i].PositionUnChecked);
                    // A position equal to Count is one past the last point and is pulled back
                    // to index the data, as in the other writers.
                    if (trace.Markers[i].PositionUnChecked == trace.GammaPoints.Count)
                    {
                        trace.Markers[i].PositionUnChecked = trace.Markers[i].PositionUnChecked - 1;
                    }
                    // On this branch MAGNT is height - 80, so 25 gives -55. Otherwise the raw
                    // value at PositionUnChecked is written.
                    if (trace.GammaPoints.Count == 130
                        || trace.GammaPoints.Count == 259
                        || trace.GammaPoints.Count == 517
                        || trace.Gerät == "VNA Master"
                        )
                    {
                        double test12 = 80 - Umrechnungen.MarkerhöheInDB(i, trace);
                        sw.WriteLine("MKR_SPA_MAGNT" + id + "=" + -test12);
                    }
                    else
                    {
                        sw.WriteLine("MKR_SPA_MAGNT" + id + "=" + trace.GammaPoints[trace.Markers[i].PositionUnChecked].ToString(Locale));

                    }
                    // The flag values here are written exactly as given.
                    sw.WriteLine("MKR_SPA_FLAGS" + id + "=" + "268500997");
                    sw.WriteLine("MKR_SPA_TRACE" + id + "=" + 0);
                    sw.WriteLine("MKR_SPA_REF_TO" + id + "=" + 0);
                    sw.WriteLine();
                    id++;
                    // The companion slot repeats the marker's PositionUnChecked (after any
                    // pull-back) with zero frequency and magnitude, and writes FREQM as a plain 0.
                    sw.WriteLine("MKR_SPA_FREQN" + id + "=" + 0.000000.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_SPA_POINT" + id + "=" + trace.Markers[i].PositionUnChecked);
                    sw.WriteLine("MKR_SPA_MAGNT" + id + "=" + 0.000000.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_SPA_FLAGS" + id + "=" + 268500994);
                    sw.WriteLine("MKR_SPA_FREQM" + id + "=" + 0);
                    sw.WriteLine("MKR_SPA_TRACE" + id + "=" + 0);
                    sw.WriteLine("MKR_SPA_REF_TO" + id + "=" + 0);
                    i++;
                    id++;
                    sw.WriteLine();
                    sw.WriteLine();
                }
                else
                {
                    i++;
                }
            }
            // Limits
            int IndexObereLinie = 0;
            // Each enabled limit writes its own LIMIT_FLAG=20 line and two numbered points.
            // Heights are forced negative: 0.0155 and -0.0155 both give -15.5. Frequencies are
            // scaled by 1e9 without rounding, so 1.25 gives 1250000000.
            sw.WriteLine("# Upper Limit");
            int AnzahlLimits = 0;
            double WertDerLinie;
            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn)
                    continue;
                WertDerLinie = Math.Abs(limit.Start * 1000000000);
                startWert = WertDerLinie.ToString(Locale);
                WertDerLinie = Math.Abs(limit.End * 1000000000);
                endWert = WertDerLinie.ToString(Locale);


                sw.WriteLine("LIMIT_FLAG=20");
                sw.WriteLine("LIMIT_POINT" + IndexObereLinie + "=" + startWert + " " + -Math.Abs(limit.StartHeight * 1000) + " 0");
                IndexObereLinie++;
                sw.WriteLine("LIMIT_POINT" + IndexObereLinie + "=" + endWert + " " + -Math.Abs(limit.EndHeight * 1000) + " 0");
                sw.WriteLine();
                IndexObereLinie++;
                AnzahlLimits++;
            }
            // With no enabled limits, a flag-0 entry with two zero points is written instead.
            if (AnzahlLimits == 0)
            {
                sw.WriteLine("LIMIT_FLAG=" + 0);
                sw.WriteLine("LIMIT_POINT0=" + 0 + " " + 0 + " " + 0);
                sw.WriteLine("LIMIT_POINT1=" + 0 + " " + 0 + " " + 0);
            }

            sw.WriteLine("# Limit Done");
            sw.WriteLine("## Begin SPA Data");
            sw.WriteLine();


            // MESSDATEN
            sw.WriteLine("<APP_DATA>");
            sw.WriteLine("# Begin TRACE A Data");
            double Zeit = 0;

            // Data keys use the index. The frequency starts at Start and grows by (End -
            // Start)/(Count - 1), so the last line shows End.
            for (int i1 = 0; i1 < trace.GammaPoints.Count; i1++)
            {
                double value;
                if (trace.GammaPoints.Count == 130
                    || trace.GammaPoints.Count == 259
                    || trace.GammaPoints.Count == 517
                    || trace.Gerät == "VNA Master")
                {
                    value = Umrechnungen.GammaNachDB(trace.GammaPoints[i1]);
                    value = value + (-80);
                }
                else
                {
                    // Otherwise the raw value is written as its negative magnitude: 0.2 and -0.2
                    // both give -0.2.
                    value = (-Math.Abs(trace.GammaPoints[i1]));
                }

                var Zeit1 = (trace.Start + Zeit);
                var Zeit2 = Zeit1.ToString(Locale);
                Zeit = Zeit + ((trace.End - trace.Start) / (trace.GammaPoints.Count - 1));
                sw.WriteLine("P_" + i1 + "=" + value.ToString(Locale) + " , " + Zeit2 + " MHz");
            }
            // Close flushes and releases the file before its name is handed to the checksum step.
            sw.Close();

            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }
}
