/*
 * Sorts a trace into one of the colour groups of the settings, by its type and measurement mode.
 * It gives that group either as a number or as the colour stored for it in the application
 * settings. Both public methods go through GetGruppe, so the number and the colour always agree.
 */
using System.Drawing;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The measurement kinds that have a colour in the settings, in the order of the settings
    /// dialog; every other mode belongs to "Rest".
    /// </summary>
    internal static class MessModusFarben
    {
        /// <summary>
        /// Gruppe returns numbers in this order: DTF is 0, DTP is 9, Rest is 10 and OTDR is 11,
        /// after Rest, so moving a member changes those numbers.
        /// </summary>
        private enum Gruppen
        {
            DTF,
            RTL,
            CL,
            Trans,
            Analyser,
            PIMimVsTime,
            SweepPIM,
            SWR,
            DTFSWR,
            DTP,
            Rest,
            OTDR
        }

        private static Gruppen GetGruppe(Trace trace)
        {
            // The type is tested before the null check, so an OTDR trace without a measurement
            // mode still gets OTDR, while a null trace fails the test and ends in Rest.
            if (trace is TraceOTDR)
                return Gruppen.OTDR;
            if (trace == null || trace.MeasurementMode == null)
                return Gruppen.Rest;

            // Several modes share a group, e.g. InsertionLoss and InsertionGain both give Trans,
            // and an OTDR mode on a trace of another type also gives OTDR.
            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.RlDistance:
                case MeasurementModes.RlDistanceTime:
                    return Gruppen.DTF;
                case MeasurementModes.RL:
                    return Gruppen.RTL;
                case MeasurementModes.CableLossFrequency:
                    return Gruppen.CL;
                case MeasurementModes.Transmission:
                case MeasurementModes.InsertionLoss:
                case MeasurementModes.InsertionGain:
                    return Gruppen.Trans;
                case MeasurementModes.SpectrumAnalyzer:
                case MeasurementModes.DBvSpektrumanalyse:
                case MeasurementModes.NoiseFloorSpektrumView:
                    return Gruppen.Analyser;
                case MeasurementModes.PIM_IM_VS_TIME:
                    return Gruppen.PIMimVsTime;
                case MeasurementModes.SweepPIM:
                case MeasurementModes.SweepPIMdBm:
                    return Gruppen.SweepPIM;
                case MeasurementModes.SWR:
                    return Gruppen.SWR;
                case MeasurementModes.SwrDistance:
                    return Gruppen.DTFSWR;
                case MeasurementModes.DistanceToPIM:
                    return Gruppen.DTP;
                case MeasurementModes.OTDR:
                    return Gruppen.OTDR;
                default:
                    return Gruppen.Rest;
            }
        }

        public static int Gruppe(Trace trace)
        {
            return (int)GetGruppe(trace);
        }

        public static Color Farbe(Trace trace)
        {
            var settings = Properties.Settings.Default;
            switch (GetGruppe(trace))
            {
                case Gruppen.DTF: return settings.FarbeDTF;
                case Gruppen.RTL: return settings.FarbeRTL;
                case Gruppen.CL: return settings.FarbeCL;
                case Gruppen.Trans: return settings.FarbeTrans;
                case Gruppen.Analyser: return settings.FarbeAnalyser;
                case Gruppen.PIMimVsTime: return settings.FarbePIMimVsTime;
                case Gruppen.SweepPIM: return settings.FarbeSweepPIM;
                case Gruppen.SWR: return settings.FarbeSWR;
                case Gruppen.DTFSWR: return settings.FarbeDTFSWR;
                case Gruppen.DTP: return settings.FarbeDTP;
                case Gruppen.OTDR: return settings.FarbeOTDR;
                // Only Rest reaches this default, because every other group has its own case.
                default: return settings.FarbeRest;
            }
        }
    }
}
