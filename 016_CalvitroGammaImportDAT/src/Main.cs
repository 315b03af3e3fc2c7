/*
 * Plugin entry point that registers one ImportDAT instance with the host application in Load and
 * unregisters it in UnLoad; it offers no settings dialog.
 */
using Calvitro.Gamma.Import_DAT;
using System;

namespace Calvitro.Gamma.Import_DAT
{
    public class Main : IPlugin
    {
        /// <summary>
        /// Null until Load has passed the licence check.
        /// </summary>
        public static IApplication Application
        {
            get { return m_application; }
        }

        private static IApplication m_application;
        private IImport m_import;

        public void Load(IApplication application)
        {
            // Der Import ist nicht Lizenzierbar
            // Daher darunter am Besten nichts machen

            if (application.LicenceHasInfo("Readout"))
                return;

            m_application = application;
            m_import = new ImportDAT();
            m_application.RegisterImport(m_import);
        }

        public string Name
        {
            get { return GlobalTranslatorService.Translate("Import DAT"); }
        }

        public string Programmer
        {
            get { return "Erika Muster"; }
        }

        /// <summary>
        /// Unregisters the import if Load registered it.
        /// </summary>
        public bool UnLoad()
        {
            // m_import is set only when Load registered it, so this guard also avoids using
            // m_application while it is still null.
            if (m_import != null)
                m_application.UnregisterImport(m_import);
            return true;
        }

        public void ShowSettingsDialog()
        {
            // Always throws, which matches SupportsSettingsDialog returning false.
            throw new NotSupportedException();
        }

        public bool SupportsSettingsDialog
        {
            get { return false; }
        }
    }
}
