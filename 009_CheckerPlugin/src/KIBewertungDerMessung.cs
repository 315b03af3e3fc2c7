/*
 * Runs the KI model over each frequency range of an RTL trace and writes the result into that
 * range's KiErgebnis and KeinLimit fields. Those fields are later read by AvvInBereichVorhanden,
 * KurzschlussTest, MultiLimitDurchKISetzen and SingleLimitDurchKISetzen. Depending on the
 * customer's RTL settings, it also logs short-circuit ranges and AVV uplink or downlink findings.
 * The out parameter ends up holding the model's answer for the last range processed.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using Calvitro.Logging;
    using NeuronalesNetzwerk;
    using System.Collections.Generic;
    using static NeuronalesNetzwerk.RtlKIEnum;

    internal static class KiBewertungDerMessung
    {
        public static bool Bewerten(Kundendaten kundenDaten, ILogger logger, Trace trace, List<MultiRTLFrequenzbereich> multiRtlFrequenzBereiche, out RTLKiEnum kiAntwortRTLmessung, KI kiAntAvv)
        {
            // Default when the range list is empty, in which case both loops are skipped and false
            // is returned.
            kiAntwortRTLmessung = RTLKiEnum.ant;
            bool alleBereicheZuKurz = false;
            bool breakIsTrue = false;

            // First pass: checks whether any range is rated avv, stopping at the first one. The
            // flag only suppresses the short-circuit log entries in the second pass.
            foreach (MultiRTLFrequenzbereich multiRtlFrequenzBereich in multiRtlFrequenzBereiche)
            {
                kiAntwortRTLmessung = KiEnumÜbersetzerRTL.Übersetzen(kiAntAvv.FrequencyMessungenBewerten(trace, multiRtlFrequenzBereich.GammaStartPoint, multiRtlFrequenzBereich.GammaEndePoint));

                if (kiAntwortRTLmessung == RTLKiEnum.avv)
                {
                    alleBereicheZuKurz = true;
                    break;
                }
            }

            // Second pass: evaluates every range again and stores its result. Later methods read
            // KiErgebnis and KeinLimit from these ranges.
            foreach (MultiRTLFrequenzbereich multiRtlFrequenzBereich in multiRtlFrequenzBereiche)
            {
                kiAntwortRTLmessung = KiEnumÜbersetzerRTL.Übersetzen(kiAntAvv.FrequencyMessungenBewerten(trace, multiRtlFrequenzBereich.GammaStartPoint, multiRtlFrequenzBereich.GammaEndePoint));
                multiRtlFrequenzBereich.KiErgebnis = kiAntwortRTLmessung;

                // A KeinLimit rating marks the range so that KurzschlussTest and the limit setters
                // can treat it as a short circuit.
                if (kiAntwortRTLmessung == RTLKiEnum.KeinLimit)
                {
                    multiRtlFrequenzBereich.KeinLimit = true;
                    if (kundenDaten.RTLdaten.RtlKurzschlusswarnung)
                    {
                        TraceDrawer traceDrawer = new TraceDrawer(new TraceDrawerRechteck(trace));

                        // When an earlier range was rated avv, the short-circuit error entry is
                        // not logged.
                        if (!alleBereicheZuKurz) logger.Append(new LogItem(trace.Name, Calvitro.GlobalTranslatorService.Translate(MessmodusToString.ToString(trace), "", "de") + Calvitro.GlobalTranslatorService.Translate("Messbereich mit Kurzschluss.", "", "de") + " " + Calvitro.GlobalTranslatorService.Translate(multiRtlFrequenzBereich.Bereichsname, "", "de"), LogType.Error, traceDrawer));
                        // In single-range mode, a short circuit makes the method return true.
                        if (!kundenDaten.RTLdaten.RtlMultiBereiche) breakIsTrue = true;
                    }
                }
                else
                {
                    multiRtlFrequenzBereich.KeinLimit = false;
                    // Re-evaluates the range and overwrites the result stored just above with this
                    // newer answer.
                    kiAntwortRTLmessung = KiEnumÜbersetzerRTL.Übersetzen(kiAntAvv.FrequencyMessungenBewerten(trace, multiRtlFrequenzBereich.GammaStartPoint, multiRtlFrequenzBereich.GammaEndePoint));
                    multiRtlFrequenzBereich.KiErgebnis = kiAntwortRTLmessung;

                    if (kundenDaten.RTLdaten.RtlAvvTest)
                    {
                        // The uplink result stays in KiErgebnis. The entry is drawn with the trace
                        // struck through.
                        if (kiAntwortRTLmessung == RTLKiEnum.AVVuplink)
                        {
                            TraceDrawer traceDrawer = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));
                            logger.Append(new LogItem(trace.Name, Calvitro.GlobalTranslatorService.Translate(MessmodusToString.ToString(trace), "", "de") + Calvitro.GlobalTranslatorService.Translate("AVV Uplink def.", "", "de") + " " + Calvitro.GlobalTranslatorService.Translate(multiRtlFrequenzBereich.Bereichsname, "", "de"), LogType.Log, traceDrawer));
                            multiRtlFrequenzBereich.KiErgebnis = kiAntwortRTLmessung;

                            if (kundenDaten.RTLdaten.RtlMultiBereiche) breakIsTrue = true;
                        }

                        if (kiAntwortRTLmessung == RTLKiEnum.AVVdownlink)
                        {
                            TraceDrawer traceDrawer = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));
                            logger.Append(new LogItem(trace.Name, Calvitro.GlobalTranslatorService.Translate(MessmodusToString.ToString(trace), "", "de") + Calvitro.GlobalTranslatorService.Translate("AVV Downlink def.", "", "de") + " " + Calvitro.GlobalTranslatorService.Translate(multiRtlFrequenzBereich.Bereichsname, "", "de"), LogType.Log, traceDrawer));
                            // Downlink is stored as plain avv, so that later checks for avv, for
                            // example in MultiLimitDurchKISetzen, treat it as an AVV range.
                            multiRtlFrequenzBereich.KiErgebnis = RTLKiEnum.avv;

                            // In multi-range mode, any AVV finding makes the method return true.
                            if (kundenDaten.RTLdaten.RtlMultiBereiche) breakIsTrue = true;
                        }
                    }
                }
            }

            // True after a short circuit with single ranges, or an AVV finding with multi ranges,
            // when the matching setting is on.
            return breakIsTrue;
        }
    }
}
