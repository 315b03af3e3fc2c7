/*
 * Switches a PIM IMx trace to dBm or dBc display, but only when limits and markers are to be set.
 * It chooses dBm exactly when the customer asks for dBc to be converted. The chosen mode decides
 * which branch PimIMxLimitSetzen and PimTopBottomPrüfen take.
 */
using CheckerKonfigurator;
using Calvitro.Gamma;

namespace Checker_Plugin
{
    /// <summary>
    /// Im PIM-IMX Trace die Limit- und Markerberechnung aktivieren
    /// </summary>
    internal static class PimImXumwandlungDbm
    {
        public static void Umwandeln(Trace trace, Kundendaten kundenDaten)
        {
            if (kundenDaten.CheckerParameterDaten.LimitsUndMarkerSetzen)
            {
                if (kundenDaten.Pimdaten.PimDBcInDbmUmwandeln)
                {
                    trace.SetMeasurementMode(new MeasurementMode(MeasurementModes.PIM_Freq_IMx_DBm).Name);
                }
                if (!kundenDaten.Pimdaten.PimDBcInDbmUmwandeln)
                {
                    trace.SetMeasurementMode(new MeasurementMode(MeasurementModes.PIM_Freq_IMx_DBc).Name);
                }
            }
        }
    }
}
