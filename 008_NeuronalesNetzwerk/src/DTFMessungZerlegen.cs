/*
 * Splits a distance trace into events, which are runs of consecutive gamma points whose dB value
 * lies above a threshold. For each run it records the start, end, highest and lowest point, the dB
 * values and the positions from Umrechnungen. A run is kept only if it is wider than peakbreite
 * pulse lengths per point. The returned list follows the order of the trace.
 */
using System.Collections.Generic;
using Calvitro.Gamma;

namespace NeuronalesNetzwerk
{
    public static class DTFMessungZerlegen
    {

        public static List<Ereignisse> Zerlegen(Trace trace,double untergrenze,double peakbreite)
        {
            double maxRemember = 0;
            bool grenzErricht = false;
            List<Ereignisse> ereignisse = new List<Ereignisse>();
            Ereignisse ereignis = new Ereignisse();
            for (int i = 0, cnt = trace.GammaPoints.Count; i < cnt; i++)
            {
                double value = Umrechnungen.GammaNachDB(trace.GammaPoints[i]);
                // An event opens at the first point above untergrenze. The end check below runs in
                // the same pass, so an event opened at the last index is closed at once.
                if (!grenzErricht)
                    if (value > untergrenze)
                    {
                        grenzErricht = true;
                        maxRemember = value;
                        ereignis.StartIndex = i;
                        ereignis.StartWertInDB = value;
                    }
                if (grenzErricht)
                {
                    // The event closes at the first point at or below the threshold, or at the
                    // trace's last point, where EndeErreicht is also set.
                    if (value <= untergrenze || i == trace.GammaPoints.Count - 1)
                    {
                        ereignis.EndeIndex = i;
                        ereignis.EndeWertInDB = Umrechnungen.GammaNachDB(trace.GammaPoints[i]);
                        double maxval = double.MinValue;
                        // The maximum, the minimum and MessPunkte cover StartIndex up to but not
                        // including EndeIndex, so the closing point is left out.
                        for (int x = ereignis.StartIndex; x < ereignis.EndeIndex; x++)
                        {
                            double val = Umrechnungen.GammaNachDB(trace.GammaPoints[x]);
                            if (val > maxval)
                            {
                                maxval = val;
                                ereignis.MaxIndex = x;
                                ereignis.PositionEventmitte = Umrechnungen.PointNachWertUmrechner(trace, x);
                                ereignis.MaxWertInDB = Umrechnungen.GammaNachDB(trace.GammaPoints[x]);
                                ereignis.LimitWertInDB = untergrenze;
                            }

                        }

                        double minval = double.MaxValue;
                        for (int x = ereignis.StartIndex; x < ereignis.EndeIndex; x++)
                        {
                            double val = Umrechnungen.GammaNachDB(trace.GammaPoints[x]);
                            if (val < minval)
                            {
                                minval = val;
                                ereignis.MinWertInDB = val;
                                ereignis.MinIndex = x;
                            }

                        }

                        if (i == trace.GammaPoints.Count - 1)
                        {
                            ereignis.EndeErreicht = true;
                        }
                        
                        grenzErricht = false;

                        for (int x = ereignis.StartIndex; x < ereignis.EndeIndex; x++)
                        {
                            double value1 = Umrechnungen.GammaNachDB(trace.GammaPoints[x]);
                            ereignis.MessPunkte.Add(value1);

                        }

                        // This is the same pulse length per gamma point as in AuflösungÄndern;
                        // e.g. peakbreite 2 with 0.5 per point needs an event wider than 1
                        // distance unit.
                        double pulslaenge = 150 * (trace.GammaPoints.Count - 1) * trace.RelativePropagationVelocy / (trace.StopFrequency - trace.StartFrequency);

                        double pulslaengeJeGamma = pulslaenge / trace.GammaPoints.Count;

                        double erlaubterFehler = peakbreite * pulslaengeJeGamma;

                        double laengeErgebnis = Umrechnungen.PointNachWertUmrechner(trace, ereignis.EndeIndex) - Umrechnungen.PointNachWertUmrechner(trace, ereignis.StartIndex);

                        // Narrower events are dropped. A fresh Ereignisse is started either way,
                        // so the scan can open the next event.
                        if(laengeErgebnis > erlaubterFehler)
                        {
                            ereignis.PositionEnde = Umrechnungen.PointNachWertUmrechner(trace, ereignis.EndeIndex);

                            //Fall wenn ereigniss sehr klein ist wird die Mitte der Messkurve genommen
                            if (laengeErgebnis < 3 * pulslaengeJeGamma)
                            {
                                // Example: with 0.5 per point, an event of width 1.2 is below 1.5
                                // and takes the position of its peak point, while width 2 takes
                                // the start point.
                                ereignis.PositionInMeter = Umrechnungen.PointNachWertUmrechner(trace, ereignis.MaxIndex);
                            }
                            else
                            {
                                ereignis.PositionInMeter = Umrechnungen.PointNachWertUmrechner(trace, ereignis.StartIndex);
                            }
                            ereignis.Ereignisbreite = laengeErgebnis;

                            ereignisse.Add(ereignis);
                            ereignis = new Ereignisse();
                        }
                        else
                        {
                            ereignis = new Ereignisse();
                        }
                    }
                }
            }
            return ereignisse;
        }

    }

}
