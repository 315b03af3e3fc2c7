using System;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Umrechnungen der Messpunkte. Ein Messpunkt (Γ) ist der Betrag des Reflexionsfaktors bzw. das lineare
    /// Spannungsverhältnis; in dB ist er 20·log10(Γ), die Rückflussdämpfung ist der Betrag davon
    /// (|Γ| = 0,1 ↔ −20 dB ↔ VSWR 1,222). Die Kabeldämpfung ist die halbe Rückflussdämpfung (Hin- und Rückweg).
    /// </summary>
    public static class Umrechnungen
    {
        public static double GammaNachDB(double gamma)
        {
            return 20.0 * Math.Log10(gamma);
        }

        public static double DBnachGamma(double dB)
        {
            return Math.Pow(10.0, dB / 20.0);
        }

        public static double GammaNachVSWR(double gamma)
        {
            return (1.0 + gamma) / (1.0 - gamma);
        }

        public static double VSWRnachdB(double vswr)
        {
            return GammaNachDB((vswr - 1.0) / (vswr + 1.0));
        }

        public static double DBnachVswrUmrechner(double dB)
        {
            return GammaNachVSWR(DBnachGamma(dB));
        }

        public static double GammaNachCL(double gamma)
        {
            return GammaNachDB(gamma) / 2.0;
        }

        public static double CLnachGamma(double cl)
        {
            return DBnachGamma(2.0 * cl);
        }

        /// <summary>
        /// Der Messpunkt in dB der Messart der Trace: Kabeldämpfung bei CL-Messungen, sonst 20·log10(Γ), auch
        /// bei Messarten, die als VSWR oder mRho angezeigt werden.
        /// </summary>
        public static double GammaNachDBalleMessmodi(double gamma, Trace trace)
        {
            if (trace.MeasurementMode != null && trace.MeasurementMode.Mode == MeasurementModes.CL)
            {
                return GammaNachCL(gamma);
            }
            return GammaNachDB(gamma);
        }

        public static double RealImaginärNachGamma(double real, double imaginär)
        {
            return Math.Sqrt(real * real + imaginär * imaginär);
        }

        public static double RealImaginärNachdB(double real, double imaginär)
        {
            return GammaNachDB(RealImaginärNachGamma(real, imaginär));
        }

        public static double VNAnachGamma(double imaginär, double real)
        {
            return RealImaginärNachGamma(real, imaginär);
        }

        /// <summary>
        /// Index des Messpunkts zu einem Wert der X-Achse; nicht begrenzt, Werte außerhalb von start..end geben
        /// Indizes außerhalb der Trace.
        /// </summary>
        public static int WertNachPoint(int anzahlPoints, double start, double end, double wert)
        {
            if (anzahlPoints < 2 || end == start)
            {
                return 0;
            }
            return (int)Math.Round((wert - start) / (end - start) * (anzahlPoints - 1));
        }

        public static int WertNachPoint(Trace trace, double wert)
        {
            return WertNachPoint(trace.GammaPoints.Count, trace.Start, trace.End, wert);
        }

        /// <summary>
        /// Wert der X-Achse zum Messpunkt position bei anzahlPoints gleich verteilten Punkten von start bis end.
        /// </summary>
        public static double PointNachWertUmrechner(int position, int anzahlPoints, double start, double end)
        {
            if (anzahlPoints < 2)
            {
                return start;
            }
            return start + position * (end - start) / (anzahlPoints - 1);
        }

        public static double PointNachWertUmrechner(Trace trace, int position)
        {
            return PointNachWertUmrechner(position, trace.GammaPoints.Count, trace.Start, trace.End);
        }

        /// <summary>
        /// Lage des Markers markerIndex der Trace auf der X-Achse.
        /// </summary>
        public static double Markerposition(int markerIndex, Trace trace)
        {
            return PointNachWertUmrechner(trace, trace.Markers[markerIndex].Position);
        }

        /// <summary>
        /// Höhe des Messpunkts unter dem Marker markerIndex in dB.
        /// </summary>
        public static double MarkerhöheInDB(int markerIndex, Trace trace)
        {
            return GammaNachDB(trace.GammaPoints[trace.Markers[markerIndex].Position]);
        }
    }
}
