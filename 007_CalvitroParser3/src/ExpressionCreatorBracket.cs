/*
 * Recognises a parenthesised sub-formula. It consumes the opening '(' itself and passes every
 * following character to a nested Solver built over the same parser and variables. It closes when
 * that Solver refuses a ')'. Two flags, started and ended, drive the reading, and the inner Solver
 * supplies validation, completion items and the wrapped expression.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorBracket : ExpressionCreator
    {
        private bool m_started;
        private bool m_ended;
        private int m_startPos;
        private int m_currentPos;

        private Solver m_solverInside;

        public override string[] Keywords
        {
            get
            {
                return new string[0];
            }
        }

        public override bool AddChar(StringEnumerator enumerator)
        {
            var c = enumerator.Current;
            // This is updated before any state check, so even a rejected character moves the end
            // of the span that IsValid reports.
            m_currentPos = enumerator.Position;

            if (m_ended)
            {
                return false;
            }
            if (!m_started)
            {
                // Zu Beginn muss '(' kommen.
                if (c == '(')
                {
                    m_started = true;
                    m_startPos = enumerator.Position;
                    return true;
                }

                return false;
            }


            // The inner Solver is created lazily, on the first character after '('.
            if (m_solverInside == null)
            {
                m_solverInside = new Solver(m_parser, Variables);
            }

            // Only a ')' that the inner Solver refuses closes this bracket; any other character
            // the Solver refuses is rejected here too.
            if (!m_solverInside.AddChar(enumerator))
            {
                if (c == ')')
                {
                    // Jetzt ist die Formel zuende
                    m_ended = true;

                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            // An unclosed bracket is reported from the '(' through the last character seen; for
            // example, a start of 3 and a current position of 7 give a length of 5.
            if (m_started && !m_ended)
            {
                // Nicht geschlossene Klammer
                exc = new FormulaException("Nicht geschlossene Klammer", m_startPos, m_currentPos-m_startPos+1);
                return false;
            }
            if (m_ended && m_solverInside != null && !m_solverInside.IsValid(out exc))
            {
                return false;
            }

            return m_ended;
        }

        public override IExpression Expression
        {
            get 
            {
                return new ExpressionBracket(m_solverInside.Expression);
            }
        }



        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            // A bare '(' already reports byOwnSolver as true with no items; once there is content,
            // the open bracket hands completion to its inner Solver.
            byOwnSolver = m_started;
            if (!m_ended)
            {
                if (m_solverInside != null)
                {
                    byOwnSolver = true;
                    return m_solverInside.GetIntellisenseItems();
                }
            }
            return new IIntellisenseItem[0];
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get 
            {
                return null;
            }
        }

        public ExpressionCreatorBracket(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_ended = false;
            m_started = false;
            m_solverInside = null;
        }
    }
}
