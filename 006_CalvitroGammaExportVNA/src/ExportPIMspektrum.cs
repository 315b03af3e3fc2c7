/*
 * Writes a spectrum-style text export for a trace that must be a TracePIMFrequency. The file holds
 * a header with a fixed CHECKSUM literal, then scale, reference level, centre and span, ten zero
 * marker slots and one data line per gamma point. The file name is passed to the checksum step at
 * the end. NoiseFloorSpektrumViewe holds all the logic. VNAExportPIMSpectr has an empty body and
 * writes nothing.
 */
using System;
using System.Globalization;
using System.IO;
using Calvitro.Instruments;
using Prüfsumme;

namespace Calvitro.Gamma.ExportVNA
{
    public static class ExportPIMspektrum
    {
        public static void NoiseFloorSpektrumViewe(Trace trace, string name)
        {
            CultureInfo Locale = new CultureInfo("en-US");
            // Every '/' becomes '-' on all platforms, so the name never opens a subdirectory at a
            // slash.
            if (name.Contains("/"))
            {
                name = name.Replace("/", "-");
            }

            // NewLine is not set, so lines end with Environment.NewLine.
            StreamWriter sw = new StreamWriter(name);
            sw.WriteLine("<ANRITSU>");
            sw.WriteLine();
            sw.WriteLine("MODEL=" + trace.Gerät);
            sw.WriteLine("SN=" + trace.SerialNumber);
            sw.WriteLine("TYPE=DATA");
            sw.WriteLine("DESCR=" + trace.Name);
            sw.WriteLine(HilfsMethoden.Datum(trace));
            sw.WriteLine();
            sw.WriteLine("APP_NAME=SPECTRUM");
            sw.WriteLine("CHECKSUM=1112456453");
            sw.WriteLine();
            sw.WriteLine("# Begin SPECTRUM Setup");
            sw.WriteLine("<APP_SETUP>");
            sw.WriteLine();
            sw.WriteLine("# Begin TRACE A Setup");

            // If the trace is not a TracePIMFrequency, as gives null and the first traceP access
            // throws NullReferenceException.
            TracePIMFrequency traceP = trace as TracePIMFrequency;

            int exportScale;
            // The cast truncates the difference before the integer division: a top of -20 and a
            // bottom of -120 give 100/10 = 10, while a top of 5 and a bottom of -8 give 13/10 = 1.
            exportScale = (int)(traceP.ScaleTop - traceP.ScaleBottom) / 10;
            // A result of -1, 0 or 1 has its sign flipped, so the 1 above is written as -1.
            if (Math.Abs(exportScale) <= 1)
                exportScale = -exportScale;
            sw.WriteLine("SCALE=" + exportScale);
            sw.WriteLine("REFERENCE_LEVEL=" + traceP.ScaleTop.ToString(Locale));//Top-->Top vom Spektrumviewer, da immer vom Viewer ausgegangen wird
            sw.WriteLine("UI_DATA_POINTS=" + trace.GammaPoints.Count);
            sw.WriteLine("PARAM=0.000000");
            // The center and the span both use Locale.
            sw.WriteLine("FREQ_CENTER=" + ((double)(traceP.End + traceP.Start) / 2).ToString("0.000000", Locale));
            sw.WriteLine("FREQ_SPAN=" + ((double)(traceP.End - traceP.Start)).ToString(Locale));
            if (traceP.Cal == false)
            {
                sw.WriteLine("FULL_CALIBRATION=" + 0.ToString("0.000000", Locale));

            }
            else
            {
                sw.WriteLine("FULL_CALIBRATION=" + 1.ToString("0.000000", Locale));
            }
            sw.WriteLine();
            sw.WriteLine();
            sw.WriteLine();
            sw.WriteLine("LIMIT_FLAG=0");

            sw.WriteLine("LIMIT_POINT0=0.000000 0");
            sw.WriteLine("LIMIT_POINT1=0.000000 0");


            sw.WriteLine();
            sw.WriteLine("# Begin SPECTRUM Marker");
            sw.WriteLine("<APP_CONFIG>");
            sw.WriteLine("");

            // Ten marker slots, 0 to 9, are always written with zero values. trace.Markers is not
            // read.
            for (int i = 0; i < 10; i++)
            {
                sw.WriteLine("MKR_SPEC_FREQM" + i + "=" + 0.ToString("0.000000", Locale));
                sw.WriteLine("MKR_SPEC_FLAGS" + i + "=" + 0);
                sw.WriteLine("MKR_SPEC_MAGNT" + i + "=" + 0.ToString("0.000000", Locale));
                sw.WriteLine("MKR_SPEC_POINT" + i + "=" + 0);
                sw.WriteLine();

            }

            sw.WriteLine("# Begin TRACE A Data");
            sw.WriteLine("<APP_DATA>");
            sw.WriteLine("# Begin TRACE A Data");
            sw.WriteLine();

            // The step divides by Count - 1, so the last point lands on End.
            var dt = (traceP.End - traceP.Start) / (trace.GammaPoints.Count - 1);
            // The data key uses the frequency text, not an index: Start 100, End 102 and 3 points
            // give P_100, P_101 and P_102.
            var Zeit = traceP.Start;
            foreach (var item in trace.GammaPoints)
            {
                double test = item;
                // Only when Gerät is exactly that model string is each value negated before it is
                // written.
                if (trace.Gerät == "MINIPIM")
                    test = -item;
                sw.WriteLine("P_" + Zeit.ToString(Locale) + "=" + test.ToString(Locale) + " , " + Zeit.ToString(Locale) + " MHz");
                Zeit = Zeit + dt;
            }
            sw.Close();

            Checksumme.ChecksummeInDateiErstellen(name);
        }


        public static void VNAExportPIMSpectr(Trace trace, string name)
        {
        }
    }
}
