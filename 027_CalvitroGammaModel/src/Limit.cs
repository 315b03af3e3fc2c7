using System;

namespace Calvitro.Gamma
{
    /// <summary>
    /// A limit line of a trace from Start to End (x values) at the heights StartHeight and
    /// EndHeight, an upper or a lower limit.
    /// </summary>
    public class Limit : IChange
    {
        private readonly Trace m_trace;
        private string m_name;
        private double m_start;
        private double m_end;
        private bool m_useStart;
        private bool m_useEnd;
        private double m_startHeight;
        private double m_endHeight;
        private bool m_isOn = true;
        private bool m_isUpperLimit;
        private bool m_niemalsRot;

        public event ChangedEventHandler Changed;

        public event NameChangedEventHandler NameChanged;

        /// <summary>
        /// A new limit spans the whole trace.
        /// </summary>
        public Limit(string name, Trace trace)
        {
            m_name = name;
            m_trace = trace;
            if (trace != null)
            {
                m_start = trace.Start;
                m_end = trace.End;
            }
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
        /// The x value where the limit starts. A set value is kept inside the x range of the trace
        /// and not after End.
        /// </summary>
        public double Start
        {
            get { return m_start; }
            set
            {
                double wert = Math.Max(value, TraceMinimum());
                StartOhneCheck = Math.Min(wert, Math.Min(m_end, TraceMaximum()));
            }
        }

        /// <summary>
        /// The x value where the limit ends. A set value is kept inside the x range of the trace
        /// and not before Start.
        /// </summary>
        public double End
        {
            get { return m_end; }
            set
            {
                double wert = Math.Min(value, TraceMaximum());
                EndOhneCheck = Math.Max(wert, Math.Max(m_start, TraceMinimum()));
            }
        }

        /// <summary>
        /// Sets Start as given, without the checks of Start.
        /// </summary>
        public double StartOhneCheck
        {
            get { return m_start; }
            set
            {
                m_start = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Sets End as given, without the checks of End.
        /// </summary>
        public double EndOhneCheck
        {
            get { return m_end; }
            set
            {
                m_end = value;
                OnChanged();
            }
        }

        public bool UseStart
        {
            get { return m_useStart; }
            set
            {
                m_useStart = value;
                OnChanged();
            }
        }

        public bool UseEnd
        {
            get { return m_useEnd; }
            set
            {
                m_useEnd = value;
                OnChanged();
            }
        }

        public double StartHeight
        {
            get { return m_startHeight; }
            set
            {
                m_startHeight = value;
                OnChanged();
            }
        }

        public double EndHeight
        {
            get { return m_endHeight; }
            set
            {
                m_endHeight = value;
                OnChanged();
            }
        }

        /// <summary>
        /// The height at the middle of the limit (the plot's height box); setting it moves the whole line.
        /// </summary>
        public double Height
        {
            get { return (m_startHeight + m_endHeight) / 2.0; }
            set
            {
                double verschiebung = value - Height;
                m_startHeight += verschiebung;
                m_endHeight += verschiebung;
                OnChanged();
            }
        }

        public bool IsOn
        {
            get { return m_isOn; }
            set
            {
                m_isOn = value;
                OnChanged();
            }
        }

        public bool IsUpperLimit
        {
            get { return m_isUpperLimit; }
            set
            {
                m_isUpperLimit = value;
                OnChanged();
            }
        }

        /// <summary>
        /// When set, crossing the limit is never shown red.
        /// </summary>
        public bool NiemalsRot
        {
            get { return m_niemalsRot; }
            set
            {
                m_niemalsRot = value;
                OnChanged();
            }
        }

        public Trace GetTrace()
        {
            return m_trace;
        }

        public Dokument GetDokument()
        {
            return m_trace == null ? null : m_trace.GetDokument();
        }

        /// <summary>
        /// Copies the limit onto a trace (not added there).
        /// </summary>
        public Limit Clone(Trace trace)
        {
            return new Limit(m_name, trace)
            {
                StartOhneCheck = m_start,
                EndOhneCheck = m_end,
                UseStart = m_useStart,
                UseEnd = m_useEnd,
                StartHeight = m_startHeight,
                EndHeight = m_endHeight,
                IsOn = m_isOn,
                IsUpperLimit = m_isUpperLimit,
                NiemalsRot = m_niemalsRot,
            };
        }

        private double TraceMinimum()
        {
            return m_trace == null ? double.MinValue : Math.Min(m_trace.Start, m_trace.End);
        }

        private double TraceMaximum()
        {
            return m_trace == null ? double.MaxValue : Math.Max(m_trace.Start, m_trace.End);
        }

        private void OnChanged()
        {
            Changed?.Invoke(this);
            if (m_trace != null && m_trace.GetDatensatz() != null)
            {
                m_trace.GetDatensatz().OnGraphicChanged();
            }
        }
    }
}
