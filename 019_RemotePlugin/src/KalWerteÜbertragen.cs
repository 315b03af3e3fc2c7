namespace Remote_Plugin
{
    /// <summary>
    /// Takes over a loaded calibration setup (KalibrierErgebnis from the worker) into the window's
    /// data, limits and markers, and measures on with it.
    /// </summary>
    internal static class KalWerteÜbertragen
    {
        public static void Do(Data data, MarkerLimit markerLimit, KalibrierErgebnis kalDaten, BackgroundService backgroundService)
        {
            kalDaten.data.Kopieren(data);
            markerLimit.LimitDaten.LimitDatenKopieren(kalDaten.markerLimit.LimitDaten, markerLimit.LimitDaten);
            for (int i = 0; i < 6; i++)
            {
                markerLimit.MarkerDaten.MarkerIsOn[i] = kalDaten.markerLimit.MarkerDaten.MarkerIsOn[i];
                markerLimit.MarkerDaten.MarkerPointPosition[i] = kalDaten.markerLimit.MarkerDaten.MarkerPointPosition[i];
                markerLimit.MarkerDaten.MarkerFrequenzOderMeter[i] = kalDaten.markerLimit.MarkerDaten.MarkerFrequenzOderMeter[i];
            }
            markerLimit.MarkerDaten.AktiverMarker = kalDaten.markerLimit.MarkerDaten.AktiverMarker;
            data.F1alt = data.F1;
            data.F2alt = data.F2;
            backgroundService.SetParameterAsync(data);
        }
    }
}
