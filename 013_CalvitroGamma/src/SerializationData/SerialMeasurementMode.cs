using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Verwaltet die änderliche Darstellung einer Traces um diesen unabhängig von den gemessenen Ergebnisse darstellen zu können.
    /// </summary>
    [Serializable]
    internal class SerialMeasurementMode : ISerialMeasurementMode
    {
        public delegate double MessungUmrechnen(double wert, bool reverse, SerialTrace trace);

        /// <summary>
        /// Nested class is stored separately, so it needs its own Serializable attribute.
        /// </summary>
        [Serializable]
        public class SerialMeasurementModeDaten
        {
            public SerialMeasurementModes Mode;
            public bool IsFrecency;
            public string Name;
            /// <summary>
            /// The delegate is stored with the file, so the method it points to must still be
            /// resolvable by name when loading.
            /// </summary>
            public MessungUmrechnen Umrechnung;
            public string EinheitX;
            public string EinheitY;
            public bool IsAnalyzerMode;


        }

        public SerialMeasurementModeDaten m_modeDaten;

        /// <summary>
        /// Der LStandard-Name von <see cref="Mode"/>
        /// </summary>
        public string Name { get { if (m_modeDaten != null)return m_modeDaten.Name; else return string.Empty; } }
    }
}
