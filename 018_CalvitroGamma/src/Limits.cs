/*
 * Wraps a trace so a dragged limits folder can be told apart from the trace itself.
 */
namespace Calvitro.Gamma
{
    class Limits
    {
        private Trace m_limitsTrace;

        public Limits(Trace trace)
        {
            m_limitsTrace = trace;
        }

        public Trace LimitsTrace
        {
            get { return m_limitsTrace; }
        }
    }
}
