/*
 * Serialized form of one data set. It holds a named list of SerialTrace objects and a
 * back-reference to its owning SerialDokument. Static and instance events carry the data set, and
 * trace events also carry the affected trace.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein Datensatz hält alle zu einer Messung gehörenden Daten
    /// </summary>
    [Serializable]
    internal class SerialDatensatz : SerialChangedEventBasisClass
    {
        public delegate void DatensatzEventhandler(SerialDatensatz datensatz);
        public delegate void TraceEventhandler(SerialDatensatz datensatz, SerialTrace trace);
        public SerialMyList<SerialTrace> m_traces;
        public string m_name;

        public static event DatensatzEventhandler DatensatzAdded;
        public static event DatensatzEventhandler DatensatzDisposed;
        public static event DatensatzEventhandler NameChanged;
        public static event DatensatzEventhandler IsVorlageChanged;
        public static event TraceEventhandler Trace_Added;
        public static event TraceEventhandler Trace_Disposed;
        internal event TraceEventhandler TraceAdded;
        internal event TraceEventhandler TraceDisposed;
        /// <summary>
        /// BinaryFormatter keeps object identity. This back-reference and the document's data set
        /// list therefore form a cycle that is restored as one shared graph.
        /// </summary>
        public SerialDokument m_dokument;
        public static event EventHandler GraphicChanged;

        /// <summary>
        /// Nullable, so a stored null can be told apart from an explicit true or false.
        /// </summary>
        public System.Nullable<bool> m_zeigeMessdaten;

        private void m_traces_ItemRemoved(object sender, SerialMyListChangedEventArgs e)
        {

        }

        private void m_traces_ItemAdded(object sender, SerialMyListChangedEventArgs e)
        {

        }

        private void m_traces_Changed(object sender)
        {

        }

    }
}
