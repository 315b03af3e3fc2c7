using Calvitro.Collections;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The markers of a trace.
    /// </summary>
    public class MarkerCollection : ListWithEvents<Marker>
    {
        private readonly Trace m_trace;

        /// <summary>
        /// The owning trace is fixed at construction and can be read only inside this assembly.
        /// </summary>
        public MarkerCollection(Trace trace)
        {
            m_trace = trace;
        }

        internal Trace Trace
        {
            get { return m_trace; }
        }
    }
}
