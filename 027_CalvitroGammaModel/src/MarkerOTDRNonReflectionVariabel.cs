namespace Calvitro.Gamma
{
    /// <summary>
    /// A non-reflective OTDR event whose loss is found from two least-squares lines: one through the
    /// incoming fibre before the marker and one through the outgoing fibre after it. The ranges are
    /// given in points relative to the marker position.
    /// </summary>
    public class MarkerOTDRNonReflectionVariabel : MarkerOTDR
    {
        private int m_deltaPosAnkommendStart;
        private int m_deltaPosAnkommendStop;
        private int m_deltaPosAbgehendStart;
        private int m_deltaPosAbgehendStop;

        public MarkerOTDRNonReflectionVariabel(string name, TraceOTDR trace)
            : this(name, trace, 0)
        {
        }

        public MarkerOTDRNonReflectionVariabel(string name, TraceOTDR trace, int position)
            : base(name, trace, position)
        {
        }

        public int DeltaPosAnkommendStart
        {
            get { return m_deltaPosAnkommendStart; }
            set
            {
                m_deltaPosAnkommendStart = value;
                OnChanged();
            }
        }

        public int DeltaPosAnkommendStop
        {
            get { return m_deltaPosAnkommendStop; }
            set
            {
                m_deltaPosAnkommendStop = value;
                OnChanged();
            }
        }

        public int DeltaPosAbgehendStart
        {
            get { return m_deltaPosAbgehendStart; }
            set
            {
                m_deltaPosAbgehendStart = value;
                OnChanged();
            }
        }

        public int DeltaPosAbgehendStop
        {
            get { return m_deltaPosAbgehendStop; }
            set
            {
                m_deltaPosAbgehendStop = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The line through the incoming fibre; null when its range holds fewer than two points.
        /// </summary>
        public LSA LsaAnkommend
        {
            get { return LSA.Berechnen(Trace, Position + DeltaPosAnkommendStart, Position + DeltaPosAnkommendStop); }
        }

        /// <summary>
        /// The line through the outgoing fibre; null when its range holds fewer than two points.
        /// </summary>
        public LSA LsaAbgehend
        {
            get { return LSA.Berechnen(Trace, Position + DeltaPosAbgehendStart, Position + DeltaPosAbgehendStop); }
        }

        protected override Marker CreateClone(Trace trace)
        {
            return new MarkerOTDRNonReflectionVariabel(Name, trace as TraceOTDR)
            {
                DeltaPosAnkommendStart = DeltaPosAnkommendStart,
                DeltaPosAnkommendStop = DeltaPosAnkommendStop,
                DeltaPosAbgehendStart = DeltaPosAbgehendStart,
                DeltaPosAbgehendStop = DeltaPosAbgehendStop,
            };
        }
    }
}
