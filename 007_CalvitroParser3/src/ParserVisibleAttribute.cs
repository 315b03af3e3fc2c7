using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Überlässt es den Programmierer zu sagen, dass eine Eigenschaft sichtbar oder nicht sichtbar ist ;-)
    /// </summary>
    public class ParserVisibleAttribute : System.Attribute
    {
        private Boolean m_visible;
        /// <summary>
        /// Gibt an, obs beim Parsen sichtbar sein soll oder nicht
        /// </summary>
        public Boolean Visible
        {
            get { return m_visible; }
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von Calvitro.Parser3.ParserVisibleAttribute
        /// </summary>
        public ParserVisibleAttribute(Boolean visible)
        {
            this.m_visible = visible;
        }
    }
}
