using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Dieser Paragraph hilft dabei in einer Hilfebeschreibung Beispiele oder Code Direkt anzuzeigen
    /// </summary>
    public class Paragraph : IParagraph
    {
        private String m_code;
        /// <summary>
        /// Der Code
        /// </summary>
        public String Code
        {
            get { return m_code; }
        }


        private String m_description;
        /// <summary>
        /// Die Beschreibung
        /// </summary>
        public String Description
        {
            get { return m_description; }
        }


        private String m_name;
        /// <summary>
        /// Der Name des Paragraphen
        /// </summary>
        public String Name
        {
            get { return m_name; }
        }


        /// <summary>
        /// Initialisiert eine neue Instanz von Calvitro.Parser3.Paragraph
        /// </summary>
        public Paragraph(String name, String code, String description)
        {
            m_name = name;
            m_description = description;
            m_code = code;
        }
    }
}
