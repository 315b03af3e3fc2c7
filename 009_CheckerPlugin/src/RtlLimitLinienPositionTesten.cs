/*
 * Checks whether the active limits on an RTL trace sit where the configuration expects them, and
 * logs an entry for each one that does not. A limit fits if it lies within the trace and matches a
 * configured limit range within 2 on both ends, with the ANT/AVV type checked when distinction is
 * on. It also fits as a full-width multi-limit for an ant-rated trace. A trace without any limit
 * is reported separately.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using Calvitro.Logging;
    using NeuronalesNetzwerk;

    internal static class RtlLimitLinienPositionTesten
    {
        public static void Testen(Kundendaten kundenDaten, Trace trace, RtlKIEnum.RTLKiEnum kiAntwortRTLmessung, ILogger logger)
        {
            // Reset for each limit, so each limit's result stands on its own.
            bool passt = false;

            if (kundenDaten.RTLdaten.RtlLimitsF1F2Kontrollieren)
            {
                foreach (Limit limit in trace.Limits)
                {
                    if (limit.IsOn)
                    {
                        // Fallback type. It is replaced as soon as a configured range matches.
                        LimitTyp limitTyp = LimitTyp.avv;
                        passt = false;

                        // Überprüfen ob das Limit innerhalb des zu prüfenden Messbereichs liegt.
                        if (limit.Start >= trace.Start && limit.End <= trace.End)
                        {
                            // Überprüfen ob das Limit in einem definierten Bereich liegt.
                            foreach (RTLlimitFrequenzen RTLLimitF1F2 in kundenDaten.RTLdaten.RtlLimitFrequenzen)
                            {
                                // Both ends must lie within 2 of the entry's F1 and F2. For
                                // example, a limit from 1710 to 1880 matches an entry from 1711 to
                                // 1879.
                                if (limit.Start - 2 <= RTLLimitF1F2.F1 && limit.End - 2 <= RTLLimitF1F2.F2 && limit.Start + 2 >= RTLLimitF1F2.F1 && limit.End + 2 >= RTLLimitF1F2.F2)
                                {
                                    limitTyp = LimitTyp.ant;

                                    // The expected type comes from the overall KI answer: ant
                                    // unless the trace was rated avv.
                                    if (kiAntwortRTLmessung == RtlKIEnum.RTLKiEnum.avv)
                                        limitTyp = LimitTyp.avv;

                                    if (kundenDaten.RTLdaten.RtlAntAvvUnterscheidung)
                                    {
                                        // With distinction, an entry of the other type is skipped,
                                        // and the search goes on to the next entry.
                                        if (RTLLimitF1F2.AvvJaNein != limitTyp)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            passt = true;
                                        }
                                    }
                                    else
                                    {
                                        passt = true;
                                    }
                                }
                            }
                        }

                        // Wenn Multi Limit über die ganze Breite gesetzt und ein Abstand vorhanden ist und keine AVV im Limit Bereich ist.
                        if (kundenDaten.RTLdaten.RtlMultiLimitLinieÜberKompletteBreite)
                        {
                            // Loops over every limit of the trace, not just the current one. Any
                            // limit that spans the shortened full width therefore makes the
                            // current limit count as fitting.
                            foreach (Limit l in trace.Limits)
                            {
                                double startFrequenz = trace.StartFrequency;
                                double stopFrequenz = trace.StopFrequency;

                                // Same span fallback as MultiSegmentLimitLinieErzeugen, so the
                                // expected full-width line matches the one that method creates.
                                if (startFrequenz + stopFrequenz == 0)
                                {
                                    startFrequenz = trace.Start;
                                    stopFrequenz = trace.End;
                                }

                                double start = startFrequenz + kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten;
                                double stop = stopFrequenz - kundenDaten.RTLdaten.RtlMultiLimitLinieAbstandVorneUndHinten;

                                if (kiAntwortRTLmessung == RtlKIEnum.RTLKiEnum.ant)
                                {
                                    // Requires both ends to lie within 2 of the shortened span,
                                    // and only for an ant-rated trace, because the full-width line
                                    // is not created when an AVV range exists.
                                    if (l.Start - 2 <= start && l.End + 2 >= stop && l.Start + 2 >= start && l.End - 2 <= stop)
                                        passt = true;
                                }
                            }
                        }

                        // Limits outside the trace's span are never reported, even though they did
                        // not fit.
                        if (!passt && limit.Start >= trace.Start && limit.End <= trace.End)
                        {
                            TraceDrawer traceDrawer = new TraceDrawer(new TraceDrawerRechteck(trace));

                            logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + Calvitro.GlobalTranslatorService.Translate("Limit Start Stop  überprüfen.", "", "de"), LogType.Log, traceDrawer));
                        }
                    }
                }

                // No limit at all counts as an error if limits are set by hand, and as a log hint
                // to check F1 and F2 if the plugin sets them.
                if (trace.Limits.Count == 0)
                {
                    TraceDrawer traceDrawer = new TraceDrawer(new TraceDrawerRechteck(trace));

                    if (!kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen)
                    {
                        logger.Append(new LogItem(trace.Name, Calvitro.GlobalTranslatorService.Translate(MessmodusToString.ToString(trace), "", "de") + Calvitro.GlobalTranslatorService.Translate("Kein RTL Limit.", "", "de"), LogType.Error, traceDrawer));
                    }
                    else
                    {
                        logger.Append(new LogItem(trace.Name, Calvitro.GlobalTranslatorService.Translate(MessmodusToString.ToString(trace), "", "de") + Calvitro.GlobalTranslatorService.Translate("Kein RTL Limit ( F1 und F2 prüfen ! )", "", "de"), LogType.Log, traceDrawer));
                    }
                }
            }
        }
    }
}
