using System;

namespace Calvitro.Gamma.SerializationData
{
    [Serializable]
    internal class SerialTraceOTDR : SerialTrace
    {
        /// <summary>
        /// Field names define the stored format and must stay unchanged.
        /// </summary>
        public double m_brechungsindex;
        /// <summary>
        /// Die Zeitmittelung, die zum Messen verwendet wurde
        /// </summary>
        public double m_zeitMittelung;
        public SerialMeasurementModeOTDR m_measurementModeOTDR;
        private void Bilder_Changed(object sender)
        {
        }

        /// <summary>
        /// Die zum OTDR-Trace gehörenden Bilder mit zugehörigen Kommentaren
        /// </summary>
        public SerialMyList<SerialImageInfo> m_bilder = new SerialMyList<SerialImageInfo>();

        /// <summary>
        /// Null means not set.
        /// </summary>
        public Nullable<int> m_anzeigenBisPos = null;

        public System.Nullable<double> m_bsc;
    }
}
