/*
 * Opens a container file in the host application and copies every trace it finds into new data
 * sets of the export document, named after each trace. Then it closes all open documents except
 * the export document. The export document's existing data sets are cleared only when at least one
 * trace was found; otherwise they stay as they were. Each trace is cloned with its own empty
 * marker map.
 */
using System.Collections.Generic;

namespace Remote_Plugin
{
    public static class ContainerZusammenführen
    {
        public static void Merge(string dateiName, ExportDaten exportdaten)
        {
            Calvitro.Logging.LoggerCollector loggerCollector = new Calvitro.Logging.LoggerCollector(false);

            // Open document with logger collector
            Main.Application.OpenDokument(dateiName, false, loggerCollector);

            IList<Calvitro.Gamma.Trace> alleMessKurvenAusContainer = new List<Calvitro.Gamma.Trace>(Main.Application.GetAllTraces());

            // Copy the traces to the ExportDokument and set the name of each data set
            if (alleMessKurvenAusContainer.Count > 0)
            {
                exportdaten.ExportDokument.Datensätze.Clear();
                foreach (Calvitro.Gamma.Trace messKurve in alleMessKurvenAusContainer)
                {
                    Calvitro.Gamma.Datensatz datenSatz = new Calvitro.Gamma.Datensatz(exportdaten.ExportDokument);

                    Calvitro.Gamma.Trace t = messKurve.Clone(datenSatz, new Dictionary<Calvitro.Gamma.Marker, Calvitro.Gamma.Marker>());
                    datenSatz.Traces.Add(t);
                    datenSatz.Name = t.Name;

                    exportdaten.ExportDokument.Datensätze.Add(datenSatz);
                }
            }

            // Close files
            List<Calvitro.Gamma.Dokument> allDokus = new List<Calvitro.Gamma.Dokument>(Main.Application.Dokumente);
            for (int i = 0; i < allDokus.Count; i++)
            {
                if (allDokus[i] == exportdaten.ExportDokument)
                {
                    // Do not close the output document
                    continue;
                }
                Main.Application.DokumentsRemove(allDokus[i], false);
            }
        }
    }
}
