/*
 * Registers an ExportVNA exporter with the host application and provides static helpers that turn
 * marker positions, marker heights and trace timestamps into text. Load keeps the host in a static
 * field, which the Application property exposes. It skips registration when the licence reports
 * "Readout". UnLoad unregisters the exporter only if Load created it.
 */
using System;
using System.IO;


namespace Calvitro.Gamma.ExportVNA
{
    public static class HilfsMethoden
    {
        public static void SystemInformation(StreamWriter datei)
        {
            datei.WriteLine("DAT-EXPORT");
        } // SystemInformation

        /// <summary>
        /// Each Markerposition_ variant only rescales Umrechnungen.Markerposition: times 1e9 here
        /// and in PIMSpektrumView, times 1e6 for PIMvsTimeExport, divided by 1e6 for DTF_VNA_Alt.
        /// </summary>
        public static double Markerposition_RTL(int markernummer, Trace trace)
        {
            return Umrechnungen.Markerposition(markernummer, trace) * 1e9;
        }


        public static double Markerposition_PIMvsTimeExport(int markernummer, Trace trace)
        {
            return Umrechnungen.Markerposition(markernummer, trace) * 1e6;
        }

        public static double Markerposition_PIMSpektrumView(int markernummer, Trace trace)
        {
            return Umrechnungen.Markerposition(markernummer, trace) * 1e9;
        }

        public static double Markerposition_DTF_VNA_Alt(int markernummer, Trace trace)
        {
            return Umrechnungen.Markerposition(markernummer, trace) / 1e6;
        }

        /// <summary>
        /// Month, day, hour, minute and second get a leading zero below 10, so month 3 gives "03"
        /// and 11 stays "11". The year is not padded.
        /// </summary>
        public static string Datum(Trace trace)
        {
            string monat = string.Empty;
            if (trace.Zeit.Month < 10)
                monat = "0" + trace.Zeit.Month.ToString();
            else
                monat = trace.Zeit.Month.ToString();

            string tag = string.Empty;
            if (trace.Zeit.Day < 10)
                tag = "0" + trace.Zeit.Day.ToString();
            else
                tag = trace.Zeit.Day.ToString();

            string stunde = string.Empty;
            if (trace.Zeit.Hour < 10)
                stunde = "0" + trace.Zeit.Hour.ToString();
            else
                stunde = trace.Zeit.Hour.ToString();

            string minute = string.Empty;
            if (trace.Zeit.Minute < 10)
                minute = "0" + trace.Zeit.Minute.ToString();
            else
                minute = trace.Zeit.Minute.ToString();

            string sekunde = string.Empty;
            if (trace.Zeit.Second < 10)
                sekunde = "0" + trace.Zeit.Second.ToString();
            else
                sekunde = trace.Zeit.Second.ToString();

            // A fixed "-00-" sits between the date part and the time part.
            string ergebnis = trace.Zeit.Year + "-" + monat + "-" + tag + "-00-" + stunde + "-" + minute + "-" + sekunde;

            return ergebnis;
        } // Datum

        public static string Markerhöhe(double gamma, bool vswr)
        {
            // The en-US culture makes the decimal separator a point, whatever the machine's locale
            // is.
            System.Globalization.CultureInfo english = new System.Globalization.CultureInfo("en-US");

            if (vswr)
            {
                // An exact 1.0 is moved just below 1, so the VSWR conversion never gets exactly
                // 1.0.
                if (gamma == 1.0) gamma = 0.999999999999;
                return Convert.ToString(Umrechnungen.GammaNachVSWR(gamma), english);
            }
            else
            {
                return Convert.ToString(Umrechnungen.GammaNachDB(gamma), english);
            }
        } // Markerhöhe

        private static string MarkerhöheCL(double gamma)
        {
            System.Globalization.CultureInfo englisch = new System.Globalization.CultureInfo("en-US");

            // Math.Abs means the returned text never has a minus sign.
            return Convert.ToString(Math.Abs(Umrechnungen.GammaNachCL(gamma)), englisch);
        } // Markerhöhe CL
    } // HilfsMethoden

    public class Main : IPlugin
    {
        /// <summary>
        /// This field is static, so every instance and every caller of Application shares the last
        /// host passed to Load.
        /// </summary>
        private static IApplication m_application;
        public static IApplication Application
        {
            get
            {
                return m_application;
            }
        }

        IExport m_exportLST;

        public void Load(IApplication application)
        {
            // If this returns early, m_application is not set and nothing is registered.
            if (application.LicenceHasInfo("Readout")) return;

            m_application = application;

            m_exportLST = new ExportVNA(); m_application.RegisterExport(m_exportLST);
        } // Load

        public string Name { get { return "Export VNA LST"; } }
        public string Programmer { get { return "Max Beispiel"; } }

        public bool UnLoad()
        {
            // If Load returned early, the field is null and nothing is unregistered. The method
            // always returns true.
            if (m_exportLST != null) m_application.UnregisterExport(m_exportLST);

            return true;
        } // UnLoad

        public void ShowSettingsDialog()
        {
            // Callers should check SupportsSettingsDialog, which is false, before calling this
            // method.
            throw new NotSupportedException();
        }
        public bool SupportsSettingsDialog { get { return false; } }
    } // Main
} // Calvitro.Gamma.ExportVNA
