/*
 * Wraps a trace so a dragged markers folder can be told apart from the trace itself.
 */
namespace Calvitro.Gamma
{
    class Markers
    {
        private Trace m_markerTrace;

        public Markers(Trace trace)
        {
            m_markerTrace = trace;
        }

        public Trace MarkerTrace
        {
            get { return m_markerTrace; }
        }
    }
}
