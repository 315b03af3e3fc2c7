/*
 * Base for builders that read formula text one character at a time and turn it into an expression
 * node. A subclass takes each character through AddChar and returns false once the character does
 * not belong. IsValid then reports whether the text is complete, Expression builds the node, and
 * the remaining members supply completion items and help.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    public abstract class ExpressionCreator
    {
        protected Parser m_parser;

        private IList<IVariable> m_variables;

        public abstract string[] Keywords
        {
            get;
        }

        public Parser Parser
        {
            get { return m_parser; }
        }

        public IList<IVariable> Variables
        {
            get
            {
                return m_variables;
            }
        }

        public ExpressionCreator(Parser parser, IList<IVariable> variables)
        {
            m_parser = parser;
            m_variables = variables;
        }

        public abstract bool AddChar(StringEnumerator enumerator);
        public abstract IExpression Expression
        {
            get;
        }

        public abstract IEnumerable<IIntellisenseItem> GetIntellisenseItems(out bool byOwnSolver);

        public abstract bool IsValid(out FormulaException exc);

        public abstract IHelpDescriptor HelpDescriptor
        {
            get;
        }
    }
}
