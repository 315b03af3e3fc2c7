/*
 * Loads and saves the whole list of customer records from one fixed file below the entry program's
 * folder; IO does the actual reading and writing.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CheckerKonfigurator;
using KundendatenSerialisierer;

namespace Checker_Plugin
{
    static class KundenDatenLadenUndSpeichern
    {
        public static List<Kundendaten> KundenDatenLaden()
        {
            return IO.KundendatenLaden(PfadKundenDaten());
        }
        public static void KundenDatenSpeichern(List<Kundendaten> kundenDaten)
        {
            IO.KundendatenSpeichern(kundenDaten, PfadKundenDaten());
        }
        private static string PfadKundenDaten()
        {
            // The path is <folder of the entry assembly>/Plugins/CheckerData/Kundendaten.knd,
            // joined with the platform's directory separator.
            var fileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
            return fileInfo.DirectoryName + Path.DirectorySeparatorChar + "Plugins" + Path.DirectorySeparatorChar + "CheckerData" + Path.DirectorySeparatorChar + "Kundendaten.knd";
        }
    }
}
