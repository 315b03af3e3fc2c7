/*
 * Maps a trace's measurement mode to a short text that is appended to exported file names between
 * the trace name and the extension.
 */
namespace Calvitro.Gamma.ExportBitmap
{
    static class MessModusÜbersetzer
    {
        /// <summary>
        /// Each text starts with a space so it stays apart from the trace name: a trace "Port1" in
        /// VSWR mode yields "Port1 DTF VSWR" before the extension. Several texts differ from their
        /// enum names, for example RawData maps to DTF and Spectrumdbm to Spektrum Analyser dBV.
        /// </summary>
        public static string Übersetzen(Trace trace)
        {
            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.CL:
                    return " CL";
                case MeasurementModes.DTPIMdB:
                    return " DTP in dBc";
                case MeasurementModes.DTPIMdBm:
                    return " DTP in dBm";
                case MeasurementModes.Gain:
                    return " Insertion Gain";
                case MeasurementModes.Loss:
                    return " Insertion Loss";
                case MeasurementModes.mRho:
                    return " DTF mRho";
                case MeasurementModes.PIMSpektrum:
                    return " PIM Spektrum";
                case MeasurementModes.OTDR:
                    return " OTDR";
                case MeasurementModes.PIMdBm:
                    return " PIM IMx dBm";
                case MeasurementModes.PIMdB:
                    return " PIM IMx dBc";
                case MeasurementModes.RawData:
                    return " DTF";
                case MeasurementModes.TimeBase:
                    return " Time Base";
                case MeasurementModes.RTL:
                    return " RTL";
                case MeasurementModes.SpectrumAnalyzer:
                    return " Spektrum Analyser";
                case MeasurementModes.Spectrumdbm:
                    return " Spektrum Analyser dBV";
                case MeasurementModes.SweepPIM:
                    return " Sweep PIM";
                case MeasurementModes.SweepPIMdBm:
                    return " Sweep PIM dBm";
                case MeasurementModes.VSWR:
                    return " DTF VSWR";
                case MeasurementModes.VSWRFrequency:
                    return " VSWR Frequency";
                case MeasurementModes.Transmission:
                    return " Transmission";

                // Modes not listed here fall through to an empty string, so the file name gets no
                // mode text.
                default:
                    break;
            }
            return string.Empty;
        }
    }



}
