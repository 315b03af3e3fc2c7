using System;
using System.Drawing;

namespace Calvitro.Gamma
{
    /// <summary>
    /// A marker on a trace. It stands at a point index, or between two points while it is moved
    /// (PositionErrechnet); its value (Wert) is then interpolated between the two points.
    /// </summary>
    public class Marker : IChange
    {
        private readonly Trace m_trace;
        private string m_name;
        private double m_index;
        private bool m_isOn = true;
        private Color m_farbe = Color.Red;
        private Marker m_referenceMarker;
        private WertReferenzMarker m_zeigeWert = WertReferenzMarker.Delta;

        public event ChangedEventHandler Changed;

        public event NameChangedEventHandler NameChanged;

        public event ChangedEventHandler MarkerOnOffChanged;

        public Marker(string name, Trace trace)
            : this(name, trace, 0)
        {
        }

        /// <summary>
        /// The position is taken as given: the trace may not hold its points yet.
        /// </summary>
        public Marker(string name, Trace trace, int position)
        {
            m_name = name;
            m_trace = trace;
            m_index = position;
        }

        public Trace Trace
        {
            get { return m_trace; }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                if (m_name == value)
                {
                    return;
                }
                string alt = m_name;
                m_name = value;
                NameChanged?.Invoke(this, value, alt);
                OnChanged();
            }
        }

        /// <summary>
        /// The point index; set values are limited to the points of the trace.
        /// </summary>
        public int Position
        {
            get { return (int)Math.Round(m_index); }
            set
            {
                int letzter = m_trace == null ? 0 : Math.Max(0, m_trace.GammaPoints.Count - 1);
                SetIndex(Math.Max(0, Math.Min(letzter, value)));
            }
        }

        /// <summary>
        /// The point index, set without limiting it to the points of the trace.
        /// </summary>
        public int PositionUnChecked
        {
            get { return (int)Math.Round(m_index); }
            set { SetIndex(value); }
        }

        /// <summary>
        /// The x value of the marker (frequency, distance, time ...); set values are limited to the
        /// range of the trace and may lie between two points.
        /// </summary>
        public double PositionErrechnet
        {
            get { return m_trace.GetX(m_index); }
            set
            {
                int letzter = Math.Max(0, m_trace.GammaPoints.Count - 1);
                SetIndex(Math.Max(0, Math.Min(letzter, m_trace.GetIndex(value))));
            }
        }

        /// <summary>
        /// The displayed value at the marker, interpolated between the two points around it.
        /// </summary>
        public double Wert
        {
            get
            {
                int anzahl = m_trace.GammaPoints.Count;
                if (anzahl == 0)
                {
                    return 0;
                }
                double index = Math.Max(0, Math.Min(anzahl - 1, m_index));
                int links = (int)Math.Floor(index);
                int rechts = Math.Min(anzahl - 1, links + 1);
                double anteil = index - links;
                double wertLinks = m_trace.GetWert(links);
                if (anteil == 0 || rechts == links)
                {
                    return wertLinks;
                }
                return wertLinks + (m_trace.GetWert(rechts) - wertLinks) * anteil;
            }
        }

        public bool IsOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value)
                {
                    return;
                }
                m_isOn = value;
                MarkerOnOffChanged?.Invoke(this);
                OnChanged();
            }
        }

        public Color Farbe
        {
            get { return m_farbe; }
            set
            {
                m_farbe = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The marker whose value this marker shows relative to its own (see ZeigeWert).
        /// </summary>
        public Marker ReferenceMarker
        {
            get { return m_referenceMarker; }
            set
            {
                m_referenceMarker = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Which value against the reference marker is shown: the delta, the average or the delta of
        /// the x values.
        /// </summary>
        public WertReferenzMarker ZeigeWert
        {
            get { return m_zeigeWert; }
            set
            {
                m_zeigeWert = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The value minus the value of the reference marker; null unless the marker shows a delta.
        /// </summary>
        public double? Delta
        {
            get
            {
                if (m_referenceMarker == null || m_zeigeWert != WertReferenzMarker.Delta)
                {
                    return null;
                }
                return Wert - m_referenceMarker.Wert;
            }
        }

        /// <summary>
        /// The x value minus that of the reference marker; null unless the marker shows it.
        /// </summary>
        public double? DeltaDomain
        {
            get
            {
                if (m_referenceMarker == null || m_zeigeWert != WertReferenzMarker.DeltaDomain)
                {
                    return null;
                }
                return PositionErrechnet - m_referenceMarker.PositionErrechnet;
            }
        }

        /// <summary>
        /// The average of the displayed values of the points from the reference marker to this
        /// marker; 0 unless the marker shows an average.
        /// </summary>
        public double Durchschnitt
        {
            get
            {
                if (m_referenceMarker == null || m_zeigeWert != WertReferenzMarker.Durchschnitt)
                {
                    return 0;
                }
                int anzahl = m_trace.GammaPoints.Count;
                if (anzahl == 0)
                {
                    return 0;
                }
                int von = Math.Max(0, Math.Min(Position, m_referenceMarker.Position));
                int bis = Math.Min(anzahl - 1, Math.Max(Position, m_referenceMarker.Position));
                double summe = 0;
                for (int i = von; i <= bis; i++)
                {
                    summe += m_trace.GetWert(i);
                }
                return summe / (bis - von + 1);
            }
        }

        /// <summary>
        /// Whether the marker may be moved with the mouse.
        /// </summary>
        public virtual bool Verschiebbar
        {
            get { return true; }
        }

        public Trace GetTrace()
        {
            return m_trace;
        }

        public Datensatz GetDatensatz()
        {
            return m_trace == null ? null : m_trace.GetDatensatz();
        }

        public Dokument GetDokument()
        {
            return m_trace == null ? null : m_trace.GetDokument();
        }

        /// <summary>
        /// Copies the marker onto a trace (not added there). The copy keeps the reference marker of
        /// the original; Trace.SetReferenceMarkersToClone points it to the copy.
        /// </summary>
        public Marker Clone(Trace trace)
        {
            Marker marker = CreateClone(trace);
            marker.m_index = m_index;
            marker.m_isOn = m_isOn;
            marker.m_farbe = m_farbe;
            marker.m_zeigeWert = m_zeigeWert;
            marker.m_referenceMarker = m_referenceMarker;
            return marker;
        }

        /// <summary>
        /// A new marker of the same kind with the data of its kind.
        /// </summary>
        protected virtual Marker CreateClone(Trace trace)
        {
            return new Marker(m_name, trace);
        }

        private void SetIndex(double index)
        {
            if (m_index == index)
            {
                return;
            }
            m_index = index;
            OnChanged();
        }

        protected void OnChanged()
        {
            Changed?.Invoke(this);
            if (m_trace != null && m_trace.GetDatensatz() != null)
            {
                m_trace.GetDatensatz().OnGraphicChanged();
            }
        }
    }
}
