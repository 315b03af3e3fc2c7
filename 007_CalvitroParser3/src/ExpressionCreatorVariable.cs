/*
 * Matches a variable name against the known variables while it is typed. m_variablen starts as a
 * copy of all variables, and AddChar removes every candidate whose name differs at the new
 * position. The remaining candidates therefore always share the typed prefix, and IsValid and
 * Expression look for one whose name has exactly the typed length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Calvitro.Parser3
{
    public class ExpressionCreatorVariable : ExpressionCreator
    {
        /// <summary>
        /// A copy of the variables, so narrowing it leaves the base class list unchanged.
        /// </summary>
        private List<IVariable> m_variablen;

        private StringBuilder m_sb;
        private int m_startPos;

        public override string[] Keywords
        {
            get
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Accepts c if any remaining candidate has it at the next position under the configured
        /// string comparison.
        /// </summary>
        private bool AcceptChar(char c)
        {

            var l = m_sb.Length;

            foreach (var v in m_variablen)
            {
                var s = v.Name;
                if (s.Length > l)
                {
                    if (String.Equals(s[l].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override bool AddChar(StringEnumerator enumerator)
        {
            var c = enumerator.Current;

            // Set on the first call, before the character is checked.
            if (m_startPos < 0)
            {
                m_startPos = enumerator.Position;
            }

            if (!AcceptChar(c))
            {
                return false;
            }

            m_sb.Append(c);

            var l = m_sb.Length - 1;
            // Iterates backwards so that RemoveAt skips no entries; names shorter than the new
            // length drop out too. With variables a and ab, typing "ab" leaves only ab.
            for (int i = m_variablen.Count -1; i >= 0; i--)
            {
                var s = m_variablen[i].Name;
                if (s.Length > l)
                {
                    if (String.Equals(s[l].ToString(), c.ToString(), m_parser.Setting.StringComparison))
                    {
                        continue;
                    }
                }

                m_variablen.RemoveAt(i);
            }

            return true;
        }

        public override bool IsValid(out FormulaException exc)
        {
            exc = null;
            var l = m_sb.Length;

            // Since all candidates share the typed prefix, equal length means an exact match.
            foreach (var v in m_variablen)
            {
                if (v.Name.Length == l)
                {
                    return true;
                }
            }


            // If nothing was typed, the result is false without an exception.
            if (l > 0)
            {
                exc = new FormulaException(string.Format("Keine Variable mit dem Namen {0} gefunden", m_sb), m_startPos, l);
                return false;
            }

            return false;
        }

        public override IExpression Expression
        {
            get
            {
                var l = m_sb.Length;

                foreach (var v in m_variablen)
                {
                    if (v.Name.Length == l)
                    {
                        // The matching variable object itself serves as the expression node.
                        return v;
                    }
                }

                throw new Exception("Variable konnte nicht gefunden werden");
            }
        }

        public override IHelpDescriptor HelpDescriptor
        {
            get
            {
                return null;
            }
        }

        public override IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver)
        {
            byOwnSolver = false;
            var i = 0;
            // Completion lists every variable from the base list, not just the remaining
            // candidates.
            var items = new IIntellisenseItem[Variables.Count];
            foreach (var v in Variables)
            {
                items[i] = new IntellisenseItem(v.Name, IntellisenseTyp.Variable);
                i++;
            }
            return items;
        }

        public ExpressionCreatorVariable(Parser parser, IList<IVariable> variables)
            : base(parser, variables)
        {
            m_variablen = new List<IVariable>(variables);
            m_sb = new StringBuilder();
            m_startPos = -1;
        }
    }
}
