/*
 * Builds a floating-point literal one character at a time. It accepts digits, one exponent marker
 * with an optional sign, and the decimal and group separators of the parser's format provider.
 * AddChar asks AcceptChar whether the next character may extend the literal, appends it and
 * updates the exponent and separator flags. IsValid and Expression both go through Cache, which
 * parses the text with float.TryParse and keeps the value until another character is appended.
 * m_startPos records where the literal began, so a parse error can be reported at that position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3.Float
{
    class ExpressionCreatorNumberF : ExpressionCreator
    {
        /// <summary>
        /// Characters accepted so far; this whole text is what Cache hands to float.TryParse.
        /// </summary>
        private StringBuilder m_sb;
        /// <summary>
        /// Set once an E or e has been appended. From then on only a sign directly after the
        /// marker, or digits, are accepted.
        /// </summary>
        private bool m_isExponent;
        /// <summary>
        /// Becomes true once the decimal separator has been appended and is never cleared. After
        /// that, neither separator is accepted again.
        /// </summary>
        private bool m_hasSeperator;
        /// <summary>
        /// Parsed value, or null when the text has not been parsed since the last character was
        /// appended.
        /// </summary>
        private float? m_cachedValue;
        /// <summary>
        /// Stays -1 until the first character is accepted, then holds that character's enumerator
        /// position.
        /// </summary>
        private int m_startPos;

        public override string[] Keywords
        {
            get { return null; }
        }

        /// <summary>
        /// Judges c only against the flags and the buffered text. With "." as decimal separator,
        /// "1.5e-3" passes character by character: digit, separator, digit, marker after a digit,
        /// sign after the marker, digit. A second "." would be refused.
        /// </summary>
        private bool AcceptChar(char c)
        {
            // The exponent marker is accepted once and only directly after a digit, so "e5" and
            // "1.e5" both stop at the marker.
            if (c == 'E' || c == 'e')
            {
                if (m_isExponent)
                    return false;
                return m_sb.Length > 0 && char.IsDigit(m_sb[m_sb.Length - 1]);
            }

            // Inside the exponent part a sign is allowed only right after the marker. Every other
            // character must be a digit, so separators are never accepted there.
            if(m_isExponent)
            {
                if (c == '+' || c == '-')
                    if (m_sb.Length > 0)
                        if (m_sb[m_sb.Length - 1] == 'E' || m_sb[m_sb.Length - 1] == 'e')
                            return true;
                return char.IsDigit(c);
            }

            if (char.IsDigit(c))
                return true;

            // If the provider yields no NumberFormatInfo, only digits and exponent characters can
            // ever be accepted.
            NumberFormatInfo numFmt = m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
            if (numFmt != null)
            {
                int count = numFmt.NumberDecimalSeparator.Length;
                if (count == 1)
                {
                    if (c == numFmt.NumberDecimalSeparator[0])
                        return !m_hasSeperator && !m_isExponent;
                }
                else
                {
                    if (count <= m_sb.Length + 1)
                    {
                        string s = c + m_sb.ToString(m_sb.Length + 1 - count, count - 1);
                        if (s == numFmt.NumberDecimalSeparator)
                            return !m_hasSeperator && !m_isExponent;
                    }
                }


                // Group separators may repeat, but only before the decimal separator. Under en-US,
                // "1,000.5" is accepted, while a comma after the "." is refused.
                count = numFmt.NumberGroupSeparator.Length;
                if (count == 1)
                {
                    if (c == numFmt.NumberGroupSeparator[0])
                        return !m_hasSeperator && !m_isExponent;
                }
                else
                {
                    if (count <= m_sb.Length + 1)
                    {
                        string s = c + m_sb.ToString(m_sb.Length + 1 - count, count - 1);
                        if (s == numFmt.NumberGroupSeparator)
                            return !m_hasSeperator && !m_isExponent;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false and leaves all state unchanged when the character does not fit the
        /// literal.
        /// </summary>
        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            if (!AcceptChar(c))
                return false;

            // Only the first accepted character sets the start position.
            if (m_startPos < 0)
                m_startPos = enumerator.Position;

            // Any earlier parse is stale once the text grows, so Cache must parse again.
            m_cachedValue = null;

            m_sb.Append(c);

            if (c == 'E' || c == 'e')
                m_isExponent = true;

            // For a one-character separator the flag follows c itself. For a longer one, the
            // buffer's tail is compared after appending, so the flag is set on the separator's
            // last character.
            if (!m_hasSeperator)
            {
                NumberFormatInfo numFmt = m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
                if (numFmt != null)
                {
                    int count = numFmt.NumberDecimalSeparator.Length;
                    if (count == 1)
                    {
                        m_hasSeperator = c == numFmt.NumberDecimalSeparator[0];
                    }
                    else if (count <= m_sb.Length)
                    {
                        m_hasSeperator = m_sb.ToString(m_sb.Length - count, count) == numFmt.NumberDecimalSeparator;
                    }
                }
            }

            return true;
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get { return null; }
        }

        /// <summary>
        /// Returns Cache's result. A text that float.TryParse rejects yields false with exc left
        /// null; exc is filled only if Cache throws, and it then spans the buffer from m_startPos.
        /// </summary>
        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            try
            {
                return Cache();
            }
            catch (Exception ex)
            {
                exc = new FormulaException(ex.Message, m_startPos, m_sb.Length);
                return false;
            }
        }

        /// <summary>
        /// Parses first, so the value reflects every appended character. The value is null if
        /// parsing failed. The exponent flag is passed on with it.
        /// </summary>
        public override IExpression Expression
        {
            get
            {
                Cache();
                return new ExpressionNumber(m_cachedValue, false, m_isExponent, NumberType.None);
            }
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            return new IIntellisenseItem[0];
        }

        /// <summary>
        /// Returns true at once when a value is cached. NumberStyles.Float together with
        /// AllowThousands lets the group separators that AcceptChar admits through, so "1,000.5"
        /// under en-US gives 1000.5.
        /// </summary>
        private bool Cache()
        {
            if (m_cachedValue != null)
                return true;

            string t = m_sb.ToString();

            float value;
            if(float.TryParse(t, NumberStyles.Float | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider, out value))
            {
                m_cachedValue = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts with an empty buffer, no flags set, no cached value, and -1 meaning no character
        /// has been accepted yet.
        /// </summary>
        public ExpressionCreatorNumberF(Parser parser, IList<IVariable> variables) : base(parser, variables)
        {
            m_sb = new StringBuilder();
            m_isExponent = false;
            m_hasSeperator = false;
            m_cachedValue = null;
            m_startPos = -1;
        }
    }
}
