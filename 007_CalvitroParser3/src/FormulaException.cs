/*
 * Error raised for invalid formula text, carrying the start position and length of the offending
 * span so that the span can be marked.
 */
using System;

namespace Calvitro.Parser3
{
    [Serializable]
    public sealed class FormulaException : Exception
    {
        private int m_startPos;

        private int m_lenght;
        
        public int StartPos
        {
            get { return m_startPos; }
        }

        public int Lenght
        {
            get { return m_lenght; }
        }

        public FormulaException(string message, int startPos, int length)
            : base(message)
        {
            m_startPos = startPos;
            m_lenght = length;
        }
    }
}
