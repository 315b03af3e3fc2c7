using System.Collections.Generic;
using Calvitro.Collections;

namespace Calvitro.Gamma
{
    /// <summary>
    /// A data set: the traces of one measurement, shown together in one diagram.
    /// </summary>
    public class Datensatz
    {
        private readonly Dokument m_dokument;
        private readonly ListWithEvents<Trace> m_traces = new ListWithEvents<Trace>();
        private readonly MetaData m_metaData = new MetaData();
        private string m_name;
        private bool m_zeigeMesswerte = true;
        private bool m_isMultiselected;

        /// <summary>
        /// Raised when anything drawn in the diagram of the data set has changed.
        /// </summary>
        public event ChangedEventHandler GraphicChanged;

        public event NameChangedEventHandler NameChanged;

        public Datensatz(Dokument dokument)
        {
            m_dokument = dokument;
            m_traces.AfterChanged += (sender, items, action) => OnGraphicChanged();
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
            }
        }

        public ListWithEvents<Trace> Traces
        {
            get { return m_traces; }
        }

        public MetaData MetaData
        {
            get { return m_metaData; }
        }

        public bool ZeigeMesswerte
        {
            get { return m_zeigeMesswerte; }
            set
            {
                if (m_zeigeMesswerte == value)
                {
                    return;
                }
                m_zeigeMesswerte = value;
                OnGraphicChanged();
            }
        }

        /// <summary>
        /// A data set is a template when its first trace is one.
        /// </summary>
        public bool IsVorlage
        {
            get { return m_traces.Count > 0 && m_traces[0].IsVorlage; }
        }

        public bool IsMultiselected
        {
            get { return m_isMultiselected; }
            set { m_isMultiselected = value; }
        }

        public Dokument GetDokument()
        {
            return m_dokument;
        }

        /// <summary>
        /// Copies the data set with all traces, markers and limits into another document (the copy is
        /// not added there). References between markers point to the copies.
        /// </summary>
        public Datensatz Clone(Dokument dokument)
        {
            var datensatz = new Datensatz(dokument)
            {
                Name = m_name,
                ZeigeMesswerte = m_zeigeMesswerte,
            };
            var markerMap = new Dictionary<Marker, Marker>();
            foreach (var trace in m_traces)
            {
                datensatz.Traces.Add(trace.Clone(datensatz, markerMap));
            }
            Trace.SetReferenceMarkersToClone(markerMap);
            foreach (var eintrag in m_metaData)
            {
                datensatz.MetaData.Set(eintrag.Key, eintrag.Value);
            }
            return datensatz;
        }

        internal void OnGraphicChanged()
        {
            GraphicChanged?.Invoke(this);
        }
    }
}
