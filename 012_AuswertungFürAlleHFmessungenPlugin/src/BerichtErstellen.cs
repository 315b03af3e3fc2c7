/*
 * Builds one report line per evaluation result from MessungAuswerten.ErzeugeAuswertung. Each part
 * of a line is separated by two spaces: the name, optionally shortened, then unless NurDTFLängen
 * is set the mode, the maximum, the cable maximum and the marker rows with their units, and last
 * the segment lengths in every case.
 */
using System.Collections.Generic;
using System.Text;
using Calvitro.Gamma;
using ZendazaControls;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// Builds the report: one line per evaluated trace with its name, mode, highest value, cable
    /// maximum, marker rows and cable lengths. With NurDTFLängen set a line holds only the name and
    /// the lengths.
    /// </summary>
    public static class BerichtErstellen
    {
        public static List<string> Do(IList<Trace> traces, bool plotnamenKürzen, IApplication application)
        {
            List<MessungAuswerten> auswertung = MessungAuswerten.ErzeugeAuswertung(traces);
            // A null evaluation is passed on to the caller as a null report, not as an empty list.
            if (auswertung == null)
                return null;

            // The shortening length is computed once over all of the application's traces; 0 means
            // full names.
            int kürzen = plotnamenKürzen ? KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(application) : 0;
            bool nurDTFlängen = Properties.Settings.Default.NurDTFLängen;

            List<string> bericht = new List<string>();
            foreach (MessungAuswerten messung in auswertung)
            {
                StringBuilder zeile = new StringBuilder();
                if (kürzen > 0)
                    zeile.Append("..." + KleinsteGemeinsameZeichenLängeInNamenFinden.PlotnamenKürzen(messung.Name, kürzen));
                else
                    zeile.Append(messung.Name);

                if (!nurDTFlängen)
                {
                    // Empty fields are left out together with their separator and label.
                    if (messung.Messmodus != string.Empty)
                        zeile.Append("  " + messung.Messmodus);
                    if (messung.HöchsterWert != string.Empty)
                        zeile.Append("  " + Calvitro.GlobalTranslatorService.Translate("Max") + ": " + messung.HöchsterWert + " " + messung.HöchsterWertY + " " + messung.HöchsterWert_position + " " + messung.HöchsterWertX);
                    if (messung.HöchsterWertKabel != string.Empty)
                        zeile.Append("  " + Calvitro.GlobalTranslatorService.Translate("( MAX Kabel )") + ": " + messung.HöchsterWertKabel);

                    Markerdaten markerDaten = messung.MarkerDaten;
                    // Markername sets the row count, and Messwert is indexed with the same i
                    // without a check, so it needs at least as many entries.
                    for (int i = 0; i < markerDaten.Markername.Count; i++)
                    {
                        zeile.Append("  " + markerDaten.Markername[i] + ": " + markerDaten.Messwert[i]);
                        // Delta rows carry "Δ" instead of a position.
                        if (i < markerDaten.Position.Count && markerDaten.Position[i].Trim() != string.Empty && markerDaten.Position[i] != Calvitro.GlobalTranslatorService.Translate("Δ"))
                            zeile.Append(" / " + markerDaten.Position[i]);
                    }
                    // The units are written once after all marker rows, and only when there is at
                    // least one row.
                    if (markerDaten.Markername.Count > 0)
                        zeile.Append(" [" + markerDaten.EinheitY + " / " + markerDaten.EinheitX + "]");
                }

                Kabelsegment segment = messung.KabelSegment;
                // The segment lengths appear in both modes; Teillänge is indexed alongside
                // Teillänge_Bezeichnung and needs at least as many entries.
                for (int i = 0; i < segment.Teillänge_Bezeichnung.Count; i++)
                {
                    zeile.Append("  " + segment.Teillänge_Bezeichnung[i] + " " + segment.Teillänge[i] + " " + segment.Maßeinheit);
                }
                bericht.Add(zeile.ToString());
            }
            return bericht;
        }
    }
}
