using System;
using Calvitro;
using Calvitro.Gamma;

namespace Calvitro.Gamma.ImportVNA
{
	public class Main: IPlugin
	{
		#region IPlugin Members
        /// <summary>
        /// Static so that the import classes can reach the host through Main.Application.
        /// </summary>
        static IApplication m_application; 
        public static IApplication Application
        {
            get { return m_application; }
        }

		IImport m_import;

        public void Load(IApplication application)
		{
            // With "Readout" licence info nothing is registered, and Application stays null.
            if (application.LicenceHasInfo("Readout"))
                return;
            m_application = application;

            m_import =  new Import();
            m_application.RegisterImport(m_import);
		}

		public string Name
		{
            get {
				return Calvitro.GlobalTranslatorService.Translate("Import Anritsu VNA", "", "de"); 
			}
		}

		public string Programmer
		{
			get { return "Alex Example";}
		}

		public bool UnLoad()
		{
			// Assumes Load registered m_import. After an early return from Load, m_application is
			// null here.
			m_application.UnregisterImport(m_import);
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
