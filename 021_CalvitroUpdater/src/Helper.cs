using System.IO;

namespace Calvitro.Updater 
  {
  static class Helper {
    /// <summary>
    /// Erstellt den kompletten Ordnerpfad
    /// </summary>
    /// <param name="path"></param>
    public static void ErstellePath(string path)  {
      // Recursion stops at the first existing ancestor and creates parents before the child. For
      // example, C:\a\b\c with C:\a present creates b, then c.
      if(Directory.Exists(path))
        return;
      // Suche nach Vorgänger
      for(var i = path.Length - 1; i >= 0; --i)
        if(path[i] == Path.DirectorySeparatorChar || path[i] == Path.AltDirectorySeparatorChar) {
          ErstellePath(path.Substring(0, i));
          break;
          }

      Directory.CreateDirectory(path);
      return;
      }

    }   // Helper
  }
