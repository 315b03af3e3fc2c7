/*
 * Sets remarks on each non-template trace in the TrustMonitor, TrustMonitorRT and Scalar modes,
 * provided both transmission checking and limit and marker setting are enabled.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;
using System.Collections.Generic;

namespace Checker_Plugin
{
    class ValidiererTransmission : IValidierer
    {

        KI m_kiTransmission;
        KI m_kiTransmission800MHz;
        public ValidiererTransmission(KI kiTransmission, KI kiTransmission800MHz)
        {
            m_kiTransmission = kiTransmission;
            m_kiTransmission800MHz = kiTransmission800MHz;            
        }

        public void Validate(IEnumerable<Trace> traces, ILogger logger, Kundendaten kundenDaten)
        {
            // When transmission checking is disabled, no trace is touched.
            if (kundenDaten.CheckerDaten.CheckerTransmissionTesten == false)
                return;
            {
                foreach (Trace trace in traces)
                {
                    if (trace.IsVorlage)
                        continue;

                    // Any trace outside these three modes is skipped.
                    if (trace.MeasurementMode.Mode != MeasurementModes.TrustMonitor && trace.MeasurementMode.Mode != MeasurementModes.TrustMonitorRT && trace.MeasurementMode.Mode != MeasurementModes.Scalar)        // Markerbenennung nur bei Transmission
                    {
                        continue;
                    }

                    // Remarks are written only when the configuration asks for limits and markers
                    // to be set; otherwise Validate changes nothing.
                    if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen == true)
                    {
                        BemerkungenSetzen.Do(trace, kundenDaten);
                    }
                }
            }
        }
    }
}
