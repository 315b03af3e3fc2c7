/*
 * Abstract base for expression creators that extend an existing expression: it stores the base
 * expression given at construction and exposes it read-only through BaseExpression.
 */
using System.Collections.Generic;


namespace Calvitro.Parser3
{
    public abstract class ExpressionCreatorObjectExtender : ExpressionCreator
    {
        protected IExpression m_baseExpression;

        public IExpression BaseExpression
        {
            get { return m_baseExpression; }
        }


        public ExpressionCreatorObjectExtender(IExpression baseExpression, Parser parser, IList<IVariable> variables) : base(parser, variables)
        {
            m_baseExpression = baseExpression;
        }
    }
}
