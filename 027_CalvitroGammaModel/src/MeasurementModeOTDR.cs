/*
 * Holds the trace it belongs to and wraps a fixed OTDR MeasurementMode, passing every query on to
 * that mode except Name, which is always "OTDR".
 */
namespace Calvitro.Gamma
{
    /// <summary>
    /// Die Messart einer OTDR-Messung; sie gehört zu ihrer <see cref="TraceOTDR"/> und stellt wie die OTDR-Zeile
    /// der Tabelle dar.
    /// </summary>
    public class MeasurementModeOTDR : IMeasurementMode
    {
        /// <summary>
        /// Built once per instance with MeasurementModes.OTDR, so Mode, the units, Kürzel and
        /// Umrechnung all come from that mode.
        /// </summary>
        private readonly MeasurementMode m_mode = new MeasurementMode(MeasurementModes.OTDR);
        private readonly TraceOTDR m_trace;

        /// <summary>
        /// The TraceOTDR constructor passes itself here, so the trace is set before it finishes
        /// building.
        /// </summary>
        public MeasurementModeOTDR(TraceOTDR trace)
        {
            m_trace = trace;
        }

        public TraceOTDR Trace { get { return m_trace; } }

        public MeasurementModes Mode { get { return m_mode.Mode; } }

        public bool IsFrequency { get { return m_mode.IsFrequency; } }

        public bool IsAnalyzerMode { get { return m_mode.IsAnalyzerMode; } }

        public string EinheitX { get { return m_mode.EinheitX; } }

        public string EinheitY { get { return m_mode.EinheitY; } }

        public string Name { get { return "OTDR"; } }

        public string Kürzel { get { return m_mode.Kürzel; } }

        public MessungUmrechnen Umrechnung { get { return m_mode.Umrechnung; } }
    }
}
