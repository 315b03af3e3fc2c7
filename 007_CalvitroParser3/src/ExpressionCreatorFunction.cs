/*
 * Recognizes a function call one character at a time as the parser feeds it input. First it
 * narrows the parser's function list to the names that match the typed prefix. After an opening
 * parenthesis it hands each argument to its own nested Solver until a closing parenthesis ends the
 * call. AddChar returns true while it accepts characters, IsValid reports whether the call was
 * closed, and Expression turns the argument solvers' results into the expression of the first
 * remaining function that accepts them. GetIntellisenseItems offers function names before the
 * parenthesis and delegates to the current argument solver afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    public class ExpressionCreatorFunction : ExpressionCreator
    {
        #region fields

        /// <summary>
        /// Candidate functions, copied from the parser in the constructor and pruned only while the
        /// name is being read.
        /// </summary>
        private List<IParserFunction> m_functions;
        /// <summary>
        /// One Solver per argument, created lazily after '('. The last entry receives the incoming
        /// characters.
        /// </summary>
        private List<Solver> m_solvers;
        /// <summary>
        /// Characters of the function name read so far. Its length is the index compared against
        /// each candidate name.
        /// </summary>
        private StringBuilder m_sb;
        private bool m_started;
        private bool m_ended;
        /// <summary>
        /// Positions of the first and the latest character seen, used for the error span in
        /// IsValid. A value of -1 means nothing has been read yet.
        /// </summary>
        private int m_startPos = -1;
        private int m_currentPos = -1;

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public override string[] Keywords
        {
            get { return null; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="enumerator"></param>
        /// <returns></returns>
        public override bool AddChar(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            
            // Positions are recorded before any rejection, so the error span also covers a refused
            // character.
            if (m_startPos < 0) 
                m_startPos = enumerator.Position;
            m_currentPos = enumerator.Position;

            if (m_ended)
                return false;

            if (m_started)
            {
                if (m_solvers == null)
                    m_solvers = new List<Solver>();
                // An empty solver list means the previous character was '('. A ')' here closes a
                // call without arguments, and anything else starts the first argument.
                if (m_solvers.Count == 0)
                {
                    if (c == ')')
                    {
                        m_ended = true;
                        return true;
                    }
                    else
                        m_solvers.Add(new Solver(m_parser, this.Variables));
                }

                Solver s = m_solvers[m_solvers.Count - 1];
                // The current argument solver gets the character first. Only when it refuses the
                // character is it checked as a closing parenthesis or a parameter separator.
                if (s.AddChar(enumerator))
                    return true;
                FormulaException exc;
                // A separator or ')' ends the argument only if the argument parsed so far is
                // valid. Otherwise the character is refused.
                if (s.IsValid(out exc))
                {
                    if (c == ')')
                    {
                        m_ended = true;
                        return true;
                    }
                    else if (c == m_parser.Setting.ParameterSeperator)
                    {
                        m_solvers.Add(new Solver(m_parser, this.Variables));
                        return true;
                    }
                }

                return false;
            }

            int nextPos = m_sb.Length;
            // The loop runs backwards so that RemoveAt(i) does not skip the next candidate.
            for (int i = m_functions.Count - 1; i >= 0; i--)
            {
                // Names are compared in their translated form, the same text the user types.
                string name = m_parser.Setting.TranslateTo(m_functions[i].Name, string.Empty);
                // Example: with candidates "sin" and "sqrt" and "s" already read, a 'q' drops
                // "sin". Once "sqrt" has been read in full, a '(' starts the arguments and any
                // other character drops it.
                if (name.Length == nextPos)
                {
                    if (c == '(')
                    {
                        m_started = true;
                    }
                    else
                    {
                        m_functions.RemoveAt(i);
                    }
                }
                else if (name.Length > nextPos)
                {
                    // Each character is compared as a one-character string under the parser's
                    // StringComparison, which decides case sensitivity.
                    if (false == string.Equals(name[nextPos].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                    {
                        m_functions.RemoveAt(i);
                    }
                }
                else
                {
                    m_functions.RemoveAt(i);
                }
            }

            // The '(' is accepted but not added to the name buffer.
            if (m_started)
                return true;

            // When no candidate is left, the character is refused and the name buffer stays
            // unchanged.
            if (m_functions.Count == 0)
                return false;

            m_sb.Append(c);
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="exc"></param>
        /// <returns></returns>
        public override bool IsValid(out FormulaException exc)
        {
            // A call is valid only after its closing parenthesis. An open call reports an error
            // spanning first to latest position (start 4 and current 9 give length 6). Before '('
            // the call is invalid but no error is given.
            if(m_ended)
            {
                exc = null;
                return true;
            }

            if (m_started)
            {
                exc = new FormulaException("Nicht geschlossene Klammer", m_startPos, m_currentPos - m_startPos + 1);
                return false;
            }
            
            exc = null;
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        public override IExpression Expression
        {
            get 
            {
                // When IsValid is true, m_solvers exists, because the list is created on the first
                // character after '('.
                IExpression[] exps = new IExpression[m_solvers.Count];
                for (int i = 0; i < m_solvers.Count; i++)
                {
                    exps[i] = m_solvers[i].Expression;
                }

                // Candidates are tried in list order, and the first one whose
                // GetFunctionExpression returns non-null for these arguments is used. Several
                // candidates with the same name are therefore told apart by their arguments.
                foreach (var func in m_functions)
                {
                    IExpression exp = func.GetFunctionExpression(exps);
                    if (exp != null)
                        return exp;
                }
                throw new Exception(string.Format("Die Funktion {0} konnte mit diesen Parametern nicht gefunden werden", m_sb.ToString()));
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
            // Before '(' the parser's full function list is offered, not the pruned candidates.
            if (m_started == false)
            {
                var names = new List<IParserFunction>(m_parser.Functions);
                IIntellisenseItem[] items = new IIntellisenseItem[names.Count];
                int index = 0;
                foreach (var name in names)
                {
                    items[index] = new IntellisenseItem(m_parser.Setting.TranslateTo(name.Name, string.Empty), IntellisenseTyp.Function);
                    index++;
                }
                return items;
            }
            // In the argument phase byOwnSolver is true, and the items come from a Solver.
            byOwnSolver = true;
            if (false == m_ended && m_solvers != null && m_solvers.Count > 0)
                return m_solvers[m_solvers.Count - 1].GetIntellisenseItems();
            // Right after '(' no solver exists yet, so a fresh Solver supplies the items for the
            // first argument.
            if (false == m_ended)
                return new Solver(m_parser, this.Variables).GetIntellisenseItems();
            return new IIntellisenseItem[0];
        }

        /// <summary>
        /// 
        /// </summary>
        public override IHelpDescriptor HelpDescriptor
        {
            get { return null; }
        }

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="parser"></param>
        /// <param name="variables"></param>
        public ExpressionCreatorFunction(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_solvers = null;
            m_sb = new StringBuilder();
            m_started = m_ended = false;
            m_functions = new List<IParserFunction>(parser.Functions);
            m_startPos = -1;
        }

        #endregion
    }
}
