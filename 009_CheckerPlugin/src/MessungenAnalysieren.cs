/*
 * Scans the traces to find which measurement kinds are present. Then, for each of ten frequency
 * bands, it checks whether a suitable trace covers that band's middle frequency from the customer
 * data. Both results are packed into a CheckBoxSammlung. The flags are only ever set and never
 * cleared, so one matching trace is enough, and an empty trace list yields all flags false.
 */
using System.Collections.Generic;
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    public static class MessungenAnalysieren
    {
        /// <summary>
        /// The trace list is read once here and then once more per band in Vorhanden, ten further
        /// passes in all, so it must not change during the call.
        /// </summary>
        public static CheckBoxSammlung Analyse(IList<Trace> traces, Kundendaten kundenDaten)
        {
            bool dtf = false;
            bool rtl = false;
            bool vswr = false;
            bool cl = false;
            bool trans = false;
            bool pim = false;

            // The else-if chain puts each trace into at most one kind. Modes it does not name,
            // such as AnalyzerNoPut and AnalyzerNoAmplitude, set no flag here, although Vorhanden
            // does consider them.
            for (int i = 0; i < traces.Count; i++)
            {
                // DTF and both 2D cable-loss modes count as DTF.
                if (traces[i].MeasurementMode.Mode == MeasurementModes.Distance2D || traces[i].MeasurementMode.Mode == MeasurementModes.CableLoss2D || traces[i].MeasurementMode.Mode == MeasurementModes.Distance2DCableLoss)
                {
                    dtf = true;
                }
                else if (traces[i].MeasurementMode.Mode == MeasurementModes.Rtl)
                {
                    rtl = true;
                }
                else if (traces[i].MeasurementMode.Mode == MeasurementModes.CableLoss)
                {
                    cl = true;
                }
                else if (traces[i].MeasurementMode.Mode == MeasurementModes.Sweep2d ||
                         traces[i].MeasurementMode.Mode == MeasurementModes.Sweep ||
                         traces[i].MeasurementMode.Mode == MeasurementModes.PimTimeBase2d ||
                         traces[i].MeasurementMode.Mode == MeasurementModes.PimTimeBase ||
                         traces[i].MeasurementMode.Mode == MeasurementModes.Noisefloor ||
                         traces[i].MeasurementMode.Mode == MeasurementModes.DtpPhaseLead ||
                         traces[i].MeasurementMode.Mode == MeasurementModes.DtpPhaseDifference)
                {
                    // Sweeps, PIM-versus-time, noise-floor and both DTP modes all count as PIM
                    // measurements.
                    pim = true;
                }
                else if (traces[i].MeasurementMode.Mode == MeasurementModes.Level2D)
                {
                    vswr = true;
                }
                else if (traces[i].MeasurementMode.Mode == MeasurementModes.Analyzer)
                {
                    trans = true;
                }
            }
            // The RTL middle-limit values of the customer data serve as the test frequencies for
            // the ten bands; the CL middle values are not consulted here.
            double m_450MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit450MHz;
            double m_700MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit700MHz;
            double m_800MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit800MHz;
            double m_900MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit900MHz;
            double m_1500MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit1500MHz;
            double m_1800MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit1800MHz;
            double m_2100MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit2100MHz;
            double m_2600MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit2600MHz;
            double m_3600MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit3600MHz;
            double m_3800MHz = kundenDaten.RTLdaten.RtlMultiMitteLimit3800MHz;
            bool Bereich450MHz = Vorhanden(traces, m_450MHz);
            bool Bereich700MHz = Vorhanden(traces, m_700MHz);
            bool Bereich800MHz = Vorhanden(traces, m_800MHz);
            bool Bereich900MHz = Vorhanden(traces, m_900MHz);
            bool Bereich1500MHz = Vorhanden(traces, m_1500MHz);
            bool Bereich1800MHz = Vorhanden(traces, m_1800MHz);
            bool Bereich2100MHz = Vorhanden(traces, m_2100MHz);
            bool Bereich2600MHz = Vorhanden(traces, m_2600MHz);
            bool Bereich3600MHz = Vorhanden(traces, m_3600MHz);
            bool Bereich3800MHz = Vorhanden(traces, m_3800MHz);

            CheckBoxSammlung checkBoxSammlung = new CheckBoxSammlung(dtf, rtl, vswr, cl, trans, pim, Bereich450MHz, Bereich700MHz, Bereich800MHz, Bereich900MHz, Bereich1500MHz, Bereich1800MHz,
                        Bereich2100MHz, Bereich2600MHz, Bereich3600MHz, Bereich3800MHz);
            return checkBoxSammlung;
        }

        /// <summary>
        /// Returns true as soon as one RTL, CL, VSWR or transmission trace strictly contains the
        /// frequency; traces in other modes are ignored. Example: a trace from 790 to 960 with
        /// frequency 800 gives true, while a trace ending exactly at 800 does not.
        /// </summary>
        private static bool Vorhanden(IList<Trace> traces, double frequenz)
        {                        
            bool multiRtl = false;
            for (int i = 0; i < traces.Count; i++)
            {
                if (traces[i].MeasurementMode.Mode == MeasurementModes.Rtl ||
                    traces[i].MeasurementMode.Mode == MeasurementModes.CableLoss ||
                    traces[i].MeasurementMode.Mode == MeasurementModes.Level2D ||
                    traces[i].MeasurementMode.Mode == MeasurementModes.Analyzer ||
                    traces[i].MeasurementMode.Mode == MeasurementModes.AnalyzerNoAmplitude || 
                    traces[i].MeasurementMode.Mode == MeasurementModes.AnalyzerNoPut)
                {
                    // A StartFrequency/StopFrequency pair that sums to 0 is treated as unset, and
                    // the trace's axis range Start/End is used instead; otherwise the explicit
                    // frequency pair takes precedence.
                    if (traces[i].StartFrequency + traces[i].StopFrequency == 0)
                    {
                        if (traces[i].Start < frequenz && traces[i].End > frequenz)
                        {
                            multiRtl = true;
                            break;
                        }
                    }
                    else
                    {
                        if (traces[i].StartFrequency < frequenz && traces[i].StopFrequency > frequenz)
                        {
                            multiRtl = true;
                            break;
                        }
                    }
                }
            }
            return multiRtl;
        }
    }
}
