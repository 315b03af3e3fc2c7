using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Calvitro.Gamma;

namespace Calvitro.Tests.Import
{
    internal static class ImportTestHelfer
    {
        /// <summary>
        /// Loads the plug-in as the host does (by its assembly, type Main) and returns the importer it registers.
        /// </summary>
        public static IImport Importer(string assembly, string mainTyp)
        {
            Type typ = Assembly.Load(assembly).GetType(mainTyp, true);
            var plugin = (IPlugin)Activator.CreateInstance(typ);
            var application = new FakeApplication();
            plugin.Load(application);
            return application.Importe[0];
        }

        /// <summary>
        /// A copy of tests/Import/Data/name in a new folder, so that a test may change it.
        /// </summary>
        public static string Kopie(string name, [CallerFilePath] string quelle = "")
        {
            string ordner = Path.Combine(Path.GetTempPath(), "CalvitroImportTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            string ziel = Path.Combine(ordner, name);
            File.Copy(Path.Combine(Path.GetDirectoryName(quelle), "Data", name), ziel);
            return ziel;
        }

        /// <summary>
        /// Replaces one line of the file, keeping its line ends.
        /// </summary>
        public static void ZeileErsetzen(string datei, string alt, string neu)
        {
            string text = File.ReadAllText(datei);
            if (!text.Contains(alt))
            {
                throw new ArgumentException(alt);
            }
            File.WriteAllText(datei, text.Replace(alt, neu));
        }

        /// <summary>
        /// Imports as the host does: the name is the file name without its extension.
        /// </summary>
        public static bool Importieren(IImport import, string datei, Dokument dokument)
        {
            return import.Importieren(datei, dokument, Path.GetFileNameWithoutExtension(datei));
        }
    }
}
