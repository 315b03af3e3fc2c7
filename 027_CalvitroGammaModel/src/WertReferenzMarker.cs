namespace Calvitro.Gamma
{
    /// <summary>
    /// Was ein Marker mit Referenzmarker anzeigt. Die Werte 0 bis 2 folgen dem alten Dateiformat. Aliase:
    /// Delta = Differenz (009) = DELTA (012), DeltaDomain = DELTA_DOMAIN (012), Durchschnitt = DURCHSCHNITT (012) = WertReferenzMarker (018, set where the source marker shows an average).
    /// </summary>
    public enum WertReferenzMarker
    {
        Delta = 0,
        Durchschnitt = 1,
        DeltaDomain = 2,
        Kein,
        LastUsed,
        Marker,
        MarkerNummer,
        Referenz,

        Differenz = Delta,
        DELTA = Delta,
        DELTA_DOMAIN = DeltaDomain,
        DURCHSCHNITT = Durchschnitt,
        WertReferenzMarker = Durchschnitt,
    }
}
