using System;

namespace Calvitro.Gamma.ExportBitmap
{
    public class Main : IPlugin
    {
        static IApplication m_application;
        private IExport m_exportBitmap;

        /// <summary>
        /// Static so the other classes of this plugin reach the host without holding a reference.
        /// </summary>
        public static IApplication Application => m_application;

        public void Load(IApplication application)
        {
            // With "Readout" licence info, nothing is registered and Application stays null.
            if (application.LicenceHasInfo("Readout"))
                return;
            m_application = application;

            m_exportBitmap = new ExportBitmaps();
            m_application.RegisterExport(m_exportBitmap);
        }

        public string Name => "Export Bitmap";
        public string Programmer => "Jane Doe";

        /// <summary>
        /// Removes the registered export; the program may then close.
        /// </summary>
        public bool UnLoad()
        {
            if (m_exportBitmap != null)
                m_application.UnregisterExport(m_exportBitmap);
            return true;
        }

        public void ShowSettingsDialog() { throw new NotSupportedException(); }
        public bool SupportsSettingsDialog => false;
    }
}
