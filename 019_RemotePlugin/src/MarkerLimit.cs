using System;

namespace Remote_Plugin
{
    /// <summary>
    /// The six limits and six markers of the current measurement, with the peak or valley text of
    /// the active marker.
    /// </summary>
    [Serializable]
    public class MarkerLimit
    {
        public LimitDaten LimitDaten = new LimitDaten();
        public MarkerDaten MarkerDaten = new MarkerDaten();
        public double MarkerPositionAlt;
        public string BergTalWert = "";
    }
}
