/*
 * Plugin entry point that, once loaded, registers a new DataIORespository with the host
 * application and keeps the host in a static field readable through Main.Application. Application
 * stays null until Load has run.
 */
using System;

namespace Calvitro.Gamma.DataSerialization
{
    public class Main : IPlugin
    {
        private static IApplication m_application;
        public static IApplication Application
        {
            get { return m_application; }
        }
        private IDataIORespository m_respository;
        #region IPlugin Member

        public void Load(IApplication application)
        {
            m_application = application;
            // The same repository instance is kept in m_respository and handed to the host.
            m_application.RegisterDatenIORespository( m_respository = new DataIORespository() );
        }

        public string Name
        {
            get
            {
                return Calvitro.GlobalTranslatorService.Translate( "AEsmd-Dateien Laden", "", "de" );
            }
        }

        public string Programmer
        {
            get
            {
                return "Max Mustermann";
            }
        }

        public bool UnLoad()
        {
            // Always agrees to unload.
            return true;
        }

        public void ShowSettingsDialog()
        {
            // SupportsSettingsDialog returns false, telling callers not to invoke this.
            throw new NotSupportedException();
        }

        public bool SupportsSettingsDialog
        {
            get { return false; }
        }

        #endregion
    }
}
