using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Calvitro.Collections;
using Calvitro.Drawing;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Calvitro.Tests.Exporter
{
    /// <summary>
    /// The main program as an exporter plug-in sees it: it keeps what the plug-in registers and
    /// names files as the program does (folder/name.ext, then name_1.ext, ...).
    /// </summary>
    internal class FakeApplication : IApplication, IUser, IKurveZeichnenParameter, IMarkerBeschriftungParameter
    {
        public readonly List<IExport> Exporte = new List<IExport>();
        public bool Demo;
        public bool Readout;

        public string LoginName => "Prüfer";
        public IUser User => this;
        public IApplicationSelection Selection => null;
        public IEnumerableWithEvents<Dokument> Dokumente => new ListWithEvents<Dokument>();
        public bool IsDemoMode => Demo;
        public bool ExportImmerHell => true;
        public bool DeltaABS => false;
        public bool LicenceHasInfo(string info) => Readout && info == "Readout";
        public void RegisterImport(IImport import) => throw new NotSupportedException();
        public void UnregisterImport(IImport import) => throw new NotSupportedException();
        public void RegisterExport(IExport export) => Exporte.Add(export);
        public void UnregisterExport(IExport export) => Exporte.Remove(export);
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
        public IKurveZeichnenParameter KurveZeichnenParamaterFromSettings() => this;
        public string LocalPath() => Path.GetTempPath();

        public string GetEindeutigenDateinamen(string folder, string name, string extension)
        {
            string datei = Path.Combine(folder, name + "." + extension);
            for (int index = 1; File.Exists(datei); index++)
            {
                datei = Path.Combine(folder, name + "_" + index + "." + extension);
            }
            return datei;
        }

        public Color FarbeRahmen => Color.Black;
        public Color FarbeRaster => Color.Gray;
        public float StärkeKurvenLinie => 3;
        public IMarkerBeschriftungParameter MarkerBerschriftung => this;
        public bool MarkerDeltaImmerPositiv => true;
        public void DrawLogo(IGraphics graphics, SizeF size)
        {
        }
    }

    /// <summary>
    /// An exported instrument text file: its lines, the first value of each key and the P_ lines in order.
    /// </summary>
    internal class ExportDatei
    {
        public readonly string[] Zeilen;
        public readonly Dictionary<string, string> Werte = new Dictionary<string, string>();
        public readonly List<string> Punkte = new List<string>();
        public readonly List<string> PunktSchlüssel = new List<string>();

        public ExportDatei(string datei)
        {
            Zeilen = File.ReadAllText(datei).Split(new[] { "\r\n" }, StringSplitOptions.None);
            foreach (string zeile in Zeilen)
            {
                int gleich = zeile.IndexOf('=');
                if (gleich <= 0)
                {
                    continue;
                }
                string schlüssel = zeile.Substring(0, gleich);
                string wert = zeile.Substring(gleich + 1);
                if (schlüssel.StartsWith("P_"))
                {
                    PunktSchlüssel.Add(schlüssel);
                    Punkte.Add(wert);
                }
                else if (!Werte.ContainsKey(schlüssel))
                {
                    Werte[schlüssel] = wert;
                }
            }
        }

        /// <summary>
        /// The columns of point i (tabs, commas and the unit removed).
        /// </summary>
        public string[] Spalten(int i)
        {
            return Punkte[i].Split(new[] { '\t', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    internal static class ExportTestHelfer
    {
        /// <summary>
        /// Loads the plug-in as the host does (by its assembly, type Main) and returns the exporter it registers.
        /// </summary>
        public static IExport Exporter(string assembly, string mainTyp, FakeApplication application)
        {
            Type typ = Assembly.Load(assembly).GetType(mainTyp, true);
            var plugin = (IPlugin)Activator.CreateInstance(typ);
            plugin.Load(application);
            return application.Exporte.Count == 0 ? null : application.Exporte[0];
        }

        public static string NeuerOrdner()
        {
            string ordner = Path.Combine(Path.GetTempPath(), "CalvitroExportTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            return ordner;
        }
    }
}
