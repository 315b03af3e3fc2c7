/*
 * Recomputes the trace point index of each of the six markers from its stored frequency or
 * distance value and writes it back, choosing the axis range by the current measurement mode.
 */
namespace Remote_Plugin
{
    public static class MarkerLimitAktualisieren
    {
        public static void MarkerPointPositionAktualisieren(MarkerLimit markerLimit, Data data)
        {
            int pos = 0;
            // Markers are indexed 0 to 5; a marker whose value reads 0 is skipped and keeps its
            // old point position.
            for (int i = 0; i < 6; i++)
            {

                    double position = MarkerHelfer.MarkerFrequenzOderMeterWertAuslesen(data, i, markerLimit);
                    if (position != 0)
                    {
                        switch (data.Enums.MessModus)
                        {
                            case MessmodusEnums.Modus.DTF:
                            case MessmodusEnums.Modus.Time:
                                pos = DtfPointPosition(data, position);
                                break;
                            default:
                                // Frequency modes map the value over F1 to F2; only Transmission
                                // takes its point count from MesspunkteTransmission instead of
                                // Messpunkte, so the same value can land on a different index than
                                // in RTL.
                                double messpunkte = ((double)data.Messgerät.Messpunkte);
                                if(data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                                {
                                    messpunkte = ((double)data.Messgerät.MesspunkteTransmission);
                                };
                                pos = (int)KommastellenAbschneiden.Abschneiden(Calvitro.Gamma.Umrechnungen.WertNachPoint((int)messpunkte, data.F1, data.F2, position));
                                break;
                        }
                        MarkerHelfer.MarkerPointPositionSetzen(data, i, markerLimit, pos);
                    }
                
            }
            
        }

        /// <summary>
        /// DTF and Time map the value over a distance axis from 0 to D2, always with Messpunkte
        /// points.
        /// </summary>
        static int DtfPointPosition(Data data, double position)
        {
            return (int)KommastellenAbschneiden.Abschneiden(Calvitro.Gamma.Umrechnungen.WertNachPoint((int)data.Messgerät.Messpunkte, 0, data.D2, position));
            
        }
    }
}
