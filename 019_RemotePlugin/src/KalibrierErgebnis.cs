/*
 * Pairs loaded calibration data with its marker limits. The worker posts it to raise
 * CalKomplettGelesen and takes the measuring mode from its data.
 */
namespace Remote_Plugin
{
    public class KalibrierErgebnis
    {
        public readonly Data data;
        public readonly MarkerLimit markerLimit;
        public KalibrierErgebnis(Data KalData, MarkerLimit KalMarkerLimit) => (data,markerLimit) = (KalData, KalMarkerLimit);
    }
}
