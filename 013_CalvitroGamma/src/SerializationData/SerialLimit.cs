using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein Grenzwert ist definiert mit einer Start- und einer Endfrequenz. Zu jeder dieser Frequenz wird der zugehörige Frequenzwert gespeichert.
    /// Zusaätlich kann ein Grenzwert mehrere andere Grenzwerte nachfolgen. Es handelt sich dann um einen kombinierten Grenzwert, der einen komplexeren Verlauf 
    /// hat, der nicht mehr linear sein muss.
    /// </summary>
    [Serializable]
    internal class SerialLimit : SerialChangedEventBasisClass
    {
        /// <summary>
        /// Field names define the stored format and must stay unchanged.
        /// </summary>
        public delegate void LimitEventHandler(SerialLimit limit);
        public static event LimitEventHandler LimitNameChanged;
        public string m_name;
        public SerialTrace m_trace;

        public double m_start;
        /// <summary>
        /// Paired with m_start; m_useEnd does the same for m_end.
        /// </summary>
        public bool m_useStart;
        public double m_end;
        public bool m_useEnd;
        public double m_startHeight;
        public double m_endHeight;

        public SerialLimit()
        {
        }

        public bool m_isOn;

        public static event EventHandler LimitOnOffChanged;

        public bool m_isUpperLimit;

        /// <summary>
        /// Null means not set.
        /// </summary>
        public System.Nullable<bool> m_niemalsRot = null;
    }
}
