/*
 * Reads a quoted string literal character by character and unescapes it into m_sb. An optional
 * prefix character switches escape handling off, and the configured string character opens and
 * closes the literal. The escape character introduces a literal escape character, a literal string
 * character, or a key from the settings' replacement table. m_length counts every consumed source
 * character, including delimiters and escapes, so IsValid can mark the whole unclosed span.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorString : ExpressionCreator
    {
        private StringBuilder m_sb;

        private bool m_started;
        private bool m_ended;
        /// <summary>
        /// Set after an escape character, so that the next character is interpreted rather than
        /// taken literally.
        /// </summary>
        private bool m_escapded;
        /// <summary>
        /// Set by the prefix character. The escape character then counts as ordinary text, and the
        /// next string character always closes the literal.
        /// </summary>
        private bool m_ignoreEscapeChar;
        private int m_startPos;
        private int m_length;

        public override string[] Keywords
        {
            get
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Before the opening character, only the string character, or the prefix once, is
        /// accepted; after that, everything is accepted until the closing character.
        /// </summary>
        private bool AcceptChar(char c)
        {
            if (!m_started)
            {
                return c == m_parser.Setting.StringChar || (!m_ignoreEscapeChar && c == m_parser.Setting.StringIgnoreEscapeChar);

            }

            return !m_ended;
        }

        public override bool AddChar(StringEnumerator enumerator)
        {
            var c = enumerator.Current;

            if (!AcceptChar(c))
            {
                return false;
            }

            if (m_startPos < 0)
            {
                m_startPos = enumerator.Position;
            }

            m_length++;

            // The prefix returns without starting the literal, so the opening string character
            // must still follow.
            if (!m_started)
            {
                if (c == m_parser.Setting.StringIgnoreEscapeChar)
                {
                    m_ignoreEscapeChar = true;
                }
                else if (c == m_parser.Setting.StringChar)
                {
                    m_started = true;
                }
                else
                {
                    throw new FormatException("Interner Fehler: Zeichenkette ohne Eröffung");
                }

                return true;
            }

            if (m_ended)
            {
                throw new FormatException("Interner Fehler: Hinzufügen zur Zeichenkette nach Schließen");
            }

            // With escapes ignored this branch never runs, so a string character cannot be
            // embedded in such a literal.
            if (!m_escapded && !m_ignoreEscapeChar && c == m_parser.Setting.StringEscapeChar)
            {
                m_escapded = true;
                return true;
            }

            if (!m_escapded && c == m_parser.Setting.StringChar)
            {
                m_ended = true;
                return true;
            }

            // An escaped escape character or string character falls through and is appended as it
            // is. Any other character must be a key in StringExcapeReplaces, whose value is
            // appended instead; otherwise an exception is thrown.
            if (m_escapded)
            {
                m_escapded = false;
                if (c != m_parser.Setting.StringEscapeChar && c != m_parser.Setting.StringChar)
                {
                    string replace;
                    if (m_parser.Setting.StringExcapeReplaces.TryGetValue(c, out replace))
                    {
                        m_sb.Append(replace);
                        return true;
                    }
                    else
                    {
                        throw new Exception(string.Format("Unerwartetes Zeichen nach dem Escape-Zeichen {0}: {1}", m_parser.Setting.StringEscapeChar, c));
                    }
                }
            }

            m_sb.Append(c);
            return true;

        }

        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            // An unclosed literal is reported from its start across all consumed characters; a
            // creator that never started returns false with exc null.
            if (m_started && !m_ended)
            {
                exc = new FormulaException("Nicht geschlossene Zeichenkette", m_startPos, m_length);
                return false;
            }

            return m_ended;
        }

        public override IExpression Expression
        {
            get
            {
                return new ExpressionString(m_sb.ToString());
            }
        }



        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            return new IIntellisenseItem[0];
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get 
            {
                var hd = new HelpDescriptor("Zeichenketten",
                    new string[]{ m_parser.Setting.StringChar.ToString()},
                    "Zeichenketten werden mit dem einschließenden Zeichen " + m_parser.Setting.StringChar + " definiert.",
                    null)

                {
                    Paragraphs =
                    {
                        new Paragraph("Beispiel", "a " + '=' + " " + m_parser.Setting.StringChar + "Hier ist der Text"  + m_parser.Setting.StringChar,"Die Variable a wird erstellt und ihr der Wert 'Hier ist der Text' zugewiesen."),
                    }
                }


                ;
                return hd;
            }
        }

        public ExpressionCreatorString(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_started = m_ended = m_escapded = m_ignoreEscapeChar = false;
            m_sb = new StringBuilder();
            m_startPos = -1;
            m_length = 0;
        }

    }
}
