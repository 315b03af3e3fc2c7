/*
 * Stored values of a reflective OTDR marker: the loss, the reflection and a marker type string, on
 * top of the common marker fields.
 */
using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein reflektiver Marker-Typ
    /// </summary>
    [Serializable]
    internal class SerialMarkerOTDRReflection : SerialMarkerOTDR
    {
        public double m_verlust;
        public double m_reflection;
        public string m_markertyp;
    }
}
