namespace Remote_Plugin
{
    /// <summary>
    /// Limit check of the shown curve.
    /// </summary>
    public static class LimitÜberschritten
    {
        /// <summary>
        /// True when a point of the curve between start and stop of a limit that is on lies above
        /// the limit height, in the unit of the mode (dB, VSWR, or half dB in CL). DTF limits run
        /// over 0..D2, all others over F1..F2.
        /// </summary>
        public static bool Überschritten(Data data, Messkurven messKurven, MarkerLimit markerLimit, bool angehalten)
        {
            float[] kurve = MessKurvenHelfer.PassendeKurve(messKurven, data, angehalten);
            double achseStart = data.F1;
            double achseStop = data.F2;
            if (data.Enums.MessModus == MessmodusEnums.Modus.DTF)
            {
                achseStart = 0;
                achseStop = data.D2;
            }
            for (int i = 0; i < 6; i++)
            {
                if (!LimitHelfer.LimitIsOnAbfragen(data.Enums.MessModus, markerLimit, i))
                {
                    continue;
                }
                int start = RemoteUmrechner.WertNachPoint(achseStart, achseStop, LimitHelfer.LimitStartAbfragen(data, markerLimit, i), kurve.Length);
                int stop = RemoteUmrechner.WertNachPoint(achseStart, achseStop, LimitHelfer.LimitStopAbfragen(data, markerLimit, i), kurve.Length);
                if (start > stop)
                {
                    (start, stop) = (stop, start);
                }
                double höhe = LimitHelfer.LimitHöheAbfragen(i, markerLimit);
                for (int j = start; j <= stop && j < kurve.Length; j++)
                {
                    if (RemoteUmrechner.GammaUmrechnenMitEinheit(data.Enums.MessModus, kurve[j], out _) > höhe)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
