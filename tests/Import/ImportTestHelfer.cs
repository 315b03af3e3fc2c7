using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Calvitro.Collections;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// The main program as an importer plug-in sees it: it keeps what the plug-in registers.
    /// </summary>
    internal class FakeApplication : IApplication, IUser
    {
        public readonly List<IImport> Importe = new List<IImport>();

        public string LoginName => "Prüfer";
        public IUser User => this;
        public IApplicationSelection Selection => null;
        public IEnumerableWithEvents<Dokument> Dokumente => new ListWithEvents<Dokument>();
        public bool IsDemoMode => true;
        public bool ExportImmerHell => false;
        public bool DeltaABS => false;
        public bool LicenceHasInfo(string info) => false;
        public void RegisterImport(IImport import) => Importe.Add(import);
        public void UnregisterImport(IImport import) => Importe.Remove(import);
        public void RegisterExport(IExport export) => throw new NotSupportedException();
        public void UnregisterExport(IExport export) => throw new NotSupportedException();
        public void RegisterDatenIORespository(IDataIORespository respository) => throw new NotSupportedException();
        public void RegisterTraceDrawer(ITraceDrawer drawer) => throw new NotSupportedException();
        public void RemoveTraceDrawer(Trace trace) => throw new NotSupportedException();
        public IEnumerable<Trace> GetAllTraces() => throw new NotSupportedException();
        public void OpenTrace(Datensatz datensatz) => throw new NotSupportedException();
        public void SetUnsaved(Dokument dokument) => throw new NotSupportedException();
        public Dokument OpenDokument(string storageInfo, bool vorlage, ILogger logger) => throw new NotSupportedException();
        public void DokumentsAdd(Dokument dokument) => throw new NotSupportedException();
        public bool DokumentsContains(Dokument dokument) => throw new NotSupportedException();
        public void DokumentsRemove(Dokument dokument, bool nachfragen) => throw new NotSupportedException();
        public int GetTraceIconGröße() => throw new NotSupportedException();
        public IKurveZeichnenParameter KurveZeichnenParamaterFromSettings() => throw new NotSupportedException();
        public string LocalPath() => throw new NotSupportedException();
        public string GetEindeutigenDateinamen(string folder, string name, string extension) => throw new NotSupportedException();
    }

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
