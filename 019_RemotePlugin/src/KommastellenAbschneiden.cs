using System;

namespace Remote_Plugin
{
    /// <summary>
    /// Abschneiden von Kommastellen
    /// </summary>
    public static class KommastellenAbschneiden
    {
        /// <summary>
        /// Alle Kommastellen wegschneiden
        /// </summary>
        public static double Abschneiden(double wert)
        {
            return Math.Truncate(wert);
        }

        /// <summary>
        /// Kommastellen abschneiden
        /// </summary>
        public static double Abschneiden(double wert, int anzahlKommastellen)
        {
            // Truncates toward zero rather than rounding: 3.149 with 2 places gives 3.14, and
            // -3.149 gives -3.14.
            double faktor = Math.Pow(10, anzahlKommastellen);
            return Math.Truncate(wert * faktor) / faktor;
        }
    }
}
