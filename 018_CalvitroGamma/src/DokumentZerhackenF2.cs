/*
 * Splits a document by the end frequency of each Datensatz. Datensätze with the same key go into
 * one new document, which is titled with that key and passed to the controller. The source
 * document stays unchanged, and the new documents hold clones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvitro.Gamma
{
    internal static class DokumentZerhackenF2
    {
        public static void Do(Dokument dokument)
        {
            // Keys are compared as exact doubles, so 2110 and 2110.0000001 end up in two separate
            // groups.
            var ergebnis = new Dictionary<double, List<Datensatz>>();

            foreach (var ds in dokument.Datensätze)
            {
                // A Datensatz whose value stays 0, because it has no traces or none of them sets
                // it, joins no group and appears in no new document.
                var endF = 0.0;
                if(ds.Traces.Count > 0)
                {
                    foreach (var trace in ds.Traces)
                    {
                        //Bei manchen Modes darf das hier nicht als F2 interpretiert werden.
                        if (trace.MeasurementMode.Mode == MeasurementModes.DistanceToPIM || trace.MeasurementMode.Mode == MeasurementModes.DistancetoPIMControlled || trace.MeasurementMode.Mode == MeasurementModes.PIMSpotmeasurement || trace.MeasurementMode.Mode == MeasurementModes.PIMRetMeasurement || trace.MeasurementMode.Mode == MeasurementModes.SweepPassivPIM || trace.MeasurementMode.Mode == MeasurementModes.SweepPassivPIMControlled || trace.MeasurementMode.Mode == MeasurementModes.PIM4Param)
                        {
                            // For these modes the value is overwritten, not maximised, so the last
                            // matching trace decides. For example, an F2 of 2,110,000,000 becomes
                            // 2110, which matches the MHz in the title. A trace of another type in
                            // these modes leaves the value as it was.
                            if (trace is TraceDistanceToPIM)
                            {
                                endF = (trace as TraceDistanceToPIM).Frequency2 / 1000000;
                            }
                            if (trace is TracePIMFrequency)
                            {
                                endF = (trace as TracePIMFrequency).Frequency2 / 1000000;
                            }
                            if(trace is TraceSweepPIM)
                            {
                                endF = (trace as TraceSweepPIM).F2Stop / 1000000;
                            }
                        }
                        else
                        {
                            // Other modes keep the largest End or StopFrequency and are not
                            // divided by 1,000,000. A later trace in a PIM mode still overwrites
                            // this value.
                            endF = Math.Max(endF, trace.MeasurementMode.IsFrequency ? trace.End : trace.StopFrequency);
                        }
                    }
                    if(endF > 0)
                    {
                        if (!ergebnis.ContainsKey(endF))
                        {
                            ergebnis.Add(endF, new List<Datensatz>());
                        }

                        ergebnis[endF].Add(ds);
                    }
                }
            }
            // With one group or none, nothing is created.
            if(ergebnis.Count <= 1)
            {
                return; // Mehr als ein Satz gibt es nicht, die Funktion macht keinen Sinn.
            }
            foreach(var datensätze in ergebnis)
            {
                var doc = new Dokument();
                // The key is formatted with the current culture, e.g. "F2 2110 MHz". It is set as
                // StorageInfo, not as Name.
                doc.StorageInfo = "F2 " + datensätze.Key.ToString() + " MHz";
                foreach(var ds in datensätze.Value)
                {
                    doc.Datensätze.Add(ds.Clone(doc));
                }
                Controller.Instance.DokumentsAdd(doc);
            }
        }
    }
}
