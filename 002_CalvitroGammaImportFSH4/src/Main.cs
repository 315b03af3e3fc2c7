/*
 * Plug-in entry point. Load registers one ImportRSset with the host and keeps the host in a static
 * field, which the importer reads for the user's login name. UnLoad unregisters the importer
 * again.
 */
using System;

namespace Calvitro.Gamma.ImportFSH4
{
    public class Main : IPlugin
    {

        static IApplication m_application;
        public static IApplication Application { get { return m_application; } }

        #region IPlugin Members
        IImport m_importSWP;

        public void Load(IApplication application)
        {
            // When LicenceHasInfo("Readout") returns true, nothing is stored or registered, so
            // Application and m_importSWP stay null.
            if (application.LicenceHasInfo("Readout")) return;


             m_application = application;

            m_importSWP = new ImportRSset();
            m_application.RegisterImport(m_importSWP);
        }

        public string Name
        {
            get
            {
                return "Import R&S";
            }
        }

        public string Programmer
        {
            get
            {
                return "Jan Beispiel";
            }
        }

        /// <summary>
        /// Unregisters the importer if Load registered it.
        /// </summary>
        public bool UnLoad()
        {
            // The null check covers the case where Load returned early.
            if (m_importSWP != null)
                m_application.UnregisterImport(m_importSWP);
            return true;
        }

        public void ShowSettingsDialog()
        {
            throw new NotSupportedException();
        }

        public bool SupportsSettingsDialog
        {
            get { return false; }
        }

        #endregion

    }
}
