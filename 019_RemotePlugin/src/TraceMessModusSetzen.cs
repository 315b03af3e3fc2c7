/*
 * Maps the application's measuring mode onto the matching measurement mode of an export trace;
 * MessungExportieren calls it while filling a trace.
 */
using Calvitro.Gamma;

namespace Remote_Plugin
{
    public static class TraceMessModusSetzen
    {
        public static void Setzen(MessmodusEnums.Modus benutzterModus, Trace trace)
        {
            // Six modes are mapped, each to a newly created MeasurementMode. Any other enum value
            // matches no case and leaves the trace's existing mode unchanged.
            switch (benutzterModus)
            {
                case MessmodusEnums.Modus.DTF:
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.DTF);
                    break;

                case MessmodusEnums.Modus.RTL:
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.RTLoss);
                    break;

                case MessmodusEnums.Modus.VSWR:
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.VSWR);
                    break;

                case MessmodusEnums.Modus.CL:
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.CableLoss);
                    break;

                case MessmodusEnums.Modus.Time:
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.Time);
                    break;

                case MessmodusEnums.Modus.Transmission:
                    trace.MeasurementMode = new MeasurementMode(MeasurementModes.Transmission);
                    break;
            }
        }
    }
}
