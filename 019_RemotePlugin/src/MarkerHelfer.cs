using System.Windows.Controls;

namespace Remote_Plugin
{
    /// <summary>
    /// Queries and changes of the six markers. A marker holds its point on the trace and the value
    /// on the X axis it stands on (MHz, m in DTF, ns in Time); the value keeps it in place when the
    /// axis changes.
    /// </summary>
    public static class MarkerHelfer
    {
        /// <summary>
        /// Writes each marker that is on, with its X value and the curve value under it, into the
        /// labels above the plot; the labels of markers that are off, and all of them without
        /// calibration, are emptied.
        /// </summary>
        public static void MarkerBeschriftung(AnzeigeStatus anzeigeStatus, Data data, Window window, Messkurven messkurven, MarkerLimit markerLimit, SchnellÜbersetzer schnellÜbersetzer)
        {
            Label[] labels = { window.labelM1, window.labelM2, window.labelM3, window.labelM4, window.labelM5, window.labelM6 };
            float[] kurve = MessKurvenHelfer.PassendeKurve(messkurven, data, anzeigeStatus.Hold);
            for (int i = 0; i < labels.Length; i++)
            {
                int position = markerLimit.MarkerDaten.MarkerPointPosition[i];
                if (!data.KalOn || !MarkerIsOnAbfragen(data.Enums.MessModus, markerLimit, i) || position < 0 || position >= kurve.Length)
                {
                    labels[i].Content = "";
                    continue;
                }
                double wert = RemoteUmrechner.GammaUmrechnenMitEinheit(data.Enums.MessModus, kurve[position], out string einheit);
                string text = $"M{i + 1}  {KommastellenAbschneiden.Abschneiden(PointNachAchsenwert(data, position), 2)} {data.Enums.EinheitX}  {wert:0.00} {einheit}";
                if (i == markerLimit.MarkerDaten.AktiverMarker)
                {
                    text += "  " + schnellÜbersetzer.Aktiv;
                }
                labels[i].Content = text;
            }
        }

        /// <summary>
        /// Moves the active marker to the position typed into the marker field (data.MarkerPosition).
        /// </summary>
        public static void MarkerAktualisieren(MarkerLimit markerLimit, Data data, Window window, Enumsammlung enums)
        {
            int aktiv = markerLimit.MarkerDaten.AktiverMarker;
            double start = data.F1;
            double stop = data.F2;
            switch (enums.MessModus)
            {
                case MessmodusEnums.Modus.DTF:
                    start = 0;
                    stop = data.D2;
                    break;
                case MessmodusEnums.Modus.Time:
                    start = 0;
                    stop = data.D2 / (data.Verk * 299792458.0) * 1e9;
                    break;
            }
            MarkerPointPositionSetzen(data, aktiv, markerLimit, RemoteUmrechner.WertNachPoint(start, stop, data.MarkerPosition, AnzahlMesspunkte(data)));
            markerLimit.MarkerDaten.MarkerFrequenzOderMeter[aktiv] = data.MarkerPosition;
            window.markerPosTextBox.Text = data.MarkerPositionTextBox;
            window.AnzeigePanel.InvalidateVisual();
        }

        /// <summary>
        /// Puts the active marker, switched on, on the highest point of the live curve (within the
        /// limits that are on, as BergTal searches) and ends peak or valley tracking. Nothing
        /// happens while the curve is shorter than the point count, i.e. without calibration.
        /// </summary>
        public static void MarkerMaxPeak(Data data, MarkerLimit markerLimit, Messkurven messkurven)
        {
            float[] kurve = MessKurvenHelfer.PassendeKurve(messkurven, data, false);
            if (kurve.Length < AnzahlMesspunkte(data))
            {
                return;
            }
            data.Enums.BergTal = MessmodusEnums.BergTal.Aus;
            markerLimit.MarkerDaten.MarkerIsOn[markerLimit.MarkerDaten.AktiverMarker] = true;
            PointPositionZuweisen(BergTal.LimitMessWert(kurve, data, MessmodusEnums.BergTal.Berg, markerLimit, false), data, markerLimit);
        }

        /// <summary>
        /// Switches the info overlay (marker distances, resolution, export count) on or off.
        /// </summary>
        public static void MarkerInfo(AnzeigeStatus anzeigeStatus, ExportMessungenZähler exportZähler, MarkerLimit markerLimit, Window window)
        {
            anzeigeStatus.InfoAnzeigen = !anzeigeStatus.InfoAnzeigen;
            window.AnzeigePanel.InvalidateVisual();
        }

        /// <summary>
        /// Puts the active marker on the point and stores the X value of that point.
        /// </summary>
        public static void PointPositionZuweisen(int position, Data data, MarkerLimit markerLimit)
        {
            int aktiv = markerLimit.MarkerDaten.AktiverMarker;
            MarkerPointPositionSetzen(data, aktiv, markerLimit, position);
            markerLimit.MarkerDaten.MarkerFrequenzOderMeter[aktiv] = PointNachAchsenwert(data, markerLimit.MarkerDaten.MarkerPointPosition[aktiv]);
        }

        public static double MarkerFrequenzOderMeterWertAuslesen(Data data, int markerIndex, MarkerLimit markerLimit)
        {
            return markerLimit.MarkerDaten.MarkerFrequenzOderMeter[markerIndex];
        }

        /// <summary>
        /// Sets the point only, limited to the points of the trace; the stored X value stays.
        /// </summary>
        public static void MarkerPointPositionSetzen(Data data, int markerIndex, MarkerLimit markerLimit, int position)
        {
            int anzahl = AnzahlMesspunkte(data);
            if (position > anzahl - 1)
            {
                position = anzahl - 1;
            }
            if (position < 0)
            {
                position = 0;
            }
            markerLimit.MarkerDaten.MarkerPointPosition[markerIndex] = position;
        }

        public static bool MarkerIsOnAbfragen(MessmodusEnums.Modus modus, MarkerLimit markerLimit, int markerIndex)
        {
            return markerLimit.MarkerDaten.MarkerIsOn[markerIndex];
        }

        /// <summary>
        /// Points of the trace in the current mode; transmission has its own count.
        /// </summary>
        internal static int AnzahlMesspunkte(Data data)
        {
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                return (int)data.Messgerät.MesspunkteTransmission;
            }
            return (int)data.Messgerät.Messpunkte;
        }

        /// <summary>
        /// X value of a point: 0..D2 m in DTF, the time over D2 in ns in Time, else F1..F2 MHz.
        /// </summary>
        internal static double PointNachAchsenwert(Data data, int position)
        {
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.DTF:
                    return RemoteUmrechner.PointNachWert(0, data.D2, position, AnzahlMesspunkte(data));
                case MessmodusEnums.Modus.Time:
                    return RemoteUmrechner.PointNachWert(0, data.D2 / (data.Verk * 299792458.0) * 1e9, position, AnzahlMesspunkte(data));
                default:
                    return RemoteUmrechner.PointNachWert(data.F1, data.F2, position, AnzahlMesspunkte(data));
            }
        }
    }
}
