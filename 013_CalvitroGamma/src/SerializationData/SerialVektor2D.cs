using System;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Stellt zweidimensionale Vektoren mit double-Komponenten dar
    /// </summary>
    [Serializable]
    internal class SerialVektor2D
    {
        public double m_x;
        public double m_y;

        /// <summary>
        /// Private fields are stored too, so these two belong to the file format as well.
        /// </summary>
        private double m_lenght;
        private bool m_isLängeAktuell;
    }
}
