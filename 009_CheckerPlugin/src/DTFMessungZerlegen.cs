/*
 * Splits a trace into events, where an event is a run of consecutive points whose dB value lies
 * above untergrenze. One Ereignisse instance is filled while a run is open. When the run closes,
 * at a point at or below the limit or at the last point, the code computes the run's extremes, dB
 * samples and width. The event is kept only if it is wider than peakbreite point spacings, and the
 * caller receives the kept events in trace order.
 */
using Calvitro.Gamma;

using System.Collections.Generic;

namespace Checker_Plugin
{
    public static class DTFMessungZerlegen
    {
        public static List<Ereignisse> Zerlegen(Trace trace, double untergrenze, double peakbreite)
        {
            double referenzMaxWert = 0;
            // false = noch kein ereignis, true = ereignisstart gefunden
            bool ereignisStartGefunden = false;
            List<Ereignisse> ereignisse = new List<Ereignisse>();

            // A fresh instance is created after every close, whether the event is kept or not, so
            // events already in the list are never changed by the next run.
            Ereignisse ereignis = new Ereignisse();
            for (int pointIndex = 0, anzahl = trace.GammaPoints.Count; pointIndex < anzahl; pointIndex++)
            {
                double aktuellerWert = Umrechnungen.GammaNachDB(trace.GammaPoints[pointIndex]);

                //Ereignis wurde noch nicht begonnen, aktuellen Messpunkt betrachten
                if (!ereignisStartGefunden)
                {
                    //aktuellen Messpunkt an der durchschnitts Y-Achse vorbeigegangen 
                    if (aktuellerWert > untergrenze)
                    {
                        ereignisStartGefunden = true;

                        referenzMaxWert = aktuellerWert;

                        ereignis.StartIndex = pointIndex;
                        ereignis.StartWertInDB = aktuellerWert;
                    }
                }

                //ereignis wurde gestartet
                if (ereignisStartGefunden)
                {
                    // Ereignis ist zuende
                    if (aktuellerWert <= untergrenze || pointIndex == trace.GammaPoints.Count - 1)
                    {
                        // EndeIndex is the first point back at or below the limit, or the last
                        // point, and the scans below stop before it. The start test runs before
                        // this one, so an event opened on the last point closes in the same pass
                        // with width zero and is dropped.
                        ereignis.EndeIndex = pointIndex;
                        ereignis.EndeWertInDB = Umrechnungen.GammaNachDB(trace.GammaPoints[pointIndex]);

                        //maximalwert des ereignisverlauf suchen
                        double max = double.MinValue;
                        // The strict comparison keeps the first of several equal maxima.
                        // PositionEventmitte and LimitWertInDB are set together with MaxIndex.
                        for (int index = ereignis.StartIndex; index < ereignis.EndeIndex; index++)
                        {
                            double wert = Umrechnungen.GammaNachDB(trace.GammaPoints[index]);
                            if (wert > max)
                            {
                                max = wert;
                                ereignis.MaxIndex = index;
                                ereignis.PositionEventmitte = Umrechnungen.PointNachWertUmrechner(trace, index);
                                ereignis.MaxWertInDB = Umrechnungen.GammaNachDB(trace.GammaPoints[index]); ;
                                ereignis.LimitWertInDB = untergrenze;
                            }
                        }

                        //minimalwert des ereignisverlauf suchen
                        double min = double.MaxValue;
                        // Scans the same range as the max scan, and ties keep the first minimum.
                        for (int index = ereignis.StartIndex; index < ereignis.EndeIndex; index++)
                        {
                            double wert = Umrechnungen.GammaNachDB(trace.GammaPoints[index]);
                            if (wert < min)
                            {
                                min = wert;
                                ereignis.MinWertInDB = wert;
                                ereignis.MinIndex = index;
                            }
                        }

                        //trace durchlauf wurde fertig abgearbeitet
                        if (pointIndex == trace.GammaPoints.Count - 1)
                        {
                            // Marks events cut off by the end of the trace rather than by falling
                            // below the limit.
                            ereignis.EndeErreicht = true;
                        }


                        //ereignispunkte werden dem ereignis hinzugefügt
                        ereignisStartGefunden = false;
                        // MessPunkte receives the dB values from StartIndex up to EndeIndex − 1.
                        for (int index = ereignis.StartIndex; index < ereignis.EndeIndex; index++)
                        {
                            double wert = Umrechnungen.GammaNachDB(trace.GammaPoints[index]);
                            ereignis.MessPunkte.Add(wert);
                        }

                        // Example: 501 points, RelativePropagationVelocy 0.88 and frequencies 1000
                        // to 2000 give 150 × 500 × 0.88 / 1000 = 66.
                        double messstreckenlänge = 150 * (trace.GammaPoints.Count - 1) * trace.RelativePropagationVelocy / (trace.StopFrequency - trace.StartFrequency);

                        // Continuing the example, 66 / 501 ≈ 0.132 per point. The divisor is the
                        // point count, not count − 1.
                        double entfernungproMesspunkt = messstreckenlänge / trace.GammaPoints.Count;

                        // With peakbreite 3 and the example spacing, an event must be wider than
                        // about 0.395 to be kept.
                        double minPeakbreite = peakbreite * entfernungproMesspunkt;

                        // The width is the difference between the converted end and start
                        // positions, in the units PointNachWertUmrechner returns.
                        double ereignisbreite = Umrechnungen.PointNachWertUmrechner(trace, ereignis.EndeIndex) - Umrechnungen.PointNachWertUmrechner(trace, ereignis.StartIndex);

                        //peakbreite limit wurde überschritten, ereignis wird gemerkt
                        if (ereignisbreite > minPeakbreite)
                        {
                            ereignis.PositionEnde = Umrechnungen.PointNachWertUmrechner(trace, ereignis.EndeIndex);

                            // wir gehen von max 3 Ereignipunkten aus, bei breiteren Ereignissen gilt der Startpunkt als Position
                            if (ereignisbreite < 3 * entfernungproMesspunkt)
                            {
                                // Kept events are wider than peakbreite spacings, and this branch
                                // needs fewer than 3 spacings. So the maximum is used as the
                                // position only when peakbreite is below 3; otherwise the start is
                                // always used.
                                ereignis.PositionInMeter = Umrechnungen.PointNachWertUmrechner(trace, ereignis.MaxIndex);
                            }
                            else
                            {
                                ereignis.PositionInMeter = Umrechnungen.PointNachWertUmrechner(trace, ereignis.StartIndex);
                            }
                            ereignis.Ereignisbreite = ereignisbreite;

                            ereignisse.Add(ereignis);
                            ereignis = new Ereignisse();
                        }
                        else
                        {
                            // A too-narrow event is discarded by replacing the instance, and the
                            // loop goes on looking for the next start.
                            ereignis = new Ereignisse();
                        }
                    }
                }
            }

            return ereignisse;
        }
    }
}
