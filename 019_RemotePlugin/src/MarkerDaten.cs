using System;

namespace Remote_Plugin
{
    /// <summary>
    /// Six marker slots as parallel arrays: the point index on the trace, on/off, and the
    /// frequency (MHz) or distance the marker stands on.
    /// </summary>
    [Serializable]
    public class MarkerDaten
    {
        public int[] MarkerPointPosition = new int[6];
        public bool[] MarkerIsOn = new bool[6];
        public double[] MarkerFrequenzOderMeter = new double[6];
        public int AktiverMarker;

        /// <summary>
        /// AktiverMarker is left unchanged, like LimitDaten.Löschen.
        /// </summary>
        public void Löschen()
        {
            for (int i = 0; i < 6; i++)
            {
                MarkerPointPosition[i] = 0;
                MarkerIsOn[i] = false;
                MarkerFrequenzOderMeter[i] = 0;
            }
        }
    }
}
