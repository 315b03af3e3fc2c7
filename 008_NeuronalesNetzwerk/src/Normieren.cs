/*
 * Scales pattern values linearly onto -1 to +1 between a chosen minimum and maximum; values below
 * the minimum are raised to it, while values above the maximum are not limited and come out above
 * 1.
 */
namespace NeuronalesNetzwerk
{
    public static class Normieren
    {

        public static Muster MusterWerteNormieren(Muster muster, bool topBottomBenutzen, Calvitro.Gamma.Trace trace)
        {
            double maximum = double.MinValue;
            double minimum = double.MaxValue;
            // Without topBottom the pattern's own extremes are used; a flat pattern gives maximum
            // = minimum, a division by zero and NaN values.
            if (!topBottomBenutzen)
            {
                foreach (double db in muster.EingangsMuster)
                {
                    if (db > maximum) maximum = db;
                    if (db < minimum) minimum = db;
                }
            }
            else
            {
                if ((trace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.FFT) || (trace.MeasurementMode.Mode == Calvitro.Gamma.MeasurementModes.Gamma))
                {
                    maximum = muster.Top;
                    minimum = muster.Button;
                }
                else
                {
                    // Other modes with topBottom use the fixed range -60 to 0, the same floor
                    // Musteraufbereitung clamps dB values to.
                    maximum = 0;
                    minimum = -60;
                }
            }

            for (int i = 0; i < muster.EingangsMuster.Count; i++)
            {
                double Wert = muster.EingangsMuster[i];

                if (Wert < minimum) Wert = minimum;

                double differenz = maximum - minimum;
                double multi = 2 / differenz;


                // With -60 to 0: -30 gives (2/60)·30 − 1 = 0, -70 is raised to -60 and gives -1,
                // and 6 gives 1.2.
                double normedWert = multi * (Wert - minimum) - 1.0;
                muster.EingangsMuster[i] = normedWert;
            }

            return muster;
        }


        /// <summary>
        /// Same mapping for one value: scaleTop 10, scaleBottom -50 and input 5 give (2/60)·55 − 1
        /// ≈ 0.833.
        /// </summary>
        public static double EinzelWerteNormieren(double eingangsWert, double scaleTop, double scaleBottom)
        {
            if (eingangsWert < scaleBottom) eingangsWert = scaleBottom;

            double differenz = scaleTop - scaleBottom;
            double multi = 2 / differenz;


            return multi * (eingangsWert - scaleBottom) - 1.0;
        }
    }
}
