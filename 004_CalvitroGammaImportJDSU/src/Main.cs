/*
 * Plugin entry point. Unless the licence reports "Readout", Load stores the host application in a
 * static property and registers the CSV import. The import reads that property for the user's
 * login name, so Load must succeed before any import runs. UnLoad unregisters the import only if
 * one was created.
 */
using System;

namespace Calvitro.Gamma.ImportJDSU
{
	public class Main : IPlugin
	{
		static IApplication m_application;
		public static IApplication Application
		{
			get {return m_application; }
		}
		IImport m_import;

		public void Load(IApplication application)
		{
			if (application.LicenceHasInfo("Readout"))
				return;

			m_application = application;

			m_import = new ImportJDViewCSV();
			m_application.RegisterImport(m_import);
		}

		public string Name
		{
			get { return "Import JD View csv"; }
		}

		public string Programmer
		{
			get { return "Erika Beispiel"; }
		}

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

		public bool SupportsSettingsDialog
		{
			get { return false; }
		}
	}


}
