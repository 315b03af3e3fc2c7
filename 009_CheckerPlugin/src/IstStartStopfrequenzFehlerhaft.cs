/*
 * Checks whether a trace was measured with one of the customer's configured start/stop frequency
 * pairs for its mode. Prüfen fills a list of pairs from the matching configuration section, tests
 * each pair with a mode-specific rule and stops at the first match. Without a match it logs an
 * error showing the trace struck through and returns true.
 */
using System;
using System.Collections.Generic;

using Calvitro;
using Calvitro.Gamma;
using Calvitro.Logging;

namespace Checker_Plugin
{
    internal static class IstStartStopfrequenzFehlerhaft
    {
        public static bool Prüfen(Trace trace, CheckerKonfigurator.Kundendaten kundenDaten, ILogger logger)
        {
            List<StartStopFrequenzen> frequenzListe = new List<StartStopFrequenzen>();

            // TIME and any mode not listed leave the list empty, so the loop finds no match and
            // the trace is reported as wrong.
            switch (trace.MeasurementMode.Mode)
            {
                case MeasurementModes.CL:
                    CLParameterSetzen(kundenDaten, frequenzListe);
                    break;
                case MeasurementModes.DTF:
                    DTFParameterSetzen(kundenDaten, frequenzListe);
                    break;
                case MeasurementModes.RTL:
                    RTLParameterSetzen(kundenDaten, frequenzListe);
                    break;
                case MeasurementModes.PIM_VS_IM_FREQUENZ:
                    PimImParameterSetzen(kundenDaten, frequenzListe);
                    break;
                case MeasurementModes.PIM_IM_VS_TIME:
                    PimImParameterSetzen(kundenDaten, frequenzListe);
                    break;
                case MeasurementModes.TIME:
                    //Falls LeakNG dazukommen sollte, muss hier implementiert werden.
                    break;
            }


            bool frequenzWurdeEingehalten = false;
            foreach (StartStopFrequenzen startStopFrequenzen in frequenzListe)
            {
                // PIM traces are cast to TracePIMFrequency; for any other type the cast yields
                // null and the property access throws. Frequency1 and Frequency2 are divided by
                // 1000000 before rounding, and the configured values are used unchanged. Example:
                // Frequency2 2170000000 becomes 2170, which must equal the configured stop, and
                // Frequency1 must not exceed the configured start.
                if(trace.MeasurementMode.Mode == MeasurementModes.PIM_VS_IM_FREQUENZ || trace.MeasurementMode.Mode == MeasurementModes.PIM_IM_VS_TIME)
                {
                    var PIM = trace as TracePIMFrequency;

                    if (Math.Round(PIM.Frequency2 / 1000000, 0) == Math.Round(startStopFrequenzen.StopFrequenz, 0)
                        && Math.Round(PIM.Frequency1 / 1000000, 0) <= Math.Round(startStopFrequenzen.StartFrequenz, 0))
                    {
                        frequenzWurdeEingehalten = true;
                        break;
                    }
                }
                    

                // A PIM pair that fails above is not skipped. Since PIM is not DTF, it is tested
                // again by the general rule in the else branch.
                if (trace.MeasurementMode.Mode == MeasurementModes.DTF)
                {
                    // NurF2 pairs compare only the stop frequency. Other DTF pairs also require
                    // the trace start to be at or below the configured start.
                    if (startStopFrequenzen.NurF2)
                    {
                        if (Math.Round(trace.StopFrequency, 0) == Math.Round(startStopFrequenzen.StopFrequenz, 0))
                        {
                            frequenzWurdeEingehalten = true;
                            break;
                        }
                    }
                    else
                    {
                        if (Math.Round(trace.StopFrequency, 0) == Math.Round(startStopFrequenzen.StopFrequenz, 0)
                            && Math.Round(trace.StartFrequency, 0) <= Math.Round(startStopFrequenzen.StartFrequenz, 0))
                        {
                            frequenzWurdeEingehalten = true;
                            break;
                        }
                    }
                }
                else
                {
                    // A zero frequency sum is taken to mean the trace has no start/stop frequency,
                    // so its axis range Start..End is compared instead. Both ends must match after
                    // rounding.
                    if (trace.StopFrequency + trace.StartFrequency != 0)
                    {
                        // Math.Round with 0 digits rounds halves to even, so 1710.5 and 1709.5
                        // both become 1710.
                        if (Math.Round(trace.StopFrequency, 0) == Math.Round(startStopFrequenzen.StopFrequenz, 0)
                            && Math.Round(trace.StartFrequency, 0) == Math.Round(startStopFrequenzen.StartFrequenz, 0))
                        {
                            frequenzWurdeEingehalten = true;
                            break;
                        }
                    }
                    else
                    {
                        if (Math.Round(trace.End, 0) == Math.Round(startStopFrequenzen.StopFrequenz, 0)
                            && Math.Round(trace.Start, 0) == Math.Round(startStopFrequenzen.StartFrequenz, 0))
                        {
                            frequenzWurdeEingehalten = true;
                            break;
                        }
                    }                    
                }
            }


            // The error entry draws the trace with the lines from
            // Durchstreichen.Messung_Durchstreichen.
            if (!frequenzWurdeEingehalten)
            {
                TraceDrawer osciDrawer = new TraceDrawer(new LinieTextFeldInTrace(Durchstreichen.Messung_Durchstreichen(trace), trace));
                logger.Append(new LogItem(trace.Name,MessmodusToString.ToString(trace) + GlobalTranslatorService.Translate($"Falsche Start oder Stopfrequenzen verwendet."), LogType.Erroneous, osciDrawer));
                return true;
            }

            return false;
        }

        /// <summary>
        /// One configured pair. The two-argument constructor leaves NurF2 false, and only the DTF
        /// rule reads that field.
        /// </summary>
        private class StartStopFrequenzen
        { 
            public double StartFrequenz;
            public double StopFrequenz;
            public bool NurF2;
            public StartStopFrequenzen(double startFrequenz, double stopFrequenz)
            {
                StartFrequenz = startFrequenz;
                StopFrequenz = stopFrequenz;
            }

            public StartStopFrequenzen(double startFrequenz, double stopFrequenz, bool nurF2)
            {
                StartFrequenz = startFrequenz;
                StopFrequenz = stopFrequenz;
                NurF2 = nurF2;
            }
        }

        /// <summary>
        /// Copies each configured RTL band's F1 and F2 into the list, in configuration order.
        /// </summary>
        private static void RTLParameterSetzen(CheckerKonfigurator.Kundendaten kundenDaten,
            List<StartStopFrequenzen> frequenzListe)
        {
            foreach (CheckerKonfigurator.RTLfrequenzen rtlFrequenz in kundenDaten.RTLdaten.RtlFrequenzen)
            {
                StartStopFrequenzen startStopFrequenzen = new StartStopFrequenzen(rtlFrequenz.F1, rtlFrequenz.F2);
                frequenzListe.Add(startStopFrequenzen);
            }
        }

        private static void DTFParameterSetzen(CheckerKonfigurator.Kundendaten kundenDaten,
            List<StartStopFrequenzen> frequenzListe)
        {
            foreach (CheckerKonfigurator.DTFfrequenzen dtfFrequenz in kundenDaten.DTFdaten.DtfFrequenzen)
            {                
                StartStopFrequenzen startStopFrequenzen = new StartStopFrequenzen(dtfFrequenz.F1, dtfFrequenz.F2, dtfFrequenz.NurF2);
                frequenzListe.Add(startStopFrequenzen);
            }
        }

        private static void CLParameterSetzen(CheckerKonfigurator.Kundendaten kundenDaten,
            List<StartStopFrequenzen> frequenzListe)
        {
            foreach (CheckerKonfigurator.CLfrequenzen clFrequenz in kundenDaten.CLdaten.ClFrequenzen)
            {
                StartStopFrequenzen startStopFrequenzen = new StartStopFrequenzen(clFrequenz.F1, clFrequenz.F2);
                frequenzListe.Add(startStopFrequenzen);
            }
        }

        /// <summary>
        /// Both PIM modes take their pairs from the PimImXfrequenzen entries.
        /// </summary>
        private static void PimImParameterSetzen(CheckerKonfigurator.Kundendaten kundenDaten,
            List<StartStopFrequenzen> frequenzListe)
        {
            foreach (CheckerKonfigurator.PIMimXfrequenzen clFrequenz in kundenDaten.Pimdaten.PimImXfrequenzen)
            {
                StartStopFrequenzen startStopFrequenzen = new StartStopFrequenzen(clFrequenz.F1, clFrequenz.F2);
                frequenzListe.Add(startStopFrequenzen);
            }
        }
    }
}
