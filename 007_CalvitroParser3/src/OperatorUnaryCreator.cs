/*
 * Reads a unary operator one character at a time by narrowing a candidate list copied from the
 * parser's unary operators. Textual operators are matched by their ToString text at the current
 * buffer index. The explicit cast operator is read instead as '(' followed by a type reference and
 * ')', and the type reference is handed to an ExpressionCreatorTypeReference. Reset must run
 * before each new operator, because AddChar removes candidates from the list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Stellt eine Klasse zum einlesen eines einfachen/unäres Operators
    /// </summary>    
    internal class OperatorUnaryCreator
    {
        Parser m_parser;
        IList<IVariable> m_variables;
        List<IOperatorUnary> m_operators;
        StringBuilder m_sb;
        /// <summary>
        /// Created when '(' is read for the cast candidate. It receives the characters up to ')'.
        /// </summary>
        ExpressionCreatorTypeReference m_creatorTypeReference;
        /// <summary>
        /// Set by the closing ')' of a cast. GetValidOperator then builds the cast from the type
        /// reference.
        /// </summary>
        Boolean m_explicitEnd = false;

        /// <summary>
        /// Fügt dem Operator ein Zeichen hinzu
        /// </summary>
        /// <param name="enumerator">Der Enumerator mit dem aktuellen Zeichen</param>
        public Boolean AddChar(StringEnumerator enumerator)
        {
            Char c = enumerator.Current;


            Int32 sbPos = this.m_sb.Length;
            // Removals are collected and applied after the loop, because removing from m_operators
            // while it is being enumerated would throw.
            List<IOperatorUnary> removes = new List<IOperatorUnary>();

            foreach (IOperatorUnary op in this.m_operators)
            {
                if (op is Calvitro.Parser3.Objects.OperatorExplicit)
                {
                    if (m_creatorTypeReference == null)
                    {
                        if (c == '(')
                            m_creatorTypeReference = new ExpressionCreatorTypeReference(m_parser, m_variables);
                        else
                            removes.Add(op);
                    }
                    else
                    {
                        // The ')' returns at once, before the other candidates are checked and
                        // without appending to the buffer. The result is whether the type
                        // reference read so far is complete.
                        if (c == ')')
                        {
                            m_explicitEnd = true;
                            FormulaException exc;
                            return m_creatorTypeReference.IsValid(out exc);
                        }
                        else if (!m_creatorTypeReference.AddChar(enumerator))
                        {
                            removes.Add(op);
                        }
                    }
                }
                else
                {
                    String opName = op.ToString();
                    // A textual candidate is dropped when its text is too short or differs at this
                    // index. Example: with candidates "-" and "~" and an empty buffer, '-' keeps
                    // only "-".
                    if (opName.Length <= sbPos || opName[sbPos] != c)
                        removes.Add(op);
                }
            }

            // If every candidate would be dropped, the character is refused and nothing is
            // removed, so the creator keeps its previous state.
            if (removes.Count == this.m_operators.Count)
                return false;

            foreach (IOperatorUnary remove in removes)
                this.m_operators.Remove(remove);

            this.m_sb.Append(c);
            return true;
        }

        /// <summary>
        /// Gibt an, ob dieser Operator schon vollständig gültig ist
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                return (GetValidOperator() != null);
            }
        }

        private IOperatorUnary GetValidOperator()
        {
            FormulaException exc;
            if (m_explicitEnd && m_creatorTypeReference.IsValid(out exc))
                return new Calvitro.Parser3.Objects.OperatorExplicit(m_creatorTypeReference.Expression);

            Int32 sbPos = this.m_sb.Length;
            // The remaining textual candidates all match the buffer as a prefix, so equal length
            // means an exact match. If a cast candidate comes before such a match, the result is
            // null, so a cast still being typed never counts as complete.
            foreach (IOperatorUnary op in m_operators)
            {
                if (op is Calvitro.Parser3.Objects.OperatorExplicit)
                    return null;
                else if (op.ToString().Length == sbPos)
                    return op;
            }
            return null;
        }

        /// <summary>
        /// Der aktuelle Operator
        /// </summary>
        public IOperatorUnary Operator
        {
            get
            {
                return GetValidOperator();
            }
        }

        /// <summary>
        /// Initialisiert die Instanz
        /// </summary>
        public void Reset(Int32 startPos)
        {
            // Refills the candidate list from the parser and clears the buffer and the cast state,
            // so the next AddChar starts from the full set.
            m_sb = new StringBuilder();
            m_creatorTypeReference = null;
            m_explicitEnd = false;
            m_operators.Clear();
            m_operators.AddRange(m_parser.OperatorsUnary);
        }

        /// <summary>
        /// Initialisiert eine neue Instanz von Calvitro.Parser3.OperatorUnaryCreator
        /// </summary>
        public OperatorUnaryCreator(Parser parser, IList<IVariable> variables)
        {
            m_parser = parser;
            m_variables = variables;
            m_operators = new List<IOperatorUnary>();

            // The constructor calls Reset, so a new instance already holds all unary operators.
            Reset(0);
        }
    }
}
