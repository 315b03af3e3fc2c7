using System;
using Calvitro.Collections;

namespace Calvitro.Gamma.ImportJDSU
{
  public class Main : IPlugin
  {
    private static IApplication m_application;
    private IImport m_import;

    public static IApplication Application
    {
      get { return m_application; }
    }

    /// <summary>
    /// The import is not registered when the licence reports "Readout".
    /// </summary>
    public void Load(IApplication application)
    {
      if (application.LicenceHasInfo("Readout"))
        return;

      m_application = application;

      m_import = new ImportJDSU();
      m_application.RegisterImport(m_import);
    }

    public string Name
    {
      get
      {
        return "Import JDSU ONA800 Serie trav";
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
    /// Unregisters the import if Load registered it.
    /// </summary>
    public bool UnLoad()
    {
      if (m_import != null)
        m_application.UnregisterImport(m_import);
      return true;
    }

    public void ShowSettingsDialog()
    {
      throw new System.NotSupportedException();
    }

    public bool SupportsSettingsDialog
    {
      get { return false; }
    }
  }
}
