/*
 * Adds or removes a linear dB slope across a trace's gamma points and converts lengths between
 * velocity factors. KurveAuf0setzen undoes KurveNeuBerechnen for the same loss and End, apart from
 * float rounding.
 */
using Calvitro.Gamma;

namespace DTFparameterÄndern_Plugin
{
    public static class KurvenParameterÄndern
    {
        public static double KurveNeuBerechnen(Calvitro.Gamma.Trace trace, double neuerDBwert)
        {
            // Example: a loss of 0.1 and End 50 give DB 10. With 100 points the step is 0.1, so
            // point i gains 0.1·i dB and the last point gains 9.9.
            double DB = 2 * (neuerDBwert * trace.End);
            double steigerung = DB / trace.GammaPoints.Count;

            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                double DBV = Calvitro.Gamma.Umrechnungen.GammaNachDB(trace.GammaPoints[i]);
                DBV = DBV + steigerung * i;
                double Gamma = Calvitro.Gamma.Umrechnungen.DBnachGamma(DBV);
                trace.GammaPoints[i] = (float)Gamma;
            }
            // Returns its input unchanged; the result lives in the modified points.
            return neuerDBwert;
        }

        public static void KurveAuf0setzen(Calvitro.Gamma.Trace trace, double letzteDämpfung)
        {
            double DB = 2 * (letzteDämpfung * trace.End);
            double steigerung = DB / trace.GammaPoints.Count;

            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                double DBV = Calvitro.Gamma.Umrechnungen.GammaNachDB(trace.GammaPoints[i]);
                DBV = DBV - steigerung * i;
                double Gamma = Calvitro.Gamma.Umrechnungen.DBnachGamma(DBV);
                trace.GammaPoints[i] = (float)Gamma;
            }
        }

        /// <summary>
        /// Returns true as soon as any point, after its slope is added, would rise above 0 dB.
        /// </summary>
        public static bool TestenObKurveÜber0dB(Calvitro.Gamma.Trace trace, double aktuellerdBWert)
        {
            double DB = 2 * (aktuellerdBWert * trace.End);
            double steigerung = DB / trace.GammaPoints.Count;

            bool kurveIstAusserhalb = false;
            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                double DBV = Calvitro.Gamma.Umrechnungen.GammaNachDB(trace.GammaPoints[i]);
                // Clamps the measured value to the range -200 to -0.0001 dB before the slope is
                // added.
                if (DBV > -0.0001) DBV = -0.0001;
                if (DBV < -200) DBV = -200;
                DBV = DBV + steigerung * i;

                if (DBV > 0)
                {
                    kurveIstAusserhalb = true;
                    break;
                }
            }
            return kurveIstAusserhalb;
        }

        public static double VerkürzungsfaktorAuf1setzen(double d2länge, double verkürzungsfaktor)
        {
            // Dividing by the old factor gives the length at factor 1, for example 11 / 0.8 =
            // 13.75. A factor of 0 yields infinity.
            return d2länge * (1 / verkürzungsfaktor);
        }

        public static double Verkürzungsfaktor1nachNeu(double d2länge, double verkürzungsfaktor)
        {
            return d2länge * verkürzungsfaktor;
        }
    }
}
