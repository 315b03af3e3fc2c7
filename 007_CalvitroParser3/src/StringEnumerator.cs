using System;
using System.Collections;
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Gibt einen System.string enumerator 
    /// </summary>
    public class StringEnumerator : System.Collections.Generic.IEnumerator<char>
    {
        string m_text;

        int m_pos;
        /// <summary>
        /// Gefn die Position im string an
        /// </summary>
        public int Position
        {
            get { return m_pos; }
            // Setting the same value again does nothing. A new value outside the text throws from
            // the string indexer.
            set 
            {
                if (value != m_pos)
                {
                    m_pos = value;
                    m_current = m_text[m_pos];
                }
            }
        }

        char m_current;
        /// <summary>
        /// Gibt den Aktuellen Char aus
        /// </summary>
        public char Current
        {
            // Throws before the first MoveNext and after the end, in line with the IEnumerator
            // contract.
            get 
            {
                if (m_pos >= 0 && m_pos < m_text.Length)
                    return m_current;
                else if (m_pos < 0)
                    throw new InvalidOperationException("Enumeration wurde nicht initiert");
                else
                    throw new InvalidOperationException("Enumeration wurde beendet");
            }
        }

        /// <summary>
        /// Gibt ob die Aufzählung Beendet ist
        /// </summary>
        public Boolean Ended
        {
            get { return m_pos >= m_text.Length; }
        }

        /// <summary>
        /// Behebt Ressourcen
        /// </summary>
        public void Dispose()
        {
            this.m_text = null;
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }


        /// <summary>
        /// Nächstes Element
        /// </summary>
        /// <returns>Gibt true wenn noch Zeichen sind</returns>
        public bool MoveNext()
        {
            // The position keeps going up past the end on repeated calls, so Ended stays true.
            this.m_pos++;
            if (m_pos < m_text.Length)
            {
                m_current = this.m_text[this.m_pos];
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Resetiert die Position, so dass MoveNext wieder bei Index 0 anfängt
        /// </summary>
        public void Reset()
        {
            // Only the position is reset. Current keeps the old character, but the range check
            // keeps it from being returned.
            this.m_pos = -1;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von Calvitro.Parser3.StringEnumerator
        /// </summary>
        /// <param name="text">Der Text der Enumeriert werden soll</param>
        public StringEnumerator(String text)
        {
            this.m_text = text;
            this.m_pos = -1;
        }
    }
}
