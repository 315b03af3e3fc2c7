/*
 * Chooses which curve to draw: the live array while running, or a float copy of the held normal
 * curve while stopped. It also reads single points from the live curve.
 */
using System.Collections.Generic;

namespace Remote_Plugin
{
    static class MessKurvenHelfer
    {
        public static float[] PassendeKurve(Messkurven messKurven, Data data, bool angehalten)
        {
            float[] kurve = new float[1];
            if (angehalten == false)
            {
                // This returns the live array itself, so changes to messKurven.KurveAktiv show
                // through.
                kurve = messKurven.KurveAktiv;
            }
            else
            {
                kurve = NormalkurveHold(messKurven.NormalKurveHold);
            }
            return kurve;
        }

        static float[] NormalkurveHold(List<double> kurve)
        {
            float[] holdKurve = new float[kurve.Count];
            for (int i = 0; i < kurve.Count; i++)
            {
                holdKurve[i] = (float)kurve[i];
            }
            return holdKurve;
        }

        /// <summary>
        /// Lies einen Einzel Messpunkt ab
        /// </summary>
        public static float WertEinzelMesspunktAbfragen(Data data, Messkurven messKurven, int pointIndex)
        {
            // This always reads the live curve, even while held. pointIndex must lie within the
            // array.
            float wert = messKurven.KurveAktiv[pointIndex];

            return wert;
        }
    }
}
