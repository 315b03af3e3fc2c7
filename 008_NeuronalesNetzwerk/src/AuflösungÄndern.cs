/*
 * Resamples a list of dB values to a fixed number of network inputs. Scalierer first expresses the
 * width of the chosen point range as a multiple of the pulse length per gamma point. For DTF and
 * TDR traces it writes that multiple as a 0/-60 code into the last three slots and keeps four
 * slots out of the data area. Shorter lists are stretched by repeating points. Longer ones are
 * grouped by mean or by maximum, and the groups are then spread over the slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvitro.Gamma;

namespace NeuronalesNetzwerk
{
    public static class AuflösungÄndern
    {

        public static double[] Scalierer(List<double> trace, int zielAnzahl, Trace originalTrace ,bool maxHold,int gammaStartPoint, int gammaStopPoint)
        {
            // The width of the range in distance units is divided by the pulse length per gamma
            // point, so faktor counts pulse lengths; e.g. distance 3 with pulslaenge 0.5 gives
            // faktor 6.
            double distance = Umrechnungen.PointNachWertUmrechner(originalTrace, gammaStopPoint) - Umrechnungen.PointNachWertUmrechner(originalTrace, gammaStartPoint);
            double pulslaenge = 150 * (originalTrace.GammaPoints.Count - 1) * originalTrace.RelativePropagationVelocy / (originalTrace.StopFrequency - originalTrace.StartFrequency) / originalTrace.GammaPoints.Count;
            double faktor = distance / pulslaenge;
            double[] erg = new double[1] { 0 };

            // An empty list returns a one-slot array holding 0, not an array of zielAnzahl slots.
            if (trace.Count == 0) return erg;

            erg = new double[zielAnzahl];
            bool volleMessung = false;
            if(originalTrace.MeasurementMode.Mode == MeasurementModes.DTF || originalTrace.MeasurementMode.Mode == MeasurementModes.TDR)
            {
                volleMessung = true;
            }

            // The last three slots encode the band that faktor falls in, using 0 and -60; e.g.
            // faktor 6 lies between 4 and 8 and writes -60, -60, 0 counting from the end. This
            // needs zielAnzahl of at least 3.
            if (volleMessung)
            {
                if (faktor < 2)
                {
                    erg[zielAnzahl - 1] = 0;
                    erg[zielAnzahl - 2] = 0;
                    erg[zielAnzahl - 3] = 0;
                }
                else if (faktor > 2 & faktor < 4)
                {
                    erg[zielAnzahl - 1] = 0;
                    erg[zielAnzahl - 2] = -60;
                    erg[zielAnzahl - 3] = 0;
                }
                else if (faktor > 4 & faktor < 8)
                {
                    erg[zielAnzahl - 1] = -60;
                    erg[zielAnzahl - 2] = -60;
                    erg[zielAnzahl - 3] = 0;
                }
                else if (faktor > 8 & faktor < 16)
                {
                    erg[zielAnzahl - 1] = 0;
                    erg[zielAnzahl - 2] = 0;
                    erg[zielAnzahl - 3] = -60;
                }
                else if (faktor > 16)
                {
                    erg[zielAnzahl - 1] = -60;
                    erg[zielAnzahl - 2] = 0;
                    erg[zielAnzahl - 3] = -60;
                }
                // Four slots are held back: the three code slots and the one just before them,
                // which keeps its default 0. Data then fills only the first zielAnzahl-4 slots.
                zielAnzahl = zielAnzahl - 4;
            }


            if (zielAnzahl > trace.Count)
            {
                int oldindex = -1;
                for (int dest = 0; dest < zielAnzahl; dest++)
                {
                    // Each slot takes the source point at floor(Count*dest/zielAnzahl). Here that
                    // index rises by at most one per slot, so every slot is filled; e.g. 3 points
                    // into 6 slots read points 0,0,1,1,2,2.
                    int src = trace.Count * dest / zielAnzahl;
                    if (src == oldindex )
                    {
                        erg[dest] = trace[src];
                    }
                    else if (src - oldindex == 1)
                    {
                        erg[dest] = trace[src];
                    }
                    oldindex = src;
                }
            }
            else
            {
                // A stop point beyond the original trace's point count is pulled back to its last
                // index.
                if (gammaStopPoint > originalTrace.GammaPoints.Count) gammaStopPoint = originalTrace.GammaPoints.Count - 1;
                // Integer division. For example, 100 points into 20 slots gives step 5; if the
                // range is shorter than zielAnzahl, step is raised to 1 and i starts at 1, so
                // every point becomes its own group.
                int step = (gammaStopPoint - gammaStartPoint) / zielAnzahl;
                int i = step == 0 ? 1 : 0;
                step = Math.Max(1, step);
                double maxValue = double.MinValue;
                double value = 0;
                double summe = 0;
                List<double> doppelt = new List<double>();
                for (int src = gammaStartPoint; src < gammaStopPoint; src++)
                {
                    if (!maxHold)
                    {
                        summe += trace[src];
                        // With i starting at 0 the first group sums step+1 points and later
                        // groups step points; all are divided by step, and any trailing partial
                        // group is dropped.
                        if (i == step)
                        {
                            doppelt.Add(summe / step);
                            maxValue = double.MinValue;
                            i = 0;
                            summe = 0;
                        }
                        i++;
                    }
                    else
                    {
                        // In max-hold mode summe holds the largest value of the current group.
                        // Resetting maxValue at each group end makes the next group's first point
                        // its starting maximum.
                        value = trace[src];
                        if (value > maxValue)
                        {
                            maxValue = value;
                            summe = trace[src];
                        }
                        if (i == step)
                        {
                            doppelt.Add(summe);
                            maxValue = double.MinValue;
                            i = 0;
                        }
                        i++;
                    }
                }
                int oldindex = -1;

                if (doppelt.Count > 0)
                {
                    for (int dest = 0; dest < zielAnzahl; dest++)
                    {
                        // Groups are spread over the slots with the same integer mapping; e.g. 10
                        // groups into 5 slots take groups 0, 2, 4, 6 and 8. With no groups, the
                        // data slots stay 0.
                        int src = doppelt.Count * dest / zielAnzahl;
                        if (src - oldindex == 1)
                        {
                            erg[dest] = doppelt[src];
                        }
                        else
                        {
                            erg[dest] = doppelt[src];
                        }

                        oldindex = src;
                    }
                }
                return erg;
            }
            return erg;
        }

    }
}
