namespace Calvitro.Gamma
{
    /// <summary>
    /// An OTDR marker that measures the change of the curve from its position to the point
    /// DeltaPos further on, by the two points themselves or by a least-squares line through the
    /// points between them.
    /// </summary>
    public class MarkerOTDRDelta : MarkerOTDR
    {
        private int m_deltaPos;
        private DeltaMethod m_messmethode;
        private bool m_isReflectiv;

        /// <summary>
        /// How the two ends of the delta are found. Aliases (one value each, the names differ from
        /// file format to file format): Zweipunkt = Methode1 = ZeroDB (the two measured points);
        /// LSA = Methode2 = Tangent (a least-squares line through the points between them).
        /// </summary>
        public enum DeltaMethod
        {
            Zweipunkt = 0,
            Methode1 = Zweipunkt,
            ZeroDB = Zweipunkt,
            LSA = 1,
            Methode2 = LSA,
            Tangent = LSA,
        }

        public MarkerOTDRDelta(string name, TraceOTDR trace)
            : this(name, trace, 0)
        {
        }

        public MarkerOTDRDelta(string name, TraceOTDR trace, int position)
            : base(name, trace, position)
        {
        }

        /// <summary>
        /// The distance in points from the marker to the end point.
        /// </summary>
        public int DeltaPos
        {
            get { return m_deltaPos; }
            set
            {
                m_deltaPos = value;
                OnChanged();
            }
        }

        public DeltaMethod Messmethode
        {
            get { return m_messmethode; }
            set
            {
                m_messmethode = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Whether the event at the marker is a reflective one.
        /// </summary>
        public bool IsReflectiv
        {
            get { return m_isReflectiv; }
            set
            {
                m_isReflectiv = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The value at the start (the marker position).
        /// </summary>
        public double WertStart
        {
            get
            {
                var lsa = GetLsa();
                return lsa != null ? lsa.A + lsa.B * Position : WertAn(Position);
            }
        }

        /// <summary>
        /// The end point at Position + DeltaPos with its value.
        /// </summary>
        public OTDRPunkt PunktStop
        {
            get
            {
                int stop = Position + DeltaPos;
                var lsa = GetLsa();
                return new OTDRPunkt(stop, lsa != null ? lsa.A + lsa.B * stop : WertAn(stop));
            }
        }

        private LSA GetLsa()
        {
            return Messmethode == DeltaMethod.LSA ? LSA.Berechnen(Trace, Position, Position + DeltaPos) : null;
        }

        protected override Marker CreateClone(Trace trace)
        {
            return new MarkerOTDRDelta(Name, trace as TraceOTDR)
            {
                DeltaPos = DeltaPos,
                Messmethode = Messmethode,
                IsReflectiv = IsReflectiv,
            };
        }
    }
}
