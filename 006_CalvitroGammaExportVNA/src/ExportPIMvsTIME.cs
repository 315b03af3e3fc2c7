/*
 * Writes a time-based PIM export for a trace that must be a TracePIMFrequency. The setup covers
 * scale, reference level, duration, tone and intermodulation frequencies, order, output power and
 * calibration flag. Then come twelve pairs of marker slots, the enabled upper limit points and one
 * data line per gamma point. Each data line holds the gamma value plus OutputPower and the elapsed
 * seconds. Lines always end with "\r\n", and the finished file name goes to the checksum step.
 */
using System;
using System.IO;
using Prüfsumme;
using Calvitro;
using Calvitro.Collections;
using System.Globalization;

namespace Calvitro.Gamma.ExportVNA
{
    public static class ExportPIMvsTIME
    {
        public static void VNAExportPIMvsTime(Trace trace, string name)
        {
            var Locale = new CultureInfo("en-US");
            // Where '/' is no directory separator (Windows takes both), a slash is replaced before
            // the file is opened.
            if (Path.DirectorySeparatorChar != '/' && name.Contains("/"))
            {
                name = name.Replace("/", "-");
            }

            var sw = new StreamWriter(name);
            // Forcing "\r\n" keeps line endings the same whatever platform writes the file.
            sw.NewLine = "\r\n";
            //Header
            sw.WriteLine("<ANRITSU>");
            sw.WriteLine(string.Empty);
            sw.WriteLine("MODEL=" + trace.Gerät);
            sw.WriteLine("SN=" + trace.SerialNumber);
            sw.WriteLine("TYPE=DATA");
            sw.WriteLine("DESCR=" + trace.Name);
            sw.WriteLine(HilfsMethoden.Datum(trace));
            sw.WriteLine(string.Empty);
            sw.WriteLine("APP_NAME=MINIPIM");
            sw.WriteLine("CHECKSUM=1178785577");
            sw.WriteLine(string.Empty);
            sw.WriteLine("# Begin MINIPIM Setup");
            sw.WriteLine("<APP_SETUP>");
            sw.WriteLine(string.Empty);
            sw.WriteLine("# Begin TRACE A Setup");

            // ((Trace)(trace as TracePIMFrequency)) reads the members as declared on Trace. The
            // span is truncated to int and divided as an integer, so 100 becomes "10.000000". A
            // trace of any other type makes as return null and throws NullReferenceException.
            sw.WriteLine("SCALE=" + ((int)(((Trace)(trace as TracePIMFrequency)).ScaleTop - ((Trace)(trace as TracePIMFrequency)).ScaleBottom) / 10).ToString("0.000000", Locale));
            sw.WriteLine("REFERENCE_LEVEL=" + ((Trace)(trace as TracePIMFrequency)).ScaleTop.ToString("0.000000", Locale));
            sw.WriteLine("UI_DATA_POINTS=" + (trace.GammaPoints.Count).ToString("0.000000", Locale));
            // End is scaled by one million: 60 becomes "60000000.000000".
            sw.WriteLine("TEST_DURATION=" + ((((Trace)(trace as TracePIMFrequency)).End) * 1000000).ToString("0.000000", Locale));
            // Frequencies are divided by one million, so 1930000000 is written as "1930.000000".
            sw.WriteLine("FREQ_F1=" + ((trace as TracePIMFrequency).Frequency1 / 1000000).ToString("0.000000", Locale));
            sw.WriteLine("FREQ_F2=" + ((trace as TracePIMFrequency).Frequency2 / 1000000).ToString("0.000000", Locale));
            // All three IM keys carry the same OrderImFrequency value.
            sw.WriteLine("FREQ_IM3=" + ((trace as TracePIMFrequency).OrderImFrequency / 1000000).ToString("0.000000", Locale));
            sw.WriteLine("FREQ_IM5=" + ((trace as TracePIMFrequency).OrderImFrequency / 1000000).ToString("0.000000", Locale));
            sw.WriteLine("FREQ_IM7=" + ((trace as TracePIMFrequency).OrderImFrequency / 1000000).ToString("0.000000", Locale));
            // The order stays 0 when Order matches none of the three values tested.
            double test = 0;
            if ((trace as TracePIMFrequency).Order == PIMFrequencyOrder.Von3)
                test = 3;
            if ((trace as TracePIMFrequency).Order == PIMFrequencyOrder.Von5)
                test = 5;
            if ((trace as TracePIMFrequency).Order == PIMFrequencyOrder.Von7)
                test = 7;
            sw.WriteLine("IMD_ORDER_VALUE=" + test.ToString("0.000000", Locale));
            sw.WriteLine("FINAL_OUTPUT_POWER=" + ((Trace)(trace as TracePIMFrequency)).OutputPower.ToString("0.000000", Locale));
            if (trace.Cal != true)
            {
                sw.WriteLine("FULL_CALIBRATION=" + 0.ToString("0.000000", Locale));
            }
            else
            {
                sw.WriteLine("FULL_CALIBRATION=" + 1.ToString("0.000000", Locale));
            }
            sw.WriteLine(string.Empty);
            sw.WriteLine(string.Empty);
            sw.WriteLine();
            sw.WriteLine("# Begin VNA Marker Data");
            sw.WriteLine("<APP_CONFIG>");
            sw.WriteLine("");

            int i = 0;
            int id = 0;
            // i equals k at the top of each pass, since exactly one block for slot id raises i. So
            // twelve passes write ids 0 to 23, even ids with marker or zero data and odd ids as
            // zero slots with flag 131072. Markers past the twelfth are never written.
            for (int k = 0; k < 12; k++)
            {
                if (i < trace.Markers.Count)
                    if (trace.Markers[i].IsOn)
                    {

                        // The marker position comes from Markerposition_PIMvsTimeExport. The
                        // magnitude below always calls Markerhöhe with false.
                        var markerPosition = HilfsMethoden.Markerposition_PIMvsTimeExport(i, trace);
                        sw.WriteLine("MKR_PIM_FREQM" + id + "=" + markerPosition.ToString(Locale));
                        sw.WriteLine("MKR_PIM_POINT" + id + "=" + trace.Markers[i].PositionUnChecked);
                        // POINT keeps the unchanged value. A position equal to Count is then
                        // pulled back to the last index for MAGNT, and this stays on the trace.
                        if (trace.Markers[i].PositionUnChecked == trace.GammaPoints.Count)
                        {
                            trace.Markers[i].PositionUnChecked = trace.Markers[i].PositionUnChecked - 1;
                        }
                        sw.WriteLine("MKR_PIM_MAGNT" + id + "=" + HilfsMethoden.Markerhöhe(trace.GammaPoints[trace.Markers[i].PositionUnChecked], false));
                        sw.WriteLine("MKR_PIM_FLAGS" + id + "=" + "65545");
                        i++;
                    }
                    else
                    {
                        sw.WriteLine("MKR_PIM_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                        sw.WriteLine("MKR_PIM_POINT" + id + "=" + 0);
                        sw.WriteLine("MKR_PIM_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                        sw.WriteLine("MKR_PIM_FLAGS" + id + "=" + 0);
                        i++;
                    }

                if (k > trace.Markers.Count - 1)
                {
                    sw.WriteLine("MKR_PIM_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_PIM_POINT" + id + "=" + 0);
                    sw.WriteLine("MKR_PIM_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_PIM_FLAGS" + id + "=" + 0);
                    i++;

                }
                id++;
                sw.WriteLine("MKR_PIM_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                sw.WriteLine("MKR_PIM_POINT" + id + "=" + 0);
                sw.WriteLine("MKR_PIM_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                sw.WriteLine("MKR_PIM_FLAGS" + id + "=" + 131072);
                id++;
            }
            // Limits
            sw.WriteLine();
            // Only an upper limit section is written here, with no lower section. Each enabled
            // limit adds two numbered points.
            int IndexObereLinie = 0;
            sw.WriteLine("# Upper Limit0");
            sw.WriteLine("LIMIT_FLAG=4");
            sw.WriteLine("LIMIT_TYPE=4");


            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn)
                    continue;

                // Start 1.234 is rounded to 1.23 and written as "1230000.000000". Height -0.125
                // becomes -125.
                sw.WriteLine("LIMIT_POINT" + IndexObereLinie + "=" + (Math.Round(limit.Start, 2) * 1000000).ToString("0.000000", Locale) + " " + Math.Round(limit.StartHeight, 4) * 1000 + " " + 0);
                IndexObereLinie++;
                sw.WriteLine("LIMIT_POINT" + IndexObereLinie + "=" + (Math.Round(limit.End, 2) * 1000000).ToString("0.000000", Locale) + " " + Math.Round(limit.EndHeight, 4) * 1000 + " " + 0);
                IndexObereLinie++;
            }
            sw.WriteLine(string.Empty);
            sw.WriteLine("# Begin TRACE A Data");
            // j is the data index and Zeit the elapsed time. The first point keeps Zeit 0, and
            // point n gets End*n/(Count-1). With End 60 and 4 points, the times are 0, 20, 40 and
            // 60 sec.
            int j = 0;
            double Zeit = 0;
            id = 0;
            foreach (var item in trace.GammaPoints)
            {

                // Each value is the gamma entry plus OutputPower: -120 with 43 gives -77.
                double OutputPowerGamma = item + ((Trace)(trace as TracePIMFrequency)).OutputPower;
                if (id > 0)
                {
                    Zeit = (((Trace)(trace as TracePIMFrequency)).End / (trace.GammaPoints.Count - 1)) * (j + 1);
                    j++;
                }

                sw.WriteLine("P_" + j + "=" + OutputPowerGamma.ToString("0.000000", Locale) + " , " + Zeit.ToString("0.000000", Locale) + " sec");
                id++;
            }
            // Close flushes and releases the file before its name goes to the checksum step.
            sw.Close();

            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }
}
