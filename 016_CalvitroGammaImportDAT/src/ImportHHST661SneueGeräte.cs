/*
 * Reads a GRAPH 4.1 .dat file from the newer devices into one new Datensatz holding one Trace. The
 * decoded lines are addressed by fixed indices: index 8 holds the mode code, which chooses the
 * trace class, the measurement mode, the start lines and the gamma conversion; index 9 holds the
 * point count; indices 35, 36 and 41 hold the DTF parameters. Importieren sets StartPosition
 * defaults, lets MessModusAuslesen adjust them, runs the shared FürAlleHHSTdatImports readers in a
 * fixed order, and reads the points last. Only a trace that passes Helfer.IsTraceFehlerhaft
 * reaches the document.
 */
using Calvitro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZeichenKettenZerlegen;
using VnaImportHelfer;
using static Calvitro.Gamma.Import_DAT.DatTypEnum;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// Importer for newer devices. Mode code "0,9" (spectrum/analyzer) uses a TraceAnlyzer and its
    /// own start lines.
    /// </summary>
    class ImportHHST661SneueGeräte
    {
        /// <summary>
        /// Every int and double in the file is parsed with the invariant culture, so a point is the
        /// decimal separator whatever the machine's culture is. The mode codes such as "0,9" are
        /// only compared as strings and never parsed.
        /// </summary>
        static CultureInfo m_cultureCalvitro = CultureInfo.InvariantCulture;
        
        /// <summary>
        /// AbbruchPrüfen rejects the file when this static field holds "export".
        /// </summary>
        private static string m_export = string.Empty;
        public string[] Endungen
        {
            get
            {
                return new string[] { "dat" };
            }
        }

        public string Name
        {
            get
            {
                return "DAT V6.61 S332D S331E";
            }
        }

        public int Priorität
        {
            get
            {
                return 21;
            }
        }

        public ImportHHST661SneueGeräte()
        { }

        /// <summary>
        /// Returns false for a header other than "GRAPH 4.1" or for a faulty trace. A line that is
        /// missing or not a number at one of the fixed indices throws instead.
        /// </summary>
        public bool Importieren(MemoryStream datei, Dokument dokument, string dateiName)
        {
            // The data set is added to dokument.Datensätze only after all checks pass, so a false
            // return leaves the document's list of data sets unchanged.
            Datensatz datensatz = new Datensatz(dokument);
            List<string> messplot = new List<string>();
            messplot = DatEntschlüsseln.EncoderStringDat41(datei);
            StartPosition start = new StartPosition();
            // TopBottomEinlesenS332D fills these by ref, and SpektrumAnalyserSettingsS332D reads
            // them afterwards, so those two calls must keep their order.
            double bottom = 0, top = 0;

            Trace trace;
            // This stays null except in mode "0,9". MesspunkteEinlesen uses null to choose the
            // gamma conversion instead of the raw dBm path.
            TraceAnlyzer traceAnlyzer = null;
            // Line 8 is read before the version check, so a file with fewer than nine lines throws
            // here instead of returning false.
            if (messplot[8] == "0,9")
            {
                // Both variables refer to the same object, so the analyzer settings written later
                // show up on the trace that is stored.
                trace = traceAnlyzer = new TraceAnlyzer(datensatz);
            }
            else
                trace = new Trace(datensatz);

            //Bei falschem Dateiformat Abbruch
            if (AbbruchPrüfen(messplot)) return false;

            
            // Defaults that MessModusAuslesen overrides for mode "0,9".
            start.DataStart = 68;
            // LimitStart is never changed in this class, so LimitsEinlesen always gets 0 here.
            start.LimitStart = 0;
            start.CalibrierStart = 25;
            
            // This must run after the defaults are set, because for "0,9" it overwrites
            // CalibrierStart and DataStart. It must also run before KalibrierungAuslesenS332D and
            // MesspunkteEinlesen, which read those values.
            MessModusAuslesen(trace, start, messplot);

            FürAlleHHSTdatImports.PlotNameAuslesen(trace, messplot, dateiName);
            // Index 6 is the line handed over as the date and time.
            FürAlleHHSTdatImports.DatumUndZeit(trace, messplot[6]);
            FürAlleHHSTdatImports.GeräteDatenAuslesen(trace, messplot);
            FürAlleHHSTdatImports.StartStopFrequenzen(trace, messplot, m_cultureCalvitro);
            DtfParameterAuslesen(trace, messplot);
            // The S332D readers run after DtfParameterAuslesen. The bottom and top values they
            // fill are then passed to the analyzer settings.
            FürAlleHHSTdatImports.StartEndeAuslesenS332D(trace, messplot, m_cultureCalvitro);
            FürAlleHHSTdatImports.TopBottomEinlesenS332D(trace, messplot, ref bottom, ref top,m_cultureCalvitro);
            FürAlleHHSTdatImports.OutPutPowerSetzenS332D(trace);

            FürAlleHHSTdatImports.KalibrierungAuslesenS332D(trace, messplot, start,m_cultureCalvitro);
            FürAlleHHSTdatImports.SpektrumAnalyserSettingsS332D(trace, top, bottom, traceAnlyzer, messplot,m_cultureCalvitro);
            FürAlleHHSTdatImports.MarkerEinlesen(trace, messplot, m_cultureCalvitro);            
            FürAlleHHSTdatImports.LimitsEinlesen(trace, messplot, 0, start.LimitStart, m_cultureCalvitro);
           
            // This runs last because it can still change start.DataStart and needs the trace's
            // SoftwareVersion, which earlier readers have filled.
            MesspunkteEinlesen(trace, messplot, traceAnlyzer, start);

            if (Helfer.IsTraceFehlerhaft(trace))
                return false;

            // The data set takes its name from the trace. The data set is added to the document
            // before the trace is added to the data set.
            datensatz.Name = trace.Name;
            dokument.Datensätze.Add(datensatz);
            datensatz.Traces.Add(trace);

            return true;
            
        }
        /// <summary>
        /// Reads the point count from the second field of index 9. It then reads each point from
        /// the second field of consecutive lines starting at DataStart. For example, a "6.61" line
        /// at index 60 and a count of 3 read indices 61, 62 and 63. A count that reaches past the
        /// end of the list throws.
        /// </summary>
        private void MesspunkteEinlesen(Trace trace, List<string> messplot, TraceAnlyzer traceAnalyzer, StartPosition startPosition)
        {
            // The data start is the line after the last "6.61" marker line. When there is no
            // marker the preset value stays in force.
            for (int i = 0; i < messplot.Count; i++)
            {
                if (messplot[i] == "6.61")
                {
                    startPosition.DataStart = i + 1;
                }
            }
            // Software "V5.34" always starts at line 57, overriding the marker search.
            if (trace.SoftwareVersion == "V5.34")
            {
                startPosition.DataStart = 57;
            }
            List<string> zeileMesspunkt = new List<string>();
            zeileMesspunkt = Zerlegen.ZeichenketteInListeZerlegen(messplot[9]);
            // The count is parsed as an integer, so a value such as "401.0" throws a
            // FormatException.
            int messpunkte = int.Parse(zeileMesspunkt[1], m_cultureCalvitro);

            for (int i = 0; i < messpunkte; i++)
            {
                zeileMesspunkt = Zerlegen.ZeichenketteInListeZerlegen(messplot[startPosition.DataStart + i]);

                // Analyzer points are stored as raw dBm without conversion.
                if (traceAnalyzer != null)
                {
                    double dBm = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);
                    trace.GammaPoints.Add(dBm);
                }
                else
                {
                    double dB = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);
                    // Mode "0,6" values go through CLnachGamma instead of DBnachGamma.
                    if (messplot[8] == "0,6")
                    {
                        double gamma = Umrechnungen.CLnachGamma(dB);
                        trace.GammaPoints.Add(gamma);
                    }
                    else if (messplot[8] == "0,1" | messplot[8] == "1,1")
                    {
                        // For modes "0,1" and "1,1" the field is parsed again and passed through
                        // VSWRnachdB before DBnachGamma.
                        double vswr = Umrechnungen.VSWRnachdB(double.Parse(zeileMesspunkt[1], m_cultureCalvitro));
                        // A zero result is replaced by -60 dB before conversion.
                        if (vswr == 0)
                            vswr = -60;
                        double gamma = Umrechnungen.DBnachGamma(vswr);
                        trace.GammaPoints.Add(gamma);
                    }
                    else
                    {
                        // As above, 0 dB is treated as -60 dB.
                        if (dB == 0)
                            dB = -60;
                        // All remaining mode codes, such as "0,0" and "1,0", pass the dB value
                        // straight to DBnachGamma.
                        double gamma = Umrechnungen.DBnachGamma((dB));
                        trace.GammaPoints.Add(gamma);
                    }
                }
                
            }
        }
        /// <summary>
        /// Reads the cable loss and the windowing mode from index 35, or from index 36 when the
        /// software is "V5.34". The propagation velocity comes from field 4 of index 41. For
        /// example, field 3 equal to "2" gives DTFWindowingModes.Maximum.
        /// </summary>
        private void DtfParameterAuslesen(Trace trace, List<string> messplot)
        {
            List<string> zeileDTF = new List<string>();
            zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[35]);
            // Cable loss is taken by stripping everything but digits, comma and sign. "V5.34"
            // instead parses line 36 directly.
            trace.CableLoss = zeileDTF[2].NurZahlenMitKommaUndVorzeichen();
            if (trace.SoftwareVersion == "V5.34")
            {
                zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[36]);
                // Here the field is parsed as a plain number, so any unit text left in it throws,
                // unlike the stripped value above.
                trace.CableLoss = double.Parse(zeileDTF[2], m_cultureCalvitro);

            }
            // Mode "0,9" has no propagation velocity field.
            if (messplot[8] != "0,9")
            {
                zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[41]);
                // This is skipped for "0,9" before index 41 is read, so analyzer files need no
                // value there.
                trace.RelativePropagationVelocy = double.Parse(zeileDTF[4], m_cultureCalvitro);
            }
            zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[35]);
            int dtfmode = int.Parse(zeileDTF[3], m_cultureCalvitro);
            if (trace.SoftwareVersion == "V5.34")
            {
                zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[36]);
                dtfmode = int.Parse(zeileDTF[3], m_cultureCalvitro);

            }
            // The switch parses zeileDTF[3] again, which is already line 36 for "V5.34". Values
            // outside 0 to 3 leave the mode unchanged.
            switch (int.Parse(zeileDTF[3], m_cultureCalvitro))
            {
                case 0:
                    trace.DTFWindowingMode = DTFWindowingModes.Normal;
                    break;
                case 1:
                    trace.DTFWindowingMode = DTFWindowingModes.Minimum;
                    break;
                case 2:
                    trace.DTFWindowingMode = DTFWindowingModes.Maximum;
                    break;
                case 3:
                    trace.DTFWindowingMode = DTFWindowingModes.Unspecified;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Maps the mode code at index 8 to a MeasurementMode. A code not listed leaves
        /// MeasurementMode as it was and keeps the default start lines.
        /// </summary>
        private void MessModusAuslesen(Trace trace, StartPosition startPosition, List<string> messplot)
        {
            switch (messplot[8])
            {
                case "0,9":
                    List<string> zeileMesstyp = new List<string>();
                    // Index 31 is read only in analyzer mode. Its first field is trimmed and
                    // compared with "dBm" ignoring case.
                    zeileMesstyp = Zerlegen.ZeichenketteInListeZerlegen(messplot[31]);
                    // For "0,9", a unit field other than "dBm" on line 31 means return loss, and
                    // "dBm" means insertion loss.
                    if (!string.Equals(zeileMesstyp[0].Trim(), "dBm", StringComparison.CurrentCultureIgnoreCase))
                    {
                        trace.MeasurementMode = new MeasurementMode(MeasurementModes.DistanceReturnLoss);
                    }
                    else
                        trace.MeasurementMode = new MeasurementMode(MeasurementModes.DistanceInsertionsLoss);
                    // These replace the defaults of 25 and 68 that Importieren set. A "6.61" line
                    // found later in MesspunkteEinlesen still takes precedence for DataStart.
                    startPosition.CalibrierStart = 26;
                    startPosition.DataStart = 73;
                    break;
                case "0,6":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11ShortLoad);
                    break;
                case "0,1":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11OpenShort);
                    break;
                case "0,0":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11OpenShortLoad);
                    break;
                case "1,1":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.OpenShortLoad);
                    break;
                case "1,0":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.OpenShort);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only "GRAPH 4.1" headers pass this check, the same one the older-device importer uses.
        /// </summary>
        private bool AbbruchPrüfen(List<string> messplot)
        {
            // Returning true means stop. The first field is compared without Trim, so leading or
            // trailing spaces in the header make the file fail.
            List<string> zeileVersion = new List<string>();
            zeileVersion = Zerlegen.ZeichenketteInListeZerlegen(messplot[0]);
            if (zeileVersion[0] != "GRAPH 4.1")
            {
                return true;
            }
            List<string> zeileLetzte = new List<string>();
            zeileLetzte = Zerlegen.ZeichenketteInListeZerlegen(messplot[messplot.Count - 1]);
            if (m_export == "export")
            {
                return true;
            }
            return false;
        }
    }
}
