/*
 * An immutable pair of an UpdateType and a file name, set once in the constructor and read through
 * the IUpdateInfo properties.
 */
namespace Calvitro.Updater 
  {
  internal class UpdateInfo : IUpdateInfo  {
    private readonly UpdateType m_type;
    public UpdateType Type  {
      get  { return m_type;}
      }

    private readonly string m_filename;
    public string Filename {
      get { return m_filename;}
      }

    public UpdateInfo(UpdateType type, string filename)  {
      m_type = type;
      m_filename = filename;
      }
    }
  }
