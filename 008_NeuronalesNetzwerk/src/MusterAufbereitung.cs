/*
 * Turns a measured trace into a normalized network input: the trace's gamma points pass through
 * AuflösungÄndern.Scalierer with the resolution, the max-hold flag and the start and stop points,
 * and each returned value is converted to dB. The values then go into a Muster with the trace's
 * top and bottom scale, and Normieren scales them in place before the Muster is returned.
 */
using System.Collections.Generic;

namespace NeuronalesNetzwerk
{
    public static class Musteraufbereitung
    {
        public static Muster Aufbereitung(Calvitro.Gamma.Trace eingangstrace, int auflösung, bool topBottom,
                                          bool maxHold, int gammaPointStart, int gammaPointStop)
        {
            List<double> dbList = new List<double>();
            dbList.AddRange(eingangstrace.GammaPoints);
            double[] sclaugs = AuflösungÄndern.Scalierer(dbList, auflösung, eingangstrace, maxHold, gammaPointStart, gammaPointStop);

            // The list is reused for the dB values, one per value returned by Scalierer.
            dbList.Clear();

            foreach (double sclaug in sclaugs)
            {
                double db = Calvitro.Gamma.Umrechnungen.GammaNachDBalleMessmodi(sclaug, eingangstrace);
                if ((eingangstrace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.FFT) || (eingangstrace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.Gamma)
                    || (eingangstrace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.LTE))
                {
                }
                else
                {
                    // Outside FFT, Gamma and LTE modes values are floored at -60 dB, the bottom of
                    // the fixed range Normieren uses for those modes when topBottom is set.
                    if (db < -60) db = -60;
                }
                dbList.Add(db);
            }

            Muster muster = new Muster();
            muster.EingangsMuster = dbList;
            muster.Top = eingangstrace.ScaleTop;
            muster.Button = eingangstrace.ScaleBottom;

            Normieren.MusterWerteNormieren(muster, topBottom, eingangstrace);
            return muster;
        }
    }
}
