using System;
using System.Drawing;
using System.Diagnostics;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Eine flexible Konfiguration fkür die verschiedenen Winkel von Start-/End-Punke je nach Achsenpolarität
    /// </summary>
    [Flags]
    internal enum SerialAchsenPolarität
    {
        /// <summary>
        /// Es gibt keine regelwidrige Polarität
        /// </summary>
        No = 0,
        /// <summary>
        /// Die Y-Achse hat eine umgekehrte Polarität
        /// </summary>
        Verkehrt = 0x4,
        /// <summary>
        /// Es gibt einen Hinweis, dass der Wert bei Anzeige der Vorlagen mit letzten Trace gezeigt werden soll
        /// </summary>
        Last = 0x8,
        /// <summary>
        /// Es gibt einen Hinweis, dass der Wert bei Anzeige der Trace gezeigt werden soll
        /// </summary>
        Active = 0x10,
        /// <summary>
        /// Es gibt irgendeine Wertanzeige
        /// </summary>
        Anzeigen = Active | Last,
        /// <summary>
        /// Es ist ein Wert (normal oder umgekehrt) anzuzeigen
        /// </summary>
        AnzeigenGültig = Anzeigen | Verkehrt
    }

    /// <summary>
    /// Ein Marker auf einem Trace
    /// </summary>
    [Serializable]
    internal class SerialMarker : SerialChangedEventBasisClass
    {
        /// <summary>
        /// Field names and types define the stored format; keep them unchanged.
        /// </summary>
        public delegate void MarkerEventHandler(SerialMarker marker);
        public static event MarkerEventHandler MarkerNameChanged;
        public static event EventHandler MarkerOnOffChanged;

        public int m_position;
        public SerialTrace m_trace;
        public string m_name;
        public bool m_isOn;
        /// <summary>
        /// Stored as an object reference, so a marker shared by several others is restored once and
        /// shared again.
        /// </summary>
        public SerialMarker m_referenceMarker;
        public Color m_color;
        public System.Nullable<bool> m_referenzDurchschnitt;
        /// <summary>
        /// Null means not set.
        /// </summary>
        public System.Nullable<SerialWertReferenzMarker> m_zeigeWert;
    }
}
