using System;
using System.Collections.Generic;
using Calvitro.Collections;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Calvitro.Tests.Serialization
{
    /// <summary>
    /// The main program as a plug-in sees it, keeping what the plug-in registers.
    /// </summary>
    internal class FakeApplication : IApplication
    {
        public readonly List<IDataIORespository> Respositories = new List<IDataIORespository>();

        public IUser User => null;
        public IApplicationSelection Selection => null;
        public IEnumerableWithEvents<Dokument> Dokumente => new ListWithEvents<Dokument>();
        public bool IsDemoMode => true;
        public bool ExportImmerHell => false;
        public bool DeltaABS => false;
        public bool LicenceHasInfo(string info) => false;
        public void RegisterImport(IImport import) => throw new NotSupportedException();
        public void UnregisterImport(IImport import) => throw new NotSupportedException();
        public void RegisterExport(IExport export) => throw new NotSupportedException();
        public void UnregisterExport(IExport export) => throw new NotSupportedException();
        public void RegisterDatenIORespository(IDataIORespository respository) => Respositories.Add(respository);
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
}
