namespace Remote_Plugin
{
    /// <summary>
    /// Range of a distance measurement.
    /// </summary>
    internal static class Messauflösung
    {
        /// <summary>
        /// Longest distance in m that anzahlMesspunkte points over F1..F2 (MHz) reach at the
        /// velocity factor: 150 * points * VF / span, cut to one decimal. The same bound is checked
        /// in ParameterPrüfungAufFehler.D2prüfen.
        /// </summary>
        public static double Dmax(int anzahlMesspunkte, double verkürzungsFaktor, double f1, double f2)
        {
            return KommastellenAbschneiden.Abschneiden(150 * anzahlMesspunkte * verkürzungsFaktor / (f2 - f1), 1);
        }
    }
}
