using System;
using System.Drawing;

namespace Calvitro.Gamma.SerializationData
{
    /// <summary>
    /// Ein OTDR-Trace kann eine Liste von Bildern enthalten. Für jedes Bild gib es eine SerialImageInfo, die das Bild selbst 
    /// und den zugehörigen Kommentar hält.
    /// </summary>
    [Serializable]
    internal class SerialImageInfo : SerialChangedEventBasisClass
    {
        /// <summary>
        /// Image data is stored inline in the document file.
        /// </summary>
        public Image m_image;
        public string m_bemerkung;
        public string m_fileName;
    }
}
