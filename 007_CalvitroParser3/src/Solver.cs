using System;
using System.Collections.Generic;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Reads one statement character by character. Each operand is offered to all expression
    /// creators of the parser (the longest match wins), prefix operators go through the
    /// OperatorUnaryCreator, member access through the object extenders, and the operands and
    /// binary operators are collected in an OperatorChain. AddChar returns false for the first
    /// character that does not continue the statement; the caller reads that character itself.
    /// </summary>
    public class Solver
    {
        Parser m_parser;
        IList<IVariable> m_variables;

        /// <summary>
        /// Operands and operators already complete, alternating: m_expressions has one entry more
        /// than m_operators once the current operand is added.
        /// </summary>
        List<IExpression> m_expressions = new List<IExpression>();
        List<IOperatorBinary> m_operatorsChain = new List<IOperatorBinary>();

        /// <summary>
        /// Prefix operators of the operand being read, in reading order.
        /// </summary>
        List<IOperatorUnary> m_unaryOperators = new List<IOperatorUnary>();

        /// <summary>
        /// The operand token being read: the creators still alive (or the extenders when
        /// m_extending), a prefix operator being read, or a finished cast that still competes with
        /// a bracket.
        /// </summary>
        List<ExpressionCreator> m_creators;
        bool m_extending;
        OperatorUnaryCreator m_unaryCreator;
        IOperatorUnary m_pendingCast;
        StringBuilder m_tokenText = new StringBuilder();
        int m_tokenStart = -1;

        /// <summary>
        /// The finished operand; extenders and binary operators may follow it.
        /// </summary>
        IExpression m_operand;
        bool m_whiteAfterOperand;

        /// <summary>
        /// Candidates of the binary operator being read.
        /// </summary>
        List<IOperatorBinary> m_operatorCandidates;
        StringBuilder m_operatorText;
        int m_operatorStart;

        int m_startPos = -1;
        int m_currentPos = -1;
        FormulaException m_error;
        IExpression m_expression;

        public Solver(Parser parser, IList<IVariable> variables)
        {
            m_parser = parser;
            m_variables = variables ?? new List<IVariable>();
        }

        /// <summary>
        /// Offers the current character of the enumerator; false means the character does not
        /// belong to this statement.
        /// </summary>
        public bool AddChar(StringEnumerator enumerator)
        {
            if (m_error != null)
                return false;
            m_expression = null;
            int pos = enumerator.Position;
            if (Process(enumerator))
            {
                if (m_startPos < 0)
                    m_startPos = pos;
                m_currentPos = pos;
                return true;
            }
            return false;
        }

        private bool IsWhite(char c)
        {
            return m_parser.Setting.WhiteChars.Contains(c);
        }

        private bool CharEquals(char a, char b)
        {
            return a == b || String.Equals(a.ToString(), b.ToString(), m_parser.Setting.StringComparison);
        }

        private bool Process(StringEnumerator enumerator)
        {
            char c = enumerator.Current;

            if (m_creators != null || m_unaryCreator != null || m_pendingCast != null)
                return ProcessToken(enumerator);

            if (m_operatorCandidates != null)
                return ProcessOperator(enumerator);

            if (m_operand != null)
                return ProcessAfterOperand(enumerator);

            if (IsWhite(c))
                return true;

            return StartOperand(enumerator);
        }

        /// <summary>
        /// Offers the character to every creator, each at the same position. A creator may step
        /// the position back to see a character again; the first acceptor decides the position.
        /// </summary>
        private static List<ExpressionCreator> Offer(IEnumerable<ExpressionCreator> creators, StringEnumerator enumerator)
        {
            int pos = enumerator.Position;
            int newPos = pos;
            List<ExpressionCreator> accepted = new List<ExpressionCreator>();
            foreach (ExpressionCreator creator in creators)
            {
                if (creator == null)
                    continue;
                if (enumerator.Position != pos)
                    enumerator.Position = pos;
                if (creator.AddChar(enumerator))
                {
                    if (accepted.Count == 0)
                    {
                        newPos = enumerator.Position;
                        accepted.Add(creator);
                    }
                    else if (enumerator.Position == newPos)
                    {
                        accepted.Add(creator);
                    }
                }
            }
            enumerator.Position = accepted.Count > 0 ? newPos : pos;
            return accepted;
        }

        private bool StartOperand(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            int pos = enumerator.Position;

            List<ExpressionCreator> accepted = Offer(m_parser.GetCreators(m_variables), enumerator);

            OperatorUnaryCreator unary = null;
            if (accepted.Count == 0 || enumerator.Position == pos)
            {
                unary = new OperatorUnaryCreator(m_parser, m_variables);
                if (!unary.AddChar(enumerator))
                    unary = null;
            }

            if (accepted.Count == 0 && unary == null)
                return false;

            m_tokenText.Length = 0;
            m_tokenText.Append(c);
            m_tokenStart = pos;
            m_extending = false;

            if (unary != null && unary.IsValid)
            {
                if (accepted.Count == 0)
                {
                    m_unaryOperators.Add(unary.Operator);
                    m_tokenText.Length = 0;
                    return true;
                }
                m_pendingCast = unary.Operator;
                unary = null;
            }

            m_creators = accepted;
            m_unaryCreator = unary;
            return true;
        }

        /// <summary>
        /// Continues the operand token. When no creator takes the character, the first valid
        /// creator (in the order of registration) gives the operand and the character is read
        /// again after it.
        /// </summary>
        private bool ProcessToken(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            int pos = enumerator.Position;

            // A member separator followed by a name ends a complete operand, so that "2.ToString()"
            // is a call on 2 and not the number "2.".
            if (!m_extending && m_unaryCreator == null && m_pendingCast == null && c == m_parser.Setting.MemberSeperator && NameFollows(enumerator))
            {
                if (ResolveToken(pos))
                    return ProcessAfterOperand(enumerator);
            }

            List<ExpressionCreator> accepted = m_creators != null ? Offer(m_creators, enumerator) : new List<ExpressionCreator>();

            bool unaryAccepted = false;
            if (m_unaryCreator != null && enumerator.Position == pos)
            {
                unaryAccepted = m_unaryCreator.AddChar(enumerator);
                if (unaryAccepted && m_unaryCreator.IsValid)
                {
                    IOperatorUnary op = m_unaryCreator.Operator;
                    m_unaryCreator = null;
                    if (accepted.Count == 0)
                    {
                        m_unaryOperators.Add(op);
                        m_creators = null;
                        m_tokenText.Length = 0;
                        return true;
                    }
                    m_pendingCast = op;
                }
                else if (!unaryAccepted)
                {
                    m_unaryCreator = null;
                }
            }

            if (accepted.Count > 0 || unaryAccepted)
            {
                m_creators = accepted;
                m_tokenText.Append(c);
                return true;
            }

            // A finished cast wins over a bracket when an operand follows it.
            if (m_pendingCast != null)
            {
                if (IsWhite(c))
                    return true;
                IOperatorUnary cast = m_pendingCast;
                List<ExpressionCreator> bracket = m_creators;
                m_pendingCast = null;
                m_creators = null;
                m_unaryOperators.Add(cast);
                if (StartOperand(enumerator))
                    return true;
                m_unaryOperators.RemoveAt(m_unaryOperators.Count - 1);
                m_creators = bracket;
                if (m_creators == null || m_creators.Count == 0)
                {
                    m_pendingCast = cast;
                    return false;
                }
            }

            if (!ResolveToken(pos))
                return false;
            return ProcessAfterOperand(enumerator);
        }

        /// <summary>
        /// Makes the first valid creator's expression the operand. False when no creator is valid
        /// or the expression cannot be built.
        /// </summary>
        private bool ResolveToken(int pos)
        {
            ExpressionCreator valid = GetValidCreator();
            if (valid == null)
                return false;

            IExpression expression;
            try
            {
                expression = valid.Expression;
            }
            catch (Exception ex)
            {
                m_error = new FormulaException(ex.Message, m_tokenStart, pos - m_tokenStart);
                return false;
            }
            if (expression == null)
                return false;

            m_operand = expression;
            m_creators = null;
            m_extending = false;
            m_whiteAfterOperand = false;
            m_tokenText.Length = 0;
            return true;
        }

        /// <summary>
        /// True when a letter or underscore follows the current character. The position is
        /// restored.
        /// </summary>
        private static bool NameFollows(StringEnumerator enumerator)
        {
            int pos = enumerator.Position;
            try
            {
                enumerator.Position = pos + 1;
                char next = enumerator.Current;
                return Char.IsLetter(next) || next == '_';
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
            finally
            {
                enumerator.Position = pos;
            }
        }

        private ExpressionCreator GetValidCreator()
        {
            if (m_creators == null)
                return null;
            foreach (ExpressionCreator creator in m_creators)
            {
                FormulaException exc;
                if (creator.IsValid(out exc))
                    return creator;
            }
            return null;
        }

        /// <summary>
        /// After an operand: white space, member access through the extenders (directly after the
        /// operand only) or the start of a binary operator.
        /// </summary>
        private bool ProcessAfterOperand(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            int pos = enumerator.Position;

            if (IsWhite(c))
            {
                m_whiteAfterOperand = true;
                return true;
            }

            if (!m_whiteAfterOperand)
            {
                List<ExpressionCreator> accepted = Offer(m_parser.GetCreatorExtender(m_operand, m_variables), enumerator);
                if (accepted.Count > 0)
                {
                    m_creators = accepted;
                    m_extending = true;
                    m_tokenText.Length = 0;
                    m_tokenText.Append(c);
                    m_tokenStart = pos;
                    return true;
                }
            }

            List<IOperatorBinary> candidates = new List<IOperatorBinary>();
            foreach (IOperatorBinary op in m_parser.OperatorsBinary)
            {
                string name = op.Name;
                if (String.IsNullOrEmpty(name) || !CharEquals(name[0], c))
                    continue;
                // An operator written as a word must stand as a whole word, so that a following
                // statement or name starting with the same letters is not taken for it.
                if (Char.IsLetter(name[0]) && !WordFollows(enumerator, name))
                    continue;
                candidates.Add(op);
            }
            if (candidates.Count == 0)
                return false;

            m_operatorCandidates = candidates;
            m_operatorText = new StringBuilder();
            m_operatorText.Append(c);
            m_operatorStart = pos;
            return true;
        }

        /// <summary>
        /// Checks whether the text at the current position is the given word, not followed by a
        /// letter, digit or underscore. The position is restored.
        /// </summary>
        private bool WordFollows(StringEnumerator enumerator, string word)
        {
            int pos = enumerator.Position;
            int i = 0;
            try
            {
                for (i = 0; i < word.Length; i++)
                {
                    enumerator.Position = pos + i;
                    if (!CharEquals(enumerator.Current, word[i]))
                        return false;
                }
                enumerator.Position = pos + word.Length;
                char next = enumerator.Current;
                return !(Char.IsLetterOrDigit(next) || next == '_');
            }
            catch (IndexOutOfRangeException)
            {
                // The text ends inside or right after the word.
                return i == word.Length;
            }
            finally
            {
                enumerator.Position = pos;
            }
        }

        private IOperatorBinary GetCompleteOperator()
        {
            int length = m_operatorText.Length;
            foreach (IOperatorBinary op in m_operatorCandidates)
            {
                if (op.Name.Length == length)
                    return op;
            }
            return null;
        }

        /// <summary>
        /// Continues the binary operator as long as a longer name fits (e.g. "&lt;" to "&lt;="), then
        /// adds the operand and the operator to the chain and reads the character as the start of
        /// the next operand.
        /// </summary>
        private bool ProcessOperator(StringEnumerator enumerator)
        {
            char c = enumerator.Current;
            int index = m_operatorText.Length;

            List<IOperatorBinary> longer = new List<IOperatorBinary>();
            foreach (IOperatorBinary op in m_operatorCandidates)
            {
                if (op.Name.Length > index && CharEquals(op.Name[index], c))
                    longer.Add(op);
            }
            if (longer.Count > 0)
            {
                m_operatorCandidates = longer;
                m_operatorText.Append(c);
                return true;
            }

            IOperatorBinary complete = GetCompleteOperator();
            if (complete == null)
                return false;

            m_expressions.Add(ApplyUnary(m_operand, m_unaryOperators));
            m_unaryOperators.Clear();
            m_operatorsChain.Add(complete);
            m_operand = null;
            m_operatorCandidates = null;
            m_operatorText = null;
            m_whiteAfterOperand = false;

            if (IsWhite(c))
                return true;
            return StartOperand(enumerator);
        }

        private static IExpression ApplyUnary(IExpression operand, List<IOperatorUnary> unaryOperators)
        {
            IExpression expression = operand;
            for (int i = unaryOperators.Count - 1; i >= 0; i--)
            {
                expression = new ExpressionOperatorUnary(unaryOperators[i], expression);
            }
            return expression;
        }

        /// <summary>
        /// Checks the statement read so far; an error gives the position and length of the faulty
        /// part.
        /// </summary>
        public bool IsValid(out FormulaException exc)
        {
            exc = null;
            if (m_error != null)
            {
                exc = m_error;
                return false;
            }

            if (m_operatorCandidates != null && GetCompleteOperator() == null)
            {
                exc = new FormulaException(String.Format("Unbekannter Operator {0}", m_operatorText), m_operatorStart, m_operatorText.Length);
                return false;
            }

            if (m_creators != null || m_unaryCreator != null || m_pendingCast != null)
            {
                if (GetValidCreator() == null)
                {
                    if (m_creators != null)
                    {
                        foreach (ExpressionCreator creator in m_creators)
                        {
                            FormulaException e;
                            creator.IsValid(out e);
                            if (e != null)
                            {
                                exc = e;
                                return false;
                            }
                        }
                    }
                    if (m_pendingCast != null || m_unaryCreator != null)
                        exc = new FormulaException("Ausdruck erwartet", m_tokenStart, m_currentPos - m_tokenStart + 1);
                    else if (m_extending)
                        exc = new FormulaException(String.Format("Unbekanntes Element {0}", m_tokenText), m_tokenStart, m_tokenText.Length);
                    else
                        exc = new FormulaException(String.Format("Unbekannter Ausdruck {0}", m_tokenText), m_tokenStart, m_tokenText.Length);
                    return false;
                }
            }
            else if (m_operand == null && (m_operatorsChain.Count > 0 || m_unaryOperators.Count > 0 || m_operatorCandidates != null))
            {
                exc = new FormulaException("Ausdruck erwartet", m_currentPos, 1);
                return false;
            }

            try
            {
                IExpression expression = this.Expression;
            }
            catch (FormulaException e)
            {
                exc = e;
                return false;
            }
            catch (Exception e)
            {
                int start = m_startPos < 0 ? 0 : m_startPos;
                exc = new FormulaException(e.Message, start, m_currentPos - start + 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The expression of the statement; ExpressionEmpty when nothing but white space was read.
        /// Throws when the statement is not complete.
        /// </summary>
        public IExpression Expression
        {
            get
            {
                if (m_expression == null)
                    m_expression = CreateExpression();
                return m_expression;
            }
        }

        private IExpression CreateExpression()
        {
            if (m_error != null)
                throw m_error;

            IExpression operand = m_operand;
            if (m_creators != null || m_pendingCast != null || m_unaryCreator != null)
            {
                ExpressionCreator valid = GetValidCreator();
                if (valid == null)
                    throw new FormulaException("Ausdruck erwartet", m_tokenStart, m_currentPos - m_tokenStart + 1);
                operand = valid.Expression;
            }

            if (m_operatorCandidates != null)
                throw new FormulaException("Ausdruck erwartet", m_operatorStart, m_operatorText.Length);

            OperatorChain chain = new OperatorChain();
            for (int i = 0; i < m_expressions.Count; i++)
            {
                chain.AddExpression(m_expressions[i]);
                chain.AddOperator(m_operatorsChain[i]);
            }
            if (operand != null)
                chain.AddExpression(ApplyUnary(operand, m_unaryOperators));
            else if (m_expressions.Count > 0 || m_unaryOperators.Count > 0)
                throw new FormulaException("Ausdruck erwartet", m_currentPos, 1);

            return chain.Expression;
        }

        /// <summary>
        /// The completion items at the current position, filtered by the name begun there.
        /// </summary>
        public IEnumerable<IIntellisenseItem> GetIntellisenseItems()
        {
            IEnumerable<ExpressionCreator> creators;
            string prefix = "";
            if (m_creators != null)
            {
                creators = m_creators;
                prefix = m_tokenText.ToString();
                if (m_extending && prefix.Length > 0 && prefix[0] == m_parser.Setting.MemberSeperator)
                    prefix = prefix.Substring(1);
            }
            else if (m_operand == null && m_operatorCandidates == null)
            {
                creators = m_parser.GetCreators(m_variables);
            }
            else
            {
                return new IIntellisenseItem[0];
            }

            List<IIntellisenseItem> items = new List<IIntellisenseItem>();
            foreach (ExpressionCreator creator in creators)
            {
                if (creator == null)
                    continue;
                bool byOwnSolver;
                IEnumerable<IIntellisenseItem> creatorItems = creator.GetIntellisenseItems(out byOwnSolver);
                if (creatorItems == null)
                    continue;
                if (byOwnSolver)
                    return creatorItems;
                foreach (IIntellisenseItem item in creatorItems)
                {
                    if (!item.Name.StartsWith(prefix, m_parser.Setting.StringComparison))
                        continue;
                    bool known = false;
                    foreach (IIntellisenseItem other in items)
                    {
                        if (other.Name == item.Name && other.Typ == item.Typ)
                        {
                            known = true;
                            break;
                        }
                    }
                    if (!known)
                        items.Add(item);
                }
            }
            items.Sort();
            return items;
        }

        /// <summary>
        /// Parses the whole text and executes it. Statements follow each other on separate lines;
        /// the result is that of the last statement with a value. An invalid or empty text throws
        /// a FormulaException.
        /// </summary>
        public static object Solve(string formel, Parser parser, IExpressionExecuter expressionExecuter)
        {
            if (formel == null)
                formel = "";

            List<IVariable> variables = new List<IVariable>(parser.Variables);
            List<IExpression> statements = new List<IExpression>();
            StringEnumerator enumerator = new StringEnumerator(formel);
            Solver solver = new Solver(parser, variables);
            FormulaException exc;

            while (enumerator.MoveNext())
            {
                if (solver.AddChar(enumerator))
                    continue;

                int pos = enumerator.Position;
                if (!solver.IsValid(out exc))
                    throw exc ?? new FormulaException(String.Format("Unerwartetes Zeichen {0}", enumerator.Current), pos, 1);

                // A new statement starts only on a new line.
                int i = pos;
                while (i > 0 && formel[i] != '\n' && parser.Setting.WhiteChars.Contains(formel[i - 1]))
                    i--;
                if (formel[i] != '\n' || solver.Expression is ExpressionEmpty)
                    throw new FormulaException(String.Format("Unerwartetes Zeichen {0}", enumerator.Current), pos, 1);

                statements.Add(solver.Expression);
                solver = new Solver(parser, variables);
                if (!solver.AddChar(enumerator))
                    throw new FormulaException(String.Format("Unerwartetes Zeichen {0}", enumerator.Current), pos, 1);
            }

            if (!solver.IsValid(out exc))
                throw exc ?? new FormulaException("Ungültige Formel", 0, formel.Length);
            if (!(solver.Expression is ExpressionEmpty))
                statements.Add(solver.Expression);
            if (statements.Count == 0)
                throw new FormulaException("Es wurde keine Formel angegeben", 0, formel.Length);

            if (statements.Count == 1)
            {
                object result = statements[0].Execute(expressionExecuter);
                if (result is ExpressionReturn.Value)
                    result = (result as ExpressionReturn.Value).Result;
                return result;
            }
            return new ExpressionMulti(statements).Execute(expressionExecuter);
        }
    }
}
