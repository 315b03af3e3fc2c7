/*
 * Serialized spectrum-analyzer trace. It extends SerialTrace with center and span, reference level
 * and offset, scale, bandwidths, attenuation, antenna, preamp and hold settings, and further sweep
 * and detector settings.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    [Serializable]
    internal class SerialTraceAnlyzer : SerialTrace
    {
        public double m_center;
        public double m_frequencySpan;
        public double m_refLevel;
        public double m_scalePerDiv;
        public double m_rbwSetting;
        public double m_vbwSetting;
        public double m_attenuation;
        public string m_antennaName;
        public bool m_preAmpMode;
        public bool m_preAmpStatus;
        public bool m_dynamicAttenuation;
        public bool m_normalization;
        public double m_referenceLevelOffset;

        public bool m_isMinHold;
        public bool m_isMaxHold;

        public double m_frequencyScaleFactor;
        public double m_frequencyRangeMin;
        public double m_frequencyRangeMax;

        /// <summary>
        /// Nullable and null by default, so a missing value stays distinct from 0;
        /// m_trackingGeneratorIsSet is stored as a separate flag.
        /// </summary>
        public System.Nullable<double> m_trackingGenerator = null;
        #region additional properties

        public double m_minSweepTime;
        public string m_detectionAlg;
        public bool m_trackingGeneratorIsSet;
        public string m_traceMode;


        #endregion
    }
}
