/*
 * Reorders a document by rebuilding its Datensätze. AbisZ keeps the grouping and sorts the
 * Datensätze by name. NachMessModus flattens every trace and lets the controller order them.
 * Either way, the document ends up with new Datensatz instances that hold cloned traces.
 */
using Calvitro.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Calvitro.Gamma
{
    internal static class DokumentSortieren
    {
        public static void AbisZ(Dokument dokument)
        {
            var sortierteListe = new List<Datensatz>();
            // The Datensätze are copied out first, because the collection is cleared below.
            foreach (var datensatz in dokument.Datensätze)
            {
                sortierteListe.Add(datensatz);
            }
            // OrderBy is stable, so Datensätze with equal names keep their previous relative
            // order.
            var datensätze = sortierteListe.OrderBy(Datensatz => Datensatz.Name).ToList();
            dokument.Datensätze.Clear();
            foreach (var ds in datensätze)
            {
                // Only Name and the cloned traces are carried over; any other property of the old
                // Datensatz is not copied.
                var neuerDs = new Datensatz(dokument);
                neuerDs.Name = ds.Name;
                foreach (var tr in ds.Traces)
                {
                    // Each trace gets its own new, empty marker map, so no map is shared between
                    // traces.
                    neuerDs.Traces.Add(tr.Clone(neuerDs, new System.Collections.Generic.Dictionary<Marker, Marker>()));
                }
                dokument.Datensätze.Add(neuerDs);
            }
        }

        public static void NachMessModus(Dokument dokument)
        {
            var liste = new List<Trace>();

            foreach (var item in dokument.Datensätze)
            {
                foreach (var trace in item.Traces)
                {
                    liste.Add(trace);
                }
            }
            // The grouping is lost. A Datensatz with three traces becomes three Datensätze with
            // one trace each, each named after its trace.
            var list = Controller.Instance.MessModusSortieren(liste);
            dokument.Datensätze.Clear();
            foreach (var trace in list)
            {
                var dsNeu = new Datensatz(dokument);
                dsNeu.Name = trace.Name;
                dsNeu.Traces.Add(trace.Clone(dsNeu, new System.Collections.Generic.Dictionary<Marker, Marker>()));
                dokument.Datensätze.Add(dsNeu);
            }
        }
    }
}
