/*
 * Adds RTL limit lines for a trace in single-range mode, that is, when neither the multi-segment
 * line nor multi ranges are used. With ANT/AVV distinction, the first range's KI result picks ANT
 * or AVV limits. Other results add none. Without distinction, every fitting limit entry is used.
 * Ranges rated as a short circuit get no limit unless the short-circuit warning is on.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using NeuronalesNetzwerk;
    using System.Collections.Generic;

    internal static class SingleLimitDurchKISetzen
    {
        public static void Setzen(Kundendaten kundenDaten, bool multiSegmentLimitLinie, RtlKIEnum.RTLKiEnum kiAntwortRTLmessung, Trace trace, double maxLimitInDB, List<MultiRTLFrequenzbereich> multiRtlFrequenzBereiche)
        {
            List<Limit> limitListe = new List<Limit>();

            if (!multiSegmentLimitLinie && !kundenDaten.RTLdaten.RtlMultiBereiche)
            {
                if (kundenDaten.RTLdaten.RtlAntAvvUnterscheidung)
                {
                    // Requires at least one frequency range when distinction is on, because index
                    // 0 is read directly.
                    if (multiRtlFrequenzBereiche[0].KiErgebnis == RtlKIEnum.RTLKiEnum.avv)
                    {
                        LimitFrequenzen(limitListe, kundenDaten, trace, multiRtlFrequenzBereiche, LimitTyp.avv, maxLimitInDB);
                    }

                    if (multiRtlFrequenzBereiche[0].KiErgebnis == RtlKIEnum.RTLKiEnum.ant)
                    {
                        LimitFrequenzen(limitListe, kundenDaten, trace, multiRtlFrequenzBereiche, LimitTyp.ant, maxLimitInDB);
                    }
                }
                else
                {
                    // Undefined type means "use every limit entry in the span", with no ANT/AVV
                    // filter.
                    LimitFrequenzen(limitListe, kundenDaten, trace, multiRtlFrequenzBereiche, LimitTyp.undefined, maxLimitInDB);
                }
            }

            // An empty list adds nothing, so this call is harmless when no condition above
            // applied.
            trace.Limits.AddRange(limitListe);
        }

        /// <summary>
        /// Searches the configured measurement ranges for the one that starts exactly at
        /// trace.Start. It then adds a labelled limit for each limit entry inside the trace's span
        /// that fits the requested type. Several ranges with the same F1 add their limits several
        /// times.
        /// </summary>
        private static void LimitFrequenzen(List<Limit> limitListe, Kundendaten kundenDaten, Trace trace, List<MultiRTLFrequenzbereich> multiRtlFrequenzBereiche, LimitTyp limitTyp, double limitHöhe)
        {
            foreach (RTLfrequenzen frequenzen in kundenDaten.RTLdaten.RtlFrequenzen)
            {
                // Messbereich
                if (trace.Start == frequenzen.F1)
                {
                    foreach (RTLlimitFrequenzen RTLLimitF1F2 in kundenDaten.RTLdaten.RtlLimitFrequenzen)
                    {
                        if (trace.Start <= RTLLimitF1F2.F1 && trace.End >= RTLLimitF1F2.F2)
                        {
                            // Wenn Limits Bereich von Start-Stopp nicht kotrollierbar ist
                            if (RTLLimitF1F2.F2 <= trace.End && limitTyp == LimitTyp.undefined)
                            {
                                // The short-circuit check uses the entry's range name against the
                                // KI results stored by KiBewertungDerMessung.
                                if (!KurzschlussTest.BereichAufKurzschlussTesten(multiRtlFrequenzBereiche, RTLLimitF1F2.Bereich, kundenDaten.RTLdaten.RtlKurzschlusswarnung))
                                    limitListe.Add(LimitsErzeugen.SingleLimitErzeugen(RTLLimitF1F2.F1, RTLLimitF1F2.F2, trace, limitHöhe, "Limit"));
                            }

                            // Wenn Limits Start-Stopp kotrollierbar ist
                            else
                            {
                                // AVF
                                if (limitTyp == LimitTyp.ant && RTLLimitF1F2.F2 - 0.100 < trace.End && RTLLimitF1F2.AvvJaNein == LimitTyp.ant)
                                {
                                    if (RTLLimitF1F2.AvvJaNein == LimitTyp.ant || kundenDaten.RTLdaten.RtlAntAvvUnterscheidung)
                                    {
                                        if (!KurzschlussTest.BereichAufKurzschlussTesten(multiRtlFrequenzBereiche, RTLLimitF1F2.Bereich, kundenDaten.RTLdaten.RtlKurzschlusswarnung))
                                            limitListe.Add(LimitsErzeugen.SingleLimitErzeugen(RTLLimitF1F2.F1, RTLLimitF1F2.F2, trace, limitHöhe, "ANT Limit"));
                                    }

                                    // An entry that produced an ANT limit is not checked again as
                                    // AVV.
                                    continue;
                                }

                                // AF
                                if (limitTyp == LimitTyp.avv && RTLLimitF1F2.F2 <= trace.End && RTLLimitF1F2.AvvJaNein == LimitTyp.avv)
                                {
                                    if (RTLLimitF1F2.AvvJaNein == LimitTyp.avv || kundenDaten.RTLdaten.RtlAntAvvUnterscheidung)
                                    {
                                        if (!KurzschlussTest.BereichAufKurzschlussTesten(multiRtlFrequenzBereiche, RTLLimitF1F2.Bereich, kundenDaten.RTLdaten.RtlKurzschlusswarnung))
                                            limitListe.Add(LimitsErzeugen.SingleLimitErzeugen(RTLLimitF1F2.F1, RTLLimitF1F2.F2, trace, limitHöhe, "AVV Limit"));
                                    }

                                    continue;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
