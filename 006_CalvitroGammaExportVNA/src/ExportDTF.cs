/*
 * Writes one trace to a text file as key=value lines: a header, a setup block, marker slots, limit
 * points and one data line per gamma point, then passes the file name to
 * Checksumme.ChecksummeInDateiErstellen. The vswr flag switches the file mode, the scale keys and
 * their factor, and the measurement and channel values. When GammaPoints has exactly 130, 259 or
 * 517 entries, the frequency range comes from Start/End, and otherwise from
 * StartFrequency/StopFrequency. The same test picks FREQ_START/STOP, SPAN and the per-point
 * frequency column, so they agree. Marker output can change PositionUnChecked on the trace's
 * markers.
 */
using System;
using System.Globalization;
using System.IO;
using Calvitro.Exceptions;
using Calvitro.Instruments;
using Prüfsumme;
using System.Linq;

namespace Calvitro.Gamma.ExportVNA
{
    public static class ExportDTF
    {
        public static void VNAExportDTF(Trace trace, string name, bool vswr)
        {
            // Only values formatted through Locale get '.' as the decimal separator. Every numeric
            // value written in this method goes through it, either by string.Format(Locale, ...)
            // or ToString(..., Locale).
            var Locale = new CultureInfo("en-US");
            // Every '/' becomes '-' on all platforms, so "A/B" opens the file "A-B" and a slash in
            // the name never creates a subdirectory.
            if (name.Contains("/"))
            {
                name = name.Replace("/", "-");
            }

            // The StreamWriter(path) constructor creates or overwrites the file. NewLine is not
            // set, so lines end with Environment.NewLine, unlike the writers that force "\r\n".
            var sw = new StreamWriter(name);
            // XML-Steuerbytes;
            sw.WriteLine("<ANRITSU>");
            if(vswr==false)
            {                
                sw.WriteLine("FILE_MODE=CABLE");
            }
            else
            {
                sw.WriteLine("FILE_MODE=SWR_dB ");
            }
            sw.WriteLine("MODEL="+trace.Gerät);
            sw.WriteLine("SN="+trace.SerialNumber);
            sw.WriteLine("DESCR=" +trace.Name);
            sw.WriteLine("APP_NAME=VNA");
            // The whole date line comes back as one string from HilfsMethoden.Datum and is written
            // as is.
            sw.WriteLine(HilfsMethoden.Datum(trace));


            sw.WriteLine("BASE_VER=V5.36");
            sw.WriteLine("APP_VER=V5.36");
            sw.WriteLine("CHECKSUM=");
            
            sw.WriteLine();
            
            // SystemInformation writes into the same writer, so its lines sit between the header
            // and the setup block.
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
                // Exactly 130, 259 or 517 points select Start/End here. Any other count, for
                // example 401, uses StartFrequency/StopFrequency.
                sw.WriteLine("FREQ_START=" + trace.Start.ToString(Locale));
                sw.WriteLine("FREQ_STOP=" + trace.End.ToString(Locale));
            }
            else
            {
                sw.WriteLine("FREQ_START=" + trace.StartFrequency.ToString(Locale));
                sw.WriteLine("FREQ_STOP=" + trace.StopFrequency.ToString(Locale));
            }
            //Scale
            if(vswr==false)
            { 
                // Math.Abs drops the sign, so a top of -5 is written as 5. In the SWR branch the
                // values are first multiplied by 1000, so 1.5 becomes 1500.
                sw.WriteLine(string.Format(Locale, "CABLE_MAG_TOP={0}", Math.Abs(trace.ScaleTop)));
                sw.WriteLine(string.Format(Locale, "CABLE_MAG_BOTTOM={0}", Math.Abs(trace.ScaleBottom)));
            }
            else
            {
                sw.WriteLine(string.Format(Locale, "SWR_MAG_TOP={0}", Math.Abs(trace.ScaleTop * 1000)));
                sw.WriteLine(string.Format(Locale, "SWR_MAG_BOTTOM={0}", Math.Abs(trace.ScaleBottom * 1000)));
            }

            sw.WriteLine();
            // Each flag is written as 1.000000 or 0.000000 through the "0.000000" format, never as
            // True/False.
            if (trace.BiasTee==true)
            {
                sw.WriteLine(string.Format(Locale, "BIAS_TEE_CURRENT={0}", 1.000000.ToString("0.000000", Locale)));
            }
            else
            {
                sw.WriteLine(string.Format(Locale, "BIAS_TEE_CURRENT={0}", 0.ToString("0.000000", Locale)));
            }

            if (trace.CWmode==true)
            {
                sw.WriteLine(string.Format(Locale, "CW_STATUS={0}", 1.ToString("0.000000", Locale)));
            }
            else
            {
                sw.WriteLine(string.Format(Locale, "CW_STATUS={0}", 0.ToString("0.000000", Locale)));
            }
            if (trace.Cal==true)
            {
                sw.WriteLine(string.Format(Locale, "CAL_STATUS={0}", 1.ToString("0.000000", Locale)));
            }
            else
            {
                sw.WriteLine(string.Format(Locale, "CAL_STATUS={0}", 0.ToString("0.000000", Locale)));
            }
            
            sw.WriteLine();
            // The signal standard name is wrapped in double quotes. SignalStandard must be
            // non-null for this line.
            sw.WriteLine(string.Format(Locale, "CURRENT_SIGNAL_STD={0}", "\"" + trace.SignalStandard.Name + "\""));
            
            sw.WriteLine();
            sw.WriteLine(string.Format(Locale, "FULL_SCREEN={0}", 0.000000.ToString("0.000000", Locale)));
            // RESOLUTION and UI_DATA_POINTS both carry the raw point count.
            sw.WriteLine(string.Format(Locale, "RESOLUTION={0}", trace.GammaPoints.Count));
            sw.WriteLine();
            if(vswr==false)
            { 
                sw.WriteLine(string.Format(Locale, "ACTIVE_MEASUREMENT={0}", 0.ToString("0.000000", Locale)));
                sw.WriteLine(string.Format(Locale, "DISPLAY_CHANNELS={0}", 1.000000.ToString("0.000000", Locale)));
            }
            else
            {
                sw.WriteLine(string.Format(Locale, "ACTIVE_MEASUREMENT={0}", 2.ToString("0.000000", Locale)));
                sw.WriteLine(string.Format(Locale, "DISPLAY_CHANNELS={0}", 2.000000.ToString("0.000000", Locale)));

            }

            sw.WriteLine(string.Format(Locale, "UI_DATA_POINTS={0}", trace.GammaPoints.Count));
            if (trace.GammaPoints.Count == 130 || trace.GammaPoints.Count == 259 || trace.GammaPoints.Count == 517)
            {
                // SPAN is the plain difference of the chosen pair: Start 1 and End 3 give 2.
                sw.WriteLine(string.Format(Locale, "SPAN={0}", trace.End-trace.Start));
            }
            else
            {
                sw.WriteLine(string.Format(Locale, "SPAN={0}", trace.StopFrequency - trace.StartFrequency));
            }
            sw.WriteLine();
            // Marker 
            sw.WriteLine("# Begin VNA Marker Data");
            sw.WriteLine("<APP_CONFIG>");

            sw.WriteLine("");
            
            // id numbers the output slots and grows by two per pass. i indexes trace.Markers.
            int id = 0;
            int i = 0;

            // At the top of each pass i equals k, because exactly one of the two blocks below
            // raises i. So slot id gets real or zero data and slot id+1 is a zero slot with flag
            // 131072. Six passes write ids 0 to 11. With two markers, ids 0 and 2 carry them, ids
            // 4 to 10 are zero, and markers past the sixth are never written.
            for (int k = 0;k < 6;k++)
            {
                   if (i < trace.Markers.Count)
                        if (trace.Markers[i].IsOn == true)
                        {

                            // The marker frequency comes from HilfsMethoden.Markerposition_DTF for
                            // marker index i and is formatted through Locale.
                            var markerPosition =HilfsMethoden.Markerposition_DTF(i, trace);
                            sw.WriteLine("MKR_CABLE_FREQM" + id + "=" + markerPosition.ToString(Locale));
                            sw.WriteLine("MKR_CABLE_POINT" + id + "=" + trace.Markers[i].PositionUnChecked);
                            // POINT has already been written with the unchanged value. A position
                            // equal to Count is then pulled back, so with 517 points a position of
                            // 517 shows POINT 517 but MAGNT reads index 516. The change stays on
                            // the trace object.
                            if (trace.Markers[i].PositionUnChecked == trace.GammaPoints.Count)
                            {
                                trace.Markers[i].PositionUnChecked = trace.Markers[i].PositionUnChecked - 1;
                            }
                            // Markerhöhe gets the gamma value at the marker and the vswr flag, so
                            // the magnitude text depends on the mode.
                            sw.WriteLine("MKR_CABLE_MAGNT" + id + "=" + HilfsMethoden.Markerhöhe(trace.GammaPoints[trace.Markers[i].PositionUnChecked], vswr));
                            sw.WriteLine("MKR_CABLE_FLAGS" + id + "=" + "65545");
                            i++;
                        }
                        else
                        {
                            sw.WriteLine("MKR_CABLE_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                            sw.WriteLine("MKR_CABLE_POINT" + id + "=" + 0);
                            sw.WriteLine("MKR_CABLE_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                            sw.WriteLine("MKR_CABLE_FLAGS" + id + "=" + 0);
                            i++;
                        }

                    sw.WriteLine();

                    // Reached only when k is at least Markers.Count, which is exactly when the
                    // block above was skipped, so this writes the zero data for slot id.
                    if (k > trace.Markers.Count - 1)
                    {
                        sw.WriteLine("MKR_CABLE_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                        sw.WriteLine("MKR_CABLE_POINT" + id + "=" + 0);
                        sw.WriteLine("MKR_CABLE_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                        sw.WriteLine("MKR_CABLE_FLAGS" + id + "=" + 0);
                        sw.WriteLine();  
                        i++;

                    }
                    id++;
                    sw.WriteLine("MKR_CABLE_FREQM" + id + "=" + 0.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_CABLE_POINT" + id + "=" + 0);
                    sw.WriteLine("MKR_CABLE_MAGNT" + id + "=" + 0.ToString("0.000000", Locale));
                    sw.WriteLine("MKR_CABLE_FLAGS" + id + "=" + 131072);
                    id++;
                    sw.WriteLine();
               
            }
            // Limits
            sw.WriteLine();
            // IndexObereLinie numbers LIMIT_POINT lines across all enabled limits, two per limit:
            // the first gets 0 and 1, the second 2 and 3. A disabled limit uses no numbers.
            int IndexObereLinie = 0;
            sw.WriteLine("# Upper Limit0");
            sw.WriteLine("LIMIT_FLAG=4");
            sw.WriteLine("LIMIT_TYPE=4");
            foreach (Limit limit in trace.Limits)
            {
                if (!limit.IsOn)
                    continue;

                // Start 1.25 is written as 1250000000 and height -0.0155 as 15.5. Both are
                // formatted through Locale.
                sw.WriteLine(string.Format(Locale, "LIMIT_POINT{0}={1} {2}", IndexObereLinie, Math.Round(limit.Start, 2) * 1000000000, Math.Abs(Math.Round(limit.StartHeight,4)*1000)));
                IndexObereLinie++;
                sw.WriteLine(string.Format(Locale, "LIMIT_POINT{0}={1} {2}", IndexObereLinie, Math.Round(limit.End,2)*1000000000, Math.Abs(Math.Round(limit.EndHeight,4) * 1000)));
                IndexObereLinie++;
            }
            //Eine Zeile muss immer gebraucht werden
            sw.WriteLine("# Lower Limit0");
            // The lower limit section is always written with flag 0 and two zero points, whatever
            // the trace's limits hold.
            sw.WriteLine("LIMIT_FLAG=0");
            sw.WriteLine("LIMIT_TYPE=4");
            sw.WriteLine("LIMIT_POINT0=0.000000 0");
            sw.WriteLine("LIMIT_POINT1=0.000000 0");            
            sw.WriteLine();


            // MESSDATEN
            sw.WriteLine("# Begin VNA Data");
            sw.WriteLine("Data Flag = 80");
            sw.WriteLine();
            sw.WriteLine("<APP_DATA>");
            // The column header names seven DTF columns and Frequency. Only the first carries data
            // below.
            sw.WriteLine("# Point=\tDTF.real\tDTF.imag     \tDTF.distreal\tDTF.distimag\tDTF.distStepreal\tDTF.distStepimag\tFrequency");
            // frequenValue is the offset from the first frequency and grows by (stop -
            // start)/(Count - 1) after each point. With start 1, stop 3 and 3 points, the lines
            // show 1, 2 and 3.
            double frequenValue = 0;
            double GammaRound;
            string Frequency;
            double FrequencyRound;
            for (int u = 0;
                u < trace.GammaPoints.Count;
                u++)
            {
                // Gamma is scaled by one million and rounded to a whole number: 0.0123456 gives
                // 12345.6, which rounds to 12346.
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
 
                // GammaRound has no fraction, so its text has no decimal separator. The frequency
                // text was formatted through Locale above.
                sw.WriteLine("P_" + u + "=" + "\t\t" + GammaRound + "\t\t" + 0 + "\t\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + 0 + "\t\t" + Frequency + " MHz");
            }

            // Close flushes the buffered text and releases the file before its name is handed to
            // the checksum step.
            sw.Close();
            
            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }
}
