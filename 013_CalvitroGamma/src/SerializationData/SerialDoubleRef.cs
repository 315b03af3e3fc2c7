using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Stellt einen Wert, der auch fehlen kann dar
    /// </summary>
    [Serializable]
    internal class SerialDoubleRef : SerialChangedEventBasisClass
    {
        /// <summary>
        /// m_value counts only when m_isUsed is true.
        /// </summary>
        public bool m_isUsed;
        public double m_value;
    }
}
