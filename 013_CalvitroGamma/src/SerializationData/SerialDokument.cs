/*
 * Root object of a stored AEsmd file; DataIORespository.TryOpen deserializes it and hands it to
 * LoadMapper. It holds the list of data sets, the path and file name, a change flag, and the data
 * set chosen for printing.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein Dokument repräsentiert alle zu einer Datei gehörenden Daten
    /// </summary>
    [Serializable]
    internal class SerialDokument
    {
        public bool m_isChanged = false;

        public delegate void DokumentEventhandler(SerialDokument dokument);
        /// <summary>
        /// Liste aller geöffneten Datensätze
        /// </summary>
        public SerialMyList<SerialDatensatz> m_datensätze;

        public static event DokumentEventhandler DokumentNameChanged;

        public string m_path;

        public string m_fileName;

        /// <summary>
        /// Starts as null; when set, it points to one of the data set objects in the same graph.
        /// </summary>
        public SerialDatensatz m_printDatensatz = null;


        public static event DokumentEventhandler DokumentAdded;
        public static event DokumentEventhandler DokumentDisposed;

        private void m_datensätze_ItemAdded(object sender, SerialMyListChangedEventArgs e)
        {
        }

        private void m_datensätze_ItemRemoved(object sender, SerialMyListChangedEventArgs e)
        {
        }

        private void m_datensätze_Changed(object sender)
        {
        }

        /// <summary>
        /// Static, so it is shared by all documents and is not written to the file; it starts at 1.
        /// </summary>
        public static int iZähler = 1;
    }
}
