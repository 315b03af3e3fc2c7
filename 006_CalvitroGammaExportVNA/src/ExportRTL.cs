/*
 * Writes a return-loss or SWR export in the same layout as the distance-to-fault writer, but with
 * RL/SWR scale keys, MKR_REF marker keys and gamma in the second numeric data column. The vswr
 * flag picks the file mode, scale keys, factor and measurement/channel values. The 130/259/517
 * point-count test picks Start/End or StartFrequency/StopFrequency for the range, SPAN and data
 * frequencies. Several values are concatenated without Locale and so follow the current culture.
 * Lines always end with "\r\n", and the file name goes to the checksum step at the end.
 */
using System;
using System.Linq;
using Prüfsumme;
using System.IO;
using Calvitro.Collections;
using Calvitro;
using System.Globalization;

namespace Calvitro.Gamma.ExportVNA
{
    public static class ExportRTL
    {
        public static void VNAExportRTL(Trace trace, string name, bool vswr)
        {

            var Locale = new CultureInfo("en-US");

            // Where '/' is the directory separator, the name is left as given and its slashes open
            // subdirectories.
            if (Path.DirectorySeparatorChar != '/' && name.Contains("/"))
            {
                name = name.Replace("/", "-");
            }

            var sw = new StreamWriter(name);
            // Forcing "\r\n" keeps line endings the same on every platform.
            sw.NewLine = "\r\n";
            // XML-Steuerbytes;
            sw.WriteLine("<ANRITSU>");
            if (!vswr)
            {
                sw.WriteLine("FILE_MODE=RL");
            }
            else
            {
                sw.WriteLine("FILE_MODE=SWR ");
            }

            sw.WriteLine("MODEL=" + trace.Gerät);
            sw.WriteLine("SN=" + trace.SerialNumber);
            sw.WriteLine("DESCR=" + trace.Name);
            sw.WriteLine("APP_NAME=VNA");
            sw.WriteLine(HilfsMethoden.Datum(trace));
            sw.WriteLine("BASE_VER=V5.36");
            sw.WriteLine("APP_VER=V5.36");
            sw.WriteLine("CHECKSUM=");

            sw.WriteLine();

            HilfsMethoden.SystemInformation(sw);

            sw.WriteLine("# Begin VNA Setup");
            sw.WriteLine("<APP_SETUP>");
            sw.WriteLine();
            //Startwert und Stopwert  

            if (trace.GammaPoints.Count == 130
                || trace.GammaPoints.Count == 259
                || trace.GammaPoints.Count == 517
                )
            {
                // These values are concatenated without Locale, so under a culture such as de-DE a
                // fraction is written with a comma.
                sw.WriteLine("FREQ_START=" + trace.Start);
                sw.WriteLine("FREQ_STOP=" + trace.End);
            }
            else
            {
                sw.WriteLine("FREQ_START=" + trace.StartFrequency);
                sw.WriteLine("FREQ_STOP=" + trace.StopFrequency);
            }
            //Scale
            if (!vswr)
            {
                // Only the top is truncated to int before Abs: top -3.7 gives 3, while bottom
                // -60.5 gives 60.5.
                sw.WriteLine("RL_MAG_TOP=" + Math.Abs((int)trace.ScaleTop));
                sw.WriteLine("RL_MAG_BOTTOM=" + Math.Abs(trace.ScaleBottom));
            }
            else
            {
                // In SWR mode both bounds are multiplied by 1000 before Abs: 1.5 becomes 1500.
                sw.WriteLine("SWR_MAG_TOP=" + Math.Abs(trace.ScaleTop * 1000));
                sw.WriteLine("SWR_MAG_BOTTOM=" + Math.Abs(trace.ScaleBottom * 1000));
            }

            sw.WriteLine();
            // Each flag is written as 1.000000 or 0.000000 through Locale.
            if (trace.BiasTee == true)
            {
                sw.WriteLine("BIAS_TEE_CURRENT=" + 1.000000.ToString("0.000000", Locale));
            }
            else
            {
                sw.WriteLine("BIAS_TEE_CURRENT=" + 0.ToString("0.000000", Locale));
            }

            if (trace.CWmode == true)
            {
                sw.WriteLine("CW_STATUS=" + 1.ToString("0.000000", Locale));
            }
            else
            {
                sw.WriteLine("CW_STATUS=" + 0.ToString("0.000000", Locale));
            }
            if (trace.Cal == true)
            {
                sw.WriteLine("CAL_STATUS=" + 1.ToString("0.000000", Locale));
            }
            else
            {
                sw.WriteLine("CAL_STATUS=" + 0.ToString("0.000000", Locale));
            }

            sw.WriteLine();
            // CURRENT_SIGNAL_STD gets a single double-quote character and no signal standard name.
            sw.WriteLine("CURRENT_SIGNAL_STD=" + "\"");
            sw.WriteLine();
            sw.WriteLine("FULL_SCREEN=" + 0.000000.ToString("0.000000", Locale));
            sw.WriteLine("RESOLUTION=" + trace.GammaPoints.Count);
            sw.WriteLine();
            if (!vswr)
            {
                // RL mode writes 4.000000 and SWR mode 5.000000 for both keys.
                sw.WriteLine("ACTIVE_MEASUREMENT=" + 4.000000.ToString("0.000000", Locale));
                sw.WriteLine("DISPLAY_CHANNELS=" + 4.000000.ToString("0.000000", Locale));
            }
            else
            {
                sw.WriteLine("ACTIVE_MEASUREMENT=" + 5.000000.ToString("0.000000", Locale));
                sw.WriteLine("DISPLAY_CHANNELS=" + 5.000000.ToString("0.000000", Locale));
            }

            sw.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count);
            // The non-short-circuit | gives the same truth value as || for these comparisons.
            if (trace.GammaPoints.Count == 130 | trace.GammaPoints.Count == 259 | trace.GammaPoints.Count == 517)
            {
                sw.WriteLine("SPAN=" + (trace.End - trace.Start));
            }
            else
            {
                sw.WriteLine("SPAN=" + (trace.StopFrequency - trace.StartFrequency));

            }
            sw.WriteLine();
            // Marker 
            sw.WriteLine("# Begin VNA Marker Data");
            sw.WriteLine("<APP_CONFIG>");

            sw.WriteLine("");

            int id = 0;
            int i = 0;

            // As in the other marker loops, i equals k at the top of each pass. So slot id gets
            // marker or zero data and slot id+1 is a zero slot with flag 131072, giving ids 0 to
            // 11. Markers past the sixth are never written.
            for (int k = 0;
                k < 6;
                k++)
            {
                if (i < trace.Markers.Count)
                    if (trace.Markers[i].IsOn == true)
                    {

                        var markerPosition = HilfsMethoden.Markerposition_RTL(i, trace);
                        sw.WriteLine("MKR_REF_FREQM" + id + "=" + markerPosition.ToString(Locale));
                        sw.WriteLine("MKR_REF_POINT" + id + "=" + trace.Markers[i].PositionUnChecked);
                        // POINT has already been written with the unchanged value. A position
                        // equal to Count is pulled back to the last index for MAGNT, and this
                        // stays on the trace.
                        if (trace.Markers[i].PositionUnChecked == trace.GammaPoints.Count)
                        {
                            trace.Markers[i].PositionUnChecked = trace.Markers[i].PositionUnChecked - 1;
                        }
                        sw.WriteLine("MKR_REF_MAGNT" + id + "=" + HilfsMethoden.Markerhöhe(trace.GammaPoints[trace.Markers[i].PositionUnChecked], vswr));
                        sw.WriteLine("MKR_REF_FLAGS" + id + "=" + "65545");
                        i++;
                    }
                    else
                    {
                        sw.WriteLine("MKR_REF_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                        sw.WriteLine("MKR_REF_POINT" + id + "=" + 0);
                        sw.WriteLine("MKR_REF_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                        sw.WriteLine("MKR_REF_FLAGS" + id + "=" + 0);
                        i++;
                    }

                sw.WriteLine();

                if (k > trace.Markers.Count - 1)
                {
                    sw.WriteLine("MKR_REF_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_REF_POINT" + id + "=" + 0);
                    sw.WriteLine("MKR_REF_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_REF_FLAGS" + id + "=" + 0);
                    sw.WriteLine();
                    i++;

                }
                id++;
                sw.WriteLine("MKR_REF_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                sw.WriteLine("MKR_REF_POINT" + id + "=" + 0);
                sw.WriteLine("MKR_REF_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                sw.WriteLine("MKR_REF_FLAGS" + id + "=" + 131072);
                id++;
                sw.WriteLine();
            }
            // Limits
            sw.WriteLine();
            // Enabled limits get consecutive point numbers, two each. Disabled limits are skipped
            // without using a number.
            int IndexObereLinie = 0;
            sw.WriteLine("# Upper Limit0");
            sw.WriteLine("LIMIT_FLAG=4");
            sw.WriteLine("LIMIT_TYPE=4");
            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn)
                    continue;

                // Start 1.25 is written as 1250000000. Height -0.0155 becomes 15.5.
                sw.WriteLine("LIMIT_POINT" + IndexObereLinie + "=" + Math.Round(limit.Start, 2) * 1000000000 + " " + Math.Abs(Math.Round(limit.StartHeight, 4) * 1000));
                IndexObereLinie++;
                sw.WriteLine("LIMIT_POINT" + IndexObereLinie + "=" + Math.Round(limit.End, 2) * 1000000000 + " " + Math.Abs(Math.Round(limit.EndHeight, 4) * 1000));
                IndexObereLinie++;
            }
            //Eine Zeile muss immer gebraucht werden
            sw.WriteLine("# Lower Limit0");
            // The lower limit section is always present with flag 0 and two zero points.
            sw.WriteLine("LIMIT_FLAG=0");
            sw.WriteLine("LIMIT_TYPE=4");
            sw.WriteLine("LIMIT_POINT0=0.000000 0");
            sw.WriteLine("LIMIT_POINT1=0.000000 0");
            sw.WriteLine();

            sw.WriteLine("");
            // MESSDATEN
            sw.WriteLine("# Begin VNA Data");
            sw.WriteLine("Data Flag = 80");
            sw.WriteLine();
            sw.WriteLine("<APP_DATA>");
            // The header names S11, S21 and distance columns. Data goes only into the second one,
            // labelled S11.imag.
            sw.WriteLine("# Point=\tS11.real\tS11.imag     \tS21.real\tS21.imag\tS11.iDistReal\tS11.iDistImag\tS11.iDistStepReal\tS11.iDistStepImag\tFrequency");
            // The frequency offset grows by (stop - start)/(Count - 1) after each point, so the
            // last line shows the stop value.
            double frequenValue = 0;
            double GammaRound;
            double FrequencyRound;
            string Frequency;
            for (int u = 0;
                u < trace.GammaPoints.Count;
                u++)
            {
                // Gamma times one million, rounded to a whole number: 0.0123456 becomes 12346.
                GammaRound = Math.Round(trace.GammaPoints[u] * 1000000, 0);
                if (trace.GammaPoints.Count == 130
                    || trace.GammaPoints.Count == 259
                    || trace.GammaPoints.Count == 517
                    )
                {
                    FrequencyRound = (trace.Start + frequenValue);
                    Frequency = FrequencyRound.ToString(Locale);
                    frequenValue = frequenValue + ((trace.End - trace.Start) / (trace.GammaPoints.Count - 1));
                }
                else
                {
                    FrequencyRound = trace.StartFrequency + frequenValue;
                    Frequency = FrequencyRound.ToString(Locale);
                    frequenValue = frequenValue + ((trace.StopFrequency - trace.StartFrequency) / (trace.GammaPoints.Count - 1));
                }

                // The first numeric column is always 0 and GammaRound goes second, matching
                // S11.imag.
                sw.WriteLine("P_" + u + "=" + "\t\t" + 0 + "\t\t" + GammaRound + "\t\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + Frequency + " MHz");
            }

            // Close flushes and releases the file before the checksum step receives its name.
            sw.Close();
            Checksumme.ChecksummeInDateiErstellen(name);
        }

    }
}
