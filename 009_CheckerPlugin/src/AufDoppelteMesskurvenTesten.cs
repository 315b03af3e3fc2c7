/*
 * Finds pairs of traces whose curves are practically identical and logs both traces of each pair
 * as an error. Every trace is compared with each later trace that has the same point count and
 * measurement mode. The comparison is done in dB over up to 100 consecutive windows. If no
 * window's mean absolute difference exceeds the threshold for the first trace's mode, the pair
 * counts as a duplicate.
 */
namespace Checker_Plugin
{
    using CheckerKonfigurator;
    using Calvitro.Gamma;
    using Calvitro.Logging;
    using System;
    using System.Collections.Generic;
    using static Calvitro.Gamma.Umrechnungen;

    internal static class AufDoppelteMesskurvenTesten
    {
        public static void Vergleichen(IList<Trace> traces, ILogger logger, Kundendaten kundendaten)
        {
            double grenzeInDB = 0.0;
            int counter = 0;
            // Number of windows the points are split into. Each window holds hochsetzen points.
            int rendezvous = 100;

            for (int T = 0; T < traces.Count; T++)
            {
                // Akktuelle Grenzwerte nach Messmodus checken.
                grenzeInDB = GrenzwerteFestlegen((Trace)traces[T], kundendaten);

                for (int A = T + 1; A < traces.Count; A++)
                {
                    // Point counts must match because the same index P is read from both traces.
                    if (traces[T].GammaPoints.Count != traces[A].GammaPoints.Count)
                    {
                        continue;
                    }

                    if (traces[T].MeasurementMode.Mode == traces[A].MeasurementMode.Mode)
                    {
                        double durchschnitt = 0.0;

                        // Window width. For example, 1000 points gives 10 per window. 250 points
                        // gives 2, so only the first 200 points are compared. Fewer than 100
                        // points gives width 1.
                        int hochsetzen = Math.Max(1, traces[T].GammaPoints.Count / rendezvous);
                        int start = 0;
                        int ende = hochsetzen;
                        int zähler = 0;
                        double wertT = 0.0;
                        double wertA = 0.0;
                        bool fehler = false;

                        for (int D = 0; D < rendezvous; D++)
                        {
                            for (int P = start; P < ende; P++)
                            {
                                // When the trace has fewer than 100 points, later windows lie
                                // entirely past the end. zähler then stays 0, 0/0 becomes NaN, and
                                // NaN never exceeds the threshold, so those windows pass.
                                if (P > traces[T].GammaPoints.Count - 1)
                                {
                                    continue;
                                }

                                wertT = Calvitro.Gamma.Umrechnungen.GammaNachDBalleMessmodi(traces[T].GammaPoints[P], traces[T]);
                                wertA = Calvitro.Gamma.Umrechnungen.GammaNachDBalleMessmodi(traces[A].GammaPoints[P], traces[A]);
                                zähler++;
                                durchschnitt += Math.Abs(wertT - wertA);
                            }

                            // A single window whose mean difference is above the threshold proves
                            // the curves differ. The remaining windows are skipped.
                            if (durchschnitt / zähler > grenzeInDB)
                            {
                                fehler = true;
                                break;
                            }

                            // The sums are reset so that each window is judged on its own mean and
                            // not on a running total.
                            zähler = 0;
                            durchschnitt = 0;

                            start += hochsetzen;
                            ende += hochsetzen;
                        }

                        // No window exceeded the threshold, so both traces of the pair are logged.
                        // A trace that matches several others is logged once per pair.
                        if (!fehler)
                        {
                            counter++;
                            FehlerLoggen(traces[T], logger, counter, kundendaten);
                            FehlerLoggen(traces[A], logger, counter, kundendaten);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the mean-difference threshold for the trace's measurement mode. Any mode not
        /// listed gets 0.110.
        /// </summary>
        private static double GrenzwerteFestlegen(Trace trace, Kundendaten kundendaten)
        {
            if (trace.MeasurementMode.Mode == MeasurementModes.Transmission || trace.MeasurementMode.Mode == MeasurementModes.Phase
                || trace.MeasurementMode.Mode == MeasurementModes.Smith)
            {
                return 0.0025;
            }
            else if (trace.MeasurementMode.Mode == MeasurementModes.CL)
            {
                return 0.0055;
            }
            else if (trace.MeasurementMode.Mode == MeasurementModes.DTF_RB || trace.MeasurementMode.Mode == MeasurementModes.VSWR)
            {
                return 0.0001;
            }

            return 0.110;
        }

        /// <summary>
        /// Logs the trace as an error with a rectangle drawer around it. The pair counter and
        /// customer data are passed in but not used in the message.
        /// </summary>
        private static void FehlerLoggen(Trace trace, ILogger logger, int zähler, Kundendaten kundnendaten)
        {
            TraceDrawer traceDrawer = new TraceDrawer(new TraceDrawerRechteck(trace));
            logger.Append(new LogItem(trace.Name, MessmodusToString.ToString(trace) + Calvitro.GlobalTranslatorService.Translate("Kurve Doppelt ", "", "de"), LogType.Error, traceDrawer));
        }
    }
}
