/*
 * Makes recoloured copies of datasets or traces for export. Each trace is cloned, and only the
 * clone's Color is reassigned. When hell is true, a clone whose color equals one of the four curve
 * colours of a ThemeDark built with true gets the matching colour from systemFarben. All other
 * colours are left as they are. DatensatzUmfärben keeps the traces grouped by their dataset, while
 * TracesUmfärben puts every clone into its own new Datensatz.
 */
using System.Collections.Generic;

namespace Calvitro.Gamma.Drawings
{
    public static class ColorManagerFürExport
    {
        #region Öffentliche Methoden

        public static List<Datensatz> DatensatzUmfärben(List<Datensatz> datensätze, ThemeDark systemFarben, bool hell)
        {
            List<Datensatz> neueDatensätze = new List<Datensatz>();

            // The reference palette comes from a ThemeDark constructed with true, independent of
            // systemFarben; only colours equal to one of its four MessKurve entries are mapped.
            ThemeDark dunke = new ThemeDark(true);

            foreach (Datensatz datensatz in datensätze)
            {
                // Null entries are skipped, so the result list can be shorter than the input list.
                if (datensatz == null) continue;

                Datensatz neuerDatensatz = new Datensatz(datensatz.GetDokument());

                foreach (Trace trace in datensatz.Traces)
                {
                    // Each clone is attached to the new dataset and gets a fresh, empty marker
                    // map.
                    Trace clone = trace.Clone(neuerDatensatz, new Dictionary<Marker, Marker>());
                    if (hell)
                    {
                        if (clone.Color == dunke.MessKurve) clone.Color = systemFarben.MessKurve;

                        if (clone.Color == dunke.MessKurveÜberlagert1) clone.Color = systemFarben.MessKurveÜberlagert1;

                        if (clone.Color == dunke.MessKurveÜberlagert2) clone.Color = systemFarben.MessKurveÜberlagert2;

                        if (clone.Color == dunke.MessKurveÜberlagert3) clone.Color = systemFarben.MessKurveÜberlagert3;
                    }

                    neuerDatensatz.Traces.Add(clone);
                };
                neueDatensätze.Add(neuerDatensatz);
            }
            return neueDatensätze;
        }

        public static List<Trace> TracesUmfärben(List<Trace> traces, ThemeDark systemFarben, bool hell)
        {
            // hell true, wenn im Hell Modus umgefärbt werden soll

            List<Trace> tracesZumExport = new List<Trace>();

            ThemeDark dunke = new ThemeDark(true);

            // With an empty list a new Dokument is used; otherwise the first trace's document
            // serves every clone's new Datensatz.
            Dokument dokument = new Dokument();
            if (traces.Count > 0) dokument = traces[0].GetDokument();

            foreach (Trace trace in traces)
            {
                // Every trace gets its own new Datensatz rather than a shared one.
                Trace clone = trace.Clone(new Datensatz(dokument), new Dictionary<Marker, Marker>());
                if (hell)
                {
                    if (clone.Color == dunke.MessKurve) clone.Color = systemFarben.MessKurve;

                    if (clone.Color == dunke.MessKurveÜberlagert1) clone.Color = systemFarben.MessKurveÜberlagert1;

                    if (clone.Color == dunke.MessKurveÜberlagert2) clone.Color = systemFarben.MessKurveÜberlagert2;

                    if (clone.Color == dunke.MessKurveÜberlagert3) clone.Color = systemFarben.MessKurveÜberlagert3;
                }
                tracesZumExport.Add(clone);
            }

            return tracesZumExport;
        }

        #endregion Öffentliche Methoden
    }
}
