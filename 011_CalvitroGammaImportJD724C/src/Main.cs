/*
 * Plugin entry that keeps the host reference in a static property and registers one import
 * instance on Load, unless the licence reports "Readout" info. UnLoad unregisters that instance if
 * it was created; the import reads the user's login name through the static Application property.
 */
using System;
using Calvitro.Gamma;                  // 23.02.2012


namespace Calvitro.Gamma.ImportJD724C
{
	public class Main : IPlugin
	{
		public static IApplication Application
		{
			get { return m_application; }
		}

		private static IApplication m_application;
		
        private IImport m_import;

		public void Load(IApplication application)
		{
            // With "Readout" info nothing is stored or registered, so m_import stays null and
            // UnLoad does nothing.
            if (application.LicenceHasInfo("Readout"))
            {
                return;
            }
			m_application = application;

            m_import = new ImportJD724C_JD725C();
            m_application.RegisterImport(m_import);               

		}

		public string Name
		{
			get { return "Import JDSU JD724C/JD725C"; }
		}

		public string Programmer
		{
			get { return "Jan Beispiel"; }
		}

		/// <summary>
		/// Returns true in every case; it only unregisters when Load created the import.
		/// </summary>
		public bool UnLoad()
		{
			if (m_import != null)
				m_application.UnregisterImport(m_import);
			
			return true;

		}		


		public void ShowSettingsDialog()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// False, matching ShowSettingsDialog, which throws.
		/// </summary>
		public bool SupportsSettingsDialog
		{
			get { return false; }
		}

	}

	
}
