/*
 * Writes text exports of a single trace in the ANRITSU key format: a CL frequency file, a DTF
 * distance file in RL or SWR form, a MINIPIM sweep file and a MINIPIM spectrum-view file. Each
 * method builds its file by hand with a StreamWriter: a header, an <APP_SETUP> block, marker
 * slots, limit points and then one P_ line per GammaPoints value. After closing the writer, each
 * method calls Checksumme.ChecksummeInDateiErstellen on the same path. ExportCL and
 * ExportPIMspektrum can pull a marker's PositionUnChecked back by one, so exporting may change the
 * trace.
 */
namespace Calvitro.Gamma.ExportVNA
{
    using Calvitro.Collections;
    using Prüfsumme;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    /// <summary>Klasse Export_VNA_CL.</summary>
    public static class ExportCL
    {
        /// <summary>Exportiert VNA-FIle.cl von Gamma2.0 für VNA2 (CL-Format).</summary>
        /// <param name="trace">Die Trace, die exportiert werden soll.</param>
        /// <param name="name">Der Dateipfad und Dateiname, mit dem exportiert werden soll.</param>
        public static void VNAExportCL(Trace trace, string name)
        {
            // Only values passed through ToString(cultureInfo) use this culture; doubles joined
            // with + (FREQ_START, SPAN, the scales, the limits) are formatted with the thread's
            // current culture.
            CultureInfo cultureInfo = new CultureInfo("en-US");
            StreamWriter Aus = new StreamWriter(name);
            // CRLF line ends are written on every platform.
            Aus.NewLine = "\r\n";

            Aus.WriteLine("<ANRITSU>");
            Aus.WriteLine("MODEL=" + trace.Gerät);
            Aus.WriteLine("SN=" + trace.SerialNumber);
            Aus.WriteLine("DESCR=" + trace.Name);
            // The date line comes whole from HilfsMethoden.Datum and sits between DESCR and
            // BASE_VER.
            Aus.WriteLine(HilfsMethoden.Datum(trace));
            Aus.WriteLine("BASE_VER=V5.36");
            Aus.WriteLine("APP_VER=V5.36");
            // Left empty here; ChecksummeInDateiErstellen runs on the file only after the writer
            // is closed.
            Aus.WriteLine("CHECKSUM=");
            Aus.WriteLine("FILE_MODE=CL");
            Aus.WriteLine("TYPE=DATA");
            Aus.WriteLine("APP_NAME=VNA");
            Aus.WriteLine();

            // Writes into the same writer, so its block lands between the header and the setup
            // section.
            HilfsMethoden.SystemInformation(Aus);

            Aus.WriteLine("# Begin VNA Setup");
            Aus.WriteLine("<APP_SETUP>");
            Aus.WriteLine();
            Aus.WriteLine("DISPLAY_CHANNELS=589830.000000");

            // When StartFrequency plus StopFrequency is 0, as when both are 0, the trace's Start
            // and End are written as the frequency range instead; SPAN below makes the same
            // choice.
            if (trace.StartFrequency + trace.StopFrequency == 0)
            {
                Aus.WriteLine("FREQ_START=" + trace.Start);
                Aus.WriteLine("FREQ_STOP=" + trace.End);
            }
            else
            {
                Aus.WriteLine("FREQ_START=" + trace.StartFrequency);
                Aus.WriteLine("FREQ_STOP=" + trace.StopFrequency);
            }

            // ScaleTop is truncated to an integer before Abs, but ScaleBottom is not: ScaleTop
            // -12.7 and ScaleBottom -45.5 give CL_MAG_TOP=12 and CL_MAG_BOTTOM=45.5. The importer
            // negates them again.
            Aus.WriteLine("CL_MAG_TOP=" + Math.Abs((int)trace.ScaleTop));

            Aus.WriteLine("CL_MAG_BOTTOM=" + Math.Abs(trace.ScaleBottom));

            // The same two values are repeated under the RL_MAG_ keys.
            Aus.WriteLine("RL_MAG_TOP=" + Math.Abs((int)trace.ScaleTop));

            Aus.WriteLine("RL_MAG_BOTTOM=" + Math.Abs(trace.ScaleBottom));

            Aus.WriteLine();
            if (trace.BiasTee)
            {
                Aus.WriteLine("BIAS_TEE_CURRENT=1.000000");
            }
            else
            {
                Aus.WriteLine("BIAS_TEE_CURRENT=0.000000");
            }

            if (trace.CWmode)
            {
                Aus.WriteLine("CW_STATUS=1.000000");
            }
            else
            {
                Aus.WriteLine("CW_STATUS=0.000000");
            }

            if (trace.Cal)
            {
                Aus.WriteLine("CAL_STATUS=1.000000");
            }
            else
            {
                Aus.WriteLine("CAL_STATUS=0.000000");
            }

            Aus.WriteLine();

            Aus.WriteLine("CURRENT_SIGNAL_STD=\"");
            Aus.WriteLine();

            Aus.WriteLine("FULL_SCREEN=0.000000");

            // RESOLUTION and UI_DATA_POINTS both carry the point count; the importer keeps
            // whichever of the two it reads last.
            Aus.WriteLine("RESOLUTION=" + trace.GammaPoints.Count);

            Aus.WriteLine();

            Aus.WriteLine("ACTIVE_MEASUREMENT=6.000000");

            Aus.WriteLine("DISPLAY_CHANNELS=6.000000");

            Aus.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count);

            if (trace.StopFrequency + trace.StartFrequency == 0)
            {
                Aus.WriteLine("SPAN=" + (trace.End - trace.Start));
            }
            else
            {
                Aus.WriteLine("SPAN=" + (trace.StopFrequency - trace.StartFrequency));
            }

            Aus.WriteLine();

            Aus.WriteLine("# Begin VNA Marker Data");
            Aus.WriteLine("<APP_CONFIG>");
            Aus.WriteLine("");

            // o indexes Markers and Zähler numbers the keys. Each of the six passes writes two
            // slots: an even slot for marker o, and an odd slot that is always empty with flags
            // 131072. That gives keys 0 to 11. With two markers, slot 0 holds marker 0, slot 2
            // holds marker 1, and slots 1 and 3 to 11 are empty.
            int o = 0;
            int Zähler = 0;
            for (int i = 0; i < 6; i++)
            {
                // o enters each pass equal to i, so this block runs while i is below the marker
                // count and the block at the second check runs for the remaining passes; exactly
                // one of them writes the even slot.
                if (o < trace.Markers.Count)
                {
                    if (trace.Markers[o].IsOn)
                    {
                        // Markerposition_RTL supplies the marker's frequency, which is formatted
                        // with en-US.
                        double HF = HilfsMethoden.Markerposition_RTL(o, trace);
                        Aus.WriteLine("MKR_REF_FREQM" + Zähler + "=" + HF.ToString(cultureInfo));
                        // POINT is written before the position is pulled back. With 517 points and
                        // a marker at 517, POINT says 517 while MAGNT is read from index 516, and
                        // the marker keeps 516 after the export.
                        Aus.WriteLine("MKR_REF_POINT" + Zähler + "=" + trace.Markers[o].PositionUnChecked);
                        // A position equal to Count is one past the last point and is pulled back
                        // to index the data.
                        if (trace.Markers[o].PositionUnChecked == trace.GammaPoints.Count)
                        {
                            trace.Markers[o].PositionUnChecked = trace.Markers[o].PositionUnChecked - 1;
                        }
                        Aus.WriteLine("MKR_REF_MAGNT" + Zähler + "=" + HilfsMethoden.Markerhöhe(trace.GammaPoints[trace.Markers[o].PositionUnChecked], false));
                        Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=65545");
                        o++;
                    }
                    else
                    {
                        // A switched-off marker still takes its slot, written as zeros with flags
                        // 0.
                        Aus.WriteLine("MKR_REF_FREQM" + Zähler + "=0.000000");
                        Aus.WriteLine("MKR_REF_POINT" + Zähler + "=0");
                        Aus.WriteLine("MKR_REF_MAGNT" + Zähler + "=0.000000");
                        Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=0");
                        o++;
                    }
                }

                // Slots past the end of the marker list are written as zeros with flags 0,
                // followed by an extra blank line.
                if (i > trace.Markers.Count - 1)
                {
                    Aus.WriteLine("MKR_REF_FREQM" + Zähler + "=0.000000");
                    Aus.WriteLine("MKR_REF_POINT" + Zähler + "=0");
                    Aus.WriteLine("MKR_REF_MAGNT" + Zähler + "=0.000000");
                    Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=0");
                    Aus.WriteLine();
                    o++;
                }

                Aus.WriteLine();
                Zähler++;

                Aus.WriteLine("MKR_REF_FREQM" + Zähler + "=0.000000");
                Aus.WriteLine("MKR_REF_POINT" + Zähler + "=0");
                Aus.WriteLine("MKR_REF_MAGNT" + Zähler + "=0.000000");
                Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=131072");

                Zähler++;
                Aus.WriteLine();
            }

            int Zähler2 = 0;

            Aus.WriteLine("# Upper Limit0");
            Aus.WriteLine("LIMIT_FLAG=4");
            Aus.WriteLine("LIMIT_TYPE=4");
            // Only switched-on limits are written, each as two points (start and end), so Zähler2
            // rises by 2 per limit. Positions are rounded to two places and multiplied by 1e9;
            // heights are rounded, multiplied by 1000 and made positive. Start 2.5 with
            // StartHeight -15.5 gives "2500000000 15500".
            foreach (Limit Object in trace.Limits)
            {
                if (Object.IsOn == false) { continue; }
                Aus.WriteLine("LIMIT_POINT" + Zähler2 + "=" + Math.Round(Object.Start, 2) * 1000000000 + " " + Math.Abs((Math.Round(Object.StartHeight, 2) * 1000)));
                Zähler2++;
                Aus.WriteLine("LIMIT_POINT" + Zähler2 + "=" + Math.Round(Object.End, 2) * 1000000000 + " " + Math.Abs((Math.Round(Object.EndHeight, 2) * 1000)));
                Zähler2++;
            }

            // The lower limit is always written as two zero points.
            Aus.WriteLine("# Lower Limit0");
            Aus.WriteLine("LIMIT_FLAG=0");
            Aus.WriteLine("LIMIT_TYPE=4");
            Aus.WriteLine("LIMIT_POINT0=0.000000 0");
            Aus.WriteLine("LIMIT_POINT1=0.000000 0");

            Aus.WriteLine();
            Aus.WriteLine("");
            Aus.WriteLine("# Begin VNA Data");
            // This key contains spaces, so the importer's KEY=VALUE pattern skips the line.
            Aus.WriteLine("Data Flag = 80");
            Aus.WriteLine();
            Aus.WriteLine("<APP_DATA>");
            Aus.WriteLine("# Point=\tS11.real\tS11.imag     \tS21.real\tS21.imag\tS11.iDistReal\tS11.iDistImag\tS11.iDistStepReal\tS11.iDistStepImag\tFrequency");

            double betrag;
            double frequenz = 0.0;
            string frequenzstring;
            double startfrq = 0;
            double endfrq = 0;
            //Richtige Frequenz rausfinden
            if (trace.GammaPoints.Count == 130 || trace.GammaPoints.Count == 259 || trace.GammaPoints.Count == 517)
            {
                startfrq = trace.Start;
                endfrq = trace.End;
            }
            else
            {
                startfrq = trace.StartFrequency;
                endfrq = trace.StopFrequency;
            }

            Zähler = 0;
            foreach (double Object in trace.GammaPoints)
            {
                // Point n gets the start plus n steps of (end - start) / (Count - 1), added up one
                // step per point: start 1000, end 2000 and 3 points give 1000, 1500 and 2000. With
                // a single point the step divides by zero in double arithmetic, but only after
                // that point has been written at the start.
                double Freq = startfrq + frequenz;
                frequenzstring = Freq.ToString(cultureInfo);
                frequenz = frequenz + ((endfrq - startfrq) / (trace.GammaPoints.Count - 1));
                // The value is multiplied by a million and rounded: 0.0123456789 gives 12346.
                // Split at tabs, the line holds 0 in field 2 and this value in field 4, the fields
                // the importer reads in frequency modes.
                betrag = Math.Round(Object * 1000000, 0);
                Aus.WriteLine("P_" + Zähler + "=" + "\t\t0" + "\t\t" + betrag + "\t\t\t0" + "\t\t0" + "\t\t0" + "\t\t0" + "\t\t0" + "\t\t0" + "\t\t" + frequenzstring + " MHz");
                Zähler++;
            }

            Aus.Close();
            // Called only after Close, so everything written is flushed to the file before the
            // checksum is made.
            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }

    /// <summary>
    /// Writes a distance file: setup in distance terms, six marker slots and at most one upper
    /// limit. vswr switches only the scale keys and the measurement numbers.
    /// </summary>
    internal class ExportDTF
    {
        public static void VNAExportDTF(Trace trace, string name, bool vswr)
        {
            CultureInfo cultureInfo = new CultureInfo("en-US");
            StreamWriter Aus = new StreamWriter(name);
            Aus.NewLine = "\r\n";

            Aus.WriteLine("<ANRITSU>");
            // FILE_MODE is DTF-RL for both values of vswr.
            Aus.WriteLine("FILE_MODE=DTF-RL");
            Aus.WriteLine("SN=" + trace.SerialNumber);
            Aus.WriteLine("TYPE=DATA");
            Aus.WriteLine("DESCR=" + trace.Name);
            Aus.WriteLine(HilfsMethoden.Datum(trace));
            Aus.WriteLine("BASE_VER=V1.77");
            Aus.WriteLine("APP_NAME=VNA");
            Aus.WriteLine("APP_VER=V1.62");
            Aus.WriteLine("MODEL=" + trace.Gerät);
            Aus.WriteLine("CHECKSUM=");
            Aus.WriteLine();

            HilfsMethoden.SystemInformation(Aus);

            Aus.WriteLine("# Begin VNA Setup");
            Aus.WriteLine("<APP_SETUP>");
            Aus.WriteLine();
            // Distances are written times 1000: Start 12.5 gives DIST_START=12500, which the
            // importer divides back.
            Aus.WriteLine("DIST_START=" + (trace.Start * 1000));
            Aus.WriteLine("DIST_STOP=" + (trace.End * 1000));
            Aus.WriteLine();
            // PROP_VEL and CABLE_LOSS use the same factor: 0.85 is written as 850.
            Aus.WriteLine("PROP_VEL=" + (trace.RelativePropagationVelocy * 1000));
            Aus.WriteLine("CABLE_LOSS=" + (trace.CableLoss * 1000));
            Aus.WriteLine("FULL_SCREEN=0.000000");

            // The count is written as an integer with ".000000" appended, for example 517.000000.
            Aus.WriteLine("RESOLUTION=" + trace.GammaPoints.Count + ".000000");
            Aus.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count);
            if (vswr == false)
            {
                // RL scales are truncated to integers and made positive: -20.6 gives 20.
                Aus.WriteLine("RL_DIST_TOP=" + Math.Abs((int)trace.ScaleTop));
                Aus.WriteLine("RL_DIST_BOTTOM=" + Math.Abs((int)trace.ScaleBottom));
                Aus.WriteLine("ACTIVE_MEASUREMENT=9.000000");
                Aus.WriteLine("DISPLAY_CHANNELS=9.000000");
            }
            else
            {
                // SWR scales keep their fraction and are written in thousandths: ScaleTop 1.5
                // gives SWR_DIST_TOP=1500, which the importer reads back as 1.5.
                Aus.WriteLine("SWR_DIST_TOP=" + Math.Abs(trace.ScaleTop * 1000));
                Aus.WriteLine("SWR_DIST_BOTTOM=" + Math.Abs(trace.ScaleBottom * 1000));
                Aus.WriteLine("ACTIVE_MEASUREMENT=10.000000");
                Aus.WriteLine("DISPLAY_CHANNELS=10.000000");
            }

            if (trace.Cal)
            {
                Aus.WriteLine("CAL_STATUS=1.000000");
            }
            else
            {
                Aus.WriteLine("CAL_STATUS=0.000000");
            }
            Aus.WriteLine();

            Aus.WriteLine();
            Aus.WriteLine("# Begin VNA Marker Data");
            Aus.WriteLine("<APP_CONFIG>");
            Aus.WriteLine("");
            int o = 0;
            int Zähler = 0;
            // Six marker slots, one key set each. As in the CL export, o is advanced in every
            // branch, so marker i always lands in slot i.
            for (int i = 0; i < 6; i++)
            {
                if (o < trace.Markers.Count)
                {
                    if (trace.Markers[o].IsOn)
                    {
                        // A switched-on marker writes its position from
                        // Markerposition_DTF_VNA_Alt, formatted with en-US, with flags 4105. Every
                        // slot writes its delta keys as 0 with flags 4200.
                        double HF = HilfsMethoden.Markerposition_DTF_VNA_Alt(o, trace);
                        Aus.WriteLine("MKR_REF_FREQN" + Zähler + "=" + HF.ToString(cultureInfo));
                        Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=4105");
                        Aus.WriteLine("MKR_DLT_FREQN" + Zähler + "=0");
                        Aus.WriteLine("MKR_DLT_FLAGS" + Zähler + "=4200");
                        o++;
                    }
                    else
                    {
                        Aus.WriteLine("MKR_REF_FREQN" + Zähler + "=0");
                        Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=72");
                        Aus.WriteLine("MKR_DLT_FREQN" + Zähler + "=0");
                        Aus.WriteLine("MKR_DLT_FLAGS" + Zähler + "=4200");
                        o++;
                    }
                }
                else
                {
                    Aus.WriteLine("MKR_REF_FREQN" + Zähler + "=0");
                    Aus.WriteLine("MKR_REF_FLAGS" + Zähler + "=72");
                    Aus.WriteLine("MKR_DLT_FREQN" + Zähler + "=0");
                    Aus.WriteLine("MKR_DLT_FLAGS" + Zähler + "=4200");
                    o++;
                }
                Zähler++;
                Aus.WriteLine();
            }

            Aus.WriteLine();
            Aus.WriteLine("# Begin VNA Limit Data");
            Aus.WriteLine("# Upper Limit");

            // Only the first limit is used, and only if it is on. Its StartHeight, made positive,
            // fills the current magnitude and both magnitude points; its end values and any
            // further limits are not written.
            if (trace.Limits.Count > 0)
            {
                if (trace.Limits[0].IsOn)
                {
                    Aus.WriteLine("LIM_LFLAGS_UP-1=21");
                    Aus.WriteLine("LIM_CURFRQ_UP-1=0");
                    Aus.WriteLine("LIM_CURMAG_UP-1=" + Math.Abs(trace.Limits[0].StartHeight));
                    Aus.WriteLine("");
                    Aus.WriteLine("LIM_MAGNTD_UP0=" + Math.Abs(trace.Limits[0].StartHeight));
                    Aus.WriteLine("LIM_MAGNTD_UP1=" + Math.Abs(trace.Limits[0].StartHeight));
                }
            }
            Aus.WriteLine("");

            Aus.WriteLine();
            Aus.WriteLine("# Begin VNA Data");
            Aus.WriteLine("Data Flag = 80");
            Aus.WriteLine();
            Aus.WriteLine("<APP_DATA>");
            Aus.WriteLine("# Point=\tS11.real\tS11.imag     \tS21.real\tS21.imag\tS11.iDistReal\tS11.iDistImag\tS11.iDistStepReal\tS11.iDistStepImag\tFrequency");

            double Betrag;
            double Frequenz = 0.0;
            string Xachse;

            // Each P_ line puts the rounded, million-scaled value in both field 2 and field 4. It
            // spaces the frequency from StartFrequency to StopFrequency as the CL export does,
            // although the setup lines use distance.
            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                Betrag = Math.Round(trace.GammaPoints[i] * 1000000, 0);
                double Freq = trace.StartFrequency + Frequenz;
                Xachse = Freq.ToString(cultureInfo);
                Frequenz = Frequenz + ((trace.StopFrequency - trace.StartFrequency) / (trace.GammaPoints.Count - 1));
                Aus.WriteLine("P_" + i + "=\t\t" + Betrag + "\t\t" + Betrag + "\t\t0" + "\t\t0" + "\t\t0" + "\t\t0" + ",\t\t" + Xachse + " MHz");
            }

            Thread.Sleep(500);

            Aus.Close();
            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }

    /// <summary>
    /// Writes a PIM sweep over frequency: the MINIPIM setup, sweep parameters when the trace is a
    /// TraceSweepPIM, twelve marker passes, limits and one P_ line per point.
    /// </summary>
    internal class ExportDTP
    {
        /// <summary>Exportiert eine PIM-Sweep-Kurve (MINIPIM) über der Frequenz.</summary>
        /// <param name="trace">Die Kurve, die exportiert werden soll.</param>
        /// <param name="name">Der Dateipfad und Dateiname, mit dem exportiert werden soll.</param>
        public static void VNAExportDTP(Trace trace, string name)
        {
            CultureInfo cultureInfo = new CultureInfo("en-US");
            // For other trace types sweep is null, and the FREQ_F1/F2 and IMD_ORDER_VALUE keys are
            // left out.
            TraceSweepPIM sweep = trace as TraceSweepPIM;
            StreamWriter Aus = new StreamWriter(name);
            Aus.NewLine = "\r\n";

            Aus.WriteLine("<ANRITSU>");
            Aus.WriteLine(string.Empty);
            Aus.WriteLine("MODEL=" + trace.Gerät);
            Aus.WriteLine("SN=" + trace.SerialNumber);
            Aus.WriteLine("TYPE=DATA");
            Aus.WriteLine("DESCR=" + trace.Name);
            Aus.WriteLine(HilfsMethoden.Datum(trace));
            Aus.WriteLine(string.Empty);
            Aus.WriteLine("APP_NAME=MINIPIM");
            Aus.WriteLine("CHECKSUM=");
            Aus.WriteLine(string.Empty);

            Aus.WriteLine("# Begin MINIPIM Setup");
            Aus.WriteLine("<APP_SETUP>");
            Aus.WriteLine(string.Empty);
            Aus.WriteLine("# Begin TRACE A Setup");

            // The span is truncated before the integer division: ScaleTop -60 and ScaleBottom
            // -155.7 give (int)95.7 = 95, then 95 / 10 = 9, written as 9.000000.
            int tscale = (int)(trace.ScaleTop - trace.ScaleBottom) / 10;
            Aus.WriteLine("SCALE=" + tscale.ToString("0.000000", cultureInfo));
            Aus.WriteLine("REFERENCE_LEVEL=" + trace.ScaleTop.ToString("0.000000", cultureInfo));
            Aus.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count.ToString("0.000000", cultureInfo));
            Aus.WriteLine("FREQ_START=" + trace.StartFrequency.ToString("0.000000", cultureInfo));
            Aus.WriteLine("FREQ_STOP=" + trace.StopFrequency.ToString("0.000000", cultureInfo));

            if (sweep != null)
            {
                // Sweep frequencies are divided by 1,000,000: 1930000000 is written as
                // 1930.000000.
                Aus.WriteLine("FREQ_F1=" + (sweep.FixedF1 / 1000000).ToString("0.000000", cultureInfo));
                Aus.WriteLine("FREQ_F2=" + (sweep.FixedF2 / 1000000).ToString("0.000000", cultureInfo));
                Aus.WriteLine("FREQ_F1_START=" + (sweep.F1Start / 1000000).ToString("0.000000", cultureInfo));
                Aus.WriteLine("FREQ_F1_STOP=" + (sweep.F1Stop / 1000000).ToString("0.000000", cultureInfo));
                Aus.WriteLine("FREQ_F2_START=" + (sweep.F2Start / 1000000).ToString("0.000000", cultureInfo));
                Aus.WriteLine("FREQ_F2_STOP=" + (sweep.F2Stop / 1000000).ToString("0.000000", cultureInfo));

                // Any order other than Von3, Von5 or Von7 is written as 0.
                double ordnung = 0;
                if (sweep.Order == PIMFrequencyOrder.Von3)
                    ordnung = 3;
                if (sweep.Order == PIMFrequencyOrder.Von5)
                    ordnung = 5;
                if (sweep.Order == PIMFrequencyOrder.Von7)
                    ordnung = 7;
                Aus.WriteLine("IMD_ORDER_VALUE=" + ordnung.ToString("0.000000", cultureInfo));
            }

            Aus.WriteLine("FINAL_OUTPUT_POWER=" + trace.OutputPower.ToString("0.000000", cultureInfo));

            if (trace.Cal)
            { Aus.WriteLine("FULL_CALIBRATION=1.000000"); }
            else
            { Aus.WriteLine("FULL_CALIBRATION=0.000000"); }

            Aus.WriteLine(string.Empty);
            Aus.WriteLine();
            Aus.WriteLine("# Begin VNA Marker Data");
            Aus.WriteLine("<APP_CONFIG>");
            Aus.WriteLine("");

            // Zwölf Durchgänge mit je zwei Plätzen: MKR_PIM_*0 bis 23, die ungeraden immer leer
            // mit Flag 131072. Der Marker selbst wird nicht verändert.
            int Zähler = 0;
            for (int i = 0; i < 12; i++)
            {
                if (i < trace.Markers.Count && trace.Markers[i].IsOn)
                {
                    // Clamps to the last index: with 101 points, a marker at 101 reads point 100,
                    // and POINT is written as 100 as well.
                    int punkt = Math.Min(trace.Markers[i].PositionUnChecked, trace.GammaPoints.Count - 1);
                    double HF = HilfsMethoden.Markerposition_PIMSpektrumView(i, trace);
                    Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=" + HF.ToString("0.000000", cultureInfo));
                    Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=" + punkt);
                    // The magnitude adds OutputPower to the stored value: -120 with an output
                    // power of 43 gives -77.000000.
                    Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=" + (trace.GammaPoints[punkt] + trace.OutputPower).ToString("0.000000", cultureInfo));
                    Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=65545");
                }
                else
                {
                    Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=0.000000");
                    Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=0");
                    Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=0.000000");
                    Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=0");
                }

                Zähler++;

                Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=0.000000");
                Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=0");
                Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=0.000000");
                Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=131072");

                Zähler++;
            }

            Aus.WriteLine();

            int Zähler2 = 0;
            Aus.WriteLine("# Upper Limit0");
            Aus.WriteLine("LIMIT_FLAG=4");
            Aus.WriteLine("LIMIT_TYPE=4");
            foreach (Limit Object in trace.Limits)
            {
                if (Object.IsOn == false) { continue; }
                // Unlike the CL export, heights keep their sign and are rounded to four places
                // before the factor 1000: -150.5 gives -150500. Each point gets a trailing " 0"
                // field.
                Aus.WriteLine("LIMIT_POINT" + Zähler2 + "=" + (Math.Round(Object.Start, 2) * 1000000000).ToString("0.000000", cultureInfo) + " " + (Math.Round(Object.StartHeight, 4) * 1000).ToString(cultureInfo) + " 0");
                Zähler2++;
                Aus.WriteLine("LIMIT_POINT" + Zähler2 + "=" + (Math.Round(Object.End, 2) * 1000000000).ToString("0.000000", cultureInfo) + " " + (Math.Round(Object.EndHeight, 4) * 1000).ToString(cultureInfo) + " 0");
                Zähler2++;
            }

            Aus.WriteLine(string.Empty);
            Aus.WriteLine("# Begin TRACE A Data");

            // Punkt n liegt bei StartFrequency + n * Span / (Count - 1) wie in der Spektrum-Ansicht;
            // der Wert ist dBc plus Ausgangsleistung wie beim PIM-über-Zeit-Export.
            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                double Frequenz = trace.StartFrequency;
                // With a single point the step is skipped and the point sits at StartFrequency.
                // Start 1930, stop 1990 and 61 points put point 10 at 1940.
                if (trace.GammaPoints.Count > 1)
                    Frequenz += i * (trace.StopFrequency - trace.StartFrequency) / (trace.GammaPoints.Count - 1);
                double Betrag = trace.GammaPoints[i] + trace.OutputPower;
                Aus.WriteLine("P_" + i + "=" + Betrag.ToString("0.000000", cultureInfo) + " , " + Frequenz.ToString("0.000000", cultureInfo) + " MHz");
            }

            Aus.Close();
            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }

    /// <summary>Klasse Export_VNAPIM_csv.</summary>
    public static class ExportPIMspektrum
    {
        /// <summary>Exportiert das PIM-Spektrum (Spectrum View).</summary>
        /// <param name="trace">Die Kurve, die übergeben werden soll.</param>
        /// <param name="name">Der Dateipfad und Dateiname, mit dem exportiert werden soll.</param>
        public static void NoiseFloorSpektrumViewe(Trace trace, string name)
        {
            CultureInfo cultureInfo = new CultureInfo("en-US");
            if (Path.DirectorySeparatorChar != '/' && name.Contains("/"))
            {
                // Where '/' is no directory separator, every slash becomes a hyphen.
                name = name.Replace("/", "-");
            }
            StreamWriter Aus = new StreamWriter(name);
            Aus.NewLine = "\r\n";

            Aus.WriteLine("<ANRITSU>");
            Aus.WriteLine(string.Empty);
            Aus.WriteLine("MODEL=" + trace.Gerät);
            Aus.WriteLine("SN=" + trace.SerialNumber);
            Aus.WriteLine("TYPE=DATA");
            Aus.WriteLine("DESCR=" + trace.Name);
            Aus.WriteLine(HilfsMethoden.Datum(trace));
            Aus.WriteLine(string.Empty);
            Aus.WriteLine("APP_NAME=MINIPIM");
            // The checksum key is written with a fixed value here instead of being left empty.
            Aus.WriteLine("CHECKSUM=1178785577");
            Aus.WriteLine(string.Empty);

            Aus.WriteLine("# Begin MINIPIM Setup");
            Aus.WriteLine("<APP_SETUP>");
            Aus.WriteLine(string.Empty);

            Aus.WriteLine("# Begin TRACE A Setup");

            //Für Spektrum View
            int tscale = (int)(trace.ScaleTop - (trace as TracePIMFrequency).ScaleBottom) / 10;
            Aus.WriteLine("SCALE=" + tscale.ToString("0.000000", cultureInfo));

            Aus.WriteLine("REFERENCE_LEVEL=" + trace.ScaleTop.ToString("0.000000", cultureInfo));

            Aus.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count.ToString("0.000000", cultureInfo));

            Aus.WriteLine("MEASUREMENT_TYPE=8.000000");

            if (trace.Cal)
            { Aus.WriteLine("FULL_CALIBRATION=1.000000"); }
            else
            { Aus.WriteLine("FULL_CALIBRATION=0.000000"); }


            Aus.WriteLine("FINAL_OUTPUT_POWER=" + (trace as TracePIMFrequency).OutputPower.ToString("0.000000", cultureInfo));

            Aus.WriteLine("SPECTRUM_VIEW_RX_START_FREQ=" + trace.StartFrequency.ToString("0.000000", cultureInfo));
            Aus.WriteLine("SPECTRUM_VIEW_RX_STOP_FREQ=" + trace.StopFrequency.ToString("0.000000", cultureInfo));

            Aus.WriteLine(string.Empty);
            Aus.WriteLine(string.Empty);

            Aus.WriteLine();
            Aus.WriteLine("# Begin VNA Marker Data");
            Aus.WriteLine("<APP_CONFIG>");
            Aus.WriteLine("");
            int o = 0;
            int Zähler = 0;

            // Uses the same slot scheme as the CL export, over twelve passes: even keys 0 to 22
            // for markers, and odd keys always empty with flags 131072.
            for (int i = 0; i < 12; i++)
            {
                // Marker für die Trace
                if (o < trace.Markers.Count)
                {
                    if (trace.Markers[o].IsOn)
                    {
                        double HF = HilfsMethoden.Markerposition_PIMSpektrumView(o, trace);
                        Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=" + HF.ToString("0.000000", cultureInfo));
                        // POINT is written before the clamp below. That clamp changes the marker
                        // on the trace itself, whereas ExportDTP clamps only a local copy.
                        Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=" + trace.Markers[o].PositionUnChecked);
                        //Wenn die Kurve ganz rechts am Rand liegt, dann schreibe es um, da an der letzten Stelle im Peaksuche schon ein Wert drin steht, der aber nicht angezeigt wird!
                        if (trace.Markers[o].PositionUnChecked == trace.GammaPoints.Count)
                        {
                            trace.Markers[o].PositionUnChecked = trace.Markers[o].PositionUnChecked - 1;
                        }
                        // No OutputPower is added here, unlike the marker magnitudes in ExportDTP.
                        Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=" + HilfsMethoden.Markerhöhe(trace.GammaPoints[trace.Markers[o].PositionUnChecked], false));
                        Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=65545");
                        o++;
                    }
                    else
                    {
                        Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=0.000000");
                        Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=0");
                        Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=0.000000");
                        Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=0");
                        o++;
                    }
                }

                if (i > trace.Markers.Count - 1)
                {
                    Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=0.000000");
                    Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=0");
                    Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=0.000000");
                    Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=0");
                    o++;
                }

                Zähler++;

                Aus.WriteLine("MKR_PIM_FREQM" + Zähler + "=0.000000");
                Aus.WriteLine("MKR_PIM_POINT" + Zähler + "=0");
                Aus.WriteLine("MKR_PIM_MAGNT" + Zähler + "=0.000000");
                Aus.WriteLine("MKR_PIM_FLAGS" + Zähler + "=131072");

                Zähler++;
            }

            Aus.WriteLine();

            int Zähler2 = 0;
            Aus.WriteLine("# Upper Limit0");
            Aus.WriteLine("LIMIT_FLAG=4");
            Aus.WriteLine("LIMIT_TYPE=4");
            foreach (Limit Object in trace.Limits)
            {
                if (Object.IsOn == false) { continue; }
                // Heights keep their sign and, being joined with +, are formatted with the current
                // culture; only the position uses en-US.
                Aus.WriteLine("LIMIT_POINT" + Zähler2 + "=" + (Math.Round(Object.Start, 2) * 1000000000).ToString("0.000000", cultureInfo) + " " + Math.Round(Object.StartHeight, 4) * 1000 + " 0");
                Zähler2++;
                Aus.WriteLine("LIMIT_POINT" + Zähler2 + "=" + (Math.Round(Object.End, 2) * 1000000000).ToString("0.000000", cultureInfo) + " " + Math.Round(Object.EndHeight, 4) * 1000 + " 0");
                Zähler2++;
            }

            Aus.WriteLine(string.Empty);
            Aus.WriteLine("# Begin TRACE A Data");

            double Frequenz = 0.0;
            double Betrag;
            // The step is computed once and multiplied by the point index, so rounding does not
            // accumulate: start 1700, stop 1800 and 101 points give a step of 1 and put point 50
            // at 1750. Values are written as stored, without OutputPower.
            double Xachse = (trace.StopFrequency - trace.StartFrequency) / (trace.GammaPoints.Count - 1);
            int Zähler3 = 0;

            foreach (double X in trace.GammaPoints)
            {
                Frequenz = (Xachse * Zähler3) + trace.StartFrequency;
                Betrag = X;
                Aus.WriteLine("P_" + Zähler3 + "=" + Betrag.ToString("0.000000", cultureInfo) + " , " + Frequenz.ToString("0.000000", cultureInfo) + " MHz");
                Zähler3++;
            }

            Aus.Close();
            // As in the other exports, the checksum is made only after Close.
            Checksumme.ChecksummeInDateiErstellen(name);
        }
    }
}
