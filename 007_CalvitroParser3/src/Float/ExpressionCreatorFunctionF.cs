/*
 * Wraps the function expression built by the base creator in an ExpressionFunctionF, so that each
 * function call's result is converted to float.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3.Float
{
    internal class ExpressionCreatorFunctionF : ExpressionCreatorFunction
    {
        public override IExpression Expression
        {
            get { return new ExpressionFunctionF(base.Expression as ExpressionFunction); }
        }

        public ExpressionCreatorFunctionF(Parser parser, IList<IVariable> variables) : base(parser, variables) { }
    }
}
