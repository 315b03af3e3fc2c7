using System.Collections.Generic;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Eine Zeile der Tabelle der Messarten: Name, Kürzel, Einheiten und die Umrechnung der Messpunkte (Γ) in die
    /// Anzeige. Aliase einer Messart (siehe <see cref="MeasurementModes"/>) teilen sich dieselbe Zeile.
    /// </summary>
    public class MeasurementMode : IMeasurementMode
    {
        private enum Darstellung
        {
            DB,
            CL,
            VSWR,
            MRho,
        }

        private class Zeile
        {
            public string Name;
            public string Kürzel;
            public string EinheitX;
            public string EinheitY;
            public bool IsFrequency;
            public bool IsAnalyzerMode;
            public Darstellung Darstellung;
        }

        private const string MHz = "MHz";
        private const string Meter = "m";
        private const string Sekunde = "s";

        private static readonly Dictionary<MeasurementModes, Zeile> s_tabelle = new Dictionary<MeasurementModes, Zeile>();

        private readonly MeasurementModes m_mode;
        private readonly Zeile m_zeile;

        static MeasurementMode()
        {
            // Reflexion und Kabel
            Eintragen(MeasurementModes.RL, "Return Loss", "RTL", MHz, "dB", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.SWR, "VSWR", "VSWR", MHz, "VSWR", true, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.CableLossFrequency, "Cable Loss", "CL", MHz, "dB", true, false, Darstellung.CL);
            Eintragen(MeasurementModes.RlDistance, "Distance to Fault Return Loss", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.SwrDistance, "Distance to Fault VSWR", "DTF VSWR", Meter, "VSWR", false, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.MrhoDistance, "Distance to Fault mRho", "DTF mRho", Meter, "mRho", false, false, Darstellung.MRho);
            Eintragen(MeasurementModes.RlDistanceTime, "DTF Return Loss Time", "DTF Time", "ns", "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.VSWRFrequency, "VSWR Frequency", "VSWR", MHz, "VSWR", true, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.CorrVSWR, "Corrected VSWR", "VSWR", MHz, "VSWR", true, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.VswrTDR, "DTF VSWR TDR", "DTF VSWR", Meter, "VSWR", false, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.VswrTDR2, "DTF VSWR TDR 2", "DTF VSWR", Meter, "VSWR", false, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.ReturnLossTimeDomain, "Return Loss Time Domain", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.Distance, "Distance", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.DTF_RB, "DTF RB", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.CableLoss2D, "Cable Loss 2D", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.Distance2DCableLoss, "Distance 2D Cable Loss", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.DistanceInsertionsLoss, "Distance Insertion Loss", "DTF IL", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.TDR_Handheld, "TDR Handheld", "TDR", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.TDT, "TDT", "TDT", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.PhasedDTF, "Phased DTF", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.PerDistance, "Per Distance", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.Fdr, "FDR", "FDR", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.OTDR, "OTDR", "OTDR", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.OTDRpro, "OTDR pro", "OTDR", Meter, "dB", false, false, Darstellung.DB);
            // 016 (HHST .dat): S11 über der Frequenz, Open/Short über der Länge
            Eintragen(MeasurementModes.S11OpenShortLoad, "S11 Open Short Load", "RTL", MHz, "dB", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.S11OpenShort, "S11 Open Short", "VSWR", MHz, "VSWR", true, false, Darstellung.VSWR);
            Eintragen(MeasurementModes.S11ShortLoad, "S11 Short Load", "RTL", MHz, "dB", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.OpenShort, "Distance Open Short", "DTF", Meter, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.OpenShortLoad, "Distance Open Short Load", "DTF VSWR", Meter, "VSWR", false, false, Darstellung.VSWR);

            // Transmission
            Eintragen(MeasurementModes.InsertionLoss, "Insertion Loss", "IL", MHz, "dB", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.InsertionGain, "Insertion Gain", "IG", MHz, "dB", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.Transmission, "Transmission", "TM", MHz, "dB", true, false, Darstellung.DB);

            // Analysator und Leistung
            Eintragen(MeasurementModes.PowerMonitor, "Power Monitor", "PM", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.RFSource, "RF Source", "RF", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.SpectrumAnalyzer, "Spectrum Analyzer", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.DBvSpektrumanalyse, "Spectrum Analyzer dBV", "SA", MHz, "dBV", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.NoiseFloorSpektrumView, "Noise Floor Spectrum", "NF", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.Analyzer, "Analyzer", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.AnalyzerLogMag, "Analyzer Log Mag", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.AnalyzerNoAmplitude, "Analyzer No Amplitude", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.AnalyzerNoPut, "Analyzer No PUT", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.AnalyzerQuantumd, "Analyzer Quantum", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.AnalyzerRFExplorerd, "Analyzer RF Explorer", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.AnalyzerSingleCarrier, "Analyzer Single Carrier", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.HandheldAnalyzingLogMag, "Handheld Log Mag", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.HandheldAnalyzingSingleCarrier, "Handheld Single Carrier", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.HandheldAnalyzingSpectrumAnalysis, "Handheld Spectrum Analysis", "SA", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.ChPower, "Channel Power", "CHP", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.NF_Signalquellen, "NF Signalquellen", "NF", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.NF_Untergrund_Rauschen, "NF Untergrundrauschen", "NF", MHz, "dBm", true, true, Darstellung.DB);
            Eintragen(MeasurementModes.WB_Signalquellen, "WB Signalquellen", "WB", MHz, "dBm", true, true, Darstellung.DB);

            // PIM
            Eintragen(MeasurementModes.PIM, "PIM IMx dBc", "PIM", MHz, "dBc", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.dBmPIMFrequency, "PIM IMx dBm", "PIM", MHz, "dBm", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.SweepPIM, "Sweep PIM", "Sweep", MHz, "dBc", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.SweepPIMdBm, "Sweep PIM dBm", "Sweep", MHz, "dBm", true, false, Darstellung.DB);
            Eintragen(MeasurementModes.DistanceToPIM, "Distance to PIM dBc", "DTP", Meter, "dBc", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.DTPIMdBm, "Distance to PIM dBm", "DTP", Meter, "dBm", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.DistancetoPIMControlled, "Distance to PIM Controlled", "DTP", Meter, "dBc", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.DtpPhaseDifference, "DTP Phase Difference", "DTP", Meter, "dBc", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.DtpPhaseLead, "DTP Phase Lead", "DTP", Meter, "dBc", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.PIM_IM_VS_TIME, "PIM vs. Time", "PIM Time", Sekunde, "dBc", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.PimTimeBase2d, "PIM vs. Time 2D", "PIM Time", Sekunde, "dBc", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.TimeBase, "Time Base", "Time", Sekunde, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.NoiseTime, "Noise Time", "Time", Sekunde, "dBm", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.NoiseTimePower, "Noise Time Power", "Time", Sekunde, "dBm", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.TimeVoltage, "Time Voltage", "Time", Sekunde, "dBV", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.S21Duration, "S21 Duration", "Time", Sekunde, "dB", false, false, Darstellung.DB);
            Eintragen(MeasurementModes.PIMSpektrum, "PIM Spectrum", "PIM SA", MHz, "dBm", true, true, Darstellung.DB);
        }

        private static void Eintragen(MeasurementModes mode, string name, string kürzel, string einheitX, string einheitY, bool isFrequency, bool isAnalyzerMode, Darstellung darstellung)
        {
            s_tabelle[mode] = new Zeile
            {
                Name = name,
                Kürzel = kürzel,
                EinheitX = einheitX,
                EinheitY = einheitY,
                IsFrequency = isFrequency,
                IsAnalyzerMode = isAnalyzerMode,
                Darstellung = darstellung,
            };
        }

        /// <summary>
        /// Messarten ohne eigene Zeile werden als Messung in dB über der Frequenz dargestellt und heißen wie ihr
        /// Enum-Name.
        /// </summary>
        private static Zeile ZeileHolen(MeasurementModes mode)
        {
            Zeile zeile;
            if (!s_tabelle.TryGetValue(mode, out zeile))
            {
                zeile = new Zeile
                {
                    Name = mode.ToString(),
                    Kürzel = mode.ToString(),
                    EinheitX = MHz,
                    EinheitY = "dB",
                    IsFrequency = true,
                    IsAnalyzerMode = false,
                    Darstellung = Darstellung.DB,
                };
            }
            return zeile;
        }

        public MeasurementMode(MeasurementModes mode)
        {
            m_mode = mode;
            m_zeile = ZeileHolen(mode);
        }

        public static MeasurementMode GetMeasurementMode(MeasurementModes mode)
        {
            return new MeasurementMode(mode);
        }

        public MeasurementModes Mode { get { return m_mode; } }

        public bool IsFrequency { get { return m_zeile.IsFrequency; } }

        public bool IsAnalyzerMode { get { return m_zeile.IsAnalyzerMode; } }

        public string EinheitX { get { return m_zeile.EinheitX; } }

        public string EinheitY { get { return m_zeile.EinheitY; } }

        public string Name { get { return m_zeile.Name; } }

        public string Kürzel { get { return m_zeile.Kürzel; } }

        public MessungUmrechnen Umrechnung
        {
            get
            {
                switch (m_zeile.Darstellung)
                {
                    case Darstellung.CL:
                        return UmrechnungCL;
                    case Darstellung.VSWR:
                        return UmrechnungVSWR;
                    case Darstellung.MRho:
                        return UmrechnungMRho;
                    default:
                        return UmrechnungDB;
                }
            }
        }

        private static double UmrechnungDB(double wert, bool reverse, Trace trace)
        {
            return reverse ? Umrechnungen.DBnachGamma(wert) : Umrechnungen.GammaNachDB(wert);
        }

        private static double UmrechnungCL(double wert, bool reverse, Trace trace)
        {
            return reverse ? Umrechnungen.CLnachGamma(wert) : Umrechnungen.GammaNachCL(wert);
        }

        private static double UmrechnungVSWR(double wert, bool reverse, Trace trace)
        {
            return reverse ? Umrechnungen.DBnachGamma(Umrechnungen.VSWRnachdB(wert)) : Umrechnungen.GammaNachVSWR(wert);
        }

        private static double UmrechnungMRho(double wert, bool reverse, Trace trace)
        {
            return reverse ? wert / 1000.0 : wert * 1000.0;
        }
    }
}
