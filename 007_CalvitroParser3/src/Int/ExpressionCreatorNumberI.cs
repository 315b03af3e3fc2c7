/*
 * Builds an integer literal one character at a time. A literal is decimal, with digits and the
 * format provider's group separator, or hexadecimal once the buffer equals the settings'
 * HexMarker; after that only hex digits are accepted. AddChar asks AcceptChar, appends, and
 * switches to hex mode when the marker is complete. IsValid and Expression parse through Cache,
 * which keeps the int until another character is appended. Parse failures surface as exceptions,
 * and IsValid turns them into a FormulaException at the literal's start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3.Int
{
    class ExpressionCreatorNumberI : ExpressionCreator
    {
        private StringBuilder m_sb;
        /// <summary>
        /// Set when the buffer text equals HexMarker. The marker stays in the buffer that Cache
        /// parses with base 16.
        /// </summary>
        private bool m_isHexString;
        private int? m_cachedValue;
        private int m_startPos;

        public override string[] Keywords
        {
            get { return null; }
        }

        /// <summary>
        /// While the buffer is shorter than the marker, c is accepted if the buffered text matches
        /// the marker so far and c is its next character. With a two-character marker, the first
        /// character must equal marker[0] and the second marker[1]; a digit that matches the marker
        /// is taken either way.
        /// </summary>
        private bool AcceptChar(char c)
        {
            if (!m_isHexString)
            {
                if (m_sb.Length < m_parser.Setting.HexMarker.Length)
                {
                    bool ok = true;
                    for (int iii = 0; iii < m_sb.Length; iii++)
                    {
                        if (m_sb[iii] != m_parser.Setting.HexMarker[iii])
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (ok && c == m_parser.Setting.HexMarker[m_sb.Length])
                        return true;
                }
            }

            // In hex mode only 0-9, A-F and a-f are accepted.
            if (m_isHexString)
                return IsHexChar(c);

            if (char.IsDigit(c))
                return true;

            // No decimal separator is ever accepted, but the group separator may repeat in a
            // decimal literal.
            NumberFormatInfo numFmt = m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;

            if (numFmt != null)
            {
                int count = numFmt.NumberGroupSeparator.Length;
                if (count == 1)
                {
                    if (c == numFmt.NumberGroupSeparator[0])
                        return !m_isHexString;
                }
                else
                {
                    if (count <= m_sb.Length + 1)
                    {
                        string s = c + m_sb.ToString(m_sb.Length + 1 - count, count - 1);
                        if (s == numFmt.NumberGroupSeparator)
                            return !m_isHexString;
                    }
                }
            }

            return false;
        }

        private bool IsHexChar(char c)
        {
            if (char.IsDigit(c))
                return true;
            if (c >= 'A' && c <= 'F')
                return true;
            if (c >= 'a' && c <= 'f')
                return true;
            return false;
        }

        /// <summary>
        /// Returns false and leaves the state unchanged for a character that does not fit.
        /// </summary>
        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            if (!AcceptChar(c))
                return false;

            if (m_startPos < 0)
                m_startPos = enumerator.Position;

            m_cachedValue = null;

            m_sb.Append(c);

            // The length check makes the marker comparison happen only once, at the moment the
            // buffer could equal the marker.
            if (m_sb.Length == m_parser.Setting.HexMarker.Length)
                if (m_sb.ToString() == m_parser.Setting.HexMarker)
                    m_isHexString = true;

            return true;
        }

        /// <summary>
        /// Cache throws for text that cannot be parsed, such as a decimal value beyond int range.
        /// The exception becomes a FormulaException covering the buffer from m_startPos.
        /// </summary>
        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            try
            {
                Cache();
                return true;
            }
            catch (Exception ex)
            {
                exc = new FormulaException(ex.Message, m_startPos, m_sb.Length);
                return false;
            }
        }

        /// <summary>
        /// If parsing fails, Cache's exception propagates before .Value is read. The hex flag
        /// travels with the value.
        /// </summary>
        public override IExpression Expression
        {
            get
            {
                Cache();
                return new ExpressionNumber(m_cachedValue.Value, m_isHexString, false, NumberType.None);
            }
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get { return null; }
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            return new IIntellisenseItem[0];
        }

        /// <summary>
        /// Convert.ToInt32 with base 16 reads the digits as a 32-bit pattern, so FFFFFFFF gives -1.
        /// Decimal text goes through int.Parse with AllowThousands, so "1,000" under en-US gives
        /// 1000.
        /// </summary>
        private void Cache()
        {
            if (m_cachedValue != null)
                return;

            string t = m_sb.ToString();
            if (m_isHexString)
            {
                m_cachedValue = Convert.ToInt32(t, 16);
                return;
            }

            m_cachedValue = int.Parse(t, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
        }

        /// <summary>
        /// Starts with an empty buffer in decimal mode, with -1 meaning no character has been
        /// accepted yet.
        /// </summary>
        public ExpressionCreatorNumberI(Parser parser, IList<IVariable> variables) : base(parser, variables)
        {
            m_sb = new StringBuilder();
            m_isHexString = false;
            m_cachedValue = null;
            m_startPos = -1;
        }
    }
}
