/*
 * Sorts the first four enabled limit segments of a MarkerLimit by the sum of their start and stop.
 * It then trims or drops later segments that overlap earlier ones and writes the result back into
 * the same MarkerLimit. The steps run in a fixed order: Kopieren, Bewerten, the list Sortieren,
 * ÜberlappungenEliminieren and Einfügen, with each step passing a list of SortierLimit copies to
 * the next. Einfügen clears all six slots before writing, then fills slots from index 0, so the
 * surviving segments end up packed at the front.
 */
using System.Collections.Generic;
using System.Linq;

namespace Remote_Plugin;

internal static class S331ELimitSortieren
{
    public static MarkerLimit Sortieren(MarkerLimit markerLimit)
    {
        var limitListe = Kopieren(markerLimit);
        // With no enabled segment in slots 0 to 3, the input is returned as is, and its slots 4
        // and 5 are not cleared.
        if (limitListe.Count == 0)
        {
            return markerLimit;
        }
        limitListe = Bewerten(limitListe);
        limitListe = Sortieren(limitListe);
        limitListe = ÜberlappungenEliminieren(limitListe);
        return Einfügen(limitListe, markerLimit);
    }

    private static List<SortierLimit> ÜberlappungenEliminieren(List<SortierLimit> limitListe)
    {
        for (int i = 0; i < limitListe.Count; i++)
        {
            if (limitListe[i].Stop != 0)
            {
                // Partners are only indices up to 3, which matches the at most four entries that
                // Kopieren produces; entries already zeroed (Stop 0) are skipped on either side.
                for (int j = i+1; j < 4; j++)
                {
                    if (j <= (limitListe.Count - 1))
                    {
                        if (limitListe[j].Stop != 0)
                        {
                            if (limitListe[i].Start == limitListe[j].Start && limitListe[i].Stop == limitListe[j].Stop)
                            {
                                limitListe[j].Start = 0;
                                limitListe[j].Stop = 0;
                            }

                            // A later segment that starts before an earlier one ends and has a
                            // larger Bewertung is removed if it ends inside the earlier one;
                            // otherwise its start moves to the earlier stop. For example, 10–30
                            // (40) and 20–50 (70) leave 20–50 as 30–50, and Bewertung is not
                            // recomputed.
                            if (limitListe[i].Stop > limitListe[j].Start)
                            {
                                if (limitListe[i].Bewertung < limitListe[j].Bewertung)
                                {
                                    if (limitListe[i].Stop >= limitListe[j].Stop)
                                    {
                                        limitListe[j].Start = 0;
                                        limitListe[j].Stop = 0;
                                    }
                                    else
                                    {
                                        limitListe[j].Start = limitListe[i].Stop;
                                    }
                                }
                            }

                        }
                    }
                    
                }
            }
        }

        return limitListe;
    }

    private static MarkerLimit Einfügen(List<SortierLimit> limitListe, MarkerLimit markerLimit)
    {
        markerLimit = MarkerLimitLöschen(markerLimit);
        for (int i = 0; i < limitListe.Count; i++)
        {
            // A slot counts as on unless Start and Stop add to zero, so segments zeroed above are
            // written as off.
            markerLimit.LimitDaten.LimitIsOn[i] = !(limitListe[i].Start + limitListe[i].Stop==0);
            markerLimit.LimitDaten.LimitStart[i] = limitListe[i].Start;
            markerLimit.LimitDaten.LimitStop[i] = limitListe[i].Stop;
            markerLimit.LimitDaten.LimitHöhe[i] = limitListe[i].Höhe;
        }

        return markerLimit;
    }

    private static MarkerLimit MarkerLimitLöschen(MarkerLimit markerLimit)
    {
        for (int i = 0; i < 6; i++)
        {
            markerLimit.LimitDaten.LimitIsOn[i] = false;
            markerLimit.LimitDaten.LimitStart[i] = 0;
            markerLimit.LimitDaten.LimitStop[i] = 0;
            markerLimit.LimitDaten.LimitHöhe[i] = 0 ;
        }

        return markerLimit;
    }

    private static List<SortierLimit> Sortieren(List<SortierLimit> limitListe)
    {
        return limitListe.OrderBy(o => o.Bewertung).ToList();
    }

    private static List<SortierLimit> Bewerten(List<SortierLimit> limitListe)
    {
        for (int i = 0; i < limitListe.Count; i++)
        {
            // Start plus Stop is twice the segment midpoint, so sorting by it orders segments by
            // their centre.
            limitListe[i].Bewertung = limitListe[i].Start + limitListe[i].Stop;
        }

        return limitListe;
    }

    private static List<SortierLimit> Kopieren(MarkerLimit markerLimit)
    {
        var limitListe = new List<SortierLimit>();
        for (int i = 0; i < 4; i++)
        {
            if (markerLimit.LimitDaten.LimitIsOn[i])
            {
                var limit = new SortierLimit();
                limit.Höhe = markerLimit.LimitDaten.LimitHöhe[i];
                limit.Start = markerLimit.LimitDaten.LimitStart[i];
                limit.Stop = markerLimit.LimitDaten.LimitStop[i];
                limitListe.Add(limit);
            }
        }

        return limitListe;
    }

    /// <summary>
    /// Mutable working copy of one limit slot; Bewertung holds the sort key set by Bewerten.
    /// </summary>
    class SortierLimit
    {
        public double Start;
        public double Stop;
        public double Höhe;
        public double Bewertung;

        public SortierLimit()
        {
            
        }
    }
}
