/*
 * Recognizes the null keyword, in its translated form, one character at a time and produces an
 * ExpressionNull once the keyword is complete. AddChar compares each character with the keyword
 * under the parser's string comparison and refuses a mismatch or any character past the end.
 * IsValid holds only when the whole keyword has been matched. The keyword list, the intellisense
 * item and the help text all use the same translation.
 */
using System;
using System.Collections.Generic;
using Calvitro.Parser3.Objects;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    public class ExpressionCreatorNull : ExpressionCreator
    {
        #region fields

        /// <summary>
        /// The translated keyword, fetched lazily on the first AddChar. It stays null until then,
        /// which keeps IsValid false.
        /// </summary>
        private string m_nullTranslated;
        /// <summary>
        /// The number of keyword characters matched so far, which is also the index of the next
        /// expected character.
        /// </summary>
        private int m_zeichenCounter;

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public override string[] Keywords
        {
            get
            {
                return new string[]{
                    m_parser.Setting.TranslateTo("null", string.Empty)};
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enumerator"></param>
        /// <returns></returns>
        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            if (m_nullTranslated == null)
            {
                m_nullTranslated = m_parser.Setting.TranslateTo("null", string.Empty);
            }
            // Once the keyword is complete, every further character is refused. For example, with
            // a four-letter keyword and a counter of 4, the next character returns false.
            if (m_zeichenCounter >= m_nullTranslated.Length)
                return false;

            // Characters are compared as one-character strings, so the parser's StringComparison
            // decides whether case matters.
            if (false == string.Equals(m_nullTranslated[m_zeichenCounter].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                return false;
            
            m_zeichenCounter++;
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="exc"></param>
        /// <returns></returns>
        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            // Partial input, such as 2 of 4 characters matched, is not valid, but exc stays null
            // because no error is reported.
            return m_nullTranslated != null &&  m_nullTranslated.Length == m_zeichenCounter;
        }

        /// <summary>
        /// 
        /// </summary>
        public override IExpression Expression
        {
            get 
            {
                return new ExpressionNull();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="byOwnSolver"></param>
        /// <returns></returns>
        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            return new IIntellisenseItem[]{
                new IntellisenseItem(m_parser.Setting.TranslateTo("null", string.Empty), IntellisenseTyp.Keyword)
                };
        }

        /// <summary>
        /// 
        /// </summary>
        public override IHelpDescriptor HelpDescriptor
        {
            get 
            {
                HelpDescriptor hd = new HelpDescriptor(
                    m_parser.Setting.TranslateTo("null", string.Empty),
                    new string[]{m_parser.Setting.TranslateTo("null", string.Empty)},
                    "Ausdruck für Leer.",
                    "Machmal muss man prüfen, ob einen Ausdruck einen leeren Wert zurückgibt. Dafür benötigt man einen anderen leeren Ausdruck zum vergleichen. Diesen erhält man mit '" + m_parser.Setting.TranslateTo("null", string.Empty) + "'.");

                // The example text has two lines: an assignment, and a comparison built from the
                // equality operator's name and the translated keyword.
                hd.Paragraphs.Add(new Paragraph(
                    "Beispiel",
                    "a " + '=' + " 12" + "\na " + new OperatorEquality().Name + " " + m_parser.Setting.TranslateTo("null", string.Empty),
                    "Da a nicht leer ist, wird False zurückgegeben."));
                return hd;
            }
        }

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parser"></param>
        /// <param name="variables"></param>
        public ExpressionCreatorNull(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
        }

        #endregion
    }
}
