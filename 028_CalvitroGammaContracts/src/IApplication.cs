using System.Collections.Generic;
using Calvitro.Collections;
using Calvitro.Logging;

namespace Calvitro.Gamma
{
    /// <summary>
    /// What the main program offers to the plug-ins. The members that name WPF types are in
    /// <see cref="IApplicationWpf"/> and are called on an IApplication through
    /// <see cref="ApplicationWpfExtensions"/>, so that IApplication loads where WPF does not.
    /// </summary>
    public interface IApplication
    {
        IUser User { get; }

        IApplicationSelection Selection { get; }

        IEnumerableWithEvents<Dokument> Dokumente { get; }

        bool IsDemoMode { get; }

        bool ExportImmerHell { get; }

        bool DeltaABS { get; }

        bool LicenceHasInfo(string info);

        void RegisterImport(IImport import);

        void UnregisterImport(IImport import);

        void RegisterExport(IExport export);

        void UnregisterExport(IExport export);

        void RegisterDatenIORespository(IDataIORespository respository);

        void RegisterTraceDrawer(ITraceDrawer drawer);

        void RemoveTraceDrawer(Trace trace);

        IEnumerable<Trace> GetAllTraces();

        void OpenTrace(Datensatz datensatz);

        void SetUnsaved(Dokument dokument);

        Dokument OpenDokument(string storageInfo, bool vorlage, ILogger logger);

        void DokumentsAdd(Dokument dokument);

        bool DokumentsContains(Dokument dokument);

        void DokumentsRemove(Dokument dokument, bool nachfragen);

        int GetTraceIconGröße();

        IKurveZeichnenParameter KurveZeichnenParamaterFromSettings();

        string LocalPath();

        string GetEindeutigenDateinamen(string folder, string name, string extension);
    }
}
