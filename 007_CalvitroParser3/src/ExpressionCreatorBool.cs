/*
 * Recognizes the two boolean keywords one character at a time and turns a completed keyword into a
 * constant boolean expression. The keywords are the translations of true.ToString() and
 * false.ToString() from the parser setting, and the first AddChar call loads them. Two flags
 * record which word still matches the characters read so far. AddChar refuses a character that
 * fits neither word. IsValid and Expression succeed only when the buffer length equals the length
 * of a word whose flag is still set. Each character is compared with the setting's
 * StringComparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Stellt einen ExpressionCreator bereit der boolsche Ausdrücke ewrtellen kann
    /// </summary>
    public class ExpressionCreatorBool : ExpressionCreator
    {
        /// <summary>
        /// Characters accepted so far. It is null until the first AddChar call, so IsValid returns
        /// false before any input.
        /// </summary>
        private StringBuilder m_sb;

        /// <summary>
        /// Stays true while every buffered character has matched the true keyword at the same
        /// index. The next field does the same for the false keyword.
        /// </summary>
        private Boolean m_truePossible;
        private Boolean m_falsePossible;

        /// <summary>
        /// Position of the first accepted character, or -1 until one is accepted.
        /// </summary>
        private Int32 m_startPos;

        /// <summary>
        /// Translated keywords, loaded on the first AddChar call rather than in the constructor.
        /// </summary>
        private String m_wordTrue;
        private String m_wordFalse;
      
        public override string[] Keywords
        {
            get
            {
                // Both words are translated again on each access rather than read from the fields,
                // which are set only once AddChar has run.
                return new string[] { m_parser.Setting.TranslateTo(true.ToString(),""), m_parser.Setting.TranslateTo(false.ToString(),"") };
            }
        }

        /// <summary>
        /// Tests c against the character at the next buffer index of each word that is still
        /// possible. A word that is already fully matched cannot accept another character. Example:
        /// if the words were "True" and "False" and the buffer were empty, 'f' is accepted through
        /// the false word only when the comparison ignores case.
        /// </summary>
        private Boolean AcceptChar(Char c)
        {
            Int32 sbPos = this.m_sb.Length;

            if (this.m_truePossible && this.m_wordTrue.Length > sbPos)
            {
                if (String.Equals(this.m_wordTrue[sbPos].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                    return true;
            }
            if (this.m_falsePossible && this.m_wordFalse.Length > sbPos)
            {
                if (String.Equals(this.m_wordFalse[sbPos].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Fügt ein Zeichen hinzu
        /// </summary>
        /// <param name="enumerator">Der Enumerator mit dem aktuellen Zeichen</param>
        public override bool AddChar(StringEnumerator enumerator)
        {
            if (m_wordTrue == null || m_wordFalse == null)
            {
                m_wordTrue = m_parser.Setting.TranslateTo(true.ToString(), "");
                m_wordFalse = m_parser.Setting.TranslateTo(false.ToString(), "");
            }

            Char c = enumerator.Current;
            if (this.m_sb == null)
                this.m_sb = new StringBuilder();

            //Falsch
            if (!AcceptChar(c))
            {
                // A refused character leaves the buffer, the flags and the start position
                // unchanged.
                return false;
            }

            this.m_sb.Append(c);

            if (this.m_startPos < 0)
                this.m_startPos = enumerator.Position;

            // Index of the character just appended, used to narrow each flag.
            Int32 sbPos = this.m_sb.Length - 1;

            // A flag is cleared when its word has a different character at this index. A word
            // shorter than the buffer keeps its flag, but IsValid and Expression compare lengths
            // exactly, so that word can no longer be reported. Example: with the words "True" and
            // "False", the input "T" clears the false flag and keeps the true flag; after "True"
            // the length 4 matches and IsValid succeeds.
            if (this.m_truePossible)
                this.m_truePossible = this.m_wordTrue.Length <= sbPos ||
                    String.Equals(this.m_wordTrue[sbPos].ToString(), c.ToString(), m_parser.Setting.StringComparison);

            if (this.m_falsePossible)
                this.m_falsePossible = this.m_wordFalse.Length <= sbPos ||
                    String.Equals(this.m_wordFalse[sbPos].ToString(), c.ToString(), m_parser.Setting.StringComparison);

            return true;
        }

        /// <summary>
        /// Gibt an, ob der Boolsche Ausdruck schon vollständig gültig ist
        /// </summary>
        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            if (this.m_sb == null)
                return false;

            // Lengths must match exactly, so a prefix such as "Tru" is not yet valid. exc is never
            // set here.
            if (this.m_truePossible && m_sb.Length == m_wordTrue.Length)
                return true;
            if (this.m_falsePossible && m_sb.Length == m_wordFalse.Length)
                return true;

            return false;
        }

        /// <summary>
        /// Gibt den Boolschen Ausdruck aus
        /// </summary>
        public override IExpression Expression
        {
            get
            {
                // Uses the same test as IsValid. Callers should check IsValid first, because any
                // other state throws.
                if (this.m_truePossible && m_sb.Length == m_wordTrue.Length)
                    return new ExpressionValue(true, typeof(Boolean));
                else if (this.m_falsePossible && m_sb.Length == m_wordFalse.Length)
                    return new ExpressionValue(false, typeof(Boolean));
                else
                    throw new Exception("Kein gültiger Boolscher Ausdruck");
                    
            }
        }

        public override System.Collections.Generic.IEnumerable<IIntellisenseItem> GetIntellisenseItems(out Boolean byOwnSolver)
        {
            byOwnSolver = false;
            // byOwnSolver is false, and both keywords are offered whatever has been typed.
            return new IIntellisenseItem[]{
                new IntellisenseItem(m_parser.Setting.TranslateTo(true.ToString(),""), IntellisenseTyp.Keyword),
                new IntellisenseItem(m_parser.Setting.TranslateTo(false.ToString(),""), IntellisenseTyp.Keyword)
            };
        }
        public override IHelpDescriptor HelpDescriptor
        {
            get
            {
                HelpDescriptor helpDescriptor = new HelpDescriptor("Boolsche Werte", new string[] { m_parser.Setting.TranslateTo(true.ToString(), ""), m_parser.Setting.TranslateTo(false.ToString(), "") }, "Boolsche Werte eingeben");
                helpDescriptor.Paragraphs.Add(new Paragraph("Syntax", m_parser.Setting.TranslateTo(true.ToString(), ""), "Der Wert für Wahr / Ja / An."));
                helpDescriptor.Paragraphs.Add(new Paragraph("Syntax", m_parser.Setting.TranslateTo(false.ToString(), ""), "Der Wert für Falsch / Nein / Aus."));
                return helpDescriptor;
            }
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von Calvitro.Parser3.ExpressionCreatorBool
        /// </summary>
        /// <param name="parser">Der zugrunde liegende Parser</param>
        public ExpressionCreatorBool(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            // The buffer stays null until the first character arrives. Both words start out
            // possible.
            m_sb = null;

            m_truePossible = true;
            m_falsePossible = true;
            m_startPos = -1;
        }
    }
}
