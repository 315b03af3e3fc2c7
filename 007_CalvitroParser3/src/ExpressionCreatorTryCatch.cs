/*
 * Recognizes a "try <expression> catch <expression>" construct one character at a time, using the
 * keywords translated by the parser settings. AddChar advances through four stages in order: match
 * the try word, feed characters to a Solver for the try body, match the catch word, and feed
 * characters to a second Solver for the handler. It returns true while it consumes a character and
 * false once it rejects one. IsValid checks the same stages in the same order. Expression may only
 * be read after IsValid succeeds, because it uses both solvers' results.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorTryCatch : ExpressionCreator
    {
        /// <summary>
        /// Filled on the first AddChar call and reused afterwards. IsValid relies on AddChar having
        /// run, because it reads m_wordTryTranslated.
        /// </summary>
        private string m_wordTryTranslated;
        private string m_wordCatchTranslated;

        /// <summary>
        /// The number of keyword characters matched so far. A keyword is complete when its counter
        /// equals the translated word's length.
        /// </summary>
        private int m_zählerTry;
        private int m_zählerCatch;

        /// <summary>
        /// Set when the corresponding solver first refuses a character, which marks the end of that
        /// expression.
        /// </summary>
        private bool m_expressionTryEnded;
        private bool m_expressionCatchEnded;

        private Solver m_solverExpressionTry;
        private Solver m_solverExpressionCatch;

        /// <summary>
        /// -1 means no character has been seen yet. Error spans are computed as m_currentPos -
        /// m_startPos + 1, so start 10 and current 14 give a length of 5.
        /// </summary>
        private int m_startPos = -1;
        private int m_currentPos;


        public override string[] Keywords
        {
            get
            {
                return new string[]
                {
                    m_parser.Setting.TranslateTo("try"),
                    m_parser.Setting.TranslateTo("catch")
                };
            }
        }

        public override bool AddChar(StringEnumerator enumerator)
        {
            if (m_wordTryTranslated == null || m_wordCatchTranslated == null)
            {
                m_wordTryTranslated = m_parser.Setting.TranslateTo("try");
                m_wordCatchTranslated = m_parser.Setting.TranslateTo("catch");
            }
            char charCurrent = enumerator.Current;
            if (m_startPos < 0)
                m_startPos = enumerator.Position;
            m_currentPos = enumerator.Position;

            if (m_zählerTry < m_wordTryTranslated.Length)
            {
                // A character matches either exactly or by comparing one-character strings with
                // the configured StringComparison, so an ignore-case setting accepts "TRY" for
                // "try".
                if (m_wordTryTranslated[m_zählerTry] == charCurrent
                    || string.Equals(m_wordTryTranslated[m_zählerTry].ToString(), charCurrent.ToString(),
                        m_parser.Setting.StringComparison))
                {
                    m_zählerTry++;
                    return true;
                }
                // A mismatch before the keyword is complete rejects the input at this point.
                return false;
            }
            if (!m_expressionTryEnded)
            {
                if (m_solverExpressionTry == null)
                {
                    m_solverExpressionTry = new Solver(m_parser, Variables);
                }
                if (m_solverExpressionTry.AddChar(enumerator))
                {
                    return true;
                }
                // The solver refused this character, so the try body has ended. The same character
                // then falls through and is tested as the possible start of the catch keyword. An
                // invalid try body stops recognition here.
                m_expressionTryEnded = true;
                FormulaException exc;
                if (!m_solverExpressionTry.IsValid(out exc))
                    return false;
            }
            if (m_zählerCatch < m_wordCatchTranslated.Length)
            {
                // Whitespace is skipped only before the first letter of the catch keyword. Once
                // matching has started, a space breaks it.
                if (m_zählerCatch == 0 && m_parser.Setting.WhiteChars.Contains(charCurrent))
                    return true;
                if (m_wordCatchTranslated[m_zählerCatch] == charCurrent
                    || string.Equals(m_wordCatchTranslated[m_zählerCatch].ToString(), charCurrent.ToString(),
                        m_parser.Setting.StringComparison))
                {
                    m_zählerCatch++;
                    return true;
                }
                return false;
            }
            if (!m_expressionCatchEnded)
            {
                if (m_solverExpressionCatch == null)
                {
                    m_solverExpressionCatch = new Solver(m_parser, Variables);
                }
                if (m_solverExpressionCatch.AddChar(enumerator))
                {
                    return true;
                }
                // The character refused by the handler solver ends the construct, and the method
                // returns false below.
                m_expressionCatchEnded = true;
            }

            return false;
        }



        public override bool IsValid(out FormulaException exc)
        {
            // An unfinished try keyword yields false with exc left null, so no error position is
            // reported.
            if (m_zählerTry < m_wordTryTranslated.Length)
            {
                exc = null;
                return false;
            }
            if (m_solverExpressionTry == null)
            {
                exc = new FormulaException("Ausdruck Fehlt", m_startPos, m_currentPos - m_startPos + 1);
                return false;
            }
            if (!m_solverExpressionTry.IsValid(out exc))
            {
                return false;
            }
            // The handler solver exists only after the full catch keyword was matched. A partially
            // typed "cat" therefore reports the missing handler error.
            if (m_solverExpressionCatch == null)
            {
                exc = new FormulaException("Fehlerbehandlung Fehlt", m_startPos, m_currentPos - m_startPos + 1);
                return false;
            }
            if (!m_solverExpressionCatch.IsValid(out exc))
            {
                return false;
            }
            return true;
        }

        public override IExpression Expression
        {
            // Both solvers must exist. Otherwise this throws, which is why IsValid must succeed
            // before this is read.
            get { return new ExpressionTryCatch(m_solverExpressionTry.Expression, m_solverExpressionCatch.Expression); }
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            // byOwnSolver tells the caller whether this creator supplied the suggestions itself.
            // It stays false while the try keyword is still being typed.
            byOwnSolver = false;
            if (m_solverExpressionTry == null)
            {
                return new[]
                {
                    new IntellisenseItem(m_parser.Setting.TranslateTo("try"), IntellisenseTyp.Keyword),
                };
            }
            if (!m_expressionTryEnded)
            {
                byOwnSolver = true;
                if (m_solverExpressionTry != null)
                {
                    List<IIntellisenseItem> items = new List<IIntellisenseItem>(m_solverExpressionTry.GetIntellisenseItems());
                    FormulaException exc;
                    // Offers catch only once the try body is a valid expression that is not empty,
                    // for example after "try a" but not right after "try".
                    if (m_solverExpressionTry.IsValid(out exc) && !(m_solverExpressionTry.Expression is ExpressionEmpty))
                    {
                        items.Add(new IntellisenseItem(m_parser.Setting.TranslateTo("catch"), IntellisenseTyp.Keyword));
                    }
                    return items;
                }
            }
            else
            {
                // The try body is finished but the handler has not started yet, so the only
                // suggestion is the catch keyword.
                if (m_solverExpressionCatch == null)
                {
                    byOwnSolver = true;
                    return new[]
                    {
                        new IntellisenseItem(m_parser.Setting.TranslateTo("catch"), IntellisenseTyp.Keyword),
                    };
                }
                if (!m_expressionCatchEnded)
                {
                    byOwnSolver = true;
                    if (m_solverExpressionCatch != null)
                    {
                        return m_solverExpressionCatch.GetIntellisenseItems();
                    }
                }
            }
            return new IIntellisenseItem[0];
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get
            {
                // Rebuilt on every read, so the texts follow the current keyword translations.
                HelpDescriptor hd = new HelpDescriptor("Fehler abfangen",
                    new string[] { m_parser.Setting.TranslateTo("try"), m_parser.Setting.TranslateTo("catch") },
                    "Es ist möglich Fehler abzufangen und darauf zu reagieren.",
                    "Bei manchen Ausdrücken ist es möglich, dass Fehler produziert werden."
                    + " Diese Fehler können mit :" + m_parser.Setting.TranslateTo("try") + " abgefangen werden."
                    + "\nNach '" + m_parser.Setting.TranslateTo("try")
                    + "' folgt ein Ausdruck der versucht werden soll. Auf diesen folgt '" +
                    m_parser.Setting.TranslateTo("catch") +
                    "' gefolgt von dem Ausdruck der nur ausgeführt wird, wenn bei der Ausführung des ersten Ausdrucks ein Fehler produziert wird"
                );
                // The example's throw keyword and string characters come from the same settings as
                // the parser.
                hd.Paragraphs.Add(new Paragraph("Beispiel", "a " + '=' + " 12" + "\n"
                                                            + m_parser.Setting.TranslateTo("try") + "\n" +
                                                           "   " +
                                                           m_parser.Setting.TranslateTo("throw") + " " +
                                                           m_parser.Setting.StringChar + "Fehler" +
                                                           m_parser.Setting.StringChar + "\n"
                                                           + m_parser.Setting.TranslateTo("catch") + "\n" +
                                                           "   a " + new Objects.OperatorAssign().Name + " 13\n"
                                                           + "a",
                    "Der Variablen a wird 12 zugewiesen. Danach wird ein Fehler ausgelöst, womit sich die Ausführung im zweiten "
                    + "Ausdruck fortsetzt und a nun 13 zugewiesen wird. Am Ende wird der Wert von a zurückgegeben."
                    + " Ohne den Fehler hätte a den Wert 12."
                ));
                return hd;
            }
        }

        public ExpressionCreatorTryCatch(Parser parser, IList<IVariable> variables) : base(parser, variables)
        {
        }
    }
}
