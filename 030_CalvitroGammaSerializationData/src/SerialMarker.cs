/*
 * Serializable marker classes. SerialMarker holds a name, an integer position, an on state, a
 * colour, which value to show and an optional ReferenceMarker. The OTDR subclasses add delta
 * positions or loss, reflection and type values. ReferenceMarker holds another SerialMarker
 * object, which may itself be any of the subclasses.
 */
using System;
using System.Drawing;

namespace Calvitro.Gamma.Serialization.Data
{
    [Serializable]
    public class SerialMarker
    {
        public string Name { get; set; }

        public int Position { get; set; }

        public bool IsOn { get; set; }

        public Color Farbe { get; set; }

        public SerialWertReferenzMarker ZeigeWert { get; set; }

        public SerialMarker ReferenceMarker { get; set; }
    }

    /// <summary>
    /// It is abstract and has no members, so it only gives the OTDR marker kinds a common base
    /// type.
    /// </summary>
    [Serializable]
    public abstract class SerialMarkerOTDR : SerialMarker
    {
    }

    [Serializable]
    public class SerialMarkerOTDRDelta : SerialMarkerOTDR
    {
        public enum SerialDeltaMethod
        {
            Methode1,
            Methode2,

            /// <summary>
            /// As in the stored enums, SerialZeroDB and SerialTangent share the values of Methode1
            /// and Methode2, so both names of a pair store the same number.
            /// </summary>
            SerialZeroDB = Methode1,
            SerialTangent = Methode2,
        }

        public int DeltaPos { get; set; }

        public SerialDeltaMethod Messmethode { get; set; }

        public bool IsReflectiv { get; set; }
    }

    [Serializable]
    public class SerialMarkerOTDRNonReflectionFix : SerialMarkerOTDR
    {
        public double Verlust { get; set; }

        public string Markertyp { get; set; }
    }

    [Serializable]
    public class SerialMarkerOTDRNonReflectionVariabel : SerialMarkerOTDR
    {
        public int DeltaPosAnkommendStart { get; set; }

        public int DeltaPosAnkommendStop { get; set; }

        public int DeltaPosAbgehendStart { get; set; }

        public int DeltaPosAbgehendStop { get; set; }
    }

    [Serializable]
    public class SerialMarkerOTDRReflection : SerialMarkerOTDR
    {
        public double Verlust { get; set; }

        public double Reflection { get; set; }

        public string Markertyp { get; set; }
    }
}
