/*
 * Parses a decoded text DAT file whose header reads GRAPH 3.04, 3.08, 3.8, 3.9 or 3.19 into one
 * Trace inside a new Datensatz, and appends both to the Dokument. The stream is decoded into a
 * list of rows, and every reader picks values by fixed row index and by field position after
 * splitting a row. Measurement mode and unit are read first because the start/end, DTF and
 * data-point steps branch on them. In some files a block of rows sits 14 lines lower; DTFparameter
 * and OutputPowerAuslesen detect this and set a shared shift that the calibration, marker, limit
 * and data-point readers add to their row indexes.
 */
using Calvitro;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZeichenKettenZerlegen;
using Calvitro.Gamma.Import_DAT;
using VnaImportHelfer;
using static Calvitro.Gamma.Import_DAT.DatTypEnum;

namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// Holds no per-call state in instance fields; every value read lives in locals of Importieren
    /// or in the Trace it builds.
    /// </summary>
    class ImportHHST658S251
    {
        /// <summary>
        /// Used for every int and double parse, so numbers in the file are read the same way
        /// whatever the machine's culture settings are.
        /// </summary>
        static CultureInfo m_cultureCalvitro = CultureInfo.CreateSpecificCulture("en-en");
        private static string m_export = "";
        public ImportHHST658S251()
        { }
        /// <summary>
        /// Returns false without adding anything to the document when the header check fails or the
        /// finished trace is judged faulty. Parse or index errors from malformed rows are not
        /// caught here and propagate to the caller.
        /// </summary>
        public bool Importieren(MemoryStream datei, Dokument dokument, string dateiName)
        {
            // Row shift for the shifted layout: stays 0 unless DTFparameter or OutputPowerAuslesen
            // set it to 14, and is then passed to every later row-based reader.
            int plus14 = 0;
            MessModusEnums.Messmodus einheit = MessModusEnums.Messmodus.DB;
            MessModusEnums.Messtyp typ  = MessModusEnums.Messtyp.Distance;

            Datensatz datensatz = new Datensatz(dokument);
            Trace trace = new Trace(datensatz);
            List<string> messplot = new List<string>();
            messplot = DatEntschlüsseln.EncoderStringDat41(datei);

            //Bei falschem Dateiformat Abbruch
            if (AufAbbruchPrüfen(messplot)) return false;


            // Frequency is the right default because MessModusAuslesen only changes typ to
            // Distance for the two distance codes and leaves it untouched otherwise.
            typ = MessModusEnums.Messtyp.Frequency;

            // Row of the first data point when there is no shift; MesspunkteEinlesen adds the
            // shift plus two.
            int dataStart = 51;
            // Base row of the limit block, passed to LimitsEinlesen together with the shift.
            int limitStart = 28;

            //Messtyp wichtig für S paramater oder transmissionsmessung
            MessModusAuslesen(messplot, trace, ref einheit, ref typ );
            FürAlleHHSTdatImports.PlotNameAuslesen(trace, messplot, dateiName);
            FürAlleHHSTdatImports.DatumUndZeit(trace, messplot[6]);
            FürAlleHHSTdatImports.GeräteDatenAuslesen(trace, messplot);
            FürAlleHHSTdatImports.StartStopFrequenzen(trace, messplot, m_cultureCalvitro);
            // Receives typ, so the start and end values depend on whether the code read above is a
            // distance mode.
            FürAlleHHSTdatImports.StartEndeAuslesenS251x(trace, messplot, typ, m_cultureCalvitro);            
            FürAlleHHSTdatImports.TopBottomEinlesenS251x(trace, messplot, m_cultureCalvitro);

            // DTF cable parameters are read only in the two distance modes, so in frequency modes
            // only OutputPowerAuslesen can set the shift.
            if (typ == MessModusEnums.Messtyp.Distance)
            {
                DTFparameter(trace, messplot, ref plus14);
            }

            // Reads the first five characters of trace.Gerät, which must be at least that long by
            // now or Substring throws. It may also set the shift to 14.
            OutputPowerAuslesen(trace, ref plus14, messplot);
            int calOffset = 20; // Bei einigen Modellen sind diese Inhalte um 14 Zeilen verschoben. Keine Ahnung warum .... 
            // The calibration flag is read from row 20, or from row 34 once the shift is 14.
            KalibrierungAuslesen(trace, messplot, ref plus14, calOffset);


            // The marker, limit and data-point readers all receive the final shift, so both shift
            // checks must have run before this point.
            FürAlleHHSTdatImports.MarkerEinlesen(trace, messplot, m_cultureCalvitro, plus14);

            //--------------limit
            FürAlleHHSTdatImports.LimitsEinlesen(trace, messplot, plus14, limitStart, m_cultureCalvitro);
            MesspunkteEinlesen(trace, messplot, plus14, dataStart, einheit);

            // Validation happens before anything is attached, so a rejected file leaves the
            // document unchanged.
            if (Helfer.IsTraceFehlerhaft(trace))
                return false;


            // The data set is added to the document before the trace is added to the data set.
            datensatz.Name = trace.Name;
            dokument.Datensätze.Add(datensatz);
            datensatz.Traces.Add(trace);

            return true;
           
        }
        /// <summary>
        /// Returns true, meaning abort, when the first field of row 0 is not one of the five
        /// accepted header strings, and also when m_export equals "export". An empty row list
        /// throws at messplot[0] rather than aborting.
        /// </summary>
        private bool AufAbbruchPrüfen(List<string> messplot)
        {
            List<string> zeileVersion = new List<string>();
            zeileVersion = Zerlegen.ZeichenketteInListeZerlegen(messplot[0]);
            if (zeileVersion[0] != "GRAPH 3.9" && zeileVersion[0] != "GRAPH 3.19" && zeileVersion[0] != "GRAPH 3.8" && zeileVersion[0] != "GRAPH 3.08" && zeileVersion[0] != "GRAPH 3.04")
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
        /// <summary>
        /// Adds one gamma value per point to trace.GammaPoints. The point count is field 1 of row
        /// 9, and point i is read from field 1 of row dataStart + i + shift, where a nonzero shift
        /// is first raised by two. Example: a shift of 14 becomes 16, so with dataStart 51 point 0
        /// comes from row 67, while with no shift it comes from row 51. Each of the three units
        /// adds exactly one value per point.
        /// </summary>
        private void MesspunkteEinlesen(Trace trace, 
                                        List<string> messplot, 
                                        int plus14offset, 
                                        int dataStart, 
                                        MessModusEnums.Messmodus einheit)
        {
            if (plus14offset > 0)
            {
                // Data rows move two lines further than the shifted header blocks: a shift of 14
                // moves them by 16.
                plus14offset += 2; 
            }
            List<string> zeileMesspunkt = new List<string>();
            zeileMesspunkt = Zerlegen.ZeichenketteInListeZerlegen(messplot[9]);
            int messpunkte = int.Parse(zeileMesspunkt[1], m_cultureCalvitro);

            for (int i = 0; i < messpunkte; i++)
            {
                zeileMesspunkt = Zerlegen.ZeichenketteInListeZerlegen(messplot[dataStart+i+plus14offset]);

                if (einheit == MessModusEnums.Messmodus.DB || einheit == MessModusEnums.Messmodus.DBtransmission)
                {                    
                    // In the short-load S11 mode the dB value is doubled before conversion, so -6
                    // dB is converted as -12 dB.
                    if (trace.MeasurementMode.Mode == MeasurementModes.S11ShortLoad)
                    {
                        double dB = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);
                        trace.GammaPoints.Add(Umrechnungen.DBnachGamma((2.0) * dB));
                    }
                    else
                    {
                        double dB = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);

                        if(einheit == MessModusEnums.Messmodus.DB)
                        {
                            trace.GammaPoints.Add(Umrechnungen.DBnachGamma(dB));
                        }
                        if (einheit == MessModusEnums.Messmodus.DBtransmission)
                        {
                            // Transmission values are raised by 80 dB before conversion, so -50 dB
                            // is converted as 30 dB.
                            trace.GammaPoints.Add(Umrechnungen.DBnachGamma((dB +80)));
                        }
                    }
                }
                if (einheit == MessModusEnums.Messmodus.VSWR)
                {
                    double vswr = double.Parse(zeileMesspunkt[1], m_cultureCalvitro);
                    // VSWR is first converted to dB, then to gamma, using the shared helpers in
                    // that order.
                    double gamma = Umrechnungen.DBnachGamma(Umrechnungen.VSWRnachdB(vswr));
                    trace.GammaPoints.Add(gamma);
                }
                
            }
        }
        /// <summary>
        /// Parses field 0 of row kalIndex + shift as an integer: 0 clears trace.Cal and any other
        /// value sets it. With kalIndex 20 and shift 14 the flag comes from row 34. The shift is
        /// passed by ref but is not changed here.
        /// </summary>
        private void KalibrierungAuslesen(Trace trace, List<string> messplot, ref int plus14offset, int kalIndex)
        {
            List<string> zeileCalibrationIsUsed = new List<string>();
            zeileCalibrationIsUsed = Zerlegen.ZeichenketteInListeZerlegen(messplot[kalIndex+plus14offset]);

            if (int.Parse(zeileCalibrationIsUsed[0],m_cultureCalvitro) == 0)
            {
                trace.Cal = false;
            }
            else
            {
                trace.Cal = true;
            }
        }
        /// <summary>
        /// Uses field 1 of row 24 as the output power when it reads "6" or "-30". Any other text is
        /// taken as the shifted layout, so row 38 is used and the shift becomes 14. The shift is
        /// never reset to 0, so a 14 set earlier by DTFparameter stays in place.
        /// </summary>
        private void OutputPowerAuslesen(Trace trace, ref int plus14offset, List<string> messplot)
        {
            List<string> zeileOutputPower = new List<string>();
            zeileOutputPower = Zerlegen.ZeichenketteInListeZerlegen(messplot[24]);

            if (zeileOutputPower[1] != "6" && zeileOutputPower[1] != "-30")
            {
                zeileOutputPower = Zerlegen.ZeichenketteInListeZerlegen(messplot[38]);
                plus14offset = 14;
            }

            trace.OutputPower = double.Parse(zeileOutputPower[1], m_cultureCalvitro);
            // Two device prefixes always get an output power of 6, whatever the file holds.
            if (trace.Gerät.Substring(0, 5) == "S331A")
            {
                trace.OutputPower = 6;
            }
            if (trace.Gerät.Substring(0, 5) == "S331B")
            {
                trace.OutputPower = 6;
            }
        }
        /// <summary>
        /// Reads three DTF values, each with a fallback to the row 14 lines lower: cable loss from
        /// field 2 of row 21, propagation velocity from field 4 of row 27, and the windowing code
        /// from field 3 of row 21.
        /// </summary>
        private void DTFparameter(Trace trace, List<string> messplot, ref int plus14)
        {                 
            List<string> zeileDTF = new List<string>();
            zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[21]);

            // An empty field 2 in row 21 sends the cable-loss read to row 35; this fallback does
            // not change the shift.
            if (zeileDTF[2] == string.Empty)
            {
                zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[35]);
            }

            trace.CableLoss = double.Parse(zeileDTF[2], m_cultureCalvitro);           
            zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[27]);

            // A "0" in field 4 of row 27 sends the read to row 41 and sets the shift. Within this
            // method, only this check changes the shift.
            if (zeileDTF[4] == "0")
            {
                zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[41]);
                plus14 = 14;
            }

            trace.RelativePropagationVelocy = double.Parse(zeileDTF[4], m_cultureCalvitro);

            zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[21]);
            
            // A row 21 with exactly three fields has no index 3, so the windowing code is taken
            // from row 35 instead.
            if (zeileDTF.Count  == 3)
            {
                zeileDTF = Zerlegen.ZeichenketteInListeZerlegen(messplot[35]);
            }
            // Codes 0 to 3 select a windowing mode. Any other integer leaves DTFWindowingMode
            // unchanged, and a non-integer field throws.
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
        /// Compares the whole text of row 8 (for example "0,7") to pick a measurement mode and
        /// unit. Only the "1,0" and "1,1" codes switch typ to Distance, and an unknown code leaves
        /// the trace mode, einheit and typ unchanged.
        /// </summary>
        private void MessModusAuslesen(List<string> messplot, Trace trace, ref MessModusEnums.Messmodus einheit, ref MessModusEnums.Messtyp typ)
        {
            List<string> zeileMesstyp = new List<string>();
            zeileMesstyp = Zerlegen.ZeichenketteInListeZerlegen(messplot[24]);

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
                    // For code "0,7", field 1 of row 24, read without the shift, chooses between
                    // the two S21 modes; both use the transmission unit.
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
       
    }
}
