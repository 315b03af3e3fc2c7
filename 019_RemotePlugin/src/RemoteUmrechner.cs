/*
 * Converts gamma values into VSWR or dB, with a floor or cap for each mode, and converts between
 * values and point indices after clamping them to the range.
 */
using Calvitro.Gamma;

namespace Remote_Plugin
{
    /// <summary>
    /// Umrechnen von gamma wert und point
    /// </summary>
    class RemoteUmrechner
    {
        public static double GammaUmrechnenMitEinheit(MessmodusEnums.Modus modus, double wert, out string einheit)
        {
            einheit = "";

            switch (modus)
            {
                case MessmodusEnums.Modus.VSWR:
                    wert = Umrechnungen.GammaNachVSWR(wert);
                    // Out-of-range results collapse to 65: both 70 and 0.5 become 65.
                    if (wert < 1 || wert > 65)
                    {
                        wert = 65;
                    }
                    einheit = "VSWR";
                    return wert;

                case MessmodusEnums.Modus.CL:
                    // The dB value is halved. Anything under -60 jumps to -100, so -61 becomes
                    // -100.
                    wert = Umrechnungen.GammaNachDB(wert) / 2;
                    if (wert < -60)
                    {
                        wert = -100;
                    }
                    einheit = "dB";
                    return wert;

                // Transmission is floored at -160 dB, and every mode not listed above is floored
                // at -70 dB.
                case MessmodusEnums.Modus.Transmission:
                    wert = Umrechnungen.GammaNachDB(wert);
                    if (wert < -160)
                    {
                        wert = -160;
                    }
                    einheit = "dB";
                    return wert;

                default:
                    wert = Umrechnungen.GammaNachDB(wert);
                    if (wert < -70)
                    {
                        wert = -70;
                    }
                    einheit = "dB";
                    return wert;
            }
        }

        public static int WertNachPoint(double bereichStart, double bereichEnde, double wert, int anzahlMesspunkte)
        {
            // The value is clamped into the range before conversion. With a range of 0..100, a
            // value of 120 is treated as 100.
            if (wert < bereichStart)
            {
                wert = bereichStart;
            }
            if (wert > bereichEnde)
            {
                wert = bereichEnde;
            }
            return Umrechnungen.WertNachPoint(anzahlMesspunkte, bereichStart, bereichEnde, wert);
        }

        public static double PointNachWert(double bereichStart, double bereichEnde, double pointPosition, int anzahlMesspunkte)
        {
            if (pointPosition < 0)
            {
                // A negative position becomes 1, not 0, and one above the count becomes the count.
                // The cast below then drops any fraction.
                pointPosition = 1;
            }
            if (pointPosition > anzahlMesspunkte)
            {
                pointPosition = anzahlMesspunkte;
            }
            return Umrechnungen.PointNachWertUmrechner((int)pointPosition, anzahlMesspunkte, bereichStart, bereichEnde);
        }
    }
}
