/*
 * Parses a decoded text DAT file whose header reads GRAPH 4.1 into one Trace inside a new
 * Datensatz, and appends both to the Dokument. As in the 3.x importer, rows are picked by fixed
 * index and fields by position after splitting. There is no 14-row shift here; instead, for
 * devices whose name starts with one particular prefix, several rows sit one line lower.
 * MessmodusAuslesen runs first because typ, einheit and the measurement mode drive the start/end,
 * DTF and data-point readers. Several readers also need trace.Gerät to be filled already.
 */
using Calvitro;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZeichenKettenZerlegen;
using VnaImportHelfer;
using static Calvitro.Gamma.Import_DAT.DatTypEnum;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// Keeps no per-call state in instance fields; each import builds its own Trace and Datensatz.
    /// </summary>
    class ImportHHST661alteGeräte
    {
        /// <summary>
        /// Fixed culture for every number parse, independent of the machine's settings.
        /// </summary>
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");
        
        private static string m_export = "";

        public ImportHHST661alteGeräte()
        { }
        /// <summary>
        /// Returns false without touching the document when the header check fails or the finished
        /// trace is judged faulty. Exceptions from malformed rows propagate to the caller.
        /// </summary>
        public bool Importieren(System.IO.MemoryStream datei, Dokument dokument, string dateiName)
        {
            MessModusEnums.Messmodus einheit = MessModusEnums.Messmodus.DB;
            // Overwritten by MessmodusAuslesen, which resets typ to Frequency before it switches
            // on the mode code.
            MessModusEnums.Messtyp typ = MessModusEnums.Messtyp.Distance; 
            
            Datensatz datensatz = new Datensatz(dokument);
            Trace trace = new Trace(datensatz);
            List<string> messplot = new List<string>();
            messplot = DatEntschlüsseln.EncoderStringDat41(datei);

            //Bei falschem Dateiformat Abbruch
            if (Abbruch(messplot)) return false;

            // Row of the first data point; MesspunkteEinlesen may move it one row down.
            int dataStart = 51;
            // Base row of the limit block, passed with a shift of 0 because this format has no
            // 14-row shift.
            int limitStart = 28;
            //Messtyp wichtig für S paramater oder transmissionsmessung
            MessmodusAuslesen(trace, messplot, ref typ, ref einheit);

            FürAlleHHSTdatImports.PlotNameAuslesen(trace, messplot, dateiName);
            FürAlleHHSTdatImports.DatumUndZeit(trace, messplot[6]);
            FürAlleHHSTdatImports.GeräteDatenAuslesen(trace, messplot);
            FürAlleHHSTdatImports.StartStopFrequenzen(trace, messplot, m_cultureCalvitro);
            // For non-distance modes StartEndeSetzen copies StartFrequency and StopFrequency, so
            // it runs after StartStopFrequenzen and after the mode is known.
            StartEndeSetzen(trace, messplot);
            FürAlleHHSTdatImports.TopBottomEinlesenS251x(trace, messplot, m_cultureCalvitro);
             //Wichtige Parameter wie relative velocity, cable loss, DTFWindoinigMode
            DtfParameterAuslesen(trace, messplot, typ);
            // Reads trace.Gerät, which needs at least five characters by this point or Substring
            // throws.
            OutputPowerSetzen(trace, messplot);
           
            KalibrierungAuslesen(trace, messplot);
            // Called without a row shift, unlike the 3.x importer.
            FürAlleHHSTdatImports.MarkerEinlesen(trace, messplot, m_cultureCalvitro);

            //--------------limit
            FürAlleHHSTdatImports.LimitsEinlesen(trace, messplot, 0,limitStart, m_cultureCalvitro);
            // dataStart is passed by ref and may come back as 52.
            MesspunkteEinlesen(ref dataStart, trace, einheit, messplot);

            // Checked before attaching, so a rejected file leaves the document unchanged.
            if (Helfer.IsTraceFehlerhaft(trace))
                return false; 

            datensatz.Name = trace.Name;
            dokument.Datensätze.Add(datensatz);
            datensatz.Traces.Add(trace);

         return true;
        }
        /// <summary>
        /// Adds one gamma value per point to trace.GammaPoints. The count is field 1 of row 9, and
        /// point i is read from field 1 of row dataStart + i, with dataStart raised by one for one
        /// device prefix. Example: three points with that prefix read rows 52, 53 and 54; otherwise
        /// they read rows 51 to 53. Each of the three units adds exactly one value per point.
        /// </summary>
        private void MesspunkteEinlesen(ref int dataStart, 
                                        Trace trace, 
                                        MessModusEnums.Messmodus einheit, 
                                        List<string> messplot)
        {
            // The increment also reaches the caller, because dataStart is passed by ref.
            if (trace.Gerät.Substring(0, 5) == "S331C")
            {
                dataStart += 1;
            }
            List<string> zeileMesspunkt = new List<string>();
            zeileMesspunkt = Zerlegen.ZeichenketteInListeZerlegen(messplot[9]);
            int messpunkte = int.Parse(zeileMesspunkt[1], m_cultureCalvitro);

            for (int i = 0; i < messpunkte; i++)
            {
                zeileMesspunkt = Zerlegen.ZeichenketteInListeZerlegen(messplot[dataStart + i]);

                if (einheit == MessModusEnums.Messmodus.DB || einheit == MessModusEnums.Messmodus.DBtransmission)
                {
                    // The short-load S11 mode doubles the dB value before conversion, so -8 dB is
                    // converted as -16 dB.
                    if (trace.MeasurementMode.Mode == MeasurementModes.S11ShortLoad)
                    {
                        double dB = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);
                        trace.GammaPoints.Add(Umrechnungen.DBnachGamma((2.0) * dB));
                    }
                    else
                    {
                        double dB = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);

                        if (einheit == MessModusEnums.Messmodus.DB)
                        {
                            trace.GammaPoints.Add(Umrechnungen.DBnachGamma(dB));
                        }
                        if (einheit == MessModusEnums.Messmodus.DBtransmission)
                        {
                            // Transmission values are raised by 80 dB first, so -50 dB is
                            // converted as 30 dB.
                            trace.GammaPoints.Add(Umrechnungen.DBnachGamma((dB + 80)));
                        }
                    }
                }
                if (einheit == MessModusEnums.Messmodus.VSWR)
                {
                    double vswr = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);
                    // VSWR is converted to dB and then to gamma with the shared helpers.
                    double gamma = Umrechnungen.DBnachGamma(Umrechnungen.VSWRnachdB(vswr));
                    trace.GammaPoints.Add(gamma);
                }
            }
        }
        /// <summary>
        /// Field 0 of row 20, or of row 21 for the one prefix, holds the calibration flag: 0 clears
        /// trace.Cal and any other integer sets it.
        /// </summary>
        private void KalibrierungAuslesen(Trace trace, List<string> messplot)
        {
            List<string> zeileCalibrationIsUsed = new List<string>();
            zeileCalibrationIsUsed = Zerlegen.ZeichenketteInListeZerlegen(messplot[20]);
            if (trace.Gerät.Substring(0, 5) == "S331C")
            {
                zeileCalibrationIsUsed = Zerlegen.ZeichenketteInListeZerlegen(messplot[21]);
            }
            if (int.Parse(zeileCalibrationIsUsed[0], m_cultureCalvitro) == 0)
            {
                trace.Cal = false;
            }
            else
            {
                trace.Cal = true;
            }
        }
        /// <summary>
        /// Parses field 1 of row 24 as output power; this row is not moved for any prefix. Two
        /// device prefixes are then forced to 6, whatever the file says.
        /// </summary>
        private void OutputPowerSetzen(Trace trace, List<string> messplot)
        {
            List<string> zeileOutputPower = new List<string>();
            zeileOutputPower = Zerlegen.ZeichenketteInListeZerlegen(messplot[24]);
            trace.OutputPower = double.Parse(zeileOutputPower[1], m_cultureCalvitro);
            if (trace.Gerät.Substring(0, 5) == "S331A" || trace.Gerät.Substring(0, 5) == "S331C")
            {
                trace.OutputPower = 6;
            }
        }
        /// <summary>
        /// Does nothing in frequency modes. In distance modes it reads cable loss from field 2 and
        /// the windowing code from field 3 of row 21, and propagation velocity from field 4 of row
        /// 27. For the one prefix, each of these rows is one line lower.
        /// </summary>
        private void DtfParameterAuslesen(Trace trace, List<string> messplot, MessModusEnums.Messtyp typ)
        { 
           if (typ == MessModusEnums.Messtyp.Distance)
            {
                List<string> zeileKabelLoss = new List<string>();
                zeileKabelLoss = Zerlegen.ZeichenketteInListeZerlegen(messplot[21]);
                if (trace.Gerät.Substring(0, 5) == "S331C")
                {
                    zeileKabelLoss = Zerlegen.ZeichenketteInListeZerlegen(messplot[22]);
                }
                trace.CableLoss = double.Parse(zeileKabelLoss[2], m_cultureCalvitro);

                List<string> zeileRelPropVelocity = new List<string>();
                zeileRelPropVelocity = Zerlegen.ZeichenketteInListeZerlegen(messplot[27]);
                if (trace.Gerät.Substring(0, 5) == "S331C")
                {
                    zeileRelPropVelocity = Zerlegen.ZeichenketteInListeZerlegen(messplot[28]);
                }
                trace.RelativePropagationVelocy = double.Parse(zeileRelPropVelocity[4], m_cultureCalvitro);

                // Re-reads the cable-loss row, because the windowing code is its field 3.
                zeileKabelLoss = Zerlegen.ZeichenketteInListeZerlegen(messplot[21]);
                if (trace.Gerät.Substring(0, 5) == "S331C")
                {
                    zeileKabelLoss = Zerlegen.ZeichenketteInListeZerlegen(messplot[22]);
                }
                // Codes 0 to 3 select a windowing mode. Any other integer leaves the mode
                // unchanged, and a non-integer field throws.
                switch (int.Parse(zeileKabelLoss[3], m_cultureCalvitro))                 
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
        }
        /// <summary>
        /// For the two distance modes, start and end come from fields 0 and 1 of row 12. Other
        /// modes reuse the start and stop frequencies already set on the trace.
        /// </summary>
        private void StartEndeSetzen(Trace trace, List<string> messplot)
        {
            List<string> zeileSpektrumStartStop = new List<string>();
            zeileSpektrumStartStop = Zerlegen.ZeichenketteInListeZerlegen(messplot[12]);
            if (trace.MeasurementMode.Mode == MeasurementModes.OpenShort || trace.MeasurementMode.Mode == MeasurementModes.OpenShortLoad)
            {
                trace.Start = double.Parse(zeileSpektrumStartStop[0], m_cultureCalvitro);
                trace.End = double.Parse(zeileSpektrumStartStop[1], m_cultureCalvitro);
            }
            else
            {
                trace.Start = trace.StartFrequency;
                trace.End = trace.StopFrequency;
            }
        }
        /// <summary>
        /// Sets typ to Frequency first, then compares the whole text of row 8 to pick a mode and
        /// unit. Only the "1,0" and "1,1" codes switch typ to Distance, and an unknown code leaves
        /// the mode and einheit as they were.
        /// </summary>
        private void MessmodusAuslesen(Trace trace, List<string> messplot, ref MessModusEnums.Messtyp typ, ref MessModusEnums.Messmodus einheit)
        {
            List<string> zeileMesstyp = new List<string>();
            zeileMesstyp = Zerlegen.ZeichenketteInListeZerlegen(messplot[24]);
            typ = MessModusEnums.Messtyp.Frequency;

            switch (messplot[8])
            {
                case "0,0":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11OpenShortLoad);
                    einheit = MessModusEnums.Messmodus.DB;
                    break;
                case "0,1":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11OpenShort);
                    einheit = MessModusEnums.Messmodus.VSWR;
                    break;
                case "0,6":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.S11ShortLoad);
                    einheit = MessModusEnums.Messmodus.DB;
                    break;
                case "0,7":
                    // For code "0,7", field 1 of row 24 decides the mode: "-30" gives the S21
                    // duration mode and anything else gives S21 level. Both use the transmission
                    // unit.
                    if(zeileMesstyp[1] == "-30")
                    {
                        trace.MeasurementMode = new MeasurementMode(MeasurementModes.S21Duration);
                        einheit = MessModusEnums.Messmodus.DBtransmission;
                    }
                    else
                    {
                        trace.MeasurementMode = new MeasurementMode(MeasurementModes.S21Level);
                        einheit = MessModusEnums.Messmodus.DBtransmission;
                    }
                    break;
                case "1,0":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.OpenShort);
                    einheit = MessModusEnums.Messmodus.DB;
                    typ = MessModusEnums.Messtyp.Distance;
                    break;
                case "1,1":
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.OpenShortLoad);
                    einheit = MessModusEnums.Messmodus.VSWR;
                    typ = MessModusEnums.Messtyp.Distance;
                    break;
                default:
                    break;
            }
            
        }
        /// <summary>
        /// Returns true, meaning abort, unless the first field of row 0 is exactly "GRAPH 4.1"; it
        /// also aborts when m_export equals "export". An empty row list throws at messplot[0]
        /// instead of aborting.
        /// </summary>
        private bool Abbruch(List<string> messplot)
        {
            List<string> zeileVersion = new List<string>();
            zeileVersion = Zerlegen.ZeichenketteInListeZerlegen(messplot[0]);
            if (zeileVersion[0] != "GRAPH 4.1")
            {
                return true;
            }
            List<string> zeileLetzte = new List<string>();
            zeileLetzte = Zerlegen.ZeichenketteInListeZerlegen(messplot[messplot.Count - 1]);
            if ( m_export == "export")
            {
                return true;
            }
            return false;
        }
    }
}
