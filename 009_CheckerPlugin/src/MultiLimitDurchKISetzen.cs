/*
 * Adds RTL limit lines per measurement range when multi-range mode is on. It derives the range
 * names from the configured center frequencies. It then picks each limit frequency entry of that
 * range that lies inside the trace's span. With ANT/AVV distinction, only entries whose type
 * matches that range's KI result are used. New limits are collected first and then appended to
 * trace.Limits in one step.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using Calvitro.Logging;
    using NeuronalesNetzwerk;
    using System.Collections.Generic;
    using static NeuronalesNetzwerk.RtlKIEnum;

    internal static class MultiLimitDurchKISetzen
    {
        public static void Setzen(Kundendaten kundenDaten, bool multiSegmentLimitLinie, RTLKiEnum kiAntwortRTLmessung, Trace trace, double limitHöhe, List<MultiRTLFrequenzbereich> multiRtlFrequenzBereiche, ILogger logger)
        {
            List<Limit> limitListe = new List<Limit>();
            // Keeps the caller's overall KI answer so it can be restored for each entry. The
            // variable is reused as the per-range answer.
            RTLKiEnum kiAntwortGesamt = kiAntwortRTLmessung;

            if (kundenDaten.RTLdaten.RtlMultiBereiche)
            {
                List<string> messBereich = new List<string>();
                // Yields one name per center frequency that falls inside a range. A range holding
                // two center frequencies appears twice, and then gets its limits twice.
                MessBereicheErmitteln(kundenDaten, messBereich);

                foreach (string bereich in messBereich)
                {
                    foreach (RTLlimitFrequenzen RTLLimitF1F2 in kundenDaten.RTLdaten.RtlLimitFrequenzen)
                    {
                        // Only limit entries that lie completely within the trace's start and end
                        // are considered.
                        if (trace.Start <= RTLLimitF1F2.F1 && trace.End >= RTLLimitF1F2.F2)
                        {
                            // Wenn Limits Bereich von Start-Stopp nicht kotrollierbar ist
                            if (!kundenDaten.RTLdaten.RtlAntAvvUnterscheidung)
                            {
                                // Without distinction, the only requirement beyond the span check
                                // is that the entry belongs to the current range name.
                                if (RTLLimitF1F2.F2 - 0.100 < trace.End && bereich == RTLLimitF1F2.Bereich)
                                {
                                    if (LimitErstellen(logger, kundenDaten, trace, multiRtlFrequenzBereiche, RTLLimitF1F2.Bereich, limitListe, (double)RTLLimitF1F2.F1, (double)RTLLimitF1F2.F2, limitHöhe))
                                        break;
                                }
                            }

                            // Wenn Limits Bereich von Start-Stopp kotrollierbar ist
                            if (kundenDaten.RTLdaten.RtlAntAvvUnterscheidung)
                            {
                                // Falls back to the overall answer if no range with this name
                                // exists.
                                kiAntwortRTLmessung = kiAntwortGesamt;
                                foreach (MultiRTLFrequenzbereich multiRtlFrequenzBereich in multiRtlFrequenzBereiche)
                                {
                                    if (multiRtlFrequenzBereich.Bereichsname == bereich)
                                    {
                                        kiAntwortRTLmessung = multiRtlFrequenzBereich.KiErgebnis;
                                        break;
                                    }
                                }

                                // AVV
                                if (RTLLimitF1F2.F2 - 0.100 < trace.End && bereich == RTLLimitF1F2.Bereich && kiAntwortRTLmessung == RTLKiEnum.avv && RTLLimitF1F2.AvvJaNein == LimitTyp.avv)
                                {
                                    if (LimitErstellen(logger, kundenDaten, trace, multiRtlFrequenzBereiche, RTLLimitF1F2.Bereich, limitListe, (double)RTLLimitF1F2.F1, (double)RTLLimitF1F2.F2, limitHöhe))
                                        break;
                                }

                                // ANT
                                if (bereich == RTLLimitF1F2.Bereich && kiAntwortRTLmessung == RTLKiEnum.ant && RTLLimitF1F2.AvvJaNein == LimitTyp.ant)
                                {
                                    if (LimitErstellen(logger, kundenDaten, trace, multiRtlFrequenzBereiche, RTLLimitF1F2.Bereich, limitListe, (double)RTLLimitF1F2.F1, (double)RTLLimitF1F2.F2, limitHöhe))
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            // Limits are added to the trace only after every range has been processed.
            if (limitListe.Count > 0)
                trace.Limits.AddRange(limitListe);
        }

        /// <summary>
        /// Creates one flat limit via LimitsErzeugen.MultiLimitErzeugen and adds it to the
        /// collection list. The returned value controls whether the caller leaves its loop over
        /// limit entries.
        /// </summary>
        private static bool LimitErstellen(ILogger logger, Kundendaten kundenDaten, Trace trace, List<MultiRTLFrequenzbereich> multiRtlFrequenzBereiche, string bereich, List<Limit> limitListe, double startFrequenz, double stopFrequenz, double limitHöhe)
        {
            bool breakLoop = false;

            limitListe.Add(LimitsErzeugen.MultiLimitErzeugen(startFrequenz, stopFrequenz, trace, limitHöhe));

            return breakLoop;
        }

        private static void Logging(ILogger logger, Kundendaten kundenDaten, Trace trace)
        {
            if (kundenDaten.RTLdaten.RtlKurzschlusswarnung)
            {
                TraceDrawer traceDrawer = new TraceDrawer(new TraceDrawerRechteck(trace));

                logger.Append(new LogItem(trace.Name, Calvitro.GlobalTranslatorService.Translate(MessmodusToString.ToString(trace), "", "de") + Calvitro.GlobalTranslatorService.Translate("Kurve mit Kurzschluss.", "", "de"), LogType.Log, traceDrawer));
            }
        }

        /// <summary>
        /// Fills the list with the names of RTL ranges whose F1 to F2 interval contains a
        /// configured center frequency. Both bounds are inclusive. With no center frequencies, the
        /// list stays empty and Setzen adds nothing.
        /// </summary>
        private static void MessBereicheErmitteln(Kundendaten kundenDaten, List<string> messBereich)
        {
            if (kundenDaten.CheckerParameterDaten.MultiRTLLimitMittenFrequenzListe.Count == 0)
                return;

            foreach (RTLfrequenzen frequenzen in kundenDaten.RTLdaten.RtlFrequenzen)
            {
                foreach (double mitteFrequenz in kundenDaten.CheckerParameterDaten.MultiRTLLimitMittenFrequenzListe)
                {
                    if (mitteFrequenz >= frequenzen.F1 && mitteFrequenz <= frequenzen.F2)
                    {
                        messBereich.Add(frequenzen.Bereich);
                    }
                }
            }
        }
    }
}
