/*
 * Collects the characters of a numeric literal and converts them to a typed value. AcceptChar
 * decides whether the next character can extend the literal without changing any state. AddChar
 * repeats the suffix test so that letters go into a separate suffix; otherwise it appends to the
 * buffer and updates the hex, exponent and decimal-separator flags. Cache parses the buffer once
 * into m_cachedValue, and both IsValid and the Expression getter rely on it. The hex marker, the
 * suffix table and the number format all come from the parser's settings, so the accepted syntax
 * follows them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Globalization;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorNumber : ExpressionCreator
    {
        /// <summary>
        /// Holds the digits, hex marker, separators and exponent characters of the literal; suffix
        /// characters are kept out of it.
        /// </summary>
        private StringBuilder m_sb;
        /// <summary>
        /// Position of the first accepted character, -1 until then; IsValid uses it as the start of
        /// an error.
        /// </summary>
        private int m_startPos;
        /// <summary>
        /// Set once the buffer equals the hex marker; from then on only hex digits or suffix
        /// letters are accepted.
        /// </summary>
        private bool m_isHexString;
        /// <summary>
        /// Set by the first E or e outside hex mode; after it, only a sign directly after the E, or
        /// digits, may follow.
        /// </summary>
        private bool m_isExponent;
        /// <summary>
        /// True once a decimal separator has been appended; group separators do not set it. Without
        /// a suffix, it forces parsing as a double.
        /// </summary>
        private bool m_hasSeperator;
        /// <summary>
        /// Parsed result of the buffer; null until Cache runs and again after any new character.
        /// </summary>
        private object m_cachedValue;
        /// <summary>
        /// Suffix characters typed so far; while typing, this may be only the start of a configured
        /// suffix.
        /// </summary>
        private string m_suffix;
        /// <summary>
        /// Type chosen by a complete suffix, set by Cache; None when there is no suffix.
        /// </summary>
        private NumberType m_numberTypeSuffix;

        public override string[] Keywords
        {
            get
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Tests whether c may extend the literal. The checks run in order of priority: suffix, hex
        /// marker, hex digits, exponent, digits, then decimal and group separators.
        /// </summary>
        private bool AcceptChar(char c)
        {
            // A letter, or any character once a suffix has begun, is tested as a suffix first. It
            // needs a number before it and must keep the suffix text a case-insensitive prefix of
            // some configured suffix, so a partly typed suffix is accepted. Because this runs
            // before the hex test, a letter that can start a suffix is taken as suffix even after
            // hex digits.
            if (Char.IsLetter(c) || m_suffix.Length > 0)
            {
                if (m_sb.Length > 0)
                {
                    var l = m_sb[m_sb.Length - 1];
                    if (m_suffix.Length > 0 || Char.IsDigit(l) || (m_isHexString && IsHexChar(l)))
                    {
                        var s = m_suffix + c;
                        foreach (var value in m_parser.Setting.NumberSuffixDictionary.Values)
                        {
                            if (value.Length >= s.Length && string.Equals(s, value.Substring(0, s.Length), StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // While the buffer is still a prefix of the hex marker, the marker's next character is
            // accepted; for example, with marker "0x", a '0' followed by 'x' passes here.
            if (!m_isHexString && m_sb.Length < m_parser.Setting.HexMarker.Length)
            {
                var b = true;
                for (var l = 0; l < m_sb.Length; l++)
                {
                    if (m_sb[l] != m_parser.Setting.HexMarker[l])
                    {
                        b = false;
                        break;
                    }
                }
                if (b && c == m_parser.Setting.HexMarker[m_sb.Length])
                {
                    return true;
                }
            }

            if (m_isHexString)
            {
                return IsHexChar(c);
            }

            // An exponent needs a digit directly before it and may appear only once.
            if (c == 'E' || c == 'e')
            {
                return !m_isExponent && m_sb.Length > 0 && Char.IsDigit(m_sb[m_sb.Length - 1]);
            }

            // Inside the exponent only digits are allowed, plus one sign directly after the E, as
            // in "1e-5".
            if (m_isExponent)
            {
                if (c == '+' || c == '-')
                {
                    if (m_sb.Length > 0)
                    {
                        if (m_sb[m_sb.Length - 1] == 'E' || m_sb[m_sb.Length - 1] == 'e')
                        {
                            return true;
                        }
                    }
                }

                return Char.IsDigit(c);
            }



            if (Char.IsDigit(c))
            {
                return true;
            }

            // Separators come from the format provider's NumberFormatInfo; when it yields none, no
            // separator is accepted.
            var nfi = m_parser.Setting.FormatProvider.GetFormat(typeof (NumberFormatInfo)) as NumberFormatInfo;
            if (nfi != null)
            {
                var d = nfi.NumberDecimalSeparator.Length;
                // A one-character decimal separator is accepted only once and never inside the
                // exponent.
                if (d== 1)
                {
                    if (c == nfi.NumberDecimalSeparator[0])
                    {
                        return !m_hasSeperator && !m_isExponent;
                    }
                }
                else if (d <= m_sb.Length + 1)
                {
                    if ((c + m_sb.ToString(m_sb.Length + 1 - d, d - 1)) == nfi.NumberDecimalSeparator)
                    {
                        return !m_hasSeperator && !m_isExponent;
                    }
                }

                // Group separators follow the same rule and are also refused in hex mode. They
                // never set m_hasSeperator, so a literal that uses only group separators still
                // goes to the integer parsers.
                var g = nfi.NumberGroupSeparator.Length;
                if (g == 1)
                {
                    if (c == nfi.NumberGroupSeparator[0])
                    {
                        return !m_hasSeperator && !m_isExponent && !m_isHexString;
                    }
                }
                else if (g <= m_sb.Length + 1)
                {
                    if ((c + m_sb.ToString(m_sb.Length + 1 - g, g - 1)) == nfi.NumberGroupSeparator)
                    {
                        return !m_hasSeperator && !m_isExponent  && !m_isHexString;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts whatever Char.IsDigit accepts, plus the letters A to F in either case.
        /// </summary>
        private bool IsHexChar(char c)
        {
            if (Char.IsDigit(c))
            {
                return true;
            }
            if (c >= 'A' && c <= 'F')
            {
                return true;
            }
            if (c >= 'a' && c <= 'f')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes c only if AcceptChar allows it. It then files c either into the suffix or into
        /// the buffer and updates the mode flags.
        /// </summary>
        public override bool AddChar(StringEnumerator enumerator)
        {
            var c = enumerator.Current;

            if (!AcceptChar(c))
            {
                return false;
            }

            // The first accepted character fixes the start of the literal for error reporting.
            if (m_startPos < 0)
            {
                m_startPos = enumerator.Position;
            }

            // Any new character invalidates the parsed value, so the next Cache call parses again.
            m_cachedValue = null;

            // This is the same suffix test as in AcceptChar. A suffix character returns here
            // without being appended, which keeps the buffer parseable as a number.
            if (Char.IsLetter(c) || m_suffix.Length > 0)
            {
                if (m_sb.Length > 0)
                {
                    var l = m_sb[m_sb.Length - 1];
                    if (m_suffix.Length > 0 || Char.IsDigit(l) || (m_isHexString && IsHexChar(l)))
                    {
                        var s = m_suffix + c;
                        foreach (var value in m_parser.Setting.NumberSuffixDictionary.Values)
                        {
                            if (value.Length >= s.Length && string.Equals(s, value.Substring(0, s.Length), StringComparison.CurrentCultureIgnoreCase))
                            {
                                m_suffix = s;
                                return true;
                            }
                        }
                    }
                }
            }

            m_sb.Append(c);
            // In hex mode, E and e are plain hex digits, not an exponent.
            if (!m_isHexString)
            {
                if (c == 'E' || c == 'e')
                {
                    m_isExponent = true;
                }
            }
            // The marker is detected only when the buffer has exactly its length and content, so
            // it must open the literal. The marker characters stay in the buffer that Cache
            // converts.
            if (m_sb.Length == m_parser.Setting.HexMarker.Length)
            {
                if (m_sb.ToString() == m_parser.Setting.HexMarker)
                {
                    m_isHexString = true;
                }
            }

            // This runs only until the first decimal separator; after that the flag stays true.
            if (!m_hasSeperator)
            {
                var nfi = m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
                if (nfi != null)
                {
                    var d = nfi.NumberDecimalSeparator.Length;
                    if (d == 1)
                    {
                        m_hasSeperator = c == nfi.NumberDecimalSeparator[0];
                    }
                    else if (d <= m_sb.Length)
                    {
                        // A multi-character decimal separator is recognised when the end of the
                        // buffer spells it out.
                        m_hasSeperator = (m_sb.ToString(m_sb.Length - d, d) == nfi.NumberDecimalSeparator);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs Cache and turns any parse or conversion exception into a FormulaException spanning
        /// the buffer from m_startPos; suffix characters are not counted in the length. An empty
        /// buffer, or an integer too large for every integer type, returns false with exc left
        /// null.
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

        public override IExpression Expression
        {
            get
            {
                // Unlike in IsValid, exceptions from Cache are not caught here.
                Cache();
                return new ExpressionNumber(m_cachedValue, m_isHexString, m_isExponent, m_numberTypeSuffix);
            }
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            return new IIntellisenseItem[0];
        }

        /// <summary>
        /// Parses the buffer once and stores the result. It returns true when m_cachedValue is set,
        /// false when the buffer is empty or no integer type fits, and throws for unparseable text
        /// or an unknown suffix.
        /// </summary>
        private bool Cache()
        {
            if (m_cachedValue != null)
            {
                return true;
            }
            if (m_sb.Length == 0)
            {
                return false;
            }
            
            var val = m_sb.ToString();

            m_numberTypeSuffix = NumberType.None;
            // With a suffix, the type comes from the dictionary entry whose value equals the
            // suffix exactly, ignoring case. A suffix that is only the start of an entry reaches
            // the throw after the loop.
            if (m_suffix.Length > 0)
            {
                foreach (var kvp in m_parser.Setting.NumberSuffixDictionary)
                {
                    if (string.Equals(m_suffix, kvp.Value, StringComparison.CurrentCultureIgnoreCase))
                    {
                        var suf = kvp.Key;
                        m_numberTypeSuffix = suf;
                        // Hex literals allow only the integer suffixes and are converted with base
                        // 16; Float, Double and Decimal fall to the default branch and throw.
                        if (m_isHexString)
                        {
                            switch (suf)
                            {
                                case NumberType.Byte:
                                    m_cachedValue = Convert.ToByte(val, 16);
                                    return true;
                                case NumberType.SByte:
                                    m_cachedValue = Convert.ToSByte(val, 16);
                                    return true;
                                case NumberType.Short:
                                    m_cachedValue = Convert.ToInt16(val, 16);
                                    return true;
                                case NumberType.UShort:
                                    m_cachedValue = Convert.ToUInt16(val, 16);
                                    return true;
                                case NumberType.Int:
                                    m_cachedValue = Convert.ToInt32(val, 16);
                                    return true;
                                case NumberType.UInt:
                                    m_cachedValue = Convert.ToUInt32(val, 16);
                                    return true;
                                case NumberType.Long:
                                    m_cachedValue = Convert.ToInt64(val, 16);
                                    return true;
                                case NumberType.ULong:
                                    m_cachedValue = Convert.ToUInt64(val, 16);
                                    return true;
                                default:
                                    throw new Exception(string.Format("Unbekannter Suffix {0}", m_suffix));
                            }
                        }

                        // Integer types accept a sign and thousands separators through the
                        // settings' format provider, while the floating types use Parse with that
                        // provider. Overflow, such as "300" with the Byte suffix, throws, and
                        // IsValid reports it.
                        switch (suf)
                        {
                            case NumberType.Byte:
                                m_cachedValue = Byte.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;
                            case NumberType.SByte:
                                m_cachedValue = SByte.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;

                            case NumberType.Short:
                                m_cachedValue = Int16.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;
                            case NumberType.UShort:
                                m_cachedValue = UInt16.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;

                            case NumberType.Int:
                                m_cachedValue = Int32.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;
                            case NumberType.UInt:
                                m_cachedValue = UInt32.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;

                            case NumberType.Long:
                                m_cachedValue = Int64.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;
                            case NumberType.ULong:
                                m_cachedValue = UInt64.Parse(val, NumberStyles.Integer | NumberStyles.AllowThousands, m_parser.Setting.FormatProvider);
                                return true;

                            case NumberType.Float:
                                m_cachedValue = Single.Parse(val, m_parser.Setting.FormatProvider);
                                return true;
                            case NumberType.Double:
                                m_cachedValue = double.Parse(val, m_parser.Setting.FormatProvider);
                                return true;
                            case NumberType.Decimal:
                                m_cachedValue = Decimal.Parse(val, m_parser.Setting.FormatProvider);
                                return true;
                            default:
                                throw new Exception(string.Format("Unbekannter Suffix {0}", m_suffix));
                        }
                    }
                }
                throw new Exception(string.Format("Unbekannter Suffix {0}", m_suffix));
            }


            // Without a suffix, a hex literal is always read as Int32.
            if (m_isHexString)
            {
                m_cachedValue = Convert.ToInt32(val, 16);
                return true;
            }

            // An exponent or a decimal separator makes the value a double.
            if (m_isExponent || m_hasSeperator)
            {
                m_cachedValue = double.Parse(val, m_parser.Setting.FormatProvider);
                return true;
            }

            // Plain integers take the first of Int32, UInt32, Int64 and UInt64 that can hold them.
            // For example, "10" gives an int, "3000000000" exceeds 2147483647 but fits a uint, and
            // "5000000000" gives a long.
            var formatStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands;
            
            int retval;
            if (Int32.TryParse(val, formatStyle, m_parser.Setting.FormatProvider, out retval))
            {
                m_cachedValue = retval;
                return true;
            }

            UInt32 retvalU32;
            if (UInt32.TryParse(val, formatStyle, m_parser.Setting.FormatProvider, out retvalU32))
            {
                m_cachedValue = retvalU32;
                return true;
            }

            Int64 retvalL;
            if (Int64.TryParse(val, formatStyle, m_parser.Setting.FormatProvider, out retvalL))
            {
                m_cachedValue = retvalL;
                return true;
            }

            UInt64 retvalLU;
            if (UInt64.TryParse(val, formatStyle, m_parser.Setting.FormatProvider, out retvalLU))
            {
                m_cachedValue = retvalLU;
                return true;
            }


            // A number too large even for UInt64 is reported as invalid, without an exception.
            return false;
        }

        /// <summary>
        /// Builds the help text for numbers from the current decimal separator and the configured
        /// suffix of each number type, so the examples match the active settings.
        /// </summary>
        public override IHelpDescriptor HelpDescriptor
        {
            get
            {
                var nfi = m_parser.Setting.FormatProvider.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;
                return new HelpDescriptor("Zahlendefinitionen", new string[0],
                    "Beschreibung der Zahlendefinitionen",
                    "Zahlen können auf alle üblichen Arten eingegeben werden."
                    + " Das Dezimaltrennzeichen ist " + nfi.NumberDecimalSeparator + " . Per Suffix können auch explizit Zahlentypen festgelegt werden."
                    )
                {
                    Paragraphs =
                    {
                        new Paragraph("Beispiel", "1 / 2", "Achtung! Beim Rechnen mit Ganzzahlen, kommt immer eine Ganzzahl heraus. Hier 0!"),
                        new Paragraph("Beispiel", "1" + nfi.NumberDecimalSeparator + "0 / 2", "Ergebnis: 0,5"),
                        new Paragraph("Beispiel", "10", "Typ Int32"),
                        new Paragraph("Beispiel", "0123456789012345", "Typ Int64"),
                        new Paragraph("Beispiel", "10,0", "Typ Double"),
                        new Paragraph("Beispiel", "1,34e12", "Typ Double"),
                        new Paragraph("Beispiel", "1,34+e12", "Typ Double"),
                        new Paragraph("Beispiel", "1,34e-12", "Typ Double"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Byte), "Typ Byte -> 8 Bit Ganzzahl ohne Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.SByte), "Typ SByte -> 8 Bit Ganzzahl mit Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Short), "Typ Int16 -> 16 Bit Ganzzahl mit Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.UShort), "Typ UInt16 -> 16 Bit Ganzzahl ohne Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Int), "Typ Int32 -> 32 Bit Ganzzahl mit Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.UInt), "Typ UInt32 -> 32 Bit Ganzzahl ohne Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Long), "Typ Int64 -> 64 Bit Ganzzahl mit Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.ULong), "Typ UInt64 -> 64 Bit Ganzzahl ohne Vorzeichen"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Float), "Typ Float -> 32 Bit Gleitkommazahl"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Double), "Typ Double -> 64 Bit Gleitkommazahl"),
                        new Paragraph("Beispiel", "2"+m_parser.Setting.GetNumberSuffix(NumberType.Decimal), "Typ Decimal -> 128 Bit Gleitkommazahl"),

                    }

                }

                ;
            }
        }
        /// <summary>
        /// An empty suffix and a start position of -1 mark that nothing has been read yet; the
        /// suffix checks rely on m_suffix never being null.
        /// </summary>
        public ExpressionCreatorNumber(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_sb = new StringBuilder();
            m_isHexString = false;
            m_isExponent = false;
            m_hasSeperator = false;
            m_cachedValue = null;
            m_suffix = "";
            m_startPos = -1;
        }
    }
}
