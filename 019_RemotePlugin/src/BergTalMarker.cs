namespace Remote_Plugin
{
    /// <summary>
    /// The Berg and Tal buttons: the active marker follows the highest or lowest point of each new
    /// curve (BergTal.BergTalBearbeitung) until the same button is pressed again.
    /// </summary>
    public static class BergTalMarker
    {
        public static void Berg(Data data, MarkerLimit markerLimit, Messkurven messkurven, bool angehalten)
        {
            Umschalten(MessmodusEnums.BergTal.Berg, data, markerLimit, messkurven, angehalten);
        }

        public static void Tal(Data data, MarkerLimit markerLimit, Messkurven messkurven, bool angehalten)
        {
            Umschalten(MessmodusEnums.BergTal.Tal, data, markerLimit, messkurven, angehalten);
        }

        /// <summary>
        /// Markers need calibration, so without it nothing is switched on. The held curve is
        /// searched at once, a running one with the next sweep.
        /// </summary>
        private static void Umschalten(MessmodusEnums.BergTal bergTal, Data data, MarkerLimit markerLimit, Messkurven messkurven, bool angehalten)
        {
            if (data.Enums.BergTal == bergTal)
            {
                data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
                markerLimit.BergTalWert = "";
                return;
            }
            if (!data.KalOn)
            {
                return;
            }
            data.Enums.BergTal = bergTal;
            markerLimit.MarkerDaten.MarkerIsOn[markerLimit.MarkerDaten.AktiverMarker] = true;
            if (MessKurvenHelfer.PassendeKurve(messkurven, data, angehalten).Length >= MarkerHelfer.AnzahlMesspunkte(data))
            {
                markerLimit.BergTalWert = BergTal.BergTalBearbeitung(messkurven, markerLimit, data, angehalten);
            }
        }
    }
}
