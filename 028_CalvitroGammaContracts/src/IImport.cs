using System.Collections.Generic;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Reads an instrument file into a document.
    /// </summary>
    public interface IImport
    {
        string[] Endungen { get; }

        string Name { get; }

        int Priorität { get; }

        bool Importieren(string datei, Dokument dokument, string name);
    }

    /// <summary>
    /// Writes traces into a folder.
    /// </summary>
    public interface IExport
    {
        string Name { get; }

        int Priorität { get; }

        void Exportieren(string folder, IEnumerable<Trace> traces);
    }
}
