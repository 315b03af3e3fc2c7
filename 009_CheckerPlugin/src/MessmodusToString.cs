/*
 * Maps a trace's measurement mode to a short label that prefixes log messages. Several modes share
 * one label: both DTP variants give "DTP ", for example, and CableLoss2D is labelled "DTF ".
 */
using Calvitro.Gamma;

namespace Checker_Plugin
{
    public static class MessmodusToString
    {
        /// <summary>
        /// Every label ends with a space, so callers can concatenate the message text right after
        /// it, as IstCalOffTest does.
        /// </summary>
        public static string ToString(Trace trace)
        {
            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.DtpPhaseDifference:
                    return "DTP ";
                case MeasurementModes.DtpPhaseLead:
                    return "DTP ";
                case MeasurementModes.Sweep:
                    return "Sweep ";
                case MeasurementModes.Sweep2d:
                    return "Sweep ";
                case MeasurementModes.PimTimeBase:
                    return "PIM vs. Time ";
                case MeasurementModes.PimTimeBase2d:
                    return "PIM vs. Time ";
                case MeasurementModes.TimeBase:
                    return "Time Base ";
                case MeasurementModes.Noisefloor:
                    return "Noise Floor Spektrum ";
                case MeasurementModes.Analyzer:
                    return "Transm. ";
                case MeasurementModes.AnalyzerNoPut:
                    return "Transm. ";
                case MeasurementModes.AnalyzerNoAmplitude:
                    return "Transm. ";
                case MeasurementModes.CableLoss:
                    return "CL ";
                case MeasurementModes.CableLoss2D:
                    return "DTF ";
                case MeasurementModes.Distance2D:
                    return "DTF ";
                case MeasurementModes.Rtl:
                    return "RTL ";
                case MeasurementModes.Level2D:
                    return "VSWR ";
                // Any other mode, Distance2DCableLoss among them, yields an empty string, so the
                // message then starts directly with its own text.
                default:
                    return "";
            }
        }
    }
}
