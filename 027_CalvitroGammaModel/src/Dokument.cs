
/*
 * Holds the data sets, metadata, name, storage path and unsaved flag of one document, and reports
 * edits of the list and of these properties through Changed; metadata edits are not wired to it.
 */
namespace Calvitro.Gamma
{
    /// <summary>
    /// A document: all data sets of one file.
    /// </summary>
    public class Dokument : IChange
    {
        private readonly DatensatzCollection m_datensätze = new DatensatzCollection();
        private readonly MetaData m_metaData = new MetaData();
        private string m_name;
        private string m_storageInfo;
        private bool m_dokumentNichtGespeichert;

        public event ChangedEventHandler Changed;

        public Dokument()
        {
            // Every change of the data set list itself becomes Changed; edits inside a data set
            // are not seen here.
            m_datensätze.AfterChanged += (sender, items, action) => OnChanged();
        }

        public DatensatzCollection Datensätze
        {
            get { return m_datensätze; }
        }

        public int AnzahlDatensätze
        {
            get { return m_datensätze.Count; }
        }

        public MetaData MetaData
        {
            get { return m_metaData; }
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
                m_name = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Where the document is stored (the file path); the file name gives the document its name.
        /// </summary>
        public string StorageInfo
        {
            get { return m_storageInfo; }
            set
            {
                m_storageInfo = value;
                // A storage path such as messung1.sor names the document messung1; null or empty
                // sets the path but keeps the name. One set can raise Changed twice, once from
                // Name and once here, and raises it even when nothing changed.
                if (!string.IsNullOrEmpty(value))
                {
                    Name = System.IO.Path.GetFileNameWithoutExtension(value);
                }
                OnChanged();
            }
        }

        /// <summary>
        /// Set while the document has changes that are not saved.
        /// </summary>
        public bool DokumentNichtGespeichert
        {
            get { return m_dokumentNichtGespeichert; }
            set
            {
                // Setting the same value again raises nothing.
                if (m_dokumentNichtGespeichert == value)
                {
                    return;
                }
                m_dokumentNichtGespeichert = value;
                OnChanged();
            }
        }

        protected void OnChanged()
        {
            Changed?.Invoke(this);
        }
    }
}
