/*
 * Holds a transmission calibration: the settings Data, the MarkerLimit and the calibration float
 * array. Callers fill it through setters and read it back through getters. Arrays and objects are
 * stored by reference, not copied.
 */
using System;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;

namespace Remote_Plugin
{
    /// <summary>
    /// For serialization to succeed, Data and MarkerLimit must be serializable too.
    /// </summary>
    [Serializable]
    class TransmissionKalibrierContainer
    {
        private Data m_daten;
        private float[] m_transmissionKalibrierDaten;
        private MarkerLimit m_markerLimit;

        public void SetSettingsDaten(Data daten)
        {
            m_daten = daten;
        }
        public void SetMarkerLimit(MarkerLimit markerLimit)
        {
            m_markerLimit = markerLimit;
        }
        public void SetKalData(float[] TransmissionKaldaten)
        {
            m_transmissionKalibrierDaten = TransmissionKaldaten;
        }
        public Data GetDaten()
        {
            return m_daten;
        }
        public MarkerLimit GetMarkerlimit()
        {
            return m_markerLimit;
        }
        public float[] GetKalData()
        {
            return m_transmissionKalibrierDaten;
        }
    }
        
    
}
