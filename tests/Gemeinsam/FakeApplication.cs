/*
 * Stands in for the host program when a plug-in is loaded outside it. Whatever a plug-in registers
 * (imports, exports, data repositories) is added to public lists that tests read back, and
 * documents go into an observable list. The display and licence settings are fixed values, and the
 * demo and readout switches are fields a test sets. Members the shown tests do not use throw
 * NotSupportedException, so a plug-in that reaches one fails its test at that call. The same
 * object also serves as the user, the trace drawing parameters and the marker label parameters it
 * hands out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Calvitro.Collections;
using Calvitro.Drawing;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Calvitro.Tests
{
    /// <summary>
    /// The main program as a plug-in sees it: it keeps what the plug-in registers and the documents it adds, and
    /// names files as the program does (folder/name.ext, then name_1.ext, ...).
    /// </summary>
    internal class FakeApplication : IApplication, IUser, IKurveZeichnenParameter, IMarkerBeschriftungParameter
    {
        private readonly ListWithEvents<Dokument> m_dokumente = new ListWithEvents<Dokument>();
        /// <summary>
        /// Filled by RegisterImport; ImportTestHelfer.Importer returns element 0, the first import
        /// registered.
        /// </summary>
        public readonly List<IImport> Importe = new List<IImport>();
        /// <summary>
        /// PluginAbmeldenTests reads this list before and after UnLoad.
        /// </summary>
        public readonly List<IExport> Exporte = new List<IExport>();
        public readonly List<IDataIORespository> Respositories = new List<IDataIORespository>();
        public bool Demo;
        /// <summary>
        /// The only switch behind LicenceHasInfo.
        /// </summary>
        public bool Readout;

        /// <summary>
        /// Readers that record who read a file out take this name, which is why the import tests
        /// expect AusgelesenVon to be "Prüfer".
        /// </summary>
        public string LoginName => "Prüfer";
        public IUser User => this;
        public IApplicationSelection Selection => null;
        public IEnumerableWithEvents<Dokument> Dokumente => m_dokumente;
        public bool IsDemoMode => Demo;
        public bool ExportImmerHell => true;
        public bool DeltaABS => false;
        /// <summary>
        /// True only when Readout is set and the asked info is exactly "Readout"; every other
        /// licence info is false.
        /// </summary>
        public bool LicenceHasInfo(string info) => Readout && info == "Readout";
        public void RegisterImport(IImport import) => Importe.Add(import);
        public void UnregisterImport(IImport import) => Importe.Remove(import);
        public void RegisterExport(IExport export) => Exporte.Add(export);
        /// <summary>
        /// List.Remove takes out the first equal entry, so an export registered twice leaves one
        /// copy.
        /// </summary>
        public void UnregisterExport(IExport export) => Exporte.Remove(export);
        public void RegisterDatenIORespository(IDataIORespository respository) => Respositories.Add(respository);
        public void RegisterTraceDrawer(ITraceDrawer drawer) => throw new NotSupportedException();
        public void RemoveTraceDrawer(Trace trace) => throw new NotSupportedException();
        public IEnumerable<Trace> GetAllTraces() => throw new NotSupportedException();
        public void OpenTrace(Datensatz datensatz) => throw new NotSupportedException();
        public void SetUnsaved(Dokument dokument) => throw new NotSupportedException();
        public Dokument OpenDokument(string storageInfo, bool vorlage, ILogger logger) => throw new NotSupportedException();
        public void DokumentsAdd(Dokument dokument) => m_dokumente.Add(dokument);
        public bool DokumentsContains(Dokument dokument) => m_dokumente.Contains(dokument);
        public void DokumentsRemove(Dokument dokument, bool nachfragen) => m_dokumente.Remove(dokument);
        public int GetTraceIconGröße() => throw new NotSupportedException();
        /// <summary>
        /// Returns this object, so the drawing parameters are the fixed values further down.
        /// </summary>
        public IKurveZeichnenParameter KurveZeichnenParamaterFromSettings() => this;
        /// <summary>
        /// Any local files a plug-in writes go to the system temp folder.
        /// </summary>
        public string LocalPath() => Path.GetTempPath();

        /// <summary>
        /// Tries folder/name.ext first, then counts up from 1 until no file of that name exists.
        /// For example, if report.csv and report_1.csv exist, it returns report_2.csv. It only
        /// checks for existence and does not create the file.
        /// </summary>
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
        /// <summary>
        /// Draws nothing, so exported pictures carry no logo.
        /// </summary>
        public void DrawLogo(IGraphics graphics, SizeF size)
        {
        }
    }
}
